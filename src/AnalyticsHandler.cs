/*
 * Routes the game's analytics and attribution through one component: Google Analytics, the
 * DeltaDNA SDK and AppsFlyer, plus the Facebook manager for purchases. Init has to run first. It
 * starts Google Analytics (except on amazon_kindle), subscribes to server errors and starts
 * DeltaDNA. DeltaDNA then sends the first-run and attribution events, starts a 60-second heartbeat
 * and asks for the startGame engagement. The engagement either copies server-chosen groups and
 * flags into UserGameInfo or times out after 15 seconds, and the result is reported through
 * AnalyticsCompleteDelegate. Every Delta* helper builds an EventBuilder and funnels it into
 * RecordEvent, which can append a shared set of player-state fields before handing the event to
 * DeltaDNA.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.norvira.gop_tt.communications.api;
using com.norvira.gop_tt.communications.api.services;
using System.Globalization;
using System.Linq;
using DeltaDNA;
using com.norvira.gop_tt.client.worldnav.controller;

public class AnalyticsHandler : Singleton<AnalyticsHandler>
{
	/// <summary>
	/// Set to false here and not changed by any code in this class.
	/// </summary>
	private bool gameAnalyticsInit = false;
	private bool kontagentAnalyticsInit = false;
	private bool appsflyersInit = false;
	/// <summary>
	/// Set only by Init once the Google Analytics prefab is created; every Google Analytics call
	/// checks it so that amazon_kindle builds, where googleAnalytics stays null, skip those calls.
	/// </summary>
	private bool googleAnalyticsInit = false;
	/// <summary>
	/// Holds the component from the instantiated GAv4 prefab; it is null until Init runs on a
	/// provider other than amazon_kindle.
	/// </summary>
	public GoogleAnalyticsV4 googleAnalytics;
	public static string GOLD_CURRENCY_NAME = "gold";
	public static string CHIPS_CURRENCY_NAME = "chips";
	/// <summary>
	/// Starts empty and is replaced wholesale by the engagement's "parameters" dictionary when a
	/// startGame response carrying them arrives before the timeout.
	/// </summary>
	public Dictionary <string,object> engagementData = new Dictionary<string, object>();
	/// <summary>
	/// PlayerPrefs key for the first-run flag; a missing key reads as 1, so a fresh install counts
	/// as first run until InitDeltaDNA stores 0.
	/// </summary>
	private static readonly string PF_KEY_FIRST_RUN = "DDSDK_FIRST_RUN";
	/// <summary>
	/// Set by the 15-second timeout so that a late engagement response is ignored and onComplete is
	/// not called a second time.
	/// </summary>
	private bool engagementFailed = false;
	/// <summary>
	/// Kept in memory only, so the first-payment mark can be given at most once per app run and
	/// resets on restart.
	/// </summary>
	private bool firstPaymentDone = false;

	/// <summary>
	/// Must be called before any event method. It sets up Google Analytics first so that
	/// googleAnalyticsInit is already true when InitDeltaDNA calls KeepAlive. onComplete is later
	/// invoked exactly once, with true or false, by the engagement logic in InitDeltaDNA.
	/// </summary>
	public void Init(AnalyticsCompleteDelegate onComplete)
	{
		if(Application.isEditor)
		{
			
		}
		// Google Analytics is skipped entirely on amazon_kindle; later calls rely on
		// googleAnalyticsInit staying false there.
		if(Singleton<YConfig>.Instance.Config.deviceProvider != "amazon_kindle")
		{

			// Loads the GAv4 prefab from a Resources folder and instantiates it; the prefab must
			// exist at that path and carry a GoogleAnalyticsV4 component, or the next lines fail.
			GameObject go1 = UnityEngine.Object.Instantiate(Resources.Load("googleanalytics/GAv4")) as GameObject;
			googleAnalytics = go1.GetComponent<GoogleAnalyticsV4>();
			googleAnalytics.bundleVersion = Singleton<YConfig>.Instance.Config.appVersion;
			// Uses the game's own user id so Google Analytics sessions line up with the DeltaDNA
			// user id passed in StartSDK.
			googleAnalytics.SetUserIDOverride(Singleton<UserGameInfo>.Instance.userId.ToString());
			googleAnalytics.StartSession();
			googleAnalyticsInit = true;
		}

		// After this subscription, each server error reaches OnError and becomes a showScreen
		// event.
		Singleton<ExternalCommunicator>.Instance.errorService.OnErrorReceived += OnError;
		InitDeltaDNA(onComplete);

	}

	/// <summary>
	/// Turns a server error into a showScreen event named "Error:" plus the message code, with
	/// screen type ErrorDialog; for example code 12 gives screenName "Error:12".
	/// </summary>
	public void OnError(ErrorMessageObject errorMsg)
	{
		DeltaScreenEvent("Error:"+errorMsg.MessageCode.ToString(),"ErrorDialog");
	}

	public void SetupGameAnalytics()
	{

	}

	public void LogGACriticalError(string msg)
	{

	}
	
	public void LogGADesignEvent(string msg)
	{

	}
	
	/// <summary>
	/// Timeout for the startGame engagement: after s seconds it marks the engagement as failed and
	/// reports false. A successful response stops it through StopAllCoroutines before it fires.
	/// </summary>
	private IEnumerator failAfterSecconds(int s, AnalyticsCompleteDelegate onComplete)
	{
		yield return new WaitForSeconds(s);
		engagementFailed = true;
		onComplete(false);
	}

	/// <summary>
	/// Configures and starts DeltaDNA, then sends first-run and attribution events, starts the
	/// KeepAlive loop and requests the startGame engagement. The settings and timestamp function
	/// are applied before StartSDK so that every event, including the ones sent here, uses them.
	/// </summary>
	private void InitDeltaDNA(AnalyticsCompleteDelegate onComplete )
	{
		if(Debug.isDebugBuild)
		{
			DDNA.Instance.Settings.DebugMode = true;
		}

		DDNA.Instance.ClientVersion = Singleton<YConfig>.Instance.Config.appVersion;
		// Event timestamps come from TimeManager's Unix seconds rather than the device clock, so a
		// wrong device time does not skew event times.
		DDNA.Instance.SetTimestampFunc( () => {return  UITools.UnixTimeStampToDateTime(Singleton<TimeManager>.Instance.getUnixTimeSeconds());} );
		// The SDK's automatic new-player event is turned off because the code below sends its own
		// newPlayer event with userCountry attached.
		DDNA.Instance.Settings.OnFirstRunSendNewPlayerEvent = false;
		DDNA.Instance.Settings.BackgroundEventUploadRepeatRateSeconds = 10;
		DDNA.Instance.StartSDK(Singleton<YConfig>.Instance.Config.envKey, Singleton<YConfig>.Instance.Config.collectUrl, Singleton<YConfig>.Instance.Config.engageUrl, Singleton<UserGameInfo>.Instance.userId.ToString());
		// Both conditions must hold: the server marks the user as new, and this device has not yet
		// stored 0 under the first-run key. A new account on a device that has already run the
		// game therefore sends no newPlayer event.
		if(Singleton<UserGameInfo>.Instance.isNew && PlayerPrefs.GetInt(PF_KEY_FIRST_RUN, 1) > 0)
		{
			EventBuilder builder = new EventBuilder();
			// AddParam returns the builder itself, so adv and builder are the same object here.
			EventBuilder adv = builder.AddParam("userCountry",Singleton<UserGameInfo>.Instance.country);

			RecordEvent("newPlayer", adv, false);
			// Clears the flag only after the event is recorded, so the event is sent once per
			// install.
			PlayerPrefs.SetInt(PF_KEY_FIRST_RUN, 0);
		}

		setupAppsflyers();
		// On standalone builds the attribution event is built from the affiliate and campaign ids
		// held in UserGameInfo, using the same appsFlyerAttribution event name that
		// didReceiveConversionData uses.
		if(Singleton<YConfig>.Instance.Config.buildPlatform == "standalone")
		{
			EventBuilder builder = new EventBuilder();
			string affiliateID = Singleton<UserGameInfo>.Instance.affiliateId;
			string campaignID = Singleton<UserGameInfo>.Instance.campainId;
			builder.AddParam("afAttrMediaSource", affiliateID);
			builder.AddParam("afAttrCampaign",campaignID);
			// Organic only when both ids equal "Organic". For example, affiliate "abc" with
			// campaign "x1" gives acquisitionChannel "abc::x1" and status NON-ORGANIC.
			if(affiliateID == "Organic" && campaignID == "Organic")
			{
				builder.AddParam("acquisitionChannel","Organic");
				builder.AddParam("afAttrStatus","ORGANIC");
			}
			else
			{
				builder.AddParam("acquisitionChannel",affiliateID+"::"+campaignID);
				builder.AddParam("afAttrStatus","NON-ORGANIC");
			}
			
			
			RecordEvent("appsFlyerAttribution", builder, false);
		}
	
		// Starts the heartbeat chain; KeepAlive reschedules itself, so it is called only this once
		// from here.
		KeepAlive();

		// The timeout starts before the request, so a response that never arrives still ends with
		// onComplete(false) after 15 seconds.
		StartCoroutine(failAfterSecconds(15, onComplete));
		DDNA.Instance.RequestEngagement("startGame", null, (Dictionary<string, object> response) =>
		{
			// A response arriving after the timeout has already reported false is dropped, so none
			// of its values reach UserGameInfo.
			if(engagementFailed)return;
			// A null response, or one without "parameters", still falls through to
			// onComplete(true); only the timeout reports false.
			if (response != null
			    && response.ContainsKey("parameters"))
			{
				Dictionary<string, object> parameters = (Dictionary<string, object>) response["parameters"];
				if(parameters.ContainsKey("allSaloonsUnlocked"))
				{
					Singleton<UserGameInfo>.Instance.AllSaloonsUnlocked = Convert.ToBoolean(parameters["allSaloonsUnlocked"]);
					// Navigation access data is refreshed right away so the unlocked state shows
					// without waiting for another update.
					PlayerNavigationController.data.UpdateAllAccessData();
				}
				if(parameters.ContainsKey("engagementDiscountGroup"))
				{
					Singleton<UserGameInfo>.Instance.engagementDiscountGroup = parameters["engagementDiscountGroup"].ToString();
				}
				if(parameters.ContainsKey("engagementBonusCollectGroup"))
				{
					Singleton<UserGameInfo>.Instance.engagementBonusCollectGroup = parameters["engagementBonusCollectGroup"].ToString();
				}
				if(parameters.ContainsKey("engagementIAPGroup"))
				{
					Singleton<UserGameInfo>.Instance.engagementIAPGroup = parameters["engagementIAPGroup"].ToString();
				}
				if(parameters.ContainsKey("engagementPromoMessageGroup"))
				{
					Singleton<UserGameInfo>.Instance.engagementPromoMessageGroup = parameters["engagementPromoMessageGroup"].ToString();
				}
				if(parameters.ContainsKey("engagementOfferGroup"))
				{
					Singleton<UserGameInfo>.Instance.engagementOfferGroup = parameters["engagementOfferGroup"].ToString();
				}
				if(parameters.ContainsKey("xpDoublerActivated"))
				{
					Singleton<UserGameInfo>.Instance.XpDoublerActivated = Convert.ToBoolean(parameters["xpDoublerActivated"]);
				}
				if(parameters.ContainsKey("engagementComfortPriceGroup"))
				{
					Singleton<UserGameInfo>.Instance.engagementComfortPriceGroup = parameters["engagementComfortPriceGroup"].ToString();
				}
				if(parameters.ContainsKey("scalableShopBanner"))
				{
					// The value is cast to string, so it must arrive as a string; only "1" turns
					// the banner on, and scalableShopBannerSet records that the server made a
					// choice.
					Singleton<UserGameInfo>.Instance.scalableShopBanner = ((string)parameters["scalableShopBanner"]) == "1" ? true : false;
					Singleton<UserGameInfo>.Instance.scalableShopBannerSet = true;
				}
				// Keeps the whole parameters dictionary, including keys not handled above, for
				// getEngagementData.
				engagementData = parameters;
			}
			onComplete(true);
			// Stops the timeout coroutine so it cannot later set engagementFailed or call
			// onComplete(false). It also stops any other coroutine on this component, but not the
			// KeepAlive Invoke, which is not a coroutine.
			StopAllCoroutines();
		});
	}

	/// <summary>
	/// Converts the stored engagement parameters into a JSONObject whose values are all strings,
	/// built from each value's ToString; it is empty if no engagement parameters have arrived.
	/// </summary>
	public JSONObject getEngagementData()
	{
		JSONObject jso = new JSONObject();
		foreach(KeyValuePair<string,object> pair in engagementData)
		{
			jso.AddField(pair.Key, pair.Value.ToString());
		}
		return jso;
	}


	/// <summary>
	/// AppsFlyer is configured only when the config has a non-empty dev key. Launch tracking and
	/// the conversion-data request happen in the same step, so builds without a key never send
	/// attribution from AppsFlyer.
	/// </summary>
	private void setupAppsflyers()
	{
		if(Singleton<YConfig>.Instance.Config.appsflyerDevkey !=  string.Empty)
		{		
			AppsFlyer.setAppsFlyerKey (Singleton<YConfig>.Instance.Config.appsflyerDevkey);
			AppsFlyer.setAppID (Singleton<YConfig>.Instance.Config.appId);
			AppsFlyer.setCurrencyCode ("USD");
			AppsFlyer.trackAppLaunch ();
			AppsFlyer.setIsDebug (Debug.isDebugBuild);
			AppsFlyer.setCustomerUserID (Singleton<UserGameInfo>.Instance.userId.ToString());
			AppsFlyer.setGCMProjectNumber("YOUR_GCM_PROJECT_NUMBER");
			// Passes this component's GameObject name and two method names, so conversion results
			// come back to didReceiveConversionData or didReceiveConversionDataWithError; renaming
			// those methods or the GameObject breaks the link.
			AppsFlyer.loadConversionData (name, "didReceiveConversionData", "didReceiveConversionDataWithError");
			appsflyersInit = true;
		}
	}

	public string GetDeltaSessionID()
	{
		return DDNA.Instance.SessionID;
	}
	
	/// <summary>
	/// Unity calls this on quit, which stops the SDK.
	/// </summary>
	private void OnApplicationQuit()
	{
		DDNA.Instance.StopSDK();
	}

	/// <summary>
	/// Records an event with no custom parameters; it still gets the shared player-state fields
	/// when addDefaultParameters is true.
	/// </summary>
	public void RecordEvent(string eventName, bool addDefaultParameters)
	{
		RecordEvent(eventName, new Dictionary<string, object>(), addDefaultParameters);
	}

	/// <summary>
	/// A null builder becomes an empty dictionary, so the event is still recorded rather than
	/// dropped by the null check in the dictionary overload.
	/// </summary>
	public void RecordEvent(string eventName, EventBuilder eventParams, bool addDefaultParameters)
	{
		RecordEvent(eventName, eventParams != null ? eventParams.ToDictionary() : new Dictionary<string, object>(), addDefaultParameters);
	}

	/// <summary>
	/// Every event in this class ends up here. With addDefaultParameters true it appends the
	/// player-state fields and then sends the event to DeltaDNA. The dictionary is changed in
	/// place, and Dictionary.Add throws on a duplicate key, so callers that ask for defaults must
	/// not already set any default key except userSegment, which is checked.
	/// </summary>
	public void RecordEvent(string eventName, Dictionary<string, object> eventParams, bool addDefaultParameters )
	{
		// A null dictionary is dropped silently, with no event sent.
		if(eventParams == null)
		{
			return;
		}
		if(addDefaultParameters)
		{
			eventParams.Add("chipsBalance", Singleton<UserGameInfo>.Instance.chips);
			eventParams.Add("goldBalance", Singleton<UserGameInfo>.Instance.gold);
			eventParams.Add("userLevel", Singleton<UserGameInfo>.Instance.level);
			eventParams.Add("connectProvider", Singleton<UserGameInfo>.Instance.connectProvider.ToUpper());
			eventParams.Add("sessionCount", Singleton<UserGameInfo>.Instance.loginCount);
			// The hour is taken from the device's local clock (0 to 23), unlike event timestamps,
			// which use server time.
			int localHour = DateTime.Now.Hour;
			// Config is checked for null here so appVersion falls back to an empty string.
			eventParams.Add("appVersion",Singleton<YConfig>.Instance.Config == null ? string.Empty : Singleton<YConfig>.Instance.Config.appVersion);
			eventParams.Add("localTimeHour",localHour);
			// userSegment is the only default field a caller may override; for example, a
			// caller-supplied userSegment 2 is kept rather than replaced.
			if(!eventParams.ContainsKey("userSegment"))
			{
				eventParams.Add("userSegment", Singleton<UserGameInfo>.Instance.userSegment);
			}
			eventParams.Add("sessionTime", Singleton<UserGameInfo>.Instance.GetCurrentSessionTime());
			eventParams.Add("totalPlayTime", Singleton<UserGameInfo>.Instance.GeTotalSessionTime());
			eventParams.Add("totalHandsPlayed", Singleton<UserGameInfo>.Instance.totalHandsPlayed);
			// The account creation time is sent in the SDK's event timestamp format through
			// GetDeltaTimeStampFromUnixTime.
			eventParams.Add("startDate", GetDeltaTimeStampFromUnixTime(Singleton<UserGameInfo>.Instance.AccountCreatedAt));
		}
		
		DDNA.Instance.RecordEvent(eventName, eventParams);
	}

	/// <summary>
	/// Logs a screen view to Google Analytics only; it does nothing when Google Analytics was not
	/// started.
	/// </summary>
	public void LogGoogleUserScreen(string locationName)
	{
		if(googleAnalyticsInit)
		{
			googleAnalytics.LogScreen (locationName);
		}
	}

	/// <summary>
	/// Heartbeat: sends a Google Analytics KeepAlive event when available and a DeltaDNA
	/// updateEvent, then schedules itself again in 60 seconds through Invoke. Each call adds a new
	/// link to the chain, so calling it from elsewhere would add a second 60-second stream of
	/// events.
	/// </summary>
	public void KeepAlive()
	{
		if(googleAnalyticsInit)
		{
			googleAnalytics.LogEvent("LoadTest","KeepAlive","Actives",1);
		}

		EventBuilder builder = new EventBuilder();
		// An empty country is sent as null instead of an empty string; isElite is sent as 1 or 0.
		builder.AddParam("userCountry", Singleton<UserGameInfo>.Instance.country == string.Empty ? null :Singleton<UserGameInfo>.Instance.country )
				.AddParam("appVersion", Singleton<YConfig>.Instance.Config.appVersion)
				.AddParam("gameLanguage",Localization.language)
				.AddParam("sessionCount", Singleton<UserGameInfo>.Instance.loginCount)
				.AddParam("isElite", Singleton<UserGameInfo>.Instance.isElite ? 1 : 0);
		RecordEvent("updateEvent",builder, false);
		try
		{
			// Invoke finds the method by its string name, so renaming KeepAlive silently ends the
			// loop.
			Invoke("KeepAlive", 60.0f);
		}
		catch
		{

		}
		

	}

	/// <summary>
	/// AppsFlyer calls this by name when conversion data fails to load; the failure is only logged.
	/// </summary>
	public void didReceiveConversionDataWithError(string json)
	{
		Debug.LogError("JSON FAILED:"+json);
	}

	/// <summary>
	/// AppsFlyer calls this by name with the conversion JSON. It records an appsFlyerAttribution
	/// event with the af* fields and, for a new user with a non-empty af_sub5, registers that value
	/// as the affiliate with the user service.
	/// </summary>
	public void didReceiveConversionData(string json)
	{
		Debug.Log("json:"+json);

		JSONObject jso = new JSONObject(json);

		EventBuilder builder = new EventBuilder();
		

		// Missing media_source or campaign fields become empty strings, which the next check
		// treats as organic.
		string affiliateID = jso.HasField("media_source") == true ? jso["media_source"].str: string.Empty;
		string campaignID =  jso.HasField("campaign") == true ? jso["campaign"].str: string.Empty;
		builder.AddParam("afAttrMediaSource", affiliateID);
		builder.AddParam("afAttrCampaign",campaignID );

		// Organic only when both are empty. For example, media_source "net1" with campaign "c2"
		// gives acquisitionChannel "net1::c2". Unlike the standalone path, no afAttrStatus is set
		// here, because af_status is copied below.
		if(affiliateID == string.Empty && campaignID == string.Empty)
		{
			builder.AddParam("acquisitionChannel","Organic");
		}
		else
		{
			builder.AddParam("acquisitionChannel",affiliateID+"::"+campaignID);
		}
		

		// af_status is uppercased, so "Organic" is sent as "ORGANIC", matching the value the
		// standalone path sends.
		builder.AddParam("afAttrStatus", jso.HasField("af_status") == true ? jso["af_status"].str.ToUpper() : string.Empty);
		builder.AddParam("afAttrMessage", jso.HasField("af_message") == true ? jso["af_message"].str : string.Empty);
		builder.AddParam("afAttrClickID", jso.HasField("clickid") == true ? jso["clickid"].str : string.Empty);
		builder.AddParam("afAttrSiteID", jso.HasField("af_siteid") == true ? jso["af_siteid"].str : string.Empty);
		builder.AddParam("afAttrSub1", jso.HasField("af_sub1") == true ? jso["af_sub1"].str : string.Empty);
		builder.AddParam("afAttrSub2", jso.HasField("af_sub2") == true ? jso["af_sub2"].str : string.Empty);
		builder.AddParam("afAttrSub3", jso.HasField("af_sub3") == true ? jso["af_sub3"].str : string.Empty);
		builder.AddParam("afAttrSub4", jso.HasField("af_sub4") == true ? jso["af_sub4"].str : string.Empty);
		builder.AddParam("afAttrSub5", jso.HasField("af_sub5") == true ? jso["af_sub5"].str : string.Empty);
		// The click and install times are added only when present and non-empty; absent times are
		// left out rather than sent as empty strings.
		if(jso.HasField("click_time") && jso["click_time"].str != string.Empty)
		{
			builder.AddParam("afAttrClickTime", jso["click_time"].str);
		}
		if(jso.HasField("install_time") && jso["install_time"].str != string.Empty)
		{
			builder.AddParam("afAttrInstallTime", jso["install_time"].str); 
		}
		
		builder.AddParam("afAttrAgency", jso.HasField("agency") == true ? jso["agency"].str : string.Empty);
		// afAttrIsFacebook is false when is_fb is missing, and otherwise takes the boolean from
		// the JSON.
		builder.AddParam("afAttrIsFacebook", jso.HasField("is_fb") == true && jso["is_fb"].b);
		builder.AddParam("afAttrAdgroupName", jso.HasField("adgroup_name") == true ? jso["adgroup_name"].str : string.Empty);
		builder.AddParam("afAttrAdgroupID", jso.HasField("adgroup_id") == true ? jso["adgroup_id"].str : string.Empty);
		builder.AddParam("afAttrCampaignID", jso.HasField("campaign_id") == true ? jso["campaign_id"].str : string.Empty);
		builder.AddParam("afAttrAdsetName", jso.HasField("adset_name") == true ? jso["adset_name"].str : string.Empty);
		builder.AddParam("afAttrAdsetID", jso.HasField("adset_id") == true ? jso["adset_id"].str : string.Empty);
		builder.AddParam("afAttrAdID", jso.HasField("ad_id") == true ? jso["ad_id"].str : string.Empty);
		// The raw JSON is attached so fields not mapped above can still be recovered from the
		// event.
		builder.AddParam("appsflyerRawData", json);

		RecordEvent("appsFlyerAttribution", builder, false);

		// af_sub5 is read twice: once as afAttrSub5 in the event, and here as the id sent to
		// RegisterAffiliate.
		string  trackID = jso.HasField("af_sub5") == true ? jso["af_sub5"].str : string.Empty;
		if(Singleton<UserGameInfo>.Instance.isNew && trackID != string.Empty)
		{
			Singleton<ExternalCommunicator>.Instance.userService.RegisterAffiliate(trackID);
		}
	}


	
	/// <summary>
	/// Sends an af_purchase rich event to AppsFlyer. The revenue string is passed through
	/// unchanged, the currency is fixed to USD, and the package name and sku are used as the
	/// content type and id.
	/// </summary>
	public void AppsflyerPurchase(string _value, PackageData _packageData)
	{		
		Dictionary<string, string> eventValue = new Dictionary<string, string>();
		eventValue.Add ("af_revenue", _value);
		eventValue.Add ("af_content_type",_packageData.name);
		eventValue.Add ("af_content_id",_packageData.sku );
		eventValue.Add ("af_currency",  "USD");
		AppsFlyer.trackRichEvent ("af_purchase",eventValue);
	}

	/// <summary>
	/// Reports one in-app purchase to Google Analytics (when started), AppsFlyer, Facebook and
	/// DeltaDNA. The price string is parsed with the invariant culture, so it must use a dot
	/// decimal separator, for example "4.99". The DeltaDNA transaction event carries its own copy
	/// of the player-state fields.
	/// </summary>
	public void TrackPurchase(string _value, PackageData packageData, string receipt, bool isSale = false,
		int userSegment = 0, string engagementDiscountGroup = "", string engagementPromoMessageGroup = "",string engagementOfferGroup = "", string engagementBonusCollectGroup = "", int inAppPurchaseCount = 0, int sessionCount = 0,
		string paymentPoint = "", int comfortPrice = 0
		)
	{
		string transactionServer = string.Empty;
		if(googleAnalyticsInit)
		{
			googleAnalytics.LogTransaction(packageData.sku,"In-Game Store",Convert.ToDouble(_value, System.Globalization.CultureInfo.InvariantCulture),0,0);
		}
		Debug.Log("AppsFlyer.trackEvent -purchase :"+_value);
		AppsflyerPurchase(_value, packageData);
		// The transaction server is GOOGLE for every provider except amazon_kindle, which gets
		// AMAZON.
		transactionServer = "GOOGLE";
		if(Singleton<YConfig>.Instance.Config.deviceProvider == "amazon_kindle")
			transactionServer = "AMAZON";

		Singleton<FacebookManager>.Instance.TrackPurchase(float.Parse(_value, System.Globalization.CultureInfo.InvariantCulture));
		ProductBuilder productsResived = new ProductBuilder();
		
		List<int> shopItemIds = packageData.items;
		// Each item id in the package is looked up in the shop. Ids the shop does not know are
		// skipped, and each found item counts as quantity 1.
		for( int i = 0; i < shopItemIds.Count; i++ )
		{
			ItemData rewardItem =  Singleton<ShopController>.Instance.GetItem(shopItemIds[i]);
			if(rewardItem != null)
			{
				productsResived.AddItem(rewardItem.name,rewardItem.type, 1);
			}
		}

		bool isFirstPayment = false;
		// The purchase is marked as first payment only when PaymentVerificationManager's last user
		// segment is 4 and no purchase has been marked since the app started.
		if(!firstPaymentDone && Singleton<PaymentVerificationManager>.Instance.lastUserSegment == 4)
		{
			firstPaymentDone = true;
			isFirstPayment = true;
		}
		string buildPlarform = Singleton<YConfig>.Instance.Config.buildPlatform;


		int localHour = DateTime.Now.Hour;
		 
		// userSegment and comfortPrice come from PaymentVerificationManager instead of the
		// matching method arguments. The player-state fields are added by hand because the event
		// is recorded with addDefaultParameters false.
		EventBuilder builder = new EventBuilder()
			.AddParam("isSale", isSale)
			.AddParam("inAppPurchaseCount", inAppPurchaseCount)
			.AddParam ("comfortPrice", Singleton<PaymentVerificationManager>.Instance.lastComfortPrice)
			.AddParam("isFirstPayment", isFirstPayment)
			.AddParam("paymentPoint", paymentPoint)
			.AddParam("userSegment", Singleton<PaymentVerificationManager>.Instance.lastUserSegment)
			.AddParam("engagementDiscountGroup", engagementDiscountGroup)
			.AddParam("engagementOfferGroup", engagementOfferGroup)
			.AddParam("engagementPromoMessageGroup",engagementPromoMessageGroup)
			.AddParam("engagementBonusCollectGroup",engagementBonusCollectGroup)
			.AddParam("localTimeHour", localHour)
			.AddParam("transactionName", "IAP - " + packageData.sku)
			.AddParam("productID", packageData.sku)
			.AddParam("packageName", packageData.name)
			.AddParam("buildPlatform",buildPlarform)
			.AddParam("paymentCountry", ClientInfo.CountryCode)
			.AddParam("transactionReceipt", receipt)
			.AddParam("transactionType", "PURCHASE")
			.AddParam("productsReceived", productsResived)
			.AddParam("transactionServer",transactionServer)
			.AddParam("chipsBalance", Singleton<UserGameInfo>.Instance.chips)
			.AddParam("goldBalance", Singleton<UserGameInfo>.Instance.gold)
			.AddParam("userLevel", Singleton<UserGameInfo>.Instance.level)
			.AddParam("connectProvider", Singleton<UserGameInfo>.Instance.connectProvider.ToUpper())
			.AddParam("sessionCount", Singleton<UserGameInfo>.Instance.loginCount)
			.AddParam("appVersion", Singleton<YConfig>.Instance.Config.appVersion)
			.AddParam("sessionTime", Singleton<UserGameInfo>.Instance.GetCurrentSessionTime())
			.AddParam("totalPlayTime", Singleton<UserGameInfo>.Instance.GeTotalSessionTime())
			.AddParam("totalHandsPlayed", Singleton<UserGameInfo>.Instance.totalHandsPlayed)
			.AddParam("startDate", GetDeltaTimeStampFromUnixTime(Singleton<UserGameInfo>.Instance.AccountCreatedAt))
			.AddParam("productsSpent", new ProductBuilder().AddRealCurrency("USD",Convert.ToInt32(_value.Replace(".",string.Empty))));
		
		// Recorded with false because the builder already holds the default keys; with true,
		// RecordEvent's Add calls would hit duplicates such as chipsBalance.
		RecordEvent("transaction", builder, false);
		
	}

	/// <summary>
	/// Records a coupon claim with the coupon code and the shared player-state fields.
	/// </summary>
	public void DeltaClaimCouponEvent(string couponCode)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("couponCode", couponCode);
		
		RecordEvent("claimCouponEvent", builder, true);
	}

	/// <summary>
	/// The reward item name is sent only when non-empty, while the chip and gold rewards are always
	/// sent, even when zero.
	/// </summary>
	public void DeltaChallengeRewardClaimEvent(string challengeType, int challengeWins, int challengeStrikes, long challengeRewardChips, long challengeRewardGold, string challengeRewardItemName)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("challengeRewardChips", challengeRewardChips);
		builder.AddParam("challengeRewardGold", challengeRewardGold);
		if (challengeRewardItemName != string.Empty)
		{
			builder.AddParam("challengeRewardItemName", challengeRewardItemName);
		}
		builder.AddParam("challengeType", challengeType);
		builder.AddParam("challengeWins", challengeWins);
		builder.AddParam("challengeStrikes", challengeStrikes);
		
		RecordEvent("challengeRewardClaimedEvent", builder, true);
	}

	/// <summary>
	/// Records the start of a challenge, with its type as the only custom field.
	/// </summary>
	public void DeltaChallengeStartEvent(string challengeType)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("challengeType", challengeType);
		
		RecordEvent("challengeStartEvent", builder, true);
	}

	/// <summary>
	/// Records a finished challenge round with the wins and strikes so far.
	/// </summary>
	public void DeltaChallengeRoundEndedEvent(string challengeType, int challengeWins, int challengeStrikes)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("challengeType", challengeType);
		builder.AddParam("challengeWins", challengeWins);
		builder.AddParam("challengeStrikes", challengeStrikes);
		
		RecordEvent("challengeRoundEnded", builder, true);
	}

	/// <summary>
	/// Generic UI interaction event; DeltaNotEnoughVCUIEvent sends the same uiInteraction event
	/// name with one extra reason field.
	/// </summary>
	public void DeltaUIEvent(string _name, string _action, string _type, string _location)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("UIName", _name);
		builder.AddParam("UIAction", _action);
		builder.AddParam("UIType", _type);
		builder.AddParam("UILocation", _location);
		RecordEvent("uiInteraction", builder, true);
	}
	
	/// <summary>
	/// Both revenge overloads send revengePopupEvent. This one adds the purchase context (package,
	/// platform, country, sale and segment), and its userSegment argument overrides the default
	/// userSegment that RecordEvent would otherwise add.
	/// </summary>
	public void DeltaRevengePurchaseActionEvent(string _actionName, int _revengePopupPricePointSpot1, int _revengePopupPricePointSpot2, int _revengePopupPricePointSpot3, string _revengePopupPackageNameSpot1,string _revengePopupPackageNameSpot2,string _revengePopupPackageNameSpot3,
	                                            bool _isSale, int _inAppPurchaseCount, int _comfortPrice, int _userSegment, string _buildPlatform, PackageData packageData)
	{
		EventBuilder builder = new EventBuilder();

		builder.AddParam("revengePopupAction", _actionName);
		builder.AddParam("revengePopupPricePointSpot1", _revengePopupPricePointSpot1);
		builder.AddParam("revengePopupPricePointSpot2", _revengePopupPricePointSpot2);
		builder.AddParam("revengePopupPricePointSpot3", _revengePopupPricePointSpot3);
		builder.AddParam("revengePopupPackageNameSpot1", _revengePopupPackageNameSpot1);
		builder.AddParam("revengePopupPackageNameSpot2", _revengePopupPackageNameSpot2);
		builder.AddParam("revengePopupPackageNameSpot3", _revengePopupPackageNameSpot3);
		builder.AddParam("inAppPurchaseCount", _inAppPurchaseCount );
		builder.AddParam("comfortPrice", _comfortPrice );
		builder.AddParam("transactionName", "IAP - " + packageData.sku);
		builder.AddParam("packageName", packageData.name);
		builder.AddParam("buildPlatform", _buildPlatform);
		builder.AddParam("paymentCountry", ClientInfo.CountryCode);
		builder.AddParam("isSale", _isSale);
		builder.AddParam("userSegment", _userSegment );

		RecordEvent("revengePopupEvent", builder, true);
	}

	/// <summary>
	/// Sends the revenge popup action with only the three price points and package names, without
	/// purchase context.
	/// </summary>
	public void DeltaRevengeActionEvent(string _actionName, int _revengePopupPricePointSpot1, int _revengePopupPricePointSpot2, int _revengePopupPricePointSpot3, string _revengePopupPackageNameSpot1,string _revengePopupPackageNameSpot2,string _revengePopupPackageNameSpot3)
	{
		EventBuilder builder = new EventBuilder();
		
		builder.AddParam ("revengePopupAction", _actionName);
		builder.AddParam ("revengePopupPricePointSpot1", _revengePopupPricePointSpot1);
		builder.AddParam ("revengePopupPricePointSpot2", _revengePopupPricePointSpot2);
		builder.AddParam ("revengePopupPricePointSpot3", _revengePopupPricePointSpot3);
		builder.AddParam ("revengePopupPackageNameSpot1", _revengePopupPackageNameSpot1);
		builder.AddParam ("revengePopupPackageNameSpot2", _revengePopupPackageNameSpot2);
		builder.AddParam ("revengePopupPackageNameSpot3", _revengePopupPackageNameSpot3);
		
		RecordEvent ("revengePopupEvent", builder, true);
	}

	/// <summary>
	/// Sends music and sound settings without the shared player-state fields.
	/// </summary>
	public void DeltaOptionsEvent(string _musicStatus, string _sfxStatus)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("musicStatus", _musicStatus);
		builder.AddParam("sfxStatus", _sfxStatus);
		RecordEvent("options", builder, false);
	}


	/// <summary>
	/// Same fields as DeltaUIEvent plus the reason the player lacked virtual currency.
	/// </summary>
	public void DeltaNotEnoughVCUIEvent(string _name, string _action, string _type, string _location, string _notEnoughVirtualCurrencyReason)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("UIName", _name);
		builder.AddParam("UIAction", _action);
		builder.AddParam("UIType", _type);
		builder.AddParam("UILocation", _location);
		builder.AddParam("notEnoughVirtualCurrencyReason", _notEnoughVirtualCurrencyReason);
		RecordEvent("uiInteraction", builder, true);
	}

	/// <summary>
	/// Records a private-game action with the shared player-state fields.
	/// </summary>
	public void DeltaPrivateGameActionEvent(string privateGameAction)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("privateGameAction", privateGameAction);
		RecordEvent("privateGameAction", builder, true);
	}
	
	/// <summary>
	/// lockedStatus defaults to "UNLOCKED" when the caller does not give one.
	/// </summary>
	public void DeltaNavigationEvent(string navigateFrom, string navigateTo, string navigationType, string lockedStatus = "UNLOCKED")
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("navigateFrom",navigateFrom);
		builder.AddParam("navigateTo",navigateTo);
		builder.AddParam("navigationType",navigationType);
		builder.AddParam("lockedStatus", lockedStatus);
		RecordEvent("navigationEvent", builder, true);
	}

	/// <summary>
	/// Sent without default fields; OnError also routes server errors through this method.
	/// </summary>
	public void DeltaScreenEvent(string screenName, string screenType)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("screenName",screenName);
		builder.AddParam("screenType",screenType);
		RecordEvent("showScreen", builder, false);
	}

	/// <summary>
	/// The optional fields are sent only when set: the error and last service when non-empty, and
	/// the recovery time only when above 0. For example, a recovery time of 0f leaves that field
	/// out.
	/// </summary>
	public void DeltaConnectionHandelingEvent(string connectionStatus, string connectionType, string connectionError = "", float connectionRecoveryTime = 0f, string lastServiceCalled ="")
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("connectionStatus",connectionStatus);
		builder.AddParam("connectionType",connectionType);
		if(connectionError != string.Empty)
		{
			builder.AddParam("connectionError",connectionError);
		}
		if(lastServiceCalled != string.Empty)
		{
			builder.AddParam("lastServiceCalled",lastServiceCalled);
		}
		if(connectionRecoveryTime > 0f)
		{
			builder.AddParam("connectionRecoveryTime",connectionRecoveryTime);
		}
		RecordEvent("connectionHandeling", builder, true);
	}

	/// <summary>
	/// Records an application action and its type with the shared player-state fields.
	/// </summary>
	public void DeltaApplicationEvent(string appAction, string appActionType)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("appAction",appAction);
		builder.AddParam("appActionType",appActionType);
		RecordEvent("applicationAction", builder, true);
	}

	/// <summary>
	/// Records a referral action by name with the shared player-state fields.
	/// </summary>
	public void DeltaReferralActionEvent(string referralActionName)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("referralActionName",referralActionName);
		RecordEvent("referralAction", builder, true);
	}

	/// <summary>
	/// Records the chips claimed and achievement level for a referral reward.
	/// </summary>
	public void DeltaReferralClaimRewardEvent(long referralChipsClaimed, int referralAchievementLevel)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("referralChipsClaimed", referralChipsClaimed);
		builder.AddParam("referralAchievementLevel", referralAchievementLevel);
		RecordEvent("referralClaimReward", builder, true);
	}

	/// <summary>
	/// Loading events skip the default fields and add isNewUser instead; a loadingTime of 0 or less
	/// is left out.
	/// </summary>
	public void DeltaLoadingContent(string loadingType, int loadingTime, bool loadingAllContent)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("loadingType",loadingType);
		if(loadingTime > 0)
		{
			builder.AddParam("loadingTime",loadingTime);
		}
		builder.AddParam("loadingAllContent",loadingAllContent);
		builder.AddParam("isNewUser",Singleton<UserGameInfo>.Instance.isNew);
		RecordEvent("loading", builder, false);
	}

	/// <summary>
	/// Same rules as DeltaLoadingContent, but for one file, with its name and whether it came from
	/// the cache.
	/// </summary>
	public void DeltaLoadingSingleFile(string loadingType, int loadingTime, string loadingFileName, bool loadingFromCache)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("loadingType",loadingType);
		if(loadingTime > 0)
		{
			builder.AddParam("loadingTime",loadingTime);
		}
		builder.AddParam("loadingFileName",loadingFileName);
		builder.AddParam("loadingFromCache",loadingFromCache);
		builder.AddParam("isNewUser",Singleton<UserGameInfo>.Instance.isNew);
		RecordEvent("loading", builder, false);
	}

	/// <summary>
	/// Tutorial step by name only; the overload below adds where it happened.
	/// </summary>
	public void DeltaTutorialEvent(string tutorialName)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("tutorialName",tutorialName);
		
		RecordEvent("tutorial", builder, true);
	}

	/// <summary>
	/// Records a tutorial step together with the location name and uid.
	/// </summary>
	public void DeltaTutorialEvent(string tutorialName, string locationName, string locationUid)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("tutorialName",tutorialName);
		builder.AddParam("locationName", locationName);
		builder.AddParam("locationUid", locationUid);
		
		RecordEvent("tutorial", builder, true);
	}

	/// <summary>
	/// Not recorded while HintsController reports the first poker session, unlike the other play
	/// events below, which check whether a tutorial is active.
	/// </summary>
	public void DeltaPlayPokerEvent(string locationType, string locationName, string locationUid, string templateId, long playBuyin, bool isPlayNow, int tableNumber)
	{
		if(Singleton<HintsController>.Instance.FirstTimePoker) return;
		EventBuilder builder = new EventBuilder();
		builder.AddParam("locationType", locationType);
		builder.AddParam("locationName", locationName);
		builder.AddParam("playBuyin", playBuyin);
		builder.AddParam("locationUid", locationUid);
		builder.AddParam("isPlayNow", isPlayNow);
		builder.AddParam("templateId", templateId);
		builder.AddParam("tableNumber", tableNumber);
		
		RecordEvent("playGame", builder, true);
	}

	/// <summary>
	/// Uses the same playGame event name as DeltaPlayPokerEvent but carries no buy-in, table or
	/// play-now fields; it is skipped while a tutorial is active.
	/// </summary>
	public void DeltaBJPokerEvent(string locationType, string locationName, string locationUid, string templateId)
	{
		if(Singleton<HintsController>.Instance.IsTutorialActive()) return;
		EventBuilder builder = new EventBuilder();
		builder.AddParam("locationType", locationType);
		builder.AddParam("locationName", locationName);
		builder.AddParam("locationUid", locationUid);
		builder.AddParam("templateId", templateId);
		
		RecordEvent("playGame", builder, true);
	}

	/// <summary>
	/// Records a rebuy with its buy-in and location; it is skipped while a tutorial is active.
	/// </summary>
	public void DeltaRebuyEvent(long rebuyBuyin, string locationType, string locationName, string locationUid, string templateId)
	{
		if(Singleton<HintsController>.Instance.IsTutorialActive()) return;
		EventBuilder builder = new EventBuilder();
		builder.AddParam("locationType", locationType);
		builder.AddParam("locationName", locationName);
		builder.AddParam("locationUid", locationUid);
		builder.AddParam("templateId", templateId);
		builder.AddParam("rebuyBuyin", rebuyBuyin);
		
		RecordEvent("doRebuy", builder, true);
	}

	/// <summary>
	/// Records a currency change of a given type and amount; it is skipped while a tutorial is
	/// active, so tutorial rewards or costs do not show up here.
	/// </summary>
	public void DeltaEconomyBalanceEvent(string virtualCurrencyType, string economyTransactionType, long economyTransaction)
	{
		if(Singleton<HintsController>.Instance.IsTutorialActive()) return;
		EventBuilder builder = new EventBuilder();
		builder.AddParam("virtualCurrencyType", virtualCurrencyType);
		builder.AddParam("economyTransactionType", economyTransactionType);
		builder.AddParam("economyTransaction", economyTransaction);
		
		RecordEvent("economyBalance", builder, true);
	}

	/// <summary>
	/// Records one blackjack action with its bet and table location.
	/// </summary>
	public void DeltaBlackjackAction(string locationType, string locationName, string locationUid, string templateId, int betAmount, string blackjackAction)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("locationType", locationType);
		builder.AddParam("locationName", locationName);
		builder.AddParam("locationUid", locationUid);
		builder.AddParam("templateId", templateId);
		builder.AddParam("betAmount", betAmount);
		builder.AddParam("blackjackAction", blackjackAction);
		
		RecordEvent("blackjackAction", builder, true);
	}

	/// <summary>
	/// Records a blackjack hand result with its table location.
	/// </summary>
	public void DeltaBlackjackHandResult(string locationType, string locationName, string locationUid, string templateId, string blackjackHandResult)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("locationType", locationType);
		builder.AddParam("locationName", locationName);
		builder.AddParam("locationUid", locationUid);
		builder.AddParam("templateId", templateId);
		builder.AddParam("blackjackHandResult", blackjackHandResult);
		
		RecordEvent("blackjackHandResult", builder, true);
	}

	/// <summary>
	/// Records a bonus spin's chips won, jackpot flag, progress and the two timing values.
	/// </summary>
	public void DeltaSpinBonus(long bonusSpinChipsWon, bool bonusSpinJackpot, int bonusSpinProgress, double bonusSpinTimeBetweenSpin, double bonusSpinTimeTillJackpotSpin)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("bonusSpinChipsWon", bonusSpinChipsWon);
		builder.AddParam("bonusSpinJackpot", bonusSpinJackpot);
		builder.AddParam("bonusSpinProgress", bonusSpinProgress);
		builder.AddParam("bonusSpinTimeBetweenSpin", bonusSpinTimeBetweenSpin);
		builder.AddParam("bonusSpinTimeTillJackpotSpin", bonusSpinTimeTillJackpotSpin);
		
		RecordEvent("bonusSpin", builder, true);
	}

	/// <summary>
	/// The appVersion argument is not sent here; the shared default fields supply appVersion from
	/// the config.
	/// </summary>
	public void DeltaChatEvent(string locationType, string locationName, string locationUid, string templateId, string chatMessage, string appVersion)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("locationType", locationType);
		builder.AddParam("locationName", locationName);
		builder.AddParam("locationUid", locationUid);
		builder.AddParam("templateId", templateId);
		builder.AddParam("chatMessage", chatMessage);
		
		RecordEvent("chatEvent", builder, true);
	}

	/// <summary>
	/// promoAction is sent only when non-empty, and promoTimeLeft only when above 0.
	/// </summary>
	public void DeltaPromoEvent(string promoType, string promoName, string promoAction, string promoFlow, int promoTimeLeft)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("promoType", promoType);
		builder.AddParam("promoName", promoName);
		if(promoAction != string.Empty)
		{
			builder.AddParam("promoAction", promoAction);
		}
		builder.AddParam("promoFlow", promoFlow);
		if(promoTimeLeft > 0)
		{
			builder.AddParam("promoTimeLeft", promoTimeLeft);
		}
		
		RecordEvent("promoMessageEvent", builder, true);
	}

	/// <summary>
	/// offerId is always sent; offerAction only when non-empty and offerTimeLeft only when above 0.
	/// </summary>
	public void DeltaOfferEvent(string offerType, string offerName, string offerAction, int offerTimeLeft, int offerId)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("offerType", offerType);
		builder.AddParam("offerName", offerName);
		builder.AddParam("offerId", offerId);
		if(offerAction != string.Empty)
		{
			builder.AddParam("offerAction", offerAction);
		}

		if(offerTimeLeft > 0)
		{
			builder.AddParam("offerTimeLeft", offerTimeLeft);
		}
		
		RecordEvent("offerEvent", builder, true);
	}

	/// <summary>
	/// Records a saloon unlock with its location type, name and uid.
	/// </summary>
	public void DeltaUnlockSaloonEvent(string locationType, string locationName, string locationUid)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("locationType", locationType);
		builder.AddParam("locationName", locationName);
		builder.AddParam("locationUid", locationUid);
		
		RecordEvent("unlockSaloon", builder, true);
	}

	/// <summary>
	/// Records the number of friends invited.
	/// </summary>
	public void DeltaInviteFriendsEvent(int friendsInvited)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("friendsInvited", friendsInvited);
		
		RecordEvent("inviteFriends", builder, true);
	}

	/// <summary>
	/// Records a Facebook image share with its post ids, error message and flow.
	/// </summary>
	public void DeltaShareImageEvent(string fbPostId, string fbPostPageId, string fbErrorMessage, string shareFlow)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("fbPostId", fbPostId);
		builder.AddParam("fbPostPageId", fbPostPageId);
		builder.AddParam("fbErrorMessage", fbErrorMessage);
		builder.AddParam("shareFlow", shareFlow);
		
		RecordEvent("shareImage", builder, true);
	}

	/// <summary>
	/// Records a gift with its currency type, amount and name.
	/// </summary>
	public void DeltaGiftingEvent(string giftingType, string virtualCurrencyType, int virtualCurrencyAmount, string virtualCurrencyName)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("giftingType", giftingType);
		builder.AddParam("virtualCurrencyType", virtualCurrencyType);
		builder.AddParam("virtualCurrencyAmount", virtualCurrencyAmount);
		builder.AddParam("virtualCurrencyName", virtualCurrencyName);
		
		RecordEvent("gifting", builder, true);
	}

	/// <summary>
	/// Records a bought item with its price, currency and sale flag.
	/// </summary>
	public void DeltaItemBought(string itemType, string itemName, string characterGender, int itemId, int itemAmount, int itemBoughtVirtualCurrencyAmount, string itemBoughtVirtualCurrencyName,string itemBoughtVirtualCurrencyType, bool isSale)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("itemAmount", itemAmount);
		builder.AddParam("itemType", itemType);
		builder.AddParam("itemName", itemName);
		builder.AddParam("characterGender", characterGender);
		builder.AddParam("itemId", itemId);
		builder.AddParam("itemBoughtVirtualCurrencyAmount", itemBoughtVirtualCurrencyAmount);
		builder.AddParam("itemBoughtVirtualCurrencyName", itemBoughtVirtualCurrencyName);
		builder.AddParam("itemBoughtVirtualCurrencyType", itemBoughtVirtualCurrencyType);
		builder.AddParam("isSale", isSale);
		
		RecordEvent("itemBought", builder, true);
	}

	/// <summary>
	/// Same fields as DeltaItemBought, plus the source the item was collected from.
	/// </summary>
	public void DeltaItemCollected(string itemCollectedSource, string itemType, string itemName, string characterGender, int itemId, int itemAmount, int itemBoughtVirtualCurrencyAmount, string itemBoughtVirtualCurrencyName, string itemBoughtVirtualCurrencyType, bool isSale)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("itemCollectedSource", itemCollectedSource);
		builder.AddParam("itemAmount", itemAmount);
		builder.AddParam("itemType", itemType);
		builder.AddParam("itemName", itemName);
		builder.AddParam("characterGender", characterGender);
		builder.AddParam("itemId", itemId);
		builder.AddParam("itemBoughtVirtualCurrencyAmount", itemBoughtVirtualCurrencyAmount);
		builder.AddParam("itemBoughtVirtualCurrencyName", itemBoughtVirtualCurrencyName);
		builder.AddParam("itemBoughtVirtualCurrencyType", itemBoughtVirtualCurrencyType);
		builder.AddParam("isSale", isSale);
		
		RecordEvent("itemCollected", builder, true);
	}


	/// <summary>
	/// Records a badge won with its level and level name.
	/// </summary>
	public void DeltaBadgeWonEvent(string badgeType, int badgeLevel, string badgeLevelName)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("badgeType", badgeType);
		builder.AddParam("badgeLevel", badgeLevel);
		builder.AddParam("badgeLevelName", badgeLevelName);
		
		RecordEvent("badgeWon", builder, true);
	}

	/// <summary>
	/// Records a tournament start with the time waited and the game id.
	/// </summary>
	public void DeltaPlayerTournamentStarted(string badgeType, int timeWaited, string locationType, string locationName, string locationUid, string gameId)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("locationType", locationType);
		builder.AddParam("locationName", locationName);
		builder.AddParam("locationUid", locationUid);
		builder.AddParam("badgeType", badgeType);
		builder.AddParam("timeWaited", timeWaited);
		builder.AddParam("gameId", gameId);
		RecordEvent("playerTournamentStarted", builder, true);
	}

	/// <summary>
	/// Like DeltaPlayerTournamentStarted, plus the number of players still waiting when the player
	/// left.
	/// </summary>
	public void DeltaPlayerLeftTournament(string badgeType, int timeWaited, string locationType, string locationName, string locationUid, string gameId, int playersWaiting)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("locationType", locationType);
		builder.AddParam("locationName", locationName);
		builder.AddParam("locationUid", locationUid);
		builder.AddParam("badgeType", badgeType);
		builder.AddParam("timeWaited", timeWaited);
		builder.AddParam("gameId", gameId);
		builder.AddParam("playersWaiting", playersWaiting);
		RecordEvent("playerLeftTournament", builder, true);
	}

	/// <summary>
	/// Records a tournament created by the player with its location and game id.
	/// </summary>
	public void DeltaPlayerCreatedTournament(string badgeType, string locationType, string locationName, string locationUid, string gameId)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("locationType", locationType);
		builder.AddParam("locationName", locationName);
		builder.AddParam("locationUid", locationUid);
		builder.AddParam("badgeType", badgeType);
		builder.AddParam("gameId", gameId);
		
		RecordEvent("playerCreatedTournament", builder, true);
	}

	/// <summary>
	/// Records a friend joining the player's tournament.
	/// </summary>
	public void DeltaTournamentFriendJoined(string badgeType, string locationType, string locationName, string locationUid, string gameId)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("locationType", locationType);
		builder.AddParam("locationName", locationName);
		builder.AddParam("locationUid", locationUid);
		builder.AddParam("badgeType", badgeType);
		builder.AddParam("gameId", gameId);
		
		RecordEvent("playerFriendJoinedTournament", builder, true);
	}


	/// <summary>
	/// Records a play-again choice with the final place and currency amount.
	/// </summary>
	public void DeltaTournamentPlayAgain(string badgeType, string locationType, string locationName, string locationUid, int tournamentFinalPlace, int virtualCurrencyAmount)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("locationType", locationType);
		builder.AddParam("locationName", locationName);
		builder.AddParam("locationUid", locationUid);
		builder.AddParam("badgeType", badgeType);
		builder.AddParam("tournamentFinalPlace", tournamentFinalPlace);
		builder.AddParam("virtualCurrencyAmount", virtualCurrencyAmount);
		
		RecordEvent("tournamentPlayAgain", builder, true);
	}

	/// <summary>
	/// The actionType argument is sent under the key featureUnlockAction.
	/// </summary>
	public void DeltaFeatureUnlocked(string actionType, string locationType, string locationName, string locationUid)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("locationType", locationType);
		builder.AddParam("locationName", locationName);
		builder.AddParam("locationUid", locationUid);
		builder.AddParam("featureUnlockAction", actionType);
		
		RecordEvent("featureUnlock", builder, true);
	}

	/// <summary>
	/// Records a mute-player action.
	/// </summary>
	public void DeltaMutePlayer(string mutePlayerAction)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("mutePlayerAction", mutePlayerAction);
		
		RecordEvent("mutePlayer", builder, true);
	}

	/// <summary>
	/// Records a player report with the reason and reported user id.
	/// </summary>
	public void DeltaReportPlayer(string reportReason, int reportedUserId)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("reportReason", reportReason);
		builder.AddParam("reportedUserId", reportedUserId);
		
		RecordEvent("reportPlayer", builder, true);
	}

	/// <summary>
	/// Adds a per-tier counter of 1 for the five known trophy types; any other value sends only
	/// areaName and trophyType. For example, "GOLD" adds goldTrophy = 1.
	/// </summary>
	public void DeltaLeaderboardReward(string areaName, string trophyType)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("areaName", areaName);
		builder.AddParam("trophyType", trophyType);
		switch(trophyType)
		{
			case "BRONZE":
				builder.AddParam("bronzeTrophy", 1);
				break;
			case "SILVER":
				builder.AddParam("silverTrophy", 1);
				break;
			case "GOLD":
				builder.AddParam("goldTrophy", 1);
				break;
			case "PLATINUM":
				builder.AddParam("platinumTrophy", 1);
				break;
			case "DIAMOND":
				builder.AddParam("diamondTrophy", 1);
				break;
		}
		RecordEvent("trophyWon", builder, true);
	}

	/// <summary>
	/// Records a tournament finish with the final place and duration.
	/// </summary>
	public void DeltaTournamentFinished(string badgeType, string locationType, string locationName, string locationUid, int tournamentFinalPlace, int tournamentDuration)
	{
		EventBuilder builder = new EventBuilder();
		builder.AddParam("locationType", locationType);
		builder.AddParam("locationName", locationName);
		builder.AddParam("locationUid", locationUid);
		builder.AddParam("badgeType", badgeType);
		builder.AddParam("tournamentFinalPlace", tournamentFinalPlace);
		builder.AddParam("tournamentDuration", tournamentDuration);
		RecordEvent("playerTournamentFinished", builder, true);
	}

	/// <summary>
	/// Turns Unix seconds into a string in the DeltaDNA SDK's event timestamp format using the
	/// invariant culture, so the output does not depend on device locale; used for startDate in
	/// both RecordEvent and TrackPurchase.
	/// </summary>
	public string GetDeltaTimeStampFromUnixTime(int unixTime)
	{
		DateTime time = UITools.UnixTimeStampToDateTime(unixTime);
		string str = time.ToString(Settings.EVENT_TIMESTAMP_FORMAT,CultureInfo.InvariantCulture);
		if (str.EndsWith(".1000")) {
			str.Replace(".1000",".999");
		}
		return str;
	}
	
	/// <summary>
	/// Invoked with true when the startGame engagement answers before the timeout, even if it holds
	/// no parameters, or with false after 15 seconds without an answer.
	/// </summary>
	public delegate void AnalyticsCompleteDelegate(bool succes);
}
