/*
 * Shows one player's profile popup. CustomStart takes a boxed int user id. GetProfile clears the
 * view and asks ProfileController for the data, which comes back through the OnRequestSuccess
 * event to HandleInfo. HandleInfo fills labels, avatar, badges, status styling and achievement
 * slots. The userId field it sets is shared by the add-friend check and by the avatar callback,
 * which drops images for a profile no longer shown. SetPlayerStatus also runs on
 * PlayerStatusController events. Each tooltip uses its scale as a busy flag, so showing is blocked
 * until closing resets the resting scale.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProfileView : PopupBase
{
	public GameObject contentHolder;

	// Profile Staus
	public UISprite statusTitleSprite;
	public UISprite statusRay;
	public UISprite statusBorder;
	public UISprite header;
    public UISprite vipPlusheader;
    public UISprite eliteheader;
	public GameObject sparkelsHighroller;
	public GameObject sparkelsVip;
	/// <summary>
	/// Chip label color used on the status chip fields; whiteChipsTxt is the color for the default
	/// field.
	/// </summary>
	public Color32 blackChipsTxt;
    public Color32 whiteChipsTxt;

	// Profile Image
	public UITexture levelImage;
	public UILabel txtLevelValue;
	public UITexture profileImage;
	public UISprite placeholderImage;
	public UITexture hatImage;
	public GameObject reportButton;
	public GameObject addFriendButton;

	// Profile
	public UILabel txtChipsValue;
	public UILabel txtUserName;
	public GameObject editUserNameButton;
	public UIScrollView scrollView;

	// Profile Stats Column 1
	public UILabel txtTotalHandsPlayedValue;
	public UILabel txtBestHandValue;
	public UILabel txtTotalHandsWonValue;
	public UILabel txtBiggestPotWonvalue;
	public UILabel txtSitNGoWonValue;
	public UILabel txtPlayerSinceValue;
	public UILabel txtPokerBuddiesValue;
	public UILabel txtAchievementsCompletedValue;
	public UILabel txtPlayersBustedValue;

	// Profile Stats Column 2
	public UILabel txtBWTotalHandsPlayedValue;
	public UILabel txtBiggestPrizeWonValue;
	public UILabel txtHighestPositionValue;

	public UILabel txtRookieChallengeTotalCompletedValue;
	public UILabel txtRookieChallengeHighestWinsValue;
	public UILabel txtRookieChallengeTotalWinsValue;

	public UILabel txtRoyalChallengeTotalCompletedValue;
	public UILabel txtRoyalChallengeHighestWinsValue;
	public UILabel txtRoyalChallengeTotalWinsValue;

	// Profile Badges
	public UITexture textureHorseShoe;
	public UITexture texturePairOfBoots;
	public UITexture textureBigBull;
	public UITexture textureLuckyClubs;
	public UITexture textureKingsCrown;
	/// <summary>
	/// Its resting scale is 0.8 rather than 1; ShowBadgesTooltip refuses to open while its x scale
	/// is lower.
	/// </summary>
	public GameObject badgesTooltip;
	public GameObject statusTooltip;
	public GameObject achievementTooltip;

	public UILabel achievementTooltipTxt;
	public UITexture badgeTextureLevel0;
	public UITexture badgeTextureLevel1;
	public UITexture badgeTextureLevel2;
	public UITexture badgeTextureLevel3;
	public UITexture badgeTextureLevel4;

	// Trophies
	public TrophiesComponent trophiesComponent;

	// Achievements
	private List<ProfileAchievementComponent> profileAchievementComponents = new List<ProfileAchievementComponent>();
	public UIGrid achievementDisplayGrid;
	public GameObject achievementGameobject;

	public UISprite chipsBackgroundLeft;
	public UISprite chipsBackgroundMiddle;
	public UISprite chipsBackgroundRight;

	// Internal
	private LoadingIndicator mLoadingIndicator;
	private string cachedUrl = string.Empty;
	private bool isMine;
	/// <summary>
	/// Id of the profile on screen, set in HandleInfo; sent with friend requests and compared in
	/// the avatar callback.
	/// </summary>
	private int userId;
	public GameObject HolderContent;

	private JSONObject botStats;


	void Awake()
	{
		// All four handlers are unsubscribed in OnDestroy.
		Singleton<ProfileController>.Instance.OnRequestSuccess += OnRequestSucces;	
		Singleton<ProfileController>.Instance.OnFriendsListUpdated += OnFriendsListUpdated;

		Singleton<PlayerStatusController>.Instance.OnPlayerStatusChanged += SetPlayerStatus;
		Singleton<UserGameInfo>.Instance.OnNameChanged += HandleChangeCharacter;

		// Starting state of profiles status
		statusTitleSprite.spriteName = string.Empty;
		txtChipsValue.color = whiteChipsTxt;
		NGUITools.SetActive(statusTitleSprite.gameObject, false);
		NGUITools.SetActive (statusRay.gameObject, false);
		NGUITools.SetActive(statusBorder.gameObject, false);
		NGUITools.SetActive(sparkelsHighroller.gameObject, false);
		NGUITools.SetActive(sparkelsVip.gameObject, false);

		// Twelve slots are made once, so a profile with more achievements than that shows only the
		// first twelve.
		for (int i = 0; i < 12; i++) {
			GameObject obj =NGUITools.AddChild(achievementDisplayGrid.gameObject, achievementGameobject);
			ProfileAchievementComponent component = obj.GetComponent<ProfileAchievementComponent>();
			// Every slot's click opens the shared achievement tooltip with that slot's text key.
			component.OnClick += ShowAchievementTooltip;
			profileAchievementComponents.Add(component);

		}

		mLoadingIndicator = this.GetComponent<LoadingIndicator>();
	}

	/// <summary>
	/// Restores the base look first: white chip text, status art hidden, standard header and a
	/// 94x276 middle field. This means switching away from a higher status leaves nothing behind;
	/// the matching case then turns on that status's own parts.
	/// </summary>
	public void SetPlayerStatus(PlayerStatusInfo psi, bool higherStatus)
	{
		statusTitleSprite.spriteName = psi.titleAssetName;
		statusTitleSprite.MakePixelPerfect();
		txtChipsValue.color = whiteChipsTxt;
		NGUITools.SetActive(statusTitleSprite.gameObject, false);
		NGUITools.SetActive (statusRay.gameObject, false);
		NGUITools.SetActive(statusBorder.gameObject, false);
		NGUITools.SetActive(sparkelsHighroller.gameObject, false);
		NGUITools.SetActive(sparkelsVip.gameObject, false);
		NGUITools.SetActive (header.gameObject, true);
        NGUITools.SetActive (vipPlusheader.gameObject, false);
        NGUITools.SetActive (eliteheader.gameObject, false);
		chipsBackgroundMiddle.height = 94;
		chipsBackgroundMiddle.width = 276;

		switch (psi.statusName)
		{
		// elite and vip_plus also shrink the middle field to 92 high and swap the standard header
		// for their own.
		case "elite":
			
			statusTitleSprite.transform.localScale = new Vector3(0.55f, 0.55f, 0);
			NGUITools.SetActive (statusRay.gameObject, true);
			NGUITools.SetActive(statusTitleSprite.gameObject, true);
			NGUITools.SetActive (statusBorder.gameObject, true);
			NGUITools.SetActive(sparkelsVip.gameObject, true);
			txtChipsValue.color = blackChipsTxt;
			chipsBackgroundLeft.spriteName = "IF_chipfield_status_elite01";
			chipsBackgroundRight.spriteName = "IF_chipfield_status_elite01";
			chipsBackgroundMiddle.spriteName = "IF_chipfield_status_elite02";
			chipsBackgroundMiddle.height = 92;
			chipsBackgroundMiddle.width = 276;
			NGUITools.SetActive (header.gameObject, false);
			NGUITools.SetActive (eliteheader.gameObject, true);
			break;
		case "vip_plus":
            statusTitleSprite.transform.localScale = new Vector3(0.55f, 0.55f, 0);
			NGUITools.SetActive (statusRay.gameObject, true);
			NGUITools.SetActive(statusTitleSprite.gameObject, true);
			NGUITools.SetActive (statusBorder.gameObject, true);
			NGUITools.SetActive(sparkelsVip.gameObject, true);
			txtChipsValue.color = blackChipsTxt;
			chipsBackgroundLeft.spriteName = "IF_chipfield_status_vipplus01";
			chipsBackgroundRight.spriteName = "IF_chipfield_status_vipplus01";
			chipsBackgroundMiddle.spriteName = "IF_chipfield_status_vipplus02";
			chipsBackgroundMiddle.height = 92;
			chipsBackgroundMiddle.width = 276;
			NGUITools.SetActive (header.gameObject, false);
			NGUITools.SetActive (vipPlusheader.gameObject, true);
			break;
		case "vip":
			statusTitleSprite.transform.localScale = new Vector3(0.58f, 0.58f, 0);
			NGUITools.SetActive (statusRay.gameObject, true);
			NGUITools.SetActive(statusTitleSprite.gameObject, true);
			NGUITools.SetActive (statusBorder.gameObject, true);
			NGUITools.SetActive(sparkelsVip.gameObject, true);
			txtChipsValue.color = blackChipsTxt;
			chipsBackgroundLeft.spriteName = "IF_chipfield_status_vip01";
			chipsBackgroundRight.spriteName = "IF_chipfield_status_vip01";
			chipsBackgroundMiddle.spriteName = "IF_chipfield_status_vip02";
			break;
		// Matches the status name exactly as spelled here; this status gets its own sparkles and
		// no ray.
		case "highroler":
			statusTitleSprite.transform.localScale = new Vector3(0.45f, 0.45f, 0);
			NGUITools.SetActive(statusTitleSprite.gameObject, true);
			NGUITools.SetActive(statusBorder.gameObject, true);
			NGUITools.SetActive(sparkelsHighroller.gameObject, true);
			txtChipsValue.color = blackChipsTxt;
			chipsBackgroundLeft.spriteName = "IF_chipfield_status_highroller01";
			chipsBackgroundRight.spriteName = "IF_chipfield_status_highroller01";
			chipsBackgroundMiddle.spriteName = "IF_chipfield_status_highroller02";
			break;
		// Only the title and border are shown, with no ray or sparkles.
		case "shark":
			statusTitleSprite.transform.localScale = new Vector3(0.5f, 0.5f, 0);
			NGUITools.SetActive(statusTitleSprite.gameObject, true);
			NGUITools.SetActive(statusBorder.gameObject, true);
			txtChipsValue.color = blackChipsTxt;
			chipsBackgroundLeft.spriteName = "IF_chipfield_status_shark01";
			chipsBackgroundRight.spriteName = "IF_chipfield_status_shark01";
			chipsBackgroundMiddle.spriteName = "IF_chipfield_status_shark02";
			
			break;
		// Any other status name clears the chip field sprites, leaving a blank field with white
		// text.
		default:
			chipsBackgroundLeft.spriteName = string.Empty;
			chipsBackgroundRight.spriteName = string.Empty;
			chipsBackgroundMiddle.spriteName = string.Empty;

			break;
		}
	}

	/// <summary>
	/// Ends the loading indicator for that call, then fills the view; the event is not filtered by
	/// call id.
	/// </summary>
	private void OnRequestSucces(int _callId, JSONObject userData)
	{
		mLoadingIndicator.FinishLoading(_callId);
		HandleInfo( userData );
	}
	
	// -------------------------------------------------------------------------
	// Event handling
	// -------------------------------------------------------------------------
	public void OnFriendsListUpdated()
	{
		TryShowingAddFriendButton();
	}
	
	// -------------------------------------------------------------------------
	// Helper Methods
	// -------------------------------------------------------------------------
	private void TryShowingAddFriendButton()
	{
		// Shown only when ProfileController reports the current userId as addable; this is
		// rechecked whenever the friends list changes.
		if (Singleton<ProfileController>.Instance.CheckFriendToAdd(userId))
		{
			addFriendButton.gameObject.SetActive(true);
		}
		else
		{
			addFriendButton.gameObject.SetActive(false);
		}
	}

	// -------------------------------------------------------------------------
	// UI Events
	// -------------------------------------------------------------------------
	public void OnAddFriend()
	{
		// So the add of that specific user is only done once
		addFriendButton.gameObject.SetActive(false);
		Singleton<ProfileController>.Instance.SendFriendRequest(userId);
	}

	// -------------------------------------------------------------------------
	// PopupBase inherited
	// -------------------------------------------------------------------------
	public override void CustomStart(object _object = null)
	{
		// _object must be a boxed int; any other value makes the cast throw.
		GetProfile( ( int )_object );
		scrollView.ResetPosition();
	}

	// -------------------------------------------------------------------------
	// Profile data related
	// -------------------------------------------------------------------------
	private void GetProfile( int userId )
	{
		// Clearing first keeps the previous profile's stats off screen while the request is
		// pending.
		ResetView();
		int callId = Singleton<ProfileController>.Instance.GetProfile(userId);
		// The loading indicator starts only when a call id other than -1 comes back;
		// OnRequestSucces ends it with the same id.
		if (callId != -1)
		{
			mLoadingIndicator.StartLoading(
				callId, 
				Localization.Get("loading_profile_gatheringinfo"),
				2.0f,
				Localization.Get("loader_timeout")
				);
		}
	}

	// -------------------------------------------------------------------------
	// Event Handling
	// -------------------------------------------------------------------------
	private void HandleChangeCharacter(int _callId) {
		// Writes the local user's nickname from UserGameInfo, whichever profile is on screen.
		txtUserName.text = UITools.ReformatName(Singleton<UserGameInfo>.Instance.nickname);
	}
	
	public void ResetView()
	{
		// HandleInfo turns these parts back on when data arrives; the placeholder image is left as
		// it is.
		NGUITools.SetActive(contentHolder, false);
		NGUITools.SetActive(addFriendButton, false);
		NGUITools.SetActive(hatImage.gameObject, false);
		NGUITools.SetActive(profileImage.gameObject, false);
		NGUITools.SetActive(reportButton.gameObject, false);
		NGUITools.SetActive(editUserNameButton, false);
		// Restoring resting scales lets the guards in the Show tooltip methods pass again.
		badgesTooltip.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		statusTooltip.transform.localScale = Vector3.one;
		achievementTooltip.transform.localScale = Vector3.one;
		profileImage.mainTexture = null;
		hatImage.mainTexture = null;

		// "--" marks values not yet received.
		txtTotalHandsPlayedValue.text = "--";
		txtBestHandValue.text = "--";
		txtTotalHandsWonValue.text = "--";
		txtBiggestPotWonvalue.text = "--";
		txtSitNGoWonValue.text = "--";
		txtPlayerSinceValue.text = "--";
		txtPokerBuddiesValue.text = "--";
		txtAchievementsCompletedValue.text = "--";
		txtPlayersBustedValue.text = "--";
		txtBWTotalHandsPlayedValue.text = "--";
		txtBiggestPrizeWonValue.text = "--";
		txtHighestPositionValue.text = "--";
		txtRookieChallengeHighestWinsValue.text = "--";
		txtRookieChallengeTotalCompletedValue.text = "--";
		txtRookieChallengeTotalWinsValue.text = "--";
		txtRoyalChallengeHighestWinsValue.text = "--";
		txtRoyalChallengeTotalCompletedValue.text = "--";
		txtRoyalChallengeTotalWinsValue.text = "--";

		scrollView.ResetPosition();
		// Hides all achievement slots, so a shorter list in the next profile leaves none over from
		// before.
		for (int i = 0; i < profileAchievementComponents.Count; i++)
		{
			NGUITools.SetActive(profileAchievementComponents[i].gameObject, false);
		}
	}
	
	public void HandleInfo(JSONObject profileData)
	{
		// Data arriving after the popup has been hidden is ignored.
		if ( !gameObject.activeInHierarchy )
			return;
	
		NGUITools.SetActive(contentHolder, true);

		var userInfo = profileData["user"];
		var pokerStats = profileData["pokerStatistics"];
		var gameStats = profileData["gameStatistics"];

		var badges = gameStats["badges"];

		// Trophies are passed on only when the field exists; otherwise trophiesComponent is not
		// touched.
		if( gameStats.HasField("trophies"))
		{
			Dictionary <string, string> trophies = new Dictionary<string, string>();
			trophies = gameStats["trophies"].ToDictionary();
			trophiesComponent.Init(trophies);
		}

		// Must be set before SetProfileImage and TryShowingAddFriendButton, because both read it.
		userId = (int)userInfo["userId"].n;
		// Your own profile gets the rename button; other players' profiles get the report button.
		isMine = ((int)userInfo["userId"].n == Singleton<UserGameInfo>.Instance.userId) ? true : false;

		NGUITools.SetActive(editUserNameButton, isMine);
		NGUITools.SetActive(reportButton, !isMine);

		txtLevelValue.text = string.Empty + userInfo["level"].n;
		txtChipsValue.text = UITools.StringFormatCurrency(userInfo["chips"].n);
		int levelID = Singleton<LevelInfo>.Instance.GetImageId((int)(userInfo["level"].n));
		string nickname = userInfo["nickname"].str;
		txtUserName.text = UITools.ReformatName(nickname);
		txtUserName.AssumeNaturalSize();
		// Natural size is taken first, then the label is capped at 363 wide.
		if (txtUserName.width > 363) txtUserName.width = 363;

		levelImage.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>( levelID.ToString(), "ex_assets/LevelIcons/" );

		botStats = userInfo["botStats"];

		// Guarded stats show 0 when the field is absent; the others are read without a check.
		txtTotalHandsPlayedValue.text = ( !pokerStats.HasField("totalHandsPlayed") ) ? "0" : pokerStats["totalHandsPlayed"].n.ToString();
		// The bestHand string goes through getLanguageKeyForHandValue, so trips becomes
		// handranks_threeofakind, which is then localized into the label.
		txtBestHandValue.text = ( ( !pokerStats.HasField("bestHand") ) ? "0" : Singleton<LocalizationController>.Instance.Localize(txtBestHandValue, getLanguageKeyForHandValue( pokerStats["bestHand"].str )) );
		txtTotalHandsWonValue.text = ( !pokerStats.HasField("winHand") ) ? "0" : pokerStats["winHand"].n.ToString();
		txtBiggestPotWonvalue.text = ( !pokerStats.HasField("biggestHandWon") ) ? "0" : UITools.StringFormatCurrency(pokerStats["biggestHandWon"].n);
		txtSitNGoWonValue.text = ( !pokerStats.HasField("totalSitAndGoWon") ) ?  "0" :  pokerStats["totalSitAndGoWon"].n.ToString();
		// createdAt is a Unix timestamp, shown as a short date in the current culture.
		txtPlayerSinceValue.text = UITools.UnixTimeStampToDateTime( userInfo["createdAt"].n ).ToShortDateString();
		txtPokerBuddiesValue.text = profileData["buddyCount"].n.ToString();
		txtAchievementsCompletedValue.text = gameStats["achievementsCompleted"].n.ToString();
		
		txtPlayersBustedValue.text = pokerStats["bustPlayer"].n.ToString();
		txtBWTotalHandsPlayedValue.text = ( !pokerStats.HasField("bigWinHandsPlayed") ) ?  "0" : string.Empty + pokerStats["bigWinHandsPlayed"].n;
		txtBiggestPrizeWonValue.text = ( !pokerStats.HasField("bigWinBiggestPrizeWon") ) ?  "0" : string.Empty + UITools.StringFormatCurrency( pokerStats["bigWinBiggestPrizeWon"].n );
		txtHighestPositionValue.text = string.Empty + pokerStats["bigwinpos"].n;

		txtRookieChallengeTotalCompletedValue.text = string.Empty + pokerStats["threeStrikeRookieChallengesCompleted"].n;
		txtRookieChallengeHighestWinsValue.text = string.Empty + pokerStats["threeStrikeRookieHighestWinAmount"].n;
		txtRookieChallengeTotalWinsValue.text = string.Empty + pokerStats["threeStrikeRookieRoundsWon"].n;

		txtRoyalChallengeTotalCompletedValue.text = string.Empty + pokerStats["threeStrikeRoyalChallengesCompleted"].n;
		txtRoyalChallengeHighestWinsValue.text = string.Empty + pokerStats["threeStrikeRoyalHighestWinAmount"].n;
		txtRoyalChallengeTotalWinsValue.text = string.Empty + pokerStats["threeStrikeRoyalRoundsWon"].n;

		SetProfileImage( userInfo );
		TryShowingAddFriendButton();

		setBadgeData(textureHorseShoe, "HORSE_SHOE", badges);
		setBadgeData(texturePairOfBoots, "PAIR_BOOTS", badges);
		setBadgeData(textureBigBull, "BIG_BULL", badges);
		setBadgeData(textureLuckyClubs, "LUCKY_CLUBS", badges);
		setBadgeData(textureKingsCrown, "KINGS_CROWN", badges);

		bool higherStatus = false;
		// isElite counts only when present and above 0; together with chips cast to long, it picks
		// the status, which SetPlayerStatus then applies.
		higherStatus = (userInfo.HasField("isElite") && userInfo["isElite"].n > 0);
		SetPlayerStatus(Singleton<PlayerStatusController>.Instance.GetPlayerStatus((long)userInfo["chips"].n, higherStatus), false);

		// Slots fill only when the list exists. Slot i shows entry i while i is below the list
		// count, so 5 entries light slots 0 to 4, and a 20-entry list uses only the twelve slots.
		List<JSONObject> list = profileData[ "achievementList" ].list;
		if (list != null)
		{
			for (int i = 0; i < profileAchievementComponents.Count; i++)
			{
				if (list.Count >= i + 1)
				{
					JSONObject data = list[i];

					NGUITools.SetActive(profileAchievementComponents[i].gameObject, true);
					profileAchievementComponents[i].Init(data);
				}
			}

			// Re-lays out the grid around the slots just enabled.
			achievementDisplayGrid.Reposition();
		}
	}
	
	/// <summary>
	/// The stored badge value is 1-based, so 3 becomes index 2. A missing value gives -1, which
	/// still loads the level 0 image but at alpha 0.3, while an earned badge shows at full alpha.
	/// </summary>
	private void setBadgeData(UITexture texture, string badgeType, JSONObject badgeData)
	{
		int badgeLevel = -1;
		if(badgeData.HasField(badgeType)) {
			badgeLevel = ((int)(badgeData[badgeType].n)) - 1;
		}

		int maxBadgeTypeIndex = Singleton<BadgeController>.Instance.getLevelsCountByType(badgeType) - 1;

		// The index is clamped to the last level BadgeController knows: with 5 levels, a stored 7
		// gives 6, which is clamped to 4.
		int badgeId = Singleton<BadgeController>.Instance.getImageIdForBadgeByTypeAndLevel(badgeType, badgeLevel >= 0 ? (badgeLevel <= maxBadgeTypeIndex ? badgeLevel : maxBadgeTypeIndex) : 0);
		
		Texture badgeTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>(badgeId+string.Empty, "ex_assets/Badges/");
		texture.mainTexture = badgeTexture;

		texture.alpha = 0.3f;
		if(badgeLevel >= 0) {
			texture.alpha = 1.0f;
		}
		else {
			texture.alpha = 0.3f;
		}
	}

	/// <summary>
	/// A negative user id marks a bot, whose avatar URL comes from botStats instead of the avatar
	/// field.
	/// </summary>
	public void SetProfileImage(JSONObject userData)
	{
		NGUITools.SetActive(placeholderImage.gameObject, true);
		string _facebookId = string.Empty + userData["facebookId"].str;
		int userID = (int)userData["userId"].n;
		
		hatImage.mainTexture = null;
		profileImage.mainTexture = null;

		bool isBot = ( userID >= 0 ) ? false : true;
		string url = !userData.HasField("avatar") ? string.Empty : userData["avatar"].str;
		if (isBot)
		{
			JSONObject botStats = userData["botStats"];
			url = botStats["avatarUrl"].str;
		}

		// With a URL, the image loads asynchronously and the placeholder stays up; without one,
		// the hat from looks replaces the placeholder.
		if (url != string.Empty)
		{
			// Cache file name is keyed by the user id.
			string fileName = "avatar_" + userID;
			// Backslashes are stripped from the URL before loading.
			Singleton<ExternalImageLoader>.Instance.LoadImageFromWWWOrCache(url.Replace("\\", string.Empty), tex =>
			{
				// Drops the result if the view was destroyed or another profile has loaded since,
				// so a slow download cannot appear on the wrong player.
				if ( this == null || userID != userId )
					return;
				if (tex != null)
				{
					NGUITools.SetActive(profileImage.gameObject, true);
					profileImage.GetComponent<UITexture>().mainTexture = tex;
				}
			}, fileName, true);
		}
		else
		{
			JSONObject looks = userData["looks"];
			
			#region hat
			int hatId = Singleton<ShopController>.Instance.GetImageId( ( int )looks["hatId"].n );
			NGUITools.SetActive(hatImage.gameObject, true);
			NGUITools.SetActive(placeholderImage.gameObject, false);
			hatImage.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>(hatId.ToString(), "ex_assets/Hats/");
			#endregion hat
		}
		
	}

	/// <summary>
	/// Hides the tooltips and resets their resting scales, so the Show guards pass the next time
	/// the popup opens.
	/// </summary>
	public void OnClosePressed()
	{
		NGUITools.SetActive(badgesTooltip, false);
		NGUITools.SetActive(statusTooltip, false);
		NGUITools.SetActive(achievementTooltip, false);
		badgesTooltip.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		statusTooltip.transform.localScale = Vector3.one;
		achievementTooltip.transform.localScale = Vector3.one;
		Close();
	}

	/// <summary>
	/// Undoes the four subscriptions from Awake; each one is removed only while its singleton still
	/// exists.
	/// </summary>
	void OnDestroy()
	{
		if ( Singleton<UserGameInfo>.HasInstance()) {
			Singleton<UserGameInfo>.Instance.OnNameChanged -= HandleChangeCharacter;
		}
		if ( Singleton<ProfileController>.HasInstance()) {
			Singleton<ProfileController>.Instance.OnRequestSuccess -= OnRequestSucces;
			Singleton<ProfileController>.Instance.OnFriendsListUpdated -= OnFriendsListUpdated;
		}
		if ( Singleton<PlayerStatusController>.HasInstance()) {
			Singleton<PlayerStatusController>.Instance.OnPlayerStatusChanged -= SetPlayerStatus;
		}
	}
	public void OnReportUserName()
	{
		// Reports by ProfileController.currentUserId, not by this view's userId field.
		Singleton<TopBarController>.Instance.OpenReportNamePopup(Singleton<ProfileController>.Instance.currentUserId);
	}

	/// <summary>
	/// Badge type comes from the tapped object's name; all five level images for that type are
	/// loaded into the tooltip.
	/// </summary>
	public void ShowBadgesTooltip(Transform pos, GameObject badgeTypeObj)
	{
		// ScaleFrom animates from zero up to the resting 0.8, so a smaller x scale means the
		// tooltip is still opening and the tap is ignored.
		if (badgesTooltip.transform.localScale.x < 0.8f) return;

		string badgeType = badgeTypeObj.name;

		int badgeIdLevel0 = Singleton<BadgeController>.Instance.getImageIdForBadgeByTypeAndLevel(badgeType, 0);
		int badgeIdLevel1 = Singleton<BadgeController>.Instance.getImageIdForBadgeByTypeAndLevel(badgeType, 1);
		int badgeIdLevel2 = Singleton<BadgeController>.Instance.getImageIdForBadgeByTypeAndLevel(badgeType, 2);
		int badgeIdLevel3 = Singleton<BadgeController>.Instance.getImageIdForBadgeByTypeAndLevel(badgeType, 3);
		int badgeIdLevel4 = Singleton<BadgeController>.Instance.getImageIdForBadgeByTypeAndLevel(badgeType, 4);



		badgeTextureLevel0.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>(badgeIdLevel0+string.Empty, "ex_assets/Badges/");
		badgeTextureLevel1.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>(badgeIdLevel1+string.Empty, "ex_assets/Badges/");
		badgeTextureLevel2.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>(badgeIdLevel2+string.Empty, "ex_assets/Badges/");
		badgeTextureLevel3.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>(badgeIdLevel3+string.Empty, "ex_assets/Badges/");
		badgeTextureLevel4.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>(badgeIdLevel4+string.Empty, "ex_assets/Badges/");

		NGUITools.SetActive(badgesTooltip, true);
		// Placed 0.2 world units below the tapped element.
		badgesTooltip.transform.position = new Vector3(pos.position.x, pos.position.y - 0.2f, 0);
		iTween.ScaleFrom(badgesTooltip, Vector3.zero, 0.25f);
	}
	public void CloseBadgeTooltip()
	{
		badgesTooltip.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		NGUITools.SetActive(badgesTooltip, false);
	}
	public void ShowStatusTooltip()
	{
		// Resting scale here is 1; the guard works the same way as in ShowBadgesTooltip.
		if (statusTooltip.transform.localScale.x < 1) return;
		
		NGUITools.SetActive(statusTooltip, true);
		iTween.ScaleFrom(statusTooltip, Vector3.zero, 0.25f);
	}
	public void CloseStatusTooltip()
	{
		statusTooltip.transform.localScale = Vector3.one;
		NGUITools.SetActive(statusTooltip, false);
	}

	/// <summary>
	/// langKey and pos come from the clicked achievement slot's OnClick event.
	/// </summary>
	public void ShowAchievementTooltip(string langKey, Transform pos)
	{
		if (achievementTooltip.transform.localScale.x < 1) return;
		
		NGUITools.SetActive(achievementTooltip, true);
		achievementTooltipTxt.text = Singleton<LocalizationController>.Instance.Localize(achievementTooltipTxt, langKey) ;
		achievementTooltip.transform.position = new Vector3(pos.position.x, pos.position.y - 0.2f, 0);
		iTween.ScaleFrom(achievementTooltip, Vector3.zero, 0.25f);
	}
	public void CloseAchievementTooltip()
	{
		achievementTooltip.transform.localScale = Vector3.one;
		NGUITools.SetActive(achievementTooltip, false);
	}
	
	public void EditPlayerName()
	{		
		Singleton<TopBarController>.Instance.OpenNamePopup(true);
	}


	/// <summary>
	/// Maps a hand name from the server to a localization key; unknown or empty values return "0".
	/// </summary>
	private string getLanguageKeyForHandValue(string _value) {
		string key = "0";
		
		switch (_value)
		{
		case "highcard":
			key = "handranks_highcard";
			break;
			
		case "pair":
			key = "handranks_pair";
			break;
			
		case "twopairs":
			key = "handranks_twopair";
			break;
			
		case "trips":
			key = "handranks_threeofakind";
			break;
			
		case "straight":
			key = "handranks_straight";
			break;
			
		case "flush":
			key = "handranks_flush";
			break;
			
		case "fullhouse":
			key = "handranks_fullhouse";
			break;
			
		case "quads":
			key = "handranks_fourofkind";
			break;
			
		case "straightflush":
			key = "handranks_straightflush";
			break;
			
		case "royalflush":
			key = "handranks_royalflush";
			break;
		}
		
		return key;
	}
}
