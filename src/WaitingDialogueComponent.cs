/*
 * Queues the FriendsMenu popup with the payload "open_friends" and true.
 */
using UnityEngine;

public class WaitingDialogueComponent : MonoBehaviour
{
	public void InviteFriendsPressed()
	{
		object[] data = new object[2];
		data[0] = "open_friends";
		data[1] = true;
		Singleton<PopupManager>.Instance.AddToQueue("FriendsMenu", data);
	}
}
