/*
 * Sends SHOW_CARDS to the events object registered for this button's root object, then shows the
 * player's cards locally and closes the current action GUI.
 */
using UnityEngine;

public class GUIButtonShowCards : MonoBehaviour
{
	public void ButtonPressed()
	{
		Singleton<PokerEventHandler>.Instance.GetPokerEvents (transform.root.GetInstanceID() ).PlayerAction(PAElementValues.Type.SHOW_CARDS, 0);
		Singleton<PokerEventHandler>.Instance.GetPokerEvents (transform.root.GetInstanceID() ).ShowPlayerCards();
		Singleton<PokerEventHandler>.Instance.GetPokerEvents (transform.root.GetInstanceID() ).HideCurrentGui();
	}
}
