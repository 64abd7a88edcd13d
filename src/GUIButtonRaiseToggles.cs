/*
 * One preset button of the raise control: ToggleButton switches its background colour and border
 * sprite between the selected and normal look, using the same colours as the raise button, and
 * Activate and Deactivate show or hide it.
 */
using UnityEngine;

public class GUIButtonRaiseToggles :MonoBehaviour {

	public UISprite Background;
	public UISprite OverLay;

	private Color32	normalColor = new Color32 ( 193, 45, 45, 255 );
	private Color32	activateColor = new Color32 ( 164, 176, 57, 255 );

	public void ToggleButton (bool _toggle) {
		if (_toggle) {
			Background.color = activateColor;
			OverLay.spriteName = "int_button_border";
		} else {
			Background.color = normalColor;
			OverLay.spriteName = "int_button_border_grey";
		}
	}

	public void Deactivate () {
		NGUITools.SetActive (this.gameObject, false);
	}

	public void Activate () {
		NGUITools.SetActive (this.gameObject, true);
	}
}
