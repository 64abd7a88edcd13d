/*
 * Popup with a friends tab and a referrals tab, each paired with a FriendsMenuContent through
 * matching ids. CustomStart chooses the opening tab from an optional argument array. TabPressed
 * toggles the tabs and their contents, then setButtons rebuilds the action buttons for the active
 * tab. Tab counters refresh through BuddyController.OnContentRefresh, which a content raises after
 * updating. Close clears the active tab so that the next open selects a tab again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendsMenu : PopupBase
{
		/// <summary>
		/// Possible values of the first element of the CustomStart argument array.
		/// </summary>
		public const string OPEN_AS_FRIENDS = "open_friends";
		public const string OPEN_AS_REFERRAL = "open_referral";

		/// <summary>
		/// These ids must match the TabId and ContentId values set on the tabs and contents.
		/// </summary>
		private const int TAB_FRIENDS = 1;
		private const int TAB_REFERRALS = 2;
	
		//Buttons
		public GameObject ButtonReferred;
		public GameObject ButtonInviteRef;
		public GameObject ButtonConnectFB;
		public GameObject ButtonInviteFB;
		public GameObject ButtonAddFriends;
		public UIGrid ButtonGrid;
		public GameObject InactiveHolder;


		//tabs and content
		public List<FriendsMenuTab> TabsList;
		public List<FriendsMenuContent> ContentList;
	
		/// <summary>
		/// 0 means no tab is selected. TabPressed ignores a press on the current tab, so Close
		/// resets this to 0 to let the next CustomStart select a tab.
		/// </summary>
		private int mActiveTabId;
		/// <summary>
		/// Badge counts passed in at opening. OnContentRefresh shows them, and tab switches made
		/// while the menu is open clear them.
		/// </summary>
		private int mRefCounter;

		private int mFriendCounter;

		private bool mIsOpen;
	
		/// <summary>
		/// Fills every tab's counter before subscribing. A tab whose id is neither 1 nor 2 gets no
		/// counter.
		/// </summary>
		void Awake ()
		{
				for (int i = 0; i < TabsList.Count; i++) {
						TabsList [i].Init ();
						OnContentRefresh (TabsList [i].TabId);
				}
				BuddyController.Instance.OnCloseDialogue += ClosePressed;
				BuddyController.Instance.OnContentRefresh += OnContentRefresh;

		}
	
		/// <summary>
		/// Expected layout: data[0] is the mode string and data[1] the private-game flag, which
		/// must be present for the friends mode. data[2] and data[3] are optional friend and
		/// referral badges. Example: {"open_friends", false, 3} sets the friend badge to 3, keeps
		/// the referral badge and opens the friends tab.
		/// </summary>
		override public void CustomStart (object _object = null)
		{
				if (_object != null) {
						object[] data = (object[])_object;
				
						switch ((string)data [0]) {
						case OPEN_AS_FRIENDS:
								if (data.Length > 2) {
										mFriendCounter = (int)data [2];
								}
								if (data.Length > 3) {
										mRefCounter = (int)data [3];
								}
								TabPressed (TAB_FRIENDS, (bool)data [1]);
								break;
						case OPEN_AS_REFERRAL:
								TabPressed (TAB_REFERRALS);
								break;
						default:
								TabPressed (TAB_FRIENDS);
								break;
						}
				} else {
						TabPressed (TAB_FRIENDS);
				}
				// Set after the first TabPressed, so the badges passed in survive the opening tab
				// switch and only later switches clear them.
				mIsOpen = true;

		}
	
		/// <summary>
		/// The counter shows the list size and the icon shows the stored badge. The tab is used
		/// only for ids 1 and 2, so a null result for other ids is never used.
		/// </summary>
		private void OnContentRefresh (int _contentId)
		{
				FriendsMenuTab tab = getFriendsMenuTab (_contentId);
				switch (_contentId) {
				case TAB_FRIENDS:
						tab.SetCounter (BuddyController.Instance.GetBuddyList ().friendsList.Count);
						tab.SetCounterIcon(mFriendCounter);
						break;
				
				case TAB_REFERRALS:
						tab.SetCounter (ReferralController.Instance.GetReferralCount ());
						tab.SetCounterIcon(mRefCounter);
						break;
				}
		}
	
		public void TabPressed (int _tabId, bool _privateGameMode = false)
		{
				if (mActiveTabId == _tabId) {
						return;
				}
				mActiveTabId = _tabId;

				for (int i = 0; i < TabsList.Count; i++) {
						// Once the menu is open, any tab switch clears both badges.
						if (mIsOpen) {
								mFriendCounter = 0;
								mRefCounter = 0;
								TabsList [i].SetCounterIcon (0);
						}

						if (TabsList [i].TabId == mActiveTabId) {
								TabsList [i].Toggle (true);
						} else {
								TabsList [i].Toggle (false);
						}
				}
		
				// Showing a content runs its UpdateContent, which for the friends content starts a
				// list reload.
				for (int j = 0; j < ContentList.Count; j++) {
						if (ContentList [j].ContentId == mActiveTabId) {
								ContentList [j].Toggle (true, _privateGameMode);
						} else {
								ContentList [j].Toggle (false);
						}
				}

				setButtons ();
		}
	
		//Refer Friends, Invite Friend, Connect To Facebook, Invite Facebook Friends

		private void setButtons ()
		{
				bool _disableFBButtons = YConfig.Instance.Config.disableFacebookButtons;
				bool _isFBConnected = ConnectProviderController.Instance.IsProviderProviderConnected ("facebook");
				bool _referAvailable = ReferralController.Instance.IsReferAvailable ();

				resetButtons ();
				// On the friends tab, connect shows when Facebook is not connected and invite
				// shows when it is; both are hidden if config disables Facebook buttons, and add
				// friends always shows. On the referrals tab, referred shows only when a referral
				// is available.
				switch (mActiveTabId) {
				case TAB_FRIENDS:
						toggleButton (ButtonConnectFB, !_disableFBButtons && !_isFBConnected);
						toggleButton (ButtonInviteFB, !_disableFBButtons && _isFBConnected);
						toggleButton (ButtonAddFriends, true);
						break;
				
				case TAB_REFERRALS:
						toggleButton (ButtonReferred, _referAvailable);
						toggleButton (ButtonInviteRef, true);
						break;
				}
				// The grid is toggled off and on, then repositioned, to lay out the buttons after
				// they were reparented.
				NGUITools.SetActive (ButtonGrid.gameObject, false);
				NGUITools.SetActive (ButtonGrid.gameObject, true);
				ButtonGrid.Reposition ();
		}
	
		/// <summary>
		/// Shown buttons move under the grid and hidden ones under InactiveHolder, so the grid lays
		/// out only the visible buttons.
		/// </summary>
		private void toggleButton (GameObject _button, bool _toggle)
		{
				NGUITools.SetActive (_button, _toggle);
				if (_toggle) {
						_button.transform.parent = ButtonGrid.transform;
				} else {
						_button.transform.parent = InactiveHolder.transform;
				}
		}
	
		private void resetButtons ()
		{
				toggleButton (ButtonReferred, false);
				toggleButton (ButtonInviteRef, false);
				toggleButton (ButtonConnectFB, false);
				toggleButton (ButtonInviteFB, false);
		}

		public void ReferPressed ()
		{
				PopupManager.Instance.AddToQueue ("ReferFriendMenu");
				Close ();
		}
	
		public void InviteRefPressed ()
		{
				PopupManager.Instance.AddToQueue ("ReferralMenu");	
				Close ();
		}
	
		/// <summary>
		/// Falls back to connecting when Facebook is not yet connected.
		/// </summary>
		public void InviteFbPressed ()
		{
				if (ConnectProviderController.Instance.IsProviderProviderConnected ("facebook")) {
						SocialManager.Instance.OpenFriendsSelector ();
				} else {
						ConnecFbtPressed ();
				}
		}
	
		public void AddFriendPressed ()
		{
				PopupManager.Instance.AddToQueue ("AddFriendPopup");
		}
	
		public void ConnecFbtPressed ()
		{
				AnalyticsHandler.Instance.DeltaUIEvent ("ConnectToFacebook", "ConnectToFacebook", "SocialEngagement", "FriendsMenu");
				ConnectAccountController.Instance.ConnectFacebook ();
		}
	
		public void ClosePressed ()
		{
				Close ();
		}
	
		/// <summary>
		/// Clears the tab state before the base close, so reopening runs TabPressed in full.
		/// </summary>
		public override void Close (bool _checkForNextPopup = true, bool _forceClosed = false)
		{
				mActiveTabId = 0;
				mIsOpen = false;
	
				base.Close (_checkForNextPopup, _forceClosed);
		}
	
		private FriendsMenuTab getFriendsMenuTab (int _contentId)
		{
				for (int i = 0; i < TabsList.Count; i++) {
						if (TabsList [i].TabId == _contentId) {
								return TabsList [i];
						}
				}
    
				return null;
		}
	
		private void OnDestroy ()
		{
				if (BuddyController.HasInstance ()) {
						BuddyController.Instance.OnCloseDialogue -= ClosePressed;
						BuddyController.Instance.OnContentRefresh -= OnContentRefresh;
						
				}
		}
}
