/*
 * Label widget that displays a hand's status message text.
 */
using UnityEngine;

public class GUIElementCardsStatusInfo : MonoBehaviour {

	public UILabel value;

	public void Show(string _value) {
		value.text = _value;
	}

}
