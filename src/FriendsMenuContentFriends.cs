/*
 * Friends tab content that loads the buddy list asynchronously and rebuilds a pooled grid of
 * BuddyInfoComponent rows. UpdateContent hides the rows, starts the loader and asks
 * BuddyController for an update. OnFriendsListUpdated, or a deleted-friend reply, then runs
 * continueUpdate, which binds one row per friend, repositions the grid and raises the base
 * refresh. The scroll view is reset on the next LateUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.norvira.gop_tt.communications.api;

public class FriendsMenuContentFriends : FriendsMenuContent
{
        public GameObject FriendListObject;
        public GameObject FriendListObjectEmpty;
        public UIScrollView ScrollView;
        public UIGrid Grid;
        public Transform HolderInactive;
        public UILabel FriendCodeLabel;

        /// <summary>
        /// Pool of rows. Inactive rows are reused by getFriendObject; this class destroys none.
        /// </summary>
        private List<GameObject> mFriendObjects = new List<GameObject> ();
		private BuddyData mFriendsData;

		private bool mUpdateScrollbar;
		private bool mPrivateGameMode;

		public override void Awake ()
		{
				base.Awake ();
				ExternalCommunicator.Instance.userService.OnDeleteFriend += OnDeletedFriend;
				BuddyController.Instance.OnFriendsListUpdated += continueUpdate;
		}

		private void Start ()
		{
				string friendsCodeString = Localization.Get ("buddylist_friendcode");
				friendsCodeString = friendsCodeString.Replace ("*", UserGameInfo.Instance.referrerKey);
				FriendCodeLabel.text = friendsCodeString;
		}
		
		/// <summary>
		/// The private mode is stored here because the list only arrives later, in continueUpdate.
		/// </summary>
		public override void UpdateContent (bool _privateGameMode = false)
		{
				reset ();
				mPrivateGameMode = _privateGameMode;
		
				ToggleLoader (true);
				BuddyController.Instance.UpdateBuddyList ();
		}

		private void continueUpdate ()
		{
				reset ();
				ToggleLoader (false);
				mFriendsData = BuddyController.Instance.GetBuddyList ();

				for (int i = 0; i < mFriendsData.friendsList.Count; i++) {
						GameObject friendObject = getFriendObject ();

						friendObject.GetComponent<BuddyInfoComponent> ().UpdateInfo (mFriendsData.friendsList [i], mPrivateGameMode);
						// Rows are named from their index, and the grid below sorts them by name.
						friendObject.GetComponent<BuddyInfoComponent> ().name = UITools.GetOrderId (i) + " - Friend";
						NGUITools.SetActive (friendObject, true);
				}

				if (YConfig.Instance.Config.buildPlatform != "steam" && FriendListObjectEmpty != null) {//do not let show atach gameobeject
						bool _disableFBButtons = YConfig.Instance.Config.disableFacebookButtons;
						bool _isFBConnected = ConnectProviderController.Instance.IsProviderProviderConnected ("facebook");
						// The extra entry is named with the index after the last friend. It shows
						// only when Facebook buttons are enabled and Facebook is connected.
						FriendListObjectEmpty.name = UITools.GetOrderId (mFriendsData.friendsList.Count) + " - Friend";
						NGUITools.SetActive (FriendListObjectEmpty.gameObject, !_disableFBButtons && _isFBConnected);
				}

				Grid.sorting = UIGrid.Sorting.Alphabetic;
				Grid.Reposition ();
				mUpdateScrollbar = true;
		
				base.UpdateContent (mPrivateGameMode);
		}

		private void LateUpdate ()
		{
				// The flag makes the scroll view reset run once, on the LateUpdate after a
				// rebuild.
				if (mUpdateScrollbar) {
						mUpdateScrollbar = false;
						ScrollView.ResetPosition ();
						ScrollView.UpdateScrollbars (true);
				}

		}

		private void reset ()
		{
				for (int i = 0; i < mFriendObjects.Count; i++) {
						mFriendObjects [i].transform.parent = HolderInactive;
						NGUITools.SetActive (mFriendObjects [i], false);
				}
				NGUITools.SetActive (FriendListObjectEmpty.gameObject, false);
		}

		/// <summary>
		/// Returns the first inactive pooled row, moved back under the grid. If none is inactive,
		/// it adds a new child of the grid from FriendListObject.
		/// </summary>
		private GameObject getFriendObject ()
		{
				int i;
				for (i = 0; i < mFriendObjects.Count; i++) {
						if (!NGUITools.GetActive (mFriendObjects [i])) {
								mFriendObjects [i].transform.parent = Grid.transform;
								return mFriendObjects [i];
						}
				}

				GameObject go = NGUITools.AddChild (Grid.gameObject, FriendListObject);
				mFriendObjects.Add (go);
				return go;
		}

		private void OnDeletedFriend (JSONObject _obj)
		{
				continueUpdate ();
		}

		private void OnDestroy ()
		{
				if (ExternalCommunicator.HasInstance ()) {
						ExternalCommunicator.Instance.userService.OnDeleteFriend -= OnDeletedFriend;
				}
				if (BuddyController.HasInstance ()) {
						BuddyController.Instance.OnFriendsListUpdated -= continueUpdate;
				}
		}

}
