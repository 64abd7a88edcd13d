/*
 * Loads a signed-in player's profile and startup data into shared singletons as a chain of
 * asynchronous steps. InitialiseUserData stores the login token and user id. InitiateDataLoading
 * then requests general game data, whose handler fills the player, shop, config and controller
 * state and calls loadItems. When items finish updating, LoadRegionMap requests region data,
 * reusing a PlayerPrefs cache when the version hash matches, and the region handler signals
 * completion through OnGameDataLoadComplete. Each handler unsubscribes itself when it runs, so a
 * later event cannot re-run a step, and loadingState records which stage the chain is in.
 */
using UnityEngine;
using System.Collections.Generic; 
using com.norvira.gop_tt.communications.api;
using com.norvira.gop_tt.client.worldnav.view;
using com.norvira.gop_tt.client.worldnav;
using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.gop_tt.client.worldnav.controller;

public class UserInfoDataProccessor : Singleton<UserInfoDataProccessor> {

    /// <summary>
    /// Invoked with no null check at the very end of the chain, so a handler must be attached
    /// before InitiateDataLoading is called or the final Invoke throws NullReferenceException.
    /// </summary>
    public System.Action OnGameDataLoadComplete;

    /// <summary>
    /// Holds AUTHENTICATING, the enum's zero value, until InitiateDataLoading runs, then moves
    /// through LOADING_GG_Data, LOADING_ITEMS and LOADING_WORLDDATA in that order.
    /// </summary>
    public status loadingState;

    public static void InitialiseUserData(JSONObject data){

        if (Debug.isDebugBuild) {
            
            Debug.Log("token set:" + !string.IsNullOrEmpty(Singleton<UserGameInfo>.Instance.token));
        }

        // A userId of -1 means no user is loaded yet; any other value means a user was already
        // initialised, so the id is reset and the game restarted instead of overwriting the
        // session in place.
        if(Singleton<UserGameInfo>.Instance.userId != -1){
            Singleton<UserGameInfo>.Instance.userId = -1;
            Singleton<ApplicationManager>.Instance.RestartGame();
            return;
        }

        Singleton<UserGameInfo>.Instance.token            = data["token"].str;
        Singleton<UserGameInfo>.Instance.userId           = (long)data["userId"].n;  
		Singleton<UserGameInfo>.Instance.needsTutorial    = data["needsTutorial"].b; 
		Singleton<UserGameInfo>.Instance.isNew            = data["isUserNew"].b;
		// Optional fields fall back to empty strings, so later reads never see null for a missing
		// affiliate or campaign.
		Singleton<UserGameInfo>.Instance.affiliateId      = (!data.HasField("affiliateId"))     ? string.Empty : data["affiliateId"].str;
		Singleton<UserGameInfo>.Instance.campainId        = (!data.HasField("campaignId"))      ? string.Empty : data["campaignId"].str; 

		// Copies the freshly stored id and token into the communicator's master variables so both
		// places hold the same values.
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.setMasterVariable("userId", Singleton<UserGameInfo>.Instance.userId);
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.setMasterVariable("token", Singleton<UserGameInfo>.Instance.token);

        if (data.HasField("connectProviders")) 
        {
            List<JSONObject> list = data["connectProviders"].list;
            Singleton<ConnectProviderController>.Instance.InitConnectProviders(list);
        }

        // Set only after every field above has been stored, then the expiry timer restarts from
        // this moment.
        Singleton<ConnectionManager>.Instance.tokenIsSet = true;
        Singleton<ConnectionManager>.Instance.ResetTokenExpiringTime();
	}

    public void InitiateDataLoading(JSONObject engagementVariables, string language){
        loadingState = status.LOADING_GG_Data;
        // Subscribing before the request means a response raised during GetGeneralGameData still
        // reaches the handler.
        Singleton<ExternalCommunicator>.Instance.userService.OnGetGameData += OnGeneralGameDataLoaded;
        Singleton<ExternalCommunicator>.Instance.userService.GetGeneralGameData(engagementVariables, language);
        Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("Load General Game Data","startupFlow");
    }

    public void OnGeneralGameDataLoaded(JSONObject data)
    {
        Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("Load General Game Data Completed","startupFlow");
        // Detaching here keeps a later OnGetGameData event from re-running the whole load.
        Singleton<ExternalCommunicator>.Instance.userService.OnGetGameData -= OnGeneralGameDataLoaded;

        JSONObject userData              = data["user"]; 
        // These user fields are read without HasField checks, so the response must contain them.
        Singleton<UserGameInfo>.Instance.email      = userData["email"].str;
        Singleton<UserGameInfo>.Instance.firstName  = userData["firstName"].str;
        Singleton<UserGameInfo>.Instance.lastName   = userData["lastName"].str;
        Singleton<UserGameInfo>.Instance.gender     = userData["gender"].str;
        Singleton<UserGameInfo>.Instance.nickname   = userData["nickname"].str;
        Singleton<UserGameInfo>.Instance.facebookId = userData["facebookId"].str;
        Singleton<UserGameInfo>.Instance.steamId    = (!userData.HasField("steamId")) ? string.Empty : userData["steamId"].str;
        Singleton<UserGameInfo>.Instance.avatarUrl  = (!userData.HasField("avatar")) ?   string.Empty : userData["avatar"].str;
        // Missing field gives 0, any positive number gives 1, and the result is compared with 1;
        // for example n = 2 yields true, while 0 or a negative value yields false.
        Singleton<UserGameInfo>.Instance.isElite    = ((!userData.HasField("isElite")) ?    0 : ((userData["isElite"].n > 0)) ? 1 : 0) == 1;
        Singleton<UserGameInfo>.Instance.isDeveloper = ((!userData.HasField("isDeveloper")) ?    0 : ((userData["isDeveloper"].n > 0)) ? 1 : 0) == 1;
        // Country is written only when present and not JSON null; otherwise the value already held
        // is kept.
        if (userData.HasField("country") && !userData["country"].IsNull) {
            Singleton<UserGameInfo>.Instance.country = userData["country"].str;
        }

        JSONObject looksData             = userData["looks"];
        Singleton<UserGameInfo>.Instance.hatId    = (int)looksData["hatId"].n;
        Singleton<UserGameInfo>.Instance.shirtId  = (int)looksData["shirtId"].n;
        // buttonId is filled from the "pinId" key.
        Singleton<UserGameInfo>.Instance.buttonId = (int)looksData["pinId"].n;     

        if (data.HasField("levelList")){
			List<JSONObject> levelData = data["levelList"].list;
			// The same list is handed to UserGameInfo for parsing and stored as-is on LevelInfo.
			Singleton<UserGameInfo>.Instance.loadLevelData(levelData);	
			Singleton<LevelInfo>.Instance.LevelList = levelData;
		}

        Singleton<UserGameInfo>.Instance.level            = (int)userData["level"].n;
        Singleton<UserGameInfo>.Instance.gold             = (long)userData["gold"].n;   
        Singleton<UserGameInfo>.Instance.chips            = (long)userData["chips"].n;
        Singleton<UserGameInfo>.Instance.xp               = (long)userData["xp"].n;     
		Singleton<UserGameInfo>.Instance.chatBanned       = userData.HasField("chatBanned") && userData["chatBanned"].b;
        Singleton<UserGameInfo>.Instance.userSegment      = (int)userData["userSegment"].n; 
        Singleton<UserGameInfo>.Instance.referrerKey      = (!userData.HasField("referrerKey")) ? string.Empty : userData["referrerKey"].str;
        Singleton<UserGameInfo>.Instance.usedReferralCode = userData.HasField("usedReferralCode") && userData["usedReferralCode"].b;
        // A missing createdAt becomes 0; the number is truncated to int.
        Singleton<UserGameInfo>.Instance.AccountCreatedAt = (!userData.HasField("createdAt")) ? 0 : (int)userData["createdAt"].n;

        JSONObject gameStatsData                       = data["gameStats"];
        Singleton<UserGameInfo>.Instance.totalPlayTime              = (!gameStatsData.HasField("totalPlayTime")) ? 0 : (int)gameStatsData["totalPlayTime"].n;
        Singleton<UserGameInfo>.Instance.achievementRewardGold      = (int)gameStatsData["achievementRewardGold"].n;
        Singleton<UserGameInfo>.Instance.achievementRewardXp        = (int)gameStatsData["achievementRewardXp"].n;
        Singleton<UserGameInfo>.Instance.achievementRewardChips     = (int)gameStatsData["achievementRewardChips"].n;
        Singleton<UserGameInfo>.Instance.badges                     = gameStatsData["badges"];
        Singleton<UserGameInfo>.Instance.loginCount                 = (int)gameStatsData["loginCount"].n;
        Singleton<UserGameInfo>.Instance.inAppPurchaseCount         = (int)gameStatsData["inAppPurchaseCount"].n;

        JSONObject pokerStats                         = data["pokerStats"]; 
        // Unlike the fields above, these are read from the top-level response, with 0 or the
        // string "0" as defaults when absent.
        Singleton<UserGameInfo>.Instance.pushFriendsEnabled         = (!data.HasField("pushFriendsEnabled")) ? 0 : (int)data["pushFriendsEnabled"].n;
        Singleton<UserGameInfo>.Instance.totalHandsPlayed           = (!data.HasField("totalHandsPlayed")) ? 0 : (int)data["totalHandsPlayed"].n;
        Singleton<UserGameInfo>.Instance.comfortPrice               = (!data.HasField("comfortPrice")) ? "0" : data["comfortPrice"].str;
        Singleton<UserGameInfo>.Instance.highestPricePoint          = (!data.HasField("highestPricePoint")) ? "0" : data["highestPricePoint"].str;
        Singleton<UserGameInfo>.Instance.onlineFriendsCount         = (!data.HasField("onlineFriendsCount")) ? 0 : (int)data["onlineFriendsCount"].n;
  
        if (data.HasField("tagList")){ 		
            List<JSONObject> tagList = data["tagList"].list;
            Singleton<ShopController>.Instance.UpdateTagList(tagList);
        }
      
        // Starts empty so dataPairData is always assigned a dictionary, even when dataPairList is
        // missing.
        Dictionary<string, string> dataPakDict = new Dictionary<string, string>();
        if (data.HasField("dataPairList")){
            dataPakDict                      = data["dataPairList"].ToDictionary();
            if (dataPakDict.ContainsKey("max_daily_free_gifts")) {
                // int.Parse throws FormatException on a non-numeric value, which would abort the
                // rest of this handler.
                Singleton<UserGameInfo>.Instance.MaxDailyFreeGifts = int.Parse(dataPakDict["max_daily_free_gifts"]);
            }

            if(dataPakDict.ContainsKey("allSaloonsUnlocked")) {
                // Convert.ToBoolean accepts "true" or "false" in any letter case and throws on
                // anything else.
                Singleton<UserGameInfo>.Instance.AllSaloonsUnlocked = System.Convert.ToBoolean(dataPakDict["allSaloonsUnlocked"]);
            }   

            if(dataPakDict.ContainsKey("xpDoublerActivated")) {
                Singleton<UserGameInfo>.Instance.XpDoublerActivated = System.Convert.ToBoolean(dataPakDict["xpDoublerActivated"]);
            }   

			if(dataPakDict.ContainsKey("xpDoublerActivated")) {
				Singleton<UserGameInfo>.Instance.XpDoublerActivated = System.Convert.ToBoolean(dataPakDict["xpDoublerActivated"]);
			}

            if(dataPakDict.ContainsKey("URL_LEGAL")) {
                // Backslashes are removed so escaped slashes survive; for example a\/b becomes
                // a/b.
                Singleton<YConfig>.Instance.Config.urlLegal = dataPakDict["URL_LEGAL"].Replace(@"\", string.Empty);
            }   

            if(dataPakDict.ContainsKey("URL_CONTACT")) {
                Singleton<YConfig>.Instance.Config.urlContact = dataPakDict["URL_CONTACT"].Replace(@"\", string.Empty);
            }   

            if(dataPakDict.ContainsKey("URL_SUPPORT")) {
                Singleton<YConfig>.Instance.Config.urlSupport = dataPakDict["URL_SUPPORT"].Replace(@"\", string.Empty);
            }  

            if(dataPakDict.ContainsKey("area0LockedLevel")) {
                Singleton<UserGameInfo>.Instance.Area0LockLevel = int.Parse(dataPakDict["area0LockedLevel"]);
            } 

			if(dataPakDict.ContainsKey("HELPSHIFT_TOGGLE")) {
				// True only when the value parses to exactly 1; "0" or "2" both give false.
				Singleton<UserGameInfo>.Instance.UseHelpshift = int.Parse(dataPakDict["HELPSHIFT_TOGGLE"]) == 1;
			}

            // Skipped once scalableShopBannerSet is true, so a value already set elsewhere is not
            // overwritten.
            if(dataPakDict.ContainsKey("scalableShopBanner") && !Singleton<UserGameInfo>.Instance.scalableShopBannerSet) {
                Singleton<UserGameInfo>.Instance.scalableShopBanner = int.Parse(dataPakDict["scalableShopBanner"]) == 1;
            } 

            if(dataPakDict.ContainsKey("SHOP_PERCENT_FREE_LIMIT")) {
                Singleton<ShopController>.Instance.PercentFreeLimit = int.Parse(dataPakDict["SHOP_PERCENT_FREE_LIMIT"]);
            } 

            if(dataPakDict.ContainsKey("MAX_TABLES_FOR_MULTITABLE")) {
                Singleton<UserGameInfo>.Instance.MaxTablesForMultitable = int.Parse(dataPakDict["MAX_TABLES_FOR_MULTITABLE"]);
            } 

		}
        // Stored whether or not dataPairList was present.
        Singleton<UserGameInfo>.Instance.dataPairData = dataPakDict;

        if (data.HasField("freeCurrencyList")) {
            Singleton<UserGameInfo>.Instance.freeCurrencyList = data["freeCurrencyList"];
        }

        if (data.HasField("claimedFreeCurrency")) {
            Singleton<UserGameInfo>.Instance.claimedFreeCurrency = data["claimedFreeCurrency"];
        }

        if (data.HasField("offer")) {
            Singleton<ShopController>.Instance.OnSpecialOfferResponse(data, false);  
        }

        if (data.HasField("assetList")){
            List<JSONObject> assetListJSON = data["assetList"].list;
            List<AssetToLoad> assetList    = new List<AssetToLoad>();
            // Each asset entry is wrapped in an AssetToLoad, keeping the response order.
            for (int i = 0; i < assetListJSON.Count; i++){
                assetList.Add(new AssetToLoad(assetListJSON[i]));
            }
            Singleton<UserGameInfo>.Instance.assetList = assetList;
        }

        if (data.HasField("bonusCollectList")){
            JSONObject bonusCollectObject           = data["bonusCollectList"];
            // Times arrive as strings and are parsed with the invariant culture, so "1.5" gives
            // 1.5 whatever the device's decimal separator.
            Singleton<UserGameInfo>.Instance.bonusStartTime     = System.Convert.ToDouble(bonusCollectObject["startTime"].str, System.Globalization.CultureInfo.InvariantCulture);
            Singleton<UserGameInfo>.Instance.bonusEndTime       = System.Convert.ToDouble(bonusCollectObject["endTime"].str, System.Globalization.CultureInfo.InvariantCulture);
            Singleton<UserGameInfo>.Instance.bonusChips         = (int)bonusCollectObject["reward"]["chips"].n;
            Singleton<UserGameInfo>.Instance.bonusGold          = (int)bonusCollectObject["reward"]["gold"].n;
        }

        // Read without a HasField check, so promotionMessages is expected in every response.
        Singleton<PromoMessageController>.Instance.SetData(data["promotionMessages"]);

        JSONObject userGameData      = Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(), false);
        if (Singleton<YConfig>.Instance.Config.instantPoker == true)
        {
            // The area is the first four characters of the location and the saloon is the whole
            // string; for example "ABCD12" gives area "ABCD". Substring throws if the location is
            // shorter than four characters.
            Singleton<UserGameInfo>.Instance.lastAreaJoined = Singleton<YConfig>.Instance.Config.location.Substring(0, 4);
            Singleton<UserGameInfo>.Instance.lastSaloonJoined = Singleton<YConfig>.Instance.Config.location;
        }

        if (data.HasField("chipsGiftList")) 
        {
            Dictionary<string, string> chipsGiftList = data["chipsGiftList"].ToDictionary();

            // Rebuilt from scratch whenever chipsGiftList is present; each string pair becomes an
            // int pair, so {"5":"1000"} stores 1000 under level 5, and a non-numeric key or value
            // throws.
            Singleton<UserGameInfo>.Instance.giftPerLevel = new Dictionary<int, int>(); 

            if (chipsGiftList != null) 
            {
                foreach (KeyValuePair<string, string> entry in chipsGiftList)
                {
                    Singleton<UserGameInfo>.Instance.giftPerLevel.Add (int.Parse (entry.Key), int.Parse (entry.Value));
                }
            }
        }			

        //Badges
        if (data.HasField("badgeList")) {
			List<JSONObject> badges = data["badgeList"].list;
			for (int i = 0; i < badges.Count; i++) {
                // Each badge is registered with BadgeController in list order.
                Singleton<BadgeController>.Instance.addBadgeToConfig(badges[i]);
			}
		}

        //SKU (product IDs)
        if (data.HasField("skuList")) 
        {
            List<JSONObject> skuList = data["skuList"].list;
            List<string> skus = new List<string>();

            for (int i = 0; i < skuList.Count; i++) 
            {
                skus.Add(skuList[i].str);
                Debug.Log("@@ <color=cyan>ADD PRODUCT: " + skuList[i].str + " </color>");
            }

            Singleton<UserGameInfo>.Instance.products = skus;
            // The license key comes from dataPairList, so a skuList requires dataPairList to have
            // supplied google_licenseKey; the dictionary indexer throws KeyNotFoundException
            // otherwise. Backslashes are stripped as for the URLs.
            Singleton<PaymentVerificationManager>.Instance.storeKey = dataPakDict["google_licenseKey"].Replace(@"\", string.Empty);
            // The callback only logs whether the store initialised.
            Singleton<PaymentVerificationManager>.Instance.InitPayments(skus, Singleton<PaymentVerificationManager>.Instance.storeKey, delegate(bool success) { Debug.Log("Store loaded: " + success); });
        }
        
        if (data.HasField("userRoomInfo"))
        {
            Singleton<UserGameInfo>.Instance.userRoomInfoList = data["userRoomInfo"].list;
            // Any existing room entry turns off the tutorial, overriding the needsTutorial value
            // set at login.
            if (Singleton<UserGameInfo>.Instance.userRoomInfoList.Count > 0)
            {
                Singleton<UserGameInfo>.Instance.needsTutorial = false;
            }
        }
        
        if (data.HasField("userRoomInfoBlackjack"))
        {
            Singleton<UserGameInfo>.Instance.userRoomInfoBlackjack = data["userRoomInfoBlackjack"];
            if (Singleton<UserGameInfo>.Instance.userRoomInfoBlackjack.IsNull)
            {
                // A JSON null is replaced with a C# null so other code can test the field with a
                // plain null check.
                Singleton<UserGameInfo>.Instance.userRoomInfoBlackjack = null;
            }
        }   
        
        
        if (data.HasField("achievementList")) 
        {
            List<JSONObject> achievementsList = data["achievementList"].list;
            Singleton<AchievementsController>.Instance.loadAchievementData(achievementsList);
        }    
        
        // Uses onlineFriendsCount as stored above, which is 0 when the response omitted it.
        Singleton<BuddyController>.Instance.UpdateFriendsMenuCounter(Singleton<UserGameInfo>.Instance.onlineFriendsCount);

        List<JSONObject> packageBaseMenuData = new List<JSONObject>();
        if (data.HasField("packageBase")) 
        {
            packageBaseMenuData = data["packageBase"].list;
            // The shop is updated only for a non-empty list; an empty or null list leaves its
            // current package data untouched.
            if (packageBaseMenuData != null && packageBaseMenuData.Count > 0)
            {
                Singleton<ShopController>.Instance.UpdatePackageBaseData(packageBaseMenuData);
            }
        }

        List<JSONObject> packageMenuData = new List<JSONObject>();
        if (data.HasField("packageList")) 
        {
            packageMenuData = data["packageList"].list;
            if (packageMenuData != null && packageMenuData.Count > 0)
            {
                Singleton<ShopController>.Instance.UpdatePackageData(packageMenuData);
            }
        }
        
        // Continues the chain; completion now depends on the shop raising OnItemsUpdated.
        loadItems();
    }

    private void loadItems(){

        // Moves the chain to the item stage: the shop is initialised and asked to update items and
        // discounts, and ItemDataLoaded is attached to run when OnItemsUpdated fires.
        Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("Load Items","startupFlow");

        loadingState = status.LOADING_ITEMS;
		Singleton<ShopController>.Instance.Init();
		Singleton<ShopController>.Instance.UpdateItemsAndDiscount();
        Singleton<ShopController>.Instance.OnItemsUpdated += ItemDataLoaded;
    }

    private void ItemDataLoaded() {
        Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("Load Items Completed","startupFlow");
        // Detached before moving on, so later item refreshes do not trigger another region load.
        Singleton<ShopController>.Instance.OnItemsUpdated -= ItemDataLoaded;
        LoadRegionMap();
    }

    private void LoadRegionMap() {
        Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("Load Region Data","startupFlow");
        loadingState = status.LOADING_WORLDDATA;
		Singleton<ExternalCommunicator>.Instance.areaService.OnRegionInformationRecieved += OnRegionMapLoaded;

        // The stored hash is sent only when cached text also exists; a hash with no cache behind
        // it is replaced by an empty string.
        string versionHashClientParam = GetRegionListVersion();
        string dataListCached = GetRegionListCache();

        if (dataListCached == string.Empty) {
            versionHashClientParam = string.Empty;
        }

		Singleton<ExternalCommunicator>.Instance.areaService.GetRegionData(versionHashClientParam);
    }

    /// <summary>
    /// Applies location states and unlocked locations, builds navigation data from either the
    /// response or the cache, then marks processing done and raises OnGameDataLoadComplete.
    /// </summary>
    private void OnRegionMapLoaded(JSONObject data){        
        Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("Load Region Data Completed","startupFlow");
        Singleton<ExternalCommunicator>.Instance.areaService.OnRegionInformationRecieved -= OnRegionMapLoaded;

        if (data.HasField("locationStates")){
            Singleton<PlayerNavigationController>.Instance.setPlayerStates(data["locationStates"].list);
        }

        if (data.HasField("unlockedLocations")) 
        {
            List<JSONObject> unlockedLocations = data["unlockedLocations"].list;

            if (unlockedLocations != null) 
            {
                for(int i =0; i < unlockedLocations.Count; i++){
                    // Ids are appended to the existing collection, which is not cleared first.
                    Singleton<UserGameInfo>.Instance.unlockedLocations.Add ((int)unlockedLocations [i].n);       
                }
            }
        }
        //Load Path
		if (data.HasField ("regionList"))
        {   
            NavData navData = null;

            // A missing hash becomes an empty string, which then takes the branch below whenever a
            // non-empty hash is stored.
            string versionHash = (!data.HasField("regionListVersionHash")) ? string.Empty : data["regionListVersionHash"].str;

            // A hash that differs from the stored one, or an empty cache, means fresh data: build
            // from the response and replace the cache. A matching hash with a cached list rebuilds
            // from the cached text instead.
            if (versionHash != GetRegionListVersion() || GetRegionListCache() == string.Empty)
            {
                navData = new NavData(data);

                // Stores the new hash together with the full response text as the cache for the
                // next start.
                UpdateRegionListVersion(versionHash, data.ToString());
                // Update the version and cache the data
            }else{
                // Rebuilds the same structure from the cached JSON text instead of the response.
                navData = new NavData(new JSONObject(GetRegionListCache(), -2, false, false, false));
            }
            PlayerNavigationController.data = navData;
            // Receives the response object in both branches, not the cached text.
            Singleton<BigWinEventController>.Instance.InitBigWinData(data);
            Singleton<BigWinEventController>.Instance.Init();
        }     
        // Runs whether or not regionList was present, so completion is signalled even without
        // navigation data.
        Singleton<PlayerNavigationController>.Instance.loadingAndLoginComponent.IsProcessDataDone = true;
        OnGameDataLoadComplete.Invoke ();
    }

    /// <summary>
    /// Returns the hash saved by UpdateRegionListVersion, or an empty string if none was ever
    /// saved.
    /// </summary>
    public string GetRegionListVersion() {
        string haahVersion = string.Empty;

        if (PlayerPrefs.HasKey("regionListVersionHash")) {
            haahVersion = PlayerPrefs.GetString("regionListVersionHash");
        }

        return haahVersion;
    }

    /// <summary>
    /// Returns the cached region list text, or an empty string when nothing is cached; callers
    /// treat empty as no cache.
    /// </summary>
    public string GetRegionListCache() {

        if (PlayerPrefs.HasKey("regionList")) {
            return PlayerPrefs.GetString("regionList");
        }

        return string.Empty;
    }

    /// <summary>
    /// Writes hash and list together and calls Save to flush both to storage, so
    /// GetRegionListVersion and GetRegionListCache stay in step.
    /// </summary>
    public void UpdateRegionListVersion(string version, string datalist) {
        PlayerPrefs.SetString("regionListVersionHash", version);
        PlayerPrefs.SetString("regionList", datalist);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Stages of the startup load in the order the chain passes through them; AUTHENTICATING is 0
    /// and so is the default value of loadingState.
    /// </summary>
    public enum status
    {
        AUTHENTICATING = 0,
        LOADING_GG_Data ,
        LOADING_ITEMS,
        LOADING_WORLDDATA
    }
}
