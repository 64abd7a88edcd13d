/*
 * A pop-up menu of actions on another player, opened at a world position for a given user id and
 * nickname. OpenMenu scales the four buttons in from zero, shows the friend button only when the
 * profile controller allows adding that user, and shows the mute icon that matches the current
 * mute state. Any press elsewhere closes it. The action methods all use the stored userId (and
 * nickname for reports) to open the profile, queue a report popup, toggle muting with an analytics
 * event, or send a friend request.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class PlayerContextMenu : MonoBehaviour {
	public UILabel txtReportLabel;
	public UILabel txtFriendLabel;
	public UILabel txtProfileLabel;
	public UILabel txtMuteLabel;
	public GameObject muteActive;
	public GameObject muteInactive;
	public GameObject reportBtn;
	public GameObject friendBtn;
	public GameObject muteBtn;
	public GameObject profileBtn;
	private int userId;
	private string nickName;

	// Use this for initialization
	void Awake () {
		// The static press listener is added before the object is deactivated, so it keeps closing
		// the menu while hidden and is removed only in OnDestroy.
		UICamera.onPress += OnAnyPress;
		NGUITools.SetActive(this.gameObject, false);
	}
	
	void OnDestroy () {
		UICamera.onPress -= OnAnyPress;
	}
	
	public void OpenMenu( int _userId, string _nickName, Vector2 _position ) {
		// Reset hides both mute icons; exactly one is turned back on further down.
		Reset();
		
		nickName = _nickName;
		userId = _userId;
		
		HOTween.From(reportBtn.transform, 0.4f, "localScale", Vector3.zero, false, EaseType.EaseOutBack, 0f);
		HOTween.From(friendBtn.transform, 0.4f, "localScale", Vector3.zero, false, EaseType.EaseOutBack, 0f);
		HOTween.From(muteBtn.transform, 0.4f, "localScale", Vector3.zero, false, EaseType.EaseOutBack, 0f);
		HOTween.From(profileBtn.transform, 0.4f, "localScale", Vector3.zero, false, EaseType.EaseOutBack, 0f);
		
		NGUITools.SetActive( this.gameObject, true );
		transform.position = new Vector3( _position.x, _position.y, 0.0f );

		if ( Singleton<ProfileController>.Instance.CheckFriendToAdd(userId) ) {
			NGUITools.SetActive( friendBtn.gameObject, true );
		}
		else {
			NGUITools.SetActive( friendBtn.gameObject, false );
		}
		
		if ( Singleton<UserGameInfo>.Instance.IsPlayerMuted(_userId) ) {
			NGUITools.SetActive(muteActive, false );
			NGUITools.SetActive(muteInactive, true );
		}
		else {
			NGUITools.SetActive(muteActive, true );
			NGUITools.SetActive(muteInactive, false );
		}
	}

	public void OnAnyPress( GameObject g, bool b ) {

		// Substring match on the pressed object's name: anything whose name contains "context"
		// keeps the menu open.
		if ( g.name.IndexOf("context") != -1 )
			return;

		Close();
	}

	private void Close() {
		NGUITools.SetActive( this.gameObject, false );
	}
	
	public void Reset() {
		NGUITools.SetActive(muteActive, false );
		NGUITools.SetActive(muteInactive, false );
	}

	void Update ()
	{

	}

	public void OpenProfile()
	{
		Singleton<TopBarController>.Instance.OpenProfilePopup(userId);
	}

	public void OpenReport()
	{
		Dictionary<string, System.Object> data = new Dictionary<string, System.Object>();
		data["userId"] = userId;
		data["nickName"] = nickName;
		Singleton<PopupManager>.Instance.AddToQueue("ReportPlayer", data);
	}

	public void MuteAction()
	{
		// muteActive shows for unmuted players and muteInactive for muted ones, as in OpenMenu;
		// the icons flip before the mute state itself changes.
		if ( Singleton<UserGameInfo>.Instance.IsPlayerMuted(userId) ) {
			NGUITools.SetActive(muteActive, true );
			NGUITools.SetActive(muteInactive, false );
			Singleton<UserGameInfo>.Instance.UnMutePlayer(userId);

			Singleton<AnalyticsHandler>.Instance.DeltaMutePlayer("disableMute");
		}
		else {
			NGUITools.SetActive(muteActive, false );
			NGUITools.SetActive(muteInactive, true);
			Singleton<UserGameInfo>.Instance.MutePlayer(userId);
			Singleton<AnalyticsHandler>.Instance.DeltaMutePlayer("enableMute");
		}
	}

	public void FriendAction()
	{
		Singleton<ProfileController>.Instance.SendFriendRequest(userId);
		// Hiding the friend button means one opening of the menu sends at most one request through
		// it.
		NGUITools.SetActive(friendBtn.gameObject, false );
	}
}
