/*
 * Drives the Sit & Go entry and result popup, switching between a lobby view and a
 * finished-tournament view of the same layout. Awake wires the play and exit callbacks and the
 * language event, and Start hooks the unlock-purchase reply. Callers then use Init, passing null
 * result data for the lobby or a SitNGoResultData after a tournament. Init always starts with
 * InitDefaultPopupContent, which wipes every holder and reloads the five badge-level textures, and
 * then turns on only the parts the current case needs. The fields location, resultData and
 * isRelocalizing are kept between calls so that updateLanguage and unlockBought can redraw later
 * by calling Init again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.gop_tt.client.worldnav.controller;
using com.norvira.gop_tt.communications.api;
using com.norvira.utility;
using com.norvira.unity.assets;

public class SitNGoPopupComponent : MonoBehaviour
{
	/// <summary>
	/// Both delegates are filled in Awake from the PokerEvents object of this popup's root
	/// transform, and OnExit and OnPlay raise them.
	/// </summary>
	private Action OnPlayEvent;
	private Action OnExitEvent;

	public GameObject yellowHeader;
	public GameObject redHeader;
	public UILabel txtTitleLabel;
	public UILabel txtSubtitleLabel;
	public UILabel txtMotivationLabel;
	public SitNGoSmallBadgeComponent smallBronzeBadge;
	public SitNGoSmallBadgeComponent smallSilverBadge;
	public SitNGoSmallBadgeComponent smallGoldBadge;
	public SitNGoSmallBadgeComponent smallPlatinumBadge;
	public SitNGoSmallBadgeComponent smallDiamondBadge;
	public SitNGoBigBadgeComponent bigBronzeBadge;
	public SitNGoBigBadgeComponent bigSilverBadge;
	public SitNGoBigBadgeComponent bigGoldBadge;
	public SitNGoBigBadgeComponent bigPlatinumBadge;
	public SitNGoBigBadgeComponent bigDiamondBadge;
	public UILabel txtFirstPlaceWonPrizeMoney;
	public UILabel txtFirstPlaceGreyPrizeMoney;
	public UILabel txtFirstPlacePrizeMoney;
	public GameObject firstPlaceWonContentHolder;
	public GameObject firstPlaceGreyContentHolder;
	public GameObject firstPlaceContentHolder;
	public UILabel txtSecondPlaceGreyChips;
	public UILabel txtSecondPlaceWonChips;
	public GameObject secondPlaceGreyHolder;
	public GameObject secondPlaceWonHolder;
	public UILabel txtBuyinLabel;
	public UILabel txtSubText1;
	public UILabel txtSubText2;
	public UILabel txtSubText3;
	public GameObject infoPopup;
	public UILabel txtInfoRowChips;
	public UILabel txtInfoRowBlinds;

	public GameObject badgeWonPopup;
	public GameObject badgeWonBg;
	public UITexture badgeWonTexture;
	public UILabel badgeWonText;

	public GameObject unlockedContentHolder;
	public GameObject lockedContentHolder;
	public UILabel unlockPriceLabel;
	public UILabel unlockLevelLabel;

	public UILabel txtBlindsStarting;
	public UILabel txtBlindLevels;
	public UILabel txtStartingChips;
	public UILabel txtPlayButtonLabel;

	/// <summary>
	/// This is the badge key of the location's poker template. Every BadgeController lookup in this
	/// class is keyed by it, so it must be set before InitDefaultPopupContent runs.
	/// </summary>
	private string badgeType;
	private Location location;
	/// <summary>
	/// A null value means the popup is showing the lobby view. updateLanguage passes this value
	/// back into Init, and OnPlay uses it to decide whether to send the play-again analytics event.
	/// </summary>
	private SitNGoResultData resultData;
	/// <summary>
	/// This flag is true only while updateLanguage is redrawing. Init checks it to skip analytics,
	/// achievements, prize crediting, badge progression and the revenge check.
	/// </summary>
	private bool isRelocalizing;

	private Dictionary<string, string> badgeToLangKey = new Dictionary<string, string>() {
		{ "HORSE_SHOE", string.Empty },
		{ "BIG_BULL", string.Empty },
		{ "LUCKY_CLUBS", string.Empty },
		{ "PAIR_BOOTS", string.Empty }
	};
	private LoadingIndicator mLoadingIndicator;

	/// <summary>
	/// These textures hold badge levels 0 to 4 for the current badgeType. InitDefaultPopupContent
	/// reloads them, and showWinPopup picks one by level index.
	/// </summary>
	private Texture imageLevel1;
	private Texture imageLevel2;
	private Texture imageLevel3;
	private Texture imageLevel4;
	private Texture imageLevel5;

	/// <summary>
	/// Each entry is a localization key for a badge level, indexed by level from 0 to 4. Any index
	/// outside that range throws.
	/// </summary>
	private List<string> badgeTypeNames = new List<string> () 
	{
		"sitngoenter_bronze",
		"sitngoenter_silver",
		"sitngoenter_golden",
		"sitngoenter_platinum",
		"sitngoenter_diamond"
	};

	/// <summary>
	/// Each entry is a localization key indexed by finishing place, so data.place must be between 0
	/// and 4.
	/// </summary>
	private List<string> headerTitles = new List<string> () 
	{
		"sitngoenter_firstplaceheader",
		"sitngoenter_secondplaceheader",
		"sitngoenter_thirdplaceheader",
		"sitngoenter_fourthplaceheader",
		"sitngoenter_fifthplaceheader"
	};

	// Use this for initialization
	void Start ()
	{
		var camera = NGUITools.FindCameraForLayer(gameObject.layer);

		// A 4:3 screen has an aspect of about 1.33, so the popup shrinks to 95%. A 16:9 screen has
		// about 1.78, so it keeps full size.
		if (camera.aspect < 1.5f) {
			transform.localScale = new Vector3 (0.95f, 0.95f, 1);
		}

		Singleton<ExternalCommunicator>.Instance.userService.OnBuyUnlock += unlockBought;
	}

	public void closeWinPopup() {
		NGUITools.SetActive (badgeWonPopup, false);
		NGUITools.SetActive (badgeWonBg, false);
	}

	/// <summary>
	/// Reports the achievement, stat and analytics event, swaps in the won level's texture, and
	/// then pops the panel in with sound.
	/// </summary>
	private void showWinPopup(string badgeType, BadgeLevel levelWon, string badgeName) {
		Singleton<SocialManager>.Instance.UnlockAchievement("ACHIEVEMENT_ID_BADGE_WON");
		Singleton<SteamAchievementManager>.Instance.incrementStat("badges_won", 1);

		Singleton<AnalyticsHandler>.Instance.DeltaBadgeWonEvent (badgeType, levelWon.badgeLevel, badgeTypeNames[levelWon.badgeLevel]);

		// A level outside 0 to 4 leaves whatever texture was set before. By that point, the
		// analytics call above has already indexed badgeTypeNames with that same level.
		switch (levelWon.badgeLevel) {
		case 0:
			badgeWonTexture.mainTexture = imageLevel1;
			break;
		case 1:
			badgeWonTexture.mainTexture = imageLevel2;
			break;
		case 2:
			badgeWonTexture.mainTexture = imageLevel3;
			break;
		case 3:
			badgeWonTexture.mainTexture = imageLevel4;
			break;
		case 4:
			badgeWonTexture.mainTexture = imageLevel5;
			break;
		}

		NGUITools.SetActive (badgeWonPopup, true);
		NGUITools.SetActive (badgeWonBg, true);

		// The panel grows from zero scale to its set scale after a 0.5 s delay and over 0.4 s,
		// with an overshoot ease.
		iTween.ScaleFrom (badgeWonPopup, iTween.Hash ("delay", 0.5f, "time", 0.4f, "scale", Vector3.zero, "easetype", iTween.EaseType.easeOutBack));

		List<string> variableList = new List<string> ();
		variableList.Add (Localization.Get (badgeTypeNames[levelWon.badgeLevel]).ToUpper ());
		variableList.Add (Localization.Get ("sitngoenter_" + badgeName.ToLower ()));

		badgeWonText.text = Singleton <LocalizationController>.Instance.Localize (badgeWonText, "sitngoenter_wonbadgetype", variableList);
		Singleton<SoundEngine>.Instance.PlayAudioFromResource("winner", 1.0f, 0.5f);
		Singleton<SoundEngine>.Instance.PlayAudioFromResource("level_up", 1.0f, 0.5f);
	}

	void Awake ()
	{
		OnExitEvent += Singleton<PokerEventHandler> .Instance.GetPokerEvents( transform.root.GetInstanceID()).SitNGoExit;
		OnPlayEvent += Singleton<PokerEventHandler>.Instance.GetPokerEvents (transform.root.GetInstanceID ()).SitNGoPlay;

		Singleton<UserGameInfo>.Instance.OnLanguageChanged += updateLanguage;

		mLoadingIndicator = GetComponent<LoadingIndicator> ();
	}

	/// <summary>
	/// Returns every panel to its hidden or neutral state so that Init can turn on just what it
	/// needs. It also removes the OnLeaveRoom handler, so repeated Init calls do not stack that
	/// subscription.
	/// </summary>
	private void InitDefaultPopupContent ()
	{
		if (Singleton<PokerEventHandler>.HasInstance ())
		{
			Singleton<PokerEventHandler>.Instance.GetPokerEvents (transform.root.GetInstanceID ()).OnLeaveRoom -= OnExit;
		}

		resultData = null;

		NGUITools.SetActive (badgeWonPopup, false);
		NGUITools.SetActive (badgeWonBg, false);
		NGUITools.SetActive (infoPopup, false);
		NGUITools.SetActive (unlockedContentHolder, false);
		NGUITools.SetActive (lockedContentHolder, false);

		txtPlayButtonLabel.text = Localization.Get ("sitngoenter_playnow");
		txtTitleLabel.fontSize = 81;

		//badges
		int firstBadgeLevelImageID = Singleton<BadgeController>.Instance.getImageIdForBadgeByTypeAndLevel(badgeType, 0);
		// Each badge level has its own image id. The id is turned into a string and used as the
		// asset name under the badges path.
		int secondBadgeLevelImageID = Singleton<BadgeController>.Instance.getImageIdForBadgeByTypeAndLevel(badgeType, 1);
		int thirdBadgeLevelImageID = Singleton<BadgeController>.Instance.getImageIdForBadgeByTypeAndLevel(badgeType, 2);
		int fourthBadgeLevelImageID = Singleton<BadgeController>.Instance.getImageIdForBadgeByTypeAndLevel(badgeType, 3);
		int fifthBadgeLevelImageID = Singleton<BadgeController>.Instance.getImageIdForBadgeByTypeAndLevel(badgeType, 4);

		imageLevel1 = AssetBundleController.GetAsset<Texture> (firstBadgeLevelImageID + "", new string[] { "ex_assets/Badges/" });
		imageLevel2 = AssetBundleController.GetAsset<Texture> (secondBadgeLevelImageID + "", new string[] { "ex_assets/Badges/" });
		imageLevel3 = AssetBundleController.GetAsset<Texture> (thirdBadgeLevelImageID + "", new string[] { "ex_assets/Badges/" });
		imageLevel4 = AssetBundleController.GetAsset<Texture> (fourthBadgeLevelImageID + "", new string[] { "ex_assets/Badges/" });
		imageLevel5 = AssetBundleController.GetAsset<Texture> (fifthBadgeLevelImageID + "", new string[] { "ex_assets/Badges/" });

		//smalls
		smallBronzeBadge.Reset(imageLevel1);
		// Reset makes each small badge visible, opaque and unchecked again, so that Init can apply
		// the state for the current level.
		smallSilverBadge.Reset(imageLevel2);
		smallGoldBadge.Reset(imageLevel3);
		smallPlatinumBadge.Reset(imageLevel4);
		smallDiamondBadge.Reset(imageLevel5);

		//bigs
		bigBronzeBadge.Reset(imageLevel1);
		bigSilverBadge.Reset(imageLevel2);
		bigGoldBadge.Reset(imageLevel3);
		bigPlatinumBadge.Reset(imageLevel4);
		bigDiamondBadge.Reset(imageLevel5);

		// left PANEL
		NGUITools.SetActive (firstPlaceWonContentHolder, false);
		// The place holders and the red header are all cleared here. Only the result branches in
		// Init turn them back on.
		NGUITools.SetActive (firstPlaceGreyContentHolder, false);
		NGUITools.SetActive (firstPlaceContentHolder, false);
		NGUITools.SetActive (secondPlaceGreyHolder, false);
		NGUITools.SetActive (secondPlaceWonHolder, false);

		NGUITools.SetActive (redHeader, false);
		NGUITools.SetActive (yellowHeader, true);
	}

	/// <summary>
	/// Redraws the whole popup. The data parameter must be null for the lobby view, or hold the
	/// tournament's result.
	/// </summary>
	public void Init (SitNGoResultData data, Location _location)
	{
		NGUITools.SetActive (gameObject, true);

		location = _location;
		// This is read before InitDefaultPopupContent runs, because that method loads the badge
		// textures for badgeType.
		badgeType = location.pokerTemplate.badge;

		//INIT POPUP CONTENT
		InitDefaultPopupContent ();

		// INFOPOPUP CONTENT
		string textRow = Localization.Get("sitngohelp_rule2");
		// The "*" in the localized rule text is replaced with the real value. With 2000 starting
		// chips, the text reads "... 2000 ...".
		textRow = textRow.Replace ("*", location.pokerTemplate.tournamentStartingChips.ToString ());
		txtInfoRowChips.text = textRow;

		textRow = Localization.Get("sitngohelp_rule3");
		textRow = textRow.Replace ("*", Mathf.RoundToInt((float)(location.pokerTemplate.blindRaiseAfterSeconds / 60)).ToString ());
		txtInfoRowBlinds.text = textRow;

		//INFO ROW
		txtStartingChips.text = Localization.Get ("sitngoenter_startingchips") + " = " + location.pokerTemplate.tournamentStartingChips;
		// The entries for blind types 0 and 1 at level 0 are joined with a slash, for example
		// "10/20".
		txtBlindsStarting.text = Localization.Get ("sitngoenter_blindsstart") + " " + location.getBlindByTypeAndLevel(0,0).amount + "/" + location.getBlindByTypeAndLevel(1,0).amount;
		txtBlindLevels.text = Mathf.RoundToInt((float)(location.pokerTemplate.blindRaiseAfterSeconds / 60)) + Localization.Get ("sitngoenter_blindlevels");

		// RIGHT PANEL
		txtTitleLabel.text = Localization.Get (location.languageKeyName);

		// subheader
		txtSubtitleLabel.text = Localization.Get("sitngoenter_title") + " '" + Localization.Get(Singleton<BadgeController>.Instance.GetBadgeLanguageKeyByType(badgeType)) + "'";

		//bottom texts
		long buyin = location.maxBuyin;
		// Index 0 is the first-place prize and index 1 is the second-place prize. Only these two
		// are ever shown.
		long firstPrize = location.getPrize (0);
		long secondPrize = location.getPrize (1);

		txtBuyinLabel.text = Localization.Get ("sitngoenter_buyin") + " " + UITools.ShortFormatNumber (buyin, 999);

		// This is lobby mode. The prize panel shows both prizes neutrally, and the locked or
		// unlocked holder follows location.accessible.
		if (data == null)
		{
			setLobyInfo (firstPrize, secondPrize);

			if (location.accessible)
			{
				NGUITools.SetActive (unlockedContentHolder, true);
			}
			else
			{
				NGUITools.SetActive (lockedContentHolder, true);
				string locationLocked = Localization.Get ("sitngoenter_levellock");
				locationLocked = locationLocked.Replace ("*", location.reqLevel.ToString ());
				unlockLevelLabel.text = locationLocked;
				unlockPriceLabel.text = location.unlockPrice.ToString ();
			}
		}
		else
		{
			// Leaving the room while the result view is up routes through OnExit, which also
			// closes this popup. A redraw for a language change subscribes and reports nothing again.
			if (!isRelocalizing)
				Singleton<PokerEventHandler>.Instance.GetPokerEvents (transform.root.GetInstanceID ()).OnLeaveRoom += OnExit;
			if (!isRelocalizing)
				Singleton<AnalyticsHandler>.Instance.DeltaTournamentFinished(location.pokerTemplate.badge, location.type.ToString(), location.name, location.uid, data.place, data.tournamentDuration);
			NGUITools.SetActive (unlockedContentHolder, true);

			resultData = data;

			// The title becomes the place header, and the play button switches to "play again".
			txtTitleLabel.text = Localization.Get (headerTitles [data.place]);
			txtPlayButtonLabel.text = Localization.Get ("sitngoenter_playagain");

			// On a first-place finish, the first prize is shown as won and the second is shown
			// greyed out.
			if (data.place == 0)
			{
				if (!isRelocalizing)
					Singleton<AchievementsController>.Instance.IncrementGPEvent("ACHIEVEMENT_ID_FIRST_PLACE", 1);

				if (location.uid == "r1a2l1" && !isRelocalizing) {
					Singleton<AchievementsController>.Instance.IncrementGPEvent("ACHIEVEMENT_ID_FIRST_PLACE_LOW", 1);
				}

				NGUITools.SetActive (firstPlaceWonContentHolder, true);
				NGUITools.SetActive (secondPlaceGreyHolder, true);

				txtFirstPlaceWonPrizeMoney.text = "$" + string.Format ("{0:n0}", firstPrize);
				txtSecondPlaceGreyChips.text = "$" + string.Format ("{0:n0}", secondPrize);

				txtTitleLabel.fontSize = 97;

				// The prize is credited on Init with result data, but not when updateLanguage
				// redraws the same data. The long prize is cast to int, so values above
				// int.MaxValue wrap.
				if (!isRelocalizing)
					Singleton<UserGameInfo>.Instance.AddGolChipsXp (0, (int)firstPrize, 0, null, NGUITools.FindCameraForLayer (txtFirstPlaceGreyPrizeMoney.gameObject.layer).WorldToViewportPoint (txtFirstPlaceGreyPrizeMoney.transform.position));

				// A badge win is checked only on a real first-place result. A null level from
				// incrementBadgeLevelProgression means no new level was reached, so no win popup
				// appears.
				if (data.badgeProgressionMade && !isRelocalizing) {
						BadgeLevel levelWon = Singleton<BadgeController>.Instance.incrementBadgeLevelProgression (badgeType);
				
						if (levelWon != null) {
							showWinPopup (badgeType, levelWon, Singleton<BadgeController>.Instance.GetBadgeNameByType (badgeType));
						}
				}
			} else if (data.place == 1) { // 1ST GREY
				// On a second-place finish, the first prize is greyed out and the second is shown
				// as won. The credit's on-screen start point is still taken from the grey
				// first-place label.
				NGUITools.SetActive (firstPlaceGreyContentHolder, true);
				NGUITools.SetActive (secondPlaceWonHolder, true);

				txtFirstPlaceGreyPrizeMoney.text = "$" + string.Format ("{0:n0}", firstPrize);
				txtSecondPlaceWonChips.text = "$" + string.Format ("{0:n0}", secondPrize);

				if (!isRelocalizing)
					Singleton<UserGameInfo>.Instance.AddGolChipsXp (0, (int)secondPrize, 0, null, NGUITools.FindCameraForLayer (txtFirstPlaceGreyPrizeMoney.gameObject.layer).WorldToViewportPoint (txtFirstPlaceGreyPrizeMoney.transform.position));
			}
			else
			{
				// Any place from 2 to 4 gets the red header and the neutral lobby prize layout,
				// and nothing is credited.
				NGUITools.SetActive (redHeader, true);
				NGUITools.SetActive (yellowHeader, false);

				setLobyInfo (firstPrize, secondPrize);

				if (!isRelocalizing)
					Singleton<PlayerNavigationController>.Instance.CheckRevengePopup(location.maxBuyin, -location.maxBuyin);
			}
		}

		// These values are read after any increment made above, so a level just won is already
		// reflected in the motivation text and the badge row.
		int currentBadgeLevel = Singleton<BadgeController>.Instance.getCurrentBadgeLevelPerType (badgeType);
		int currentBadgeProgression = Singleton<BadgeController>.Instance.getCurrentBadgeProgression (badgeType);
		int currentBadgeLevelNeededProgression = Singleton<BadgeController>.Instance.getWinsNeededPerTypeAndLevel(badgeType, currentBadgeLevel);
		// For example, needing 5 wins with 3 already made leaves 2, which uses the plural "times"
		// key. Exactly 1 remaining switches to the singular key.
		int remainingNumberOfWinsNeeded = currentBadgeLevelNeededProgression - currentBadgeProgression;
		string wname = Localization.Get ("sitngoenter_times");

		if (remainingNumberOfWinsNeeded  == 1) {
			wname = Localization.Get ("sitngoenter_time");
		}

		// Level 5 or above means every badge is won, so the generic message is shown. Lower levels
		// fill *[1], *[2] and *[3] in the second message.
		if (currentBadgeLevel > 4) {
			txtMotivationLabel.text = Localization.Get ("sitngoenter_motivation1");
		} else {
			string tt = Localization.Get ("sitngoenter_motivation2");
			tt = tt.Replace ("*[1]", remainingNumberOfWinsNeeded.ToString ());
			tt = tt.Replace ("*[2]", wname);
			tt = tt.Replace ("*[3]", Localization.Get(badgeTypeNames[currentBadgeLevel]).ToUpper ());

			txtMotivationLabel.text = tt;
		}

		// BADGES - SMALLS
		if (currentBadgeLevel == 0) { //nothing
			// At level n, the first n small badges are checked and small badge n is hidden. Big
			// badge n shows the progress toward it, and the rest stay dimmed. Level 5 or above
			// checks all five.
			smallBronzeBadge.Hide ();
			smallSilverBadge.ShowInactive ();
			smallGoldBadge.ShowInactive ();
			smallPlatinumBadge.ShowInactive ();
			smallDiamondBadge.ShowInactive ();
			bigBronzeBadge.Show (currentBadgeProgression, currentBadgeLevelNeededProgression);
		} else if (currentBadgeLevel == 1) {// bronze
			smallBronzeBadge.ShowWon ();
			smallSilverBadge.Hide ();
			smallGoldBadge.ShowInactive ();
			smallPlatinumBadge.ShowInactive ();
			smallDiamondBadge.ShowInactive ();
			bigSilverBadge.Show (currentBadgeProgression, currentBadgeLevelNeededProgression);
		} else if (currentBadgeLevel == 2) {// silver
			smallBronzeBadge.ShowWon ();
			smallSilverBadge.ShowWon ();
			smallGoldBadge.Hide ();
			smallPlatinumBadge.ShowInactive ();
			smallDiamondBadge.ShowInactive ();
			bigGoldBadge.Show (currentBadgeProgression, currentBadgeLevelNeededProgression);
		} else if (currentBadgeLevel == 3) {// gold
			smallBronzeBadge.ShowWon ();
			smallSilverBadge.ShowWon ();
			smallGoldBadge.ShowWon ();
			smallPlatinumBadge.Hide ();
			smallDiamondBadge.ShowInactive ();
			bigPlatinumBadge.Show (currentBadgeProgression, currentBadgeLevelNeededProgression);
		} else if (currentBadgeLevel == 4) {// platinum
			smallBronzeBadge.ShowWon ();
			smallSilverBadge.ShowWon ();
			smallGoldBadge.ShowWon ();
			smallPlatinumBadge.ShowWon ();
			smallDiamondBadge.Hide ();
			bigDiamondBadge.Show (currentBadgeProgression, currentBadgeLevelNeededProgression);
        } else { //everything won
			smallBronzeBadge.ShowWon ();
			smallSilverBadge.ShowWon ();
			smallGoldBadge.ShowWon ();
			smallPlatinumBadge.ShowWon ();
			smallDiamondBadge.ShowWon ();
		} 
	}

	/// <summary>
	/// Redraws with the stored result and location when the language changes. It does nothing if
	/// the popup is inactive.
	/// </summary>
	private void updateLanguage()
	{
		if (!NGUITools.GetActive (gameObject))
		{
			return;
		}

		// The flag is cleared in finally so that an exception inside Init cannot leave later real
		// Init calls skipping their rewards.
		isRelocalizing = true;
		try
		{
			Init (resultData, location);
		}
		finally
		{
			isRelocalizing = false;
		}
	}

	/// <summary>
	/// Handles the server reply started by OnUnlock. The call id is handed back so the loading
	/// indicator can stop.
	/// </summary>
	private void unlockBought(int _callId, JSONObject data)
	{
		// A null location means Init has never run on this popup, so there is no purchase to
		// apply.
		if (location == null)
		{
			return;
		}

		mLoadingIndicator.FinishLoading (_callId);
		Singleton<SoundEngine> .Instance.PlayAudioFromResource("level_up", 1.0f, 0);
		Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("PREMIUM_GRIND", "unlock_location", -location.unlockPrice);

		// The local gold balance is reduced by the unlock price to match the charge just made.
		Singleton<UserGameInfo>.Instance.gold -= location.unlockPrice;

		// Init is rerun with the stored result, so the locked or unlocked holder is chosen again
		// from location.accessible.
		Init (resultData, location);

		Singleton<AnalyticsHandler>.Instance.DeltaUnlockSaloonEvent(location.type.ToString(), location.name, location.uid);
	}

	/// <summary>
	/// The prizes arrive as double, and "{0:n0}" formats them with group separators and no
	/// decimals. For example, 1500000 becomes "$1,500,000" under an English culture.
	/// </summary>
	private void setLobyInfo (double firstPrize, double secondPrize)
	{
		NGUITools.SetActive (firstPlaceContentHolder, true);
		NGUITools.SetActive (secondPlaceGreyHolder, true);

		txtFirstPlacePrizeMoney.text = "$" + string.Format ("{0:n0}", firstPrize);
		txtSecondPlaceGreyChips.text = "$" + string.Format ("{0:n0}", secondPrize);
	}

	/// <summary>
	/// The exit callback fires first, and then the popup is hidden.
	/// </summary>
	public void OnExit ()
	{
		if (OnExitEvent != null)
		{
			OnExitEvent ();
		}

		Close ();
	}

	public void OnPlay ()
	{
		// If the player has fewer chips than the minimum buy-in, the shop opens and nothing is
		// raised.
		if (Singleton<UserGameInfo>.Instance.chips < location.minBuyin) {
			Singleton<ShopController>.Instance.OpenNotEnoughVirtualCurrency ("chips", NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_CHIPS_BUYIN);
			return;
		}

		if (resultData != null) {
			Singleton<AnalyticsHandler>.Instance.DeltaTournamentPlayAgain(location.pokerTemplate.badge, location.type.ToString(), location.name, location.uid, resultData.place, (int)resultData.prize);
		}

		if (OnPlayEvent != null) {
			OnPlayEvent ();
		}

		NGUITools.SetActive (gameObject, false);
	}

	/// <summary>
	/// A click while an unlock request is still pending is ignored, so a second purchase cannot
	/// start.
	/// </summary>
	public void OnUnlock()
	{
		if (mLoadingIndicator.IsLoading)
		{
			return;
		}

		if (location.unlockPrice <= Singleton<UserGameInfo>.Instance.gold)
		{
			// The returned call id starts the loading indicator, and unlockBought later finishes
			// it with the same id.
			int callID = Singleton<ExternalCommunicator>.Instance.userService.BuyUnlock((int)Singleton<UserGameInfo>.Instance.userId, location.saloonId, location.unlockPrice);
			mLoadingIndicator.StartLoading (callID);
		}
		else
		{
			Singleton<ShopController>.Instance.OpenNotEnoughVirtualCurrency("gold", NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_GOLD_FOR_UNLOCK);
		}
	}

	public void Close ()
	{
		NGUITools.SetActive (gameObject, false);
	}

	/// <summary>
	/// Each unsubscribe runs only when its singleton still exists at teardown.
	/// </summary>
	void OnDestroy ()
	{
		if (Singleton<UserGameInfo>.HasInstance ())
		{
			Singleton<UserGameInfo>.Instance.OnLanguageChanged -= updateLanguage;
		}
			
		if (Singleton<ExternalCommunicator>.HasInstance ())
		{
			Singleton<ExternalCommunicator>.Instance.userService.OnBuyUnlock -= unlockBought;
		}
	}
}
