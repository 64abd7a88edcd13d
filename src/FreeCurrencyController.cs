/*
 * Runs free-currency rewards: rewarded video ads, one-time offers (connecting Facebook, rating,
 * liking, emailing, sharing, referring) and Play Games quest milestones. Each path ends by sending
 * a reward key to ClaimFreeCurrency. The server reply arrives in OnFreeCurrencyClaimed, which
 * passes video keys to onAddWatchedAndVerified and all others to triggerComplete. ShowVideo stores
 * the reward tag in mTag for the ad listener, while OneTimeOfferClicked stores the offer type and
 * callback, which the share callback or the next resume in OnApplicationPause consumes. InitSDK
 * must run before ShowVideo so that the ad listener is registered.
 */
using System;
using UnityEngine;
using Prime31;
using com.norvira.gop_tt.communications.api;

public class FreeCurrencyController : Singleton<FreeCurrencyController>
{
	public Action OnShowVideo;
	public Action OnFetchFailed;
	public Action OnAvailable;
	public Action OnIncentivizedResultIncomplete;
	public Action OnCallClaim;
	public Action OnClaimed;

	public delegate void OneTimeOfferActionComplete(bool succes, string currencyType, int currencyAmount);
	public delegate void AdsAvailableStateChanged();
	public AdsAvailableStateChanged onAdsAvailableStateChanged;

	public delegate void AddWatchedAndVerified(string complete);
	public AddWatchedAndVerified onAddWatchedAndVerified;

	/// <summary>
	/// One-shot offer callback that triggerComplete clears after use; while it is null, a
	/// successful claim is credited directly in triggerComplete.
	/// </summary>
	OneTimeOfferActionComplete onActionCompleteTrigger;
	private bool _adsAvailable = true;
	public bool adsAvailable
	{
		get { return _adsAvailable; }
		// Listeners are notified on every assignment, even when the value does not change.
		set{
			_adsAvailable = value;
			if(onAdsAvailableStateChanged != null)
				onAdsAvailableStateChanged();

		}
	}

	public int maxGoldVideos;
	public int maxChipsVideos;

	string mTag;
	bool init = false;
	/// <summary>
	/// NONE means no one-time offer is waiting for a claim.
	/// </summary>
	FreeCurrencyOneTimeOffer.FreeType validatingType = FreeCurrencyOneTimeOffer.FreeType.NONE;
	
	void Start()
	{
	}
	
	void Awake()
	{
		ExternalCommunicator.Instance.userService.OnClaimFreeCurrency += OnFreeCurrencyClaimed;
		// The quest listener is not registered when deviceProvider is "amazon_kindle".
		if(YConfig.Instance.Config.deviceProvider!="amazon_kindle")
			Prime31.GPGManager.questCompletedEvent += OnGPGQuestComplete;
	}
	
	public void OnGPGQuestComplete(Prime31.GPGQuest quest)
	{
		// The milestone's reward data is parsed as JSON. Only a rewardkey field leads to the
		// server claim and the Play Games milestone claim, and any exception is logged rather than
		// thrown.
		try{
			
			JSONObject rewardData = new JSONObject(quest.currentMilestone.rewardData);
			if(rewardData.HasField("rewardkey"))
			{
				String key = rewardData["rewardkey"].str;
				
				Singleton<ExternalCommunicator>.Instance.userService.ClaimFreeCurrency(key);
				
				
				PlayGameServices.claimQuestMilestone(quest.questId,quest.currentMilestone.questMilestoneId);
			}
		}catch(Exception e){Debug.LogError("Exception:"+e);}
	}
	
	public void InitSDK()
	{
		Heyzap.HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag){
			UnityEngine.Debug.Log("HZIncentivizedAd: " + adState);
			// The states are tested independently. A failure marks ads as unavailable, while
			// "available" shows the ad at once, so the fetch in ShowVideo leads straight to
			// playback.
			if (adState.Equals ("failed") || adState.Equals ("fetch_failed")) {
				//incentivized ad is out of stock
				if(OnFetchFailed != null)
					OnFetchFailed();

				adsAvailable = false;
			}
			if (adState.Equals ("available")) {
				//Show Show Show!
				/* incentivized ad is Loaded! Show it! */
				adsAvailable = true;
				Heyzap.HZIncentivizedAd.Show();
				if(OnAvailable != null)
					OnAvailable();
				//AD IS SHOWING!
			}
			if (adState.Equals ("incentivized_result_complete")) {
				//RESULT COMPLETE! Victory!
				/* user has watched the ad, tell your app to unpause and give the reward! */
				CallClaimRewardService(mTag,"video");
			}
			if (adState.Equals ("incentivized_result_incomplete")) {
				//RESULT INCOMPLETE! Goddammit!
				/* user has not watched the ad, back in the app without the reward */
				if(OnIncentivizedResultIncomplete != null)
					OnIncentivizedResultIncomplete();
			}
		};
		Heyzap.HZIncentivizedAd.SetDisplayListener(listener);
		Heyzap.HeyzapAds.start("YOUR_HEYZAP_PUBLISHER_ID", 1);
	}
	
	public void OpenDialog()
	{
		//open free chips dialog
		Singleton<TopBarController>.Instance.OpenFreeCurrencyDialog();
	}
	
	public void ShowVideo(string tag)
	{
		if(OnShowVideo != null)
			OnShowVideo();

		mTag = tag;
		Heyzap.HZIncentivizedAd.Fetch ();
	}
	
	public void OneTimeOfferClicked(FreeCurrencyOneTimeOffer.FreeType type, OneTimeOfferActionComplete onComplete)
	{
		// Any earlier pending offer and its callback are replaced; NONE matches no case and starts
		// nothing.
		onActionCompleteTrigger = onComplete;
		validatingType = type;
		switch(validatingType)
		{
		case FreeCurrencyOneTimeOffer.FreeType.FACEBOOK_REWARD:
			ConnectToFacebook();
			break;
		case FreeCurrencyOneTimeOffer.FreeType.RATEUS_REWARD:
			OpenRateUs();
			break;
		case FreeCurrencyOneTimeOffer.FreeType.LIKEUS_REWARD:
			LikeUs();
			break;
		case FreeCurrencyOneTimeOffer.FreeType.SEND_EMAIL_REWARD:
			OpenEmail();
			break;
		case FreeCurrencyOneTimeOffer.FreeType.SHARE_POST_REWARD:
			ShareFBPost();
			break;
		case FreeCurrencyOneTimeOffer.FreeType.REFER_A_FRIEND:
			ReferAFriend();
			break;
		}
	}
	void ReferAFriend()
	{
		object[] param = new object[]{"open_referral", false};
		Singleton<PopupManager>.Instance.AddToQueue("FriendsMenu", param, true, "default");
	}
	
	void ShareFBPost()
	{
		// Subscribes before sharing so the reply is caught; FBShareCallback unsubscribes itself on
		// its first call.
		Singleton<FacebookManager>.Instance.OnCallBack += FBShareCallback;
		Singleton<FacebookManager>.Instance.ShareLink(Facebook.Unity.AccessToken.CurrentAccessToken.UserId, "https://www.facebook.com/YOUR_FACEBOOK_PAGE_ID", 
		                                              "Governor of Poker 3", "The best Multiplayer Texas Holdem Poker game!", "http://www.studio.example/wp-content/app_page_share.jpg");
	}
	
	void OpenEmail()
	{
		Debug.Log("OpenEmail");
		
		var subject = Localization.Get("freechips_emailsubject");

		var appFlayersGooglePlayUrl = "http://app.appsflyer.com/YOUR_ANDROID_PACKAGE?pid=Email_Invite_Game";
		var appFlayersAppStoreUrl = "http://app.appsflyer.com/idYOUR_APP_STORE_ID?pid=Email_Invite_Game";
		var body = Localization.Get ("freechips_emailmessage");
		// The *[1] and *[2] markers in the localized body are replaced with the two store links.
		body = body.Replace ("*[1]", appFlayersGooglePlayUrl).Replace ("*[2]", appFlayersAppStoreUrl);
		
		Prime31.EtceteraAndroid.showEmailComposer("", subject, body, false);
	}
	
	void FBShareCallback(JSONObject _data)
	{
		Singleton<FacebookManager>.Instance.OnCallBack -= FBShareCallback;

		// A cancelled share claims nothing but leaves validatingType set, so the next resume can
		// still send a claim through OnApplicationPause.
		if(_data.HasField("cancelled") && _data["cancelled"].b)
			return;

		// The enum name, such as SHARE_POST_REWARD, is sent as the reward key.
		CallClaimRewardService(((FreeCurrencyOneTimeOffer.FreeType)validatingType).ToString(), "fbshare");
	}
	
	void HandleMailComposerFinished(string e)
	{
	}
	
	void OpenRateUs()
	{
		Debug.Log("Open rate us composer");
		Singleton<ApplicationManager>.Instance.AppRated(true);
		
		Application.OpenURL(Singleton<YConfig>.Instance.Config.appUrl);
	}
	
	void ConnectToFacebook()
	{
		Singleton<ConnectAccountController>.Instance.ConnectFacebook();
		Debug.Log("Connect to facebook");
	}
	
	void LikeUs()
	{
		Debug.Log("Connect to facebook");
		Application.OpenURL("https://www.facebook.com/GOP3");
	}
	
	void triggerComplete(bool succes, string currencyType, int currencyAmount)
	{
		// If an offer callback is set, it receives the result and is then cleared. Without one, a
		// successful gold or chips result is credited here with GPG_Quests analytics, and any
		// other currency type is ignored.
		if(onActionCompleteTrigger != null) {
			onActionCompleteTrigger(succes, currencyType, currencyAmount);
			onActionCompleteTrigger = null;
		}
		else if(succes){
			switch (currencyType) {
				case "gold": {
					Singleton<UserGameInfo>.Instance.AddGolChipsXp(currencyAmount, 0, 0, null, new Vector3(0.5f,0.5f,0f));
					Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent ("PREMIUM_GRIND", "GPG_Quests", currencyAmount);
					break; 
				}
				case "chips": { 
					Singleton<UserGameInfo>.Instance.AddGolChipsXp(0, currencyAmount, 0, null, new Vector3(0.5f,0.5f,0f));
					Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent ("GRIND", "GPG_Quests", currencyAmount);
					break;
				}
			}
		}
	}
	
	void OnApplicationPause(bool pause)
	{
		// Only a resume (pause false) acts. It claims the pending offer by its enum name, except
		// for a referral, then resets to NONE so one return sends one claim. For example, a
		// RATEUS_REWARD click opens the store page, and coming back sends "RATEUS_REWARD".
		if(validatingType == FreeCurrencyOneTimeOffer.FreeType.NONE)
			return;
		if(!pause)
		{
			
			if(validatingType != FreeCurrencyOneTimeOffer.FreeType.REFER_A_FRIEND)
				CallClaimRewardService(((FreeCurrencyOneTimeOffer.FreeType)validatingType).ToString(), "onpauze");

			validatingType = FreeCurrencyOneTimeOffer.FreeType.NONE;
		}
	}
	
	public void CallClaimRewardService(string key, string location = "video")
	{

		// A NONE key is logged and dropped without a server call.
		if (key == FreeCurrencyOneTimeOffer.FreeType.NONE.ToString()) {
			UnityEngine.Debug.LogError("CallClaimRewardService tag is NONE from:" + location);
			return;
		}

		if (OnCallClaim != null)
						OnCallClaim ();
		Singleton<ExternalCommunicator>.Instance.userService.ClaimFreeCurrency(key);
	}

	public void OnFreeCurrencyClaimed(JSONObject data)
    {
		string rewardKey = data["rewardKey"].str;
		bool claimed = data["claimed"].b;

		// An unclaimed reply still calls triggerComplete with success set to true, an empty type
		// and zero, so a pending offer callback runs without crediting anything.
		if(claimed)
		{
			int currencyAmount = (int)data["currencyAmount"].n;
			string currencyType = data["currencyType"].str;
			Singleton<UserGameInfo>.Instance.claimedFreeCurrency = data["claimedFreeCurrency"];
			
			// Video keys are matched against the VideoType names and never reach triggerComplete,
			// so any pending offer callback stays set.
			if(rewardKey == WatchVideoComponent.VideoType.VIDEOGOLD_REWARD.ToString() || rewardKey == WatchVideoComponent.VideoType.VIDEOCHIPS_REWARD.ToString()) {
				// Video rewards go to the video listener, if one is still subscribed.
				if(onAddWatchedAndVerified != null)
					onAddWatchedAndVerified(rewardKey);
			} else {
				triggerComplete(true, currencyType, currencyAmount);
			}
		
		}else{
			triggerComplete(true, string.Empty, 0);
		}

		if (OnClaimed != null)
			OnClaimed ();
	}
}
