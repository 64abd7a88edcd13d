using UnityEngine;

public class StrikeThroughText : MonoBehaviour {
	public UISprite		line;
	private UILabel 	label;
	private int 		maxHeight;
	private int 		maxWidth;
	
	void Awake(){
		label 				= GetComponent<UILabel>();
		label.onChange 		+= OnTextChanges;
		maxHeight 			= label.height;
		maxWidth 			= label.width;
	}
	
	void Start(){
		OnTextChanges();
	}
	
	void OnTextChanges(){
		// Measures the text, caps the line at the width from Awake, then restores the label box so
		// layout is unchanged.
		label.AssumeNaturalSize();
		if (label.width > maxWidth) {
			// The line gets 13 extra pixels.
			line.width = maxWidth +13;//offset to make it show underline
		} else {
			line.width = label.width +13;//offset to make it show underline
		}
		label.width = maxWidth;
		label.height = maxHeight;
	}
}
