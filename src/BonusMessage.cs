/*
 * Shows a colored message, optionally with a strike-through line in the same color.
 */
using UnityEngine;

public class BonusMessage : MonoBehaviour 
{
	//Variables
	public UILabel 				MessageLabel;
	public StrikeThroughText 	StrikeThrough;
	
	public void SetMessage(string _message, Color32 _color, bool _strikeThrough = false)
	{
		MessageLabel.color = _color;
		MessageLabel.text = _message;

		if(_strikeThrough)
		{
			NGUITools.SetActive(StrikeThrough.line.gameObject, true);
			// The line is forced opaque. Color32 is a value type, so the label's color, set
			// earlier, keeps its original alpha.
			_color.a = 255;
			StrikeThrough.line.color = _color;
		}
		else
		{
			NGUITools.SetActive(StrikeThrough.line.gameObject, false);
		}
	}
}
