/*
 * Button handler that asks the blackjack event handler to leave the room.
 */
using UnityEngine;

public class GUIButtonBjLeave : MonoBehaviour {

	public void ButtonPressed() {
		BlackjackEventHandler.Instance.LeaveRoom();	
	}

}
