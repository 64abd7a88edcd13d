/*
 * Fills one friend row in a buddy list from a UserData record and routes the row's buttons to the
 * buddy, shop, gift and table controllers. UpdateInfo is the entry point: it stores the record,
 * runs setupGift for the gift button, then runs SetInfo for labels, avatar, status badge and the
 * three table buttons. The press handlers read the stored userData and itemData, so UpdateInfo
 * must run before any of them. Awake subscribes to BuddyController's game-invite event and
 * OnDestroy removes that subscription. GiftSended updates both this row and the shared daily gift
 * total.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.norvira.gop_tt.client.poker;
using com.norvira.gop_tt.communications;
using com.norvira.gop_tt.communications.api;
using com.norvira.unity.assets;

public class BuddyInfoComponent : MonoBehaviour
{
		public UILabel NameLabel;
		public UILabel LevelLabel;
		public UILabel ChipsLabel;
		public UISprite statusSprite;
		public Transform GiftButton;
		public Transform CallToTableButton;
		public Transform JoinTableButton;
		public Transform JoinFriendsTableButton;
		public Transform PlaceHolderImage;
		public UITexture Picture;
		public UISprite DeleteIcon;
		public GameObject DeleteButton;
		public GameObject GiftIcon;
		public GameObject GiftSentIcon;
		/// <summary>
		/// Finished on every UpdateInfo and started by DeleteFriend. A row therefore shows loading
		/// from a delete request until the list is rebound after the delete reply.
		/// </summary>
		private LoadingIndicator mLoadingIndicator;
		private UISprite giftBg;
		/// <summary>
		/// The record this row shows. It is replaced on each UpdateInfo and written by GiftSended,
		/// which sets freeGiftSent to 1.
		/// </summary>
		private UserData userData;
		/// <summary>
		/// The gift item for the friend's level. It is set only when setupGift finds a gift for
		/// that level, and GiftPressed reads it.
		/// </summary>
		private ItemData itemData;

		/// <summary>
		/// Tint for the gift background once a gift is sent; giftColor is the tint before that.
		/// </summary>
		private Color32 giftSentColor = new Color32 (173, 160, 167, 255);
		private Color32 giftColor = new Color32 (165, 176, 56, 255);

		private bool isFacebookUser;
		private bool isFacebookFriend;
		private bool isInviteSent;
		/// <summary>
		/// Mirrors userData.freeGiftSent == 1. GiftPressed uses it to refuse a second gift.
		/// </summary>
		private bool isGiftSent;
		private bool freeGift;
		private bool mIsPrivateGame;
	
		/// <summary>
		/// Unix seconds of the last invite-flag reset. UpdateInfo clears isInviteSent once more
		/// than 30 seconds have passed since then.
		/// </summary>
		private double timeStamp;
		public GameObject status_shark;
        public GameObject status_highroller;
        public GameObject status_vip;
        public GameObject status_vipplus;
        public GameObject status_elite;

        /// <summary>
        /// The gift button's original width, read in Awake. setupGift restores it after collapsing
        /// the button to zero width.
        /// </summary>
        private int mGiftButtonWidth;
	
		/// <summary>
		/// Caches the gift background sprite and the original width before setupGift can change
		/// them. GiftButton needs a child named "Sprite - Background" for the lookup to find the
		/// sprite.
		/// </summary>
		void Awake ()
		{	
				giftBg = GiftButton.FindChild ("Sprite - Background").GetComponent<UISprite> ();

				timeStamp = TimeManager.Instance.getUnixTimeSeconds ();
				mGiftButtonWidth = GiftButton.GetComponent<UIWidget> ().width;

				mLoadingIndicator = GetComponent<LoadingIndicator> ();
				// Each row subscribes separately; OnDestroy unsubscribes so the controller stops
				// calling destroyed rows.
				BuddyController.Instance.OnRequestGameInvite += onRequestGameInvite;
		}
		
		/// <summary>
		/// Rebinds the row to a new record. The gift and delete buttons start hidden, and setupGift
		/// and SetInfo show them again only when their conditions hold. _privateGame hides the gift
		/// button and, for friends who are not Facebook friends, also the delete button.
		/// </summary>
		public void UpdateInfo (UserData _bd, bool _privateGame = false)
		{
				userData = _bd;	
				mIsPrivateGame = _privateGame;
			
				mLoadingIndicator.FinishLoading ();
			
				NGUITools.SetActive (GiftButton.gameObject, false);
				NGUITools.SetActive (DeleteButton.gameObject, false);

				isFacebookUser = false;
				// A Facebook id counts only when it is non-null, non-empty and not "0".
				// isFacebookUser gates the Facebook invite in CallToTablePressed.
				if (userData.facebookId != null && userData.facebookId != string.Empty && userData.facebookId != "0") {
						isFacebookUser = true;
				}
				// A friendRelation of "fb" shows a Facebook icon in place of the delete icon and
				// makes DeleteFriendPressed return without doing anything.
				isFacebookFriend = userData.friendRelation == "fb" ? true : false;

				setupGift ();

				// The placeholder starts visible. SetInfo hides it only on the hat-image path and
				// leaves it unchanged when an avatar URL is set.
				NGUITools.SetActive (PlaceHolderImage.gameObject, true);

				// Example: with timeStamp 1000 and now 1031, 1031 > 1030, so isInviteSent clears
				// and timeStamp becomes 1031. At exactly 1030 nothing changes.
				if ((TimeManager.Instance.getUnixTimeSeconds () > timeStamp + (30))) {
						isInviteSent = false;
						timeStamp = TimeManager.Instance.getUnixTimeSeconds ();
				}

				SetInfo (userData.hatId);
		}

		private bool checkIfFacebookFriend (string _facebookId)
		{
				for (int i = 0; i < UserGameInfo.Instance.facebookFriendIds.Count; i++) {
						if (UserGameInfo.Instance.facebookFriendIds [i] == _facebookId) {
								return true;
						}
				}

				return false;
		}

		/// <summary>
		/// With no gift entry for the friend's level, or in private mode, the button keeps the
		/// inactive state UpdateInfo gave it and its width is also set to zero.
		/// </summary>
		private void setupGift ()
		{
				if (!UserGameInfo.Instance.giftPerLevel.ContainsKey (userData.level) || mIsPrivateGame) {
						GiftButton.GetComponent<UIWidget> ().width = 0;
						return;
				}
				GiftButton.GetComponent<UIWidget> ().width = mGiftButtonWidth;
				NGUITools.SetActive (GiftButton.gameObject, true);

				// giftPerLevel maps a level to an item id, which ShopController resolves; freeGift
				// is taken from that item.
				itemData = ShopController.Instance.GetItem (UserGameInfo.Instance.giftPerLevel [userData.level]);
				freeGift = itemData.isFreeGift;

				// A freeGiftSent of 1 means a gift already went out. Any other value shows the
				// sendable state.
				isGiftSent = userData.freeGiftSent == 1 ? true : false;
				if (isGiftSent == false) {
						giftBg.color = giftColor;

						NGUITools.SetActive (GiftIcon, true);
						NGUITools.SetActive (GiftSentIcon, false);
				} else {
						giftBg.color = giftSentColor;

						NGUITools.SetActive (GiftIcon, false);
						NGUITools.SetActive (GiftSentIcon, true);
				}	

		}

	
		/// <summary>
		/// Reads isFacebookFriend and mIsPrivateGame, which UpdateInfo sets before calling this
		/// method.
		/// </summary>
		private void SetInfo (int hatId = -1)
		{
				bool online = userData.online;
				bool game = userData.inGame;
				bool privateGame = userData.inPrivateGame;
		
				NameLabel.text = userData.nickName;
				LevelLabel.text = userData.level.ToString ();
				ChipsLabel.text = UITools.StringFormatCurrency (userData.chips);
		
				//Load picture
				string externalPictureUrl = userData.avatar;
				// The loader uses this key for caching. The callback compares it with a key
				// rebuilt from the current userData to detect that the row was rebound.
				string lookupKeyName = "avatar_" + userData.userId;
		
				if (externalPictureUrl != string.Empty) {
						// Cleared first so a reused row does not keep the previous friend's
						// picture while the new one loads.
						Picture.mainTexture = null;
						ExternalImageLoader.Instance.LoadImageFromWWWOrCache (externalPictureUrl.Replace ("\\", string.Empty), delegate(Texture tex) {
								// Unity's overloaded == returns true for a destroyed component, so
								// a callback that arrives after the row is destroyed stops here.
								if (this == null) {
										return;
								}

								// FriendsMenuContentFriends pools and rebinds rows. If this row
								// now shows another user, the keys differ and the texture is
								// dropped. Example: a load started for user 7 after the row was
								// rebound to user 9 compares "avatar_7" with "avatar_9".
								if (lookupKeyName != "avatar_" + userData.userId) {
										return;
								}
						
								// A null texture leaves the picture cleared and the placeholder
								// visible.
								if (tex != null) {
										Picture.mainTexture = tex;
								}
						}, lookupKeyName);
				} else {
						// Without an avatar URL, the hat id selects a shop image id, which is
						// loaded from the hats asset folder; the placeholder is then hidden.
						int imageId = ShopController.Instance.GetImageId (hatId);
						Picture.mainTexture = AssetBundleController.GetAsset<Texture> (imageId.ToString (), new string[] { "ex_assets/Hats/" });
						NGUITools.SetActive (PlaceHolderImage.gameObject, false);
				}

				// Facebook friends get a Facebook icon. Other friends get a close icon, except in
				// private mode, where the button stays hidden.
				if (isFacebookFriend) {
						DeleteIcon.spriteName = "int_facebook_logo";
						NGUITools.SetActive (DeleteButton.gameObject, true);
				} else if (!mIsPrivateGame) {
						DeleteIcon.spriteName = "IF_close";
						NGUITools.SetActive (DeleteButton.gameObject, true);
				}

				// All badges are cleared first so a reused row drops the previous friend's badge;
				// the switch below turns on at most one.
				NGUITools.SetActive(status_shark, false);
                NGUITools.SetActive(status_highroller, false);
                NGUITools.SetActive(status_vip, false);
                NGUITools.SetActive(status_vipplus, false);
                NGUITools.SetActive(status_elite, false);

                bool isElite = userData.isElite;

                // The status name is derived from the friend's chips and elite flag. A name that
                // matches no case below shows no badge.
                string status = PlayerStatusController.Instance.GetPlayerStatus(userData.chips, isElite).statusName;
                if (status != null)
                {
                    switch (status)
                    {
                        case "shark":
                            NGUITools.SetActive(status_shark, true);
                            break;

                        case "highroler":
                            NGUITools.SetActive(status_highroller, true);
                            break;

                        case "vip":
                            NGUITools.SetActive(status_vip, true);
                            break;

                        case "vip_plus":
                            NGUITools.SetActive(status_vipplus, true);
                            break;

                        case "elite":
                            NGUITools.SetActive(status_elite, true);
                            break;

                        default:
                            break;
                    }
                }

		
				ToggleOnlineStatus (online);
			
				ToggleCallToTableButton (false);
				ToggleJoinTableButton (false);
				ToggleJoinFriendsTableButton (false);

				// c is true when the local player is in a poker game; d is true when that game's
				// privacy level is 1.
				bool c = PokerGamesController.Instance.playingPoker ? true : false;

				bool d = (c && UserGameInfo.Instance.CurrentGamePrivacyLevel == 1) ? true : false;

				// In a game whose privacy level is not 1: a friend already at one of the local
				// games gets no button. An online friend who is not in a game gets call, a friend
				// in a public game gets join, and a friend in a private game gets join-friends.
				// Any other case, such as an offline friend, gets call.
				if (c && d == false) {
						if (CheckFriendInSameGame ()) {
								//do nothing in this case
						} else if (online && !game) {
								ToggleCallToTableButton (true);
						} else if (online && game == true && !privateGame) {
								ToggleJoinTableButton (true);
						} else if (online && game == true && privateGame == true) {
								ToggleJoinFriendsTableButton (true);
						} else {
								ToggleCallToTableButton (true);
						}
				} else if (c && d) {
						// With privacy level 1, a friend in a public game gets call instead of
						// join; the other cases match the branch above.
						if (CheckFriendInSameGame ()) {
				
						} else if (online && !game) {
								ToggleCallToTableButton (true);
						} else if (online && game == true && !privateGame) {
								ToggleCallToTableButton (true);
						} else if (online && game == true && privateGame == true) {
								ToggleJoinFriendsTableButton (true);
						} else {
								ToggleCallToTableButton (true);
						}
			
			
				} else if (online && game == true && !privateGame) {
						// Outside a game no call button shows. An online friend gets join for a
						// public game or join-friends for a private one.
						ToggleJoinTableButton (true);
				} else if (online) {
			
						if (game) {
								if (privateGame) {
										ToggleJoinFriendsTableButton (true);
								}
						}
				
			
				}

				// A heads-up challenge hides the call button whatever the branches above chose.
				if (PokerGamesController.Instance.IsHeadUpChallenge ()) {
						ToggleCallToTableButton (false);
				}
    
		
		}
	
		/// <summary>
		/// Returns true if this friend's id appears among the active users of any poker game the
		/// local player has open.
		/// </summary>
		private bool CheckFriendInSameGame ()
		{
				foreach (KeyValuePair<int, PokerController> game in PokerGamesController.Instance.pokerGames) {
						foreach (KeyValuePair<int, int> user in game.Value.ActiveUsers) {
								if (user.Value == userData.userId) {
										return true;
								}
						}
				}
				return false;
		}
	
		private void OnImageLoadedComplete (Texture2D t, string fbId)
		{
				if (fbId == userData.facebookId) {
						Picture.mainTexture = t;
				}	
		}

		//button visibility toggles
		private void ToggleCallToTableButton (bool _toggle)
		{
				NGUITools.SetActive (CallToTableButton.gameObject, _toggle);
		}

		private void ToggleJoinTableButton (bool _toggle)
		{
				NGUITools.SetActive (JoinTableButton.gameObject, _toggle);
		}
	
		private void ToggleJoinFriendsTableButton (bool _toggle)
		{
		
				NGUITools.SetActive (JoinFriendsTableButton.gameObject, _toggle);
		}
		
		private void ToggleOnlineStatus (bool _toggle)
		{
				if (_toggle) {
						statusSprite.spriteName = "Online_icon";
				} else {
						statusSprite.spriteName = "Offline_icon";
				}
		}
	
		public void OpenProfile ()
		{
				TopBarController.Instance.OpenProfilePopup (userData.userId);
		}
	
		/// <summary>
		/// The shared daily limit is checked before the per-friend flag, so at the limit the limit
		/// popup shows even for a friend who already got a gift. Example: with TotalGiftsSent 5 and
		/// MaxDailyFreeGifts 5, the popup shows and nothing is sent.
		/// </summary>
		public void GiftPressed ()
		{				
				if (UserGameInfo.Instance.TotalGiftsSent >= UserGameInfo.Instance.MaxDailyFreeGifts) {					
						DialogueSettings settings = new DialogueSettings ();
						settings.titleText = Localization.Get ("gift_gifts");
						settings.messageText = Localization.Get ("gift_limitreached");
						settings.messageText2 = Localization.Get ("gift_tryagain");
					
						settings.headerColor = UITools.COLOR_BACKGROUND_ORANGE;
						settings.hasCloseButton = true;
						settings.buttonText = Localization.Get ("gift_ok");
					
						TopBarController.Instance.OpenDefaultPopup (settings);
				} else if (isGiftSent == true) {					
						DialogueSettings settings = new DialogueSettings ();
						settings.titleText = Localization.Get ("gift_gifts");
						settings.messageText = Localization.Get ("gift_onceperday");
						settings.messageText2 = Localization.Get ("gift_tryagain");
					
						settings.headerColor = UITools.COLOR_BACKGROUND_ORANGE;
						settings.hasCloseButton = true;
						settings.buttonText = Localization.Get ("gift_ok");
					
						TopBarController.Instance.OpenDefaultPopup (settings);
				} else {				
						// After sending, an analytics event is logged for "chips" or "gold" items;
						// other currency types log nothing.
						ExternalCommunicator.Instance.notificationService.SendGift (userData.userId, itemData.itemId, freeGift);
						
						//Analytics Event
						switch (itemData.currencyType) {
						case "chips":
								AnalyticsHandler.Instance.DeltaGiftingEvent ("SEND_GIFT", "GRIND", itemData.amount, "chips");
								break;
						case "gold":
								AnalyticsHandler.Instance.DeltaGiftingEvent ("SEND_GIFT", "PREMIUM_GRIND", itemData.amount, "gold");
								break;
						}
						
						// Runs right after SendGift returns. It marks the row as sent and counts
						// the gift toward the daily limit.
						GiftSended ();
				}
		}
	
		/// <summary>
		/// CurrentGameId is parsed with int.Parse, which throws if the id is not an integer. The
		/// call button is hidden after one press.
		/// </summary>
		public void CallToTablePressed ()
		{
				isInviteSent = true;

				BuddyController.Instance.CallToTable (userData.userId, int.Parse (PokerGamesController.Instance.CurrentGameId));
				ToggleCallToTableButton (false);
		
				//Send facebook invite if user is offline
				if ((YConfig.Instance.Config.buildPlatform != "standalone") && (userData.onlineStatus == "offline") && isFacebookUser && ConnectProviderController.Instance.IsProviderProviderConnected ("facebook")) {
						// Sent only on non-standalone builds, for an offline friend with a valid
						// Facebook id, and only while the Facebook provider is connected.
						List<string> IdList = new List<string> ();
						IdList.Add (userData.facebookId);
						SocialManager.Instance.SendInviteToFriends (IdList);
				}
		}
	
		public void JoinTablePressed ()
		{
				// After requesting the friend's game, the dialogue is closed through
				// OnCloseDialogue, which FriendsMenu maps to ClosePressed.
				BuddyController.Instance.GetFriendsGame (userData.userId);
				if (BuddyController.Instance.OnCloseDialogue != null) {
						BuddyController.Instance.OnCloseDialogue ();
				}
			
				AnalyticsHandler.Instance.DeltaUIEvent ("JoinGame", "JoinGameClicked", "social", "buddyMenu");
		
		}
	
		public void JoinFriendsTablePressed ()
		{
				PopupManager.Instance.AddToQueue ("RequestTablePopup", userData.userId);
				AnalyticsHandler.Instance.DeltaPrivateGameActionEvent ("showPopupRequestPrivateTableInvite");
		}
	
		/// <summary>
		/// The "*" in the localized message is replaced with the nickname. Confirming the popup
		/// runs DeleteFriend.
		/// </summary>
		public void DeleteFriendPressed ()
		{
				if (isFacebookFriend) {
						return;
				}
			
				DialogueSettings settings = new DialogueSettings ();
				settings.titleText = Localization.Get ("buddylist_deletefriend");
				string message = Localization.Get ("buddylist_deletemessage");
				message = message.Replace ("*", userData.nickName);
				settings.messageText = message;
				settings.messageText2 = Localization.Get ("buddylist_deletesubmessage");
				settings.headerColor = UITools.COLOR_BACKGROUND_ORANGE;
				settings.hasCloseButton = true;
				settings.callback = DeleteFriend;
				settings.buttonText = Localization.Get ("buddylist_yes");
			
				TopBarController.Instance.OpenDefaultPopup (settings);
		}
	
		/// <summary>
		/// Every row subscribes to this event, so one game-invite request hides the join-friends
		/// button in every row.
		/// </summary>
		private void onRequestGameInvite ()
		{
				ToggleJoinFriendsTableButton (false);
		}
	
		/// <summary>
		/// Removes the friend locally and through the user service. The id returned by the service
		/// starts this row's loader, which UpdateInfo finishes when OnDeleteFriend rebuilds the
		/// list.
		/// </summary>
		private void DeleteFriend ()
		{
				BuddyController.Instance.RemoveFriend (userData.userId);
				int properUserId = ExternalCommunicator.Instance.userService.DeleteFriend (userData.userId);
				mLoadingIndicator.StartLoading (properUserId);
		}
	
		/// <summary>
		/// Also increments the daily total; called only after GiftPressed sends a gift.
		/// </summary>
		private void GiftSended ()
		{
				isGiftSent = true;
				giftBg.color = giftSentColor;
				userData.freeGiftSent = 1;
				UserGameInfo.Instance.TotalGiftsSent++;

				NGUITools.SetActive (GiftIcon, false);
				NGUITools.SetActive (GiftSentIcon, true);
				
				BuddyController.Instance.GiftSent ();
		}
		
		private void OnDestroy ()
		{
				// Unsubscribes only while the controller still exists.
				if (BuddyController.HasInstance ()) {
						BuddyController.Instance.OnRequestGameInvite -= onRequestGameInvite;
				}
		}
	
}
