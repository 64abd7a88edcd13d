/*
 * Sends HIDE_CARDS to the events object registered for this button's root object, then hides the
 * player's cards locally and closes the current action GUI.
 */
using UnityEngine;

public class GUIButtonHideCards : MonoBehaviour
{
	public void ButtonPressed()
	{
		Singleton<PokerEventHandler>.Instance.GetPokerEvents (transform.root.GetInstanceID()).PlayerAction(PAElementValues.Type.HIDE_CARDS, 0);
		Singleton<PokerEventHandler>.Instance.GetPokerEvents (transform.root.GetInstanceID()).HidePlayerCards();
		Singleton<PokerEventHandler>.Instance.GetPokerEvents (transform.root.GetInstanceID()).HideCurrentGui();
	}
}
