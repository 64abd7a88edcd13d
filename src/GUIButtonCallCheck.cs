/*
 * Relabels the call/check button through the localization controller and, when pressed, sends
 * player action 3 to this table root's poker events, then hides the current turn GUI.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIButtonCallCheck : MonoBehaviour 
{
	public UILabel nameLabel;
	
	public void MakeCall(string _amount)
	{
		List<string> param = new List<string>();
		param.Add(_amount);
		nameLabel.text = LocalizationController.Instance.Localize( nameLabel, "poker_call", param);
	}
	
	public void MakeCheck()
	{
		nameLabel.text = LocalizationController.Instance.Localize( nameLabel, "poker_check" );
	}

	public void ButtonPressed()
	{
        PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).PlayerAction(3);
        PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).HideCurrentGui();
	}
}
