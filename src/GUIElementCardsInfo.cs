/*
 * Label widget that displays a hand's card value text.
 */
using UnityEngine;

public class GUIElementCardsInfo : MonoBehaviour {

	public UILabel value;

	public void Show(string _value) {
		value.text = _value;
	}

}
