/*
 * On press, sends player action 5 to this table's poker events, then hides the current turn GUI.
 */
using UnityEngine;

public class GUIButtonFold : MonoBehaviour 
{
	public void ButtonPressed()
	{
        PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).PlayerAction(5);
        PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).HideCurrentGui();
	}
}
