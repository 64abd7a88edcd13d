/*
 * Sit-and-go waiting screen. Init records the table size, resets every avatar slot to waiting,
 * hides slots beyond the seat count and shows the average wait; PlayerJoined and PlayerLeft fill
 * or clear slots by seat index, and Update shows the time spent waiting and publishes it to
 * PokerGamesController each frame.
 */
using System;
using UnityEngine;

public class SitNGoWaitingDialogueComponent : MonoBehaviour
{
	public WaitingAvatarComponent avatar1;
	public WaitingAvatarComponent avatar2;
	public WaitingAvatarComponent avatar3;
	public WaitingAvatarComponent avatar4;
	public WaitingAvatarComponent avatar5;

	public UILabel txtWaitTimer;
	public UILabel txtAvgWait;

	private double _timeLeft = 0;
	private int _timeLeftInSec = 0;

	public UIGrid	avatarGrid;

	private int numPlayers = 0;

	public GameObject button;

	public void Init(int averageWaitTime, int _numPlayers, bool _showButton)
	{
		numPlayers = _numPlayers;

		resetContent();

		txtAvgWait.text = SecondsToTime(averageWaitTime);

		NGUITools.SetActive (this.button, _showButton);

	}

	private void resetContent()
	{
		avatar1.ShowWaiting ();
		avatar2.ShowWaiting ();
		avatar3.ShowWaiting ();
		avatar4.ShowWaiting ();
		avatar5.ShowWaiting ();
		// Two seats hide slots three to five, three seats hide four and five, and any other count
		// shows all five.
		if (numPlayers == 2) {
			NGUITools.SetActive (avatar3.gameObject, false);
			NGUITools.SetActive (avatar4.gameObject, false);
			NGUITools.SetActive (avatar5.gameObject, false);
		} else if (numPlayers == 3) {
			NGUITools.SetActive (avatar3.gameObject, true);
			NGUITools.SetActive (avatar4.gameObject, false);
			NGUITools.SetActive (avatar5.gameObject, false);
		} else {
			NGUITools.SetActive (avatar3.gameObject, true);
			NGUITools.SetActive (avatar4.gameObject, true);
			NGUITools.SetActive (avatar5.gameObject, true);
		}

		avatarGrid.Reposition ();
	}
    
	void Update()
	{
		// Unscaled time keeps the counter running when the time scale changes; the value shown and
		// published is whole seconds.
		_timeLeft += Time.unscaledDeltaTime;
		_timeLeftInSec = Mathf.FloorToInt((float)_timeLeft);

        txtWaitTimer.text = SecondsToTime(_timeLeftInSec);

        Singleton<PokerGamesController>.Instance.timeWaiting = _timeLeftInSec;
	}
	
	/// <summary>
	/// Returns minutes and zero-padded seconds, with minutes wrapped at 60; 125 seconds gives 2:05.
	/// </summary>
	public string SecondsToTime(int time)
	{
		int hours = Mathf.FloorToInt(time / 3600f);
		string hour = hours >= 10 ? string.Empty + hours : "0" + hours;
		
		int minutes = Mathf.FloorToInt(time / 60f);
		minutes = minutes % 60;
		
		int seconds = time % 60;
		string sec = seconds >= 10 ? string.Empty + seconds : "0" + seconds;
		
		return minutes + ":" +  sec;
	}

	public void PlayerLeft(int index) {
		WaitingAvatarComponent avatar = getAvatar(index);
		if( avatar != null) {
			avatar.ShowWaiting();
		}
	}

	public void PlayerJoined(int userId,  int index, string playerName, int hatId, string avatarUrl) {
		WaitingAvatarComponent avatar =  getAvatar (index);
		avatar.PlayerJoined (userId, playerName, hatId, avatarUrl);
	}

	/// <summary>
	/// Seat indexes 0 to 4 map to the five slots; any other index returns null, which PlayerLeft
	/// ignores.
	/// </summary>
	public WaitingAvatarComponent getAvatar(int index) {
		switch (index) {
		case 0:
			return avatar1;
		case 1:
			return avatar2;
		case 2:
			return avatar3;
		case 3:
			return avatar4;
		case 4:
			return avatar5;
		default:
			break;
		}
		return null;
	}

	public void LeavePokerGame()
	{
		Singleton<PokerEventHandler>.Instance.GetPokerEvents( transform.root.GetInstanceID()).PlayerAction( PAElementValues.Type.LEAVE_POKER, 0 );
	}

	public void OpenFriendsMenu() {
		// Logs an analytics event before queueing the friends popup.
		Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("OpenBuddyMenu", "OpenBuddyMenu", "SocialEngagement", "WaitingForPlayers");
		Singleton<PopupManager>.Instance.AddToQueue("FriendsMenu");
	}
}
