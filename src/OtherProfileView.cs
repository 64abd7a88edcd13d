/*
 * Holds Transforms for a profile's add-friend, gift and report buttons; OnSendGift only logs.
 */
using UnityEngine;

public class OtherProfileView
{
	public Transform addFriendButton;
	public Transform sendGiftButton;
	public Transform reportUsernameButton;

	JSONObject botStats = new JSONObject();


	public float oriGiftButtonPosX;

	public void OnSendGift(){
		Debug.Log ("OnSendGift");
	}

}
