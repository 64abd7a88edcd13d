/*
 * Shows the away notice when enabled and, on PlayerIsBack, swaps it for the getting-back notice
 * and sends one IM_BACK action. The imbackPressed flag then blocks further sends until Update has
 * counted past interval, so repeat presses within about three seconds are dropped.
 */
using System;
using UnityEngine;

public class AwayDialogueComponent : MonoBehaviour
{
	public UILabel awayMessage;
	public UILabel gettingBackMessage;
	bool imbackPressed = false; //to avoid flooding the server with messages when the button is pressed

	float interval = 3f;
	float timer = 3f;

	void OnEnable()
	{
		timer = 0f;
		imbackPressed = false;
		NGUITools.SetActive (awayMessage.gameObject, true);
		NGUITools.SetActive (gettingBackMessage.gameObject, false);
	}

	void Update()
	{
		if( imbackPressed ) {
			if( timer > interval ) {
				imbackPressed = false;
				timer = 0f;
			}
			timer += Time.deltaTime;
		}
	}
	
	public void PlayerIsBack()
	{
		if( imbackPressed ) {
			return;
		} else {
			imbackPressed = true;
			NGUITools.SetActive (awayMessage.gameObject, false);
			NGUITools.SetActive (gettingBackMessage.gameObject, true);

			Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID() ).PlayerAction( PAElementValues.Type.IM_BACK, 0 );
		}
	}
}
