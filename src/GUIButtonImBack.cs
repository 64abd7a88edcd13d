/*
 * Sends player action 8 to this table's poker events, then deactivates its own button.
 */
using UnityEngine;

public class GUIButtonImBack : MonoBehaviour 
{
	public void ButtonPressedImBack()
	{
        PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).PlayerAction(8);
        NGUITools.SetActive(this.gameObject, false);
	}
}
