/*
 * Holds the signed-in player's profile and economy state as a singleton: currency, xp and level,
 * cosmetics, unlocks, device ids and many server-fed flags. Property setters raise the matching
 * On... callbacks so other code can react to changes. The xp setter turns surplus xp into
 * level-ups, paying level rewards through AddGolChipsXp and recording analytics. Per-user JSON
 * save data is cached in memory and written to PlayerPrefs on request and on destroy. A separate
 * fixed set of PlayerPrefs slots backs up consumable purchases. Awake subscribes to user-service
 * replies for unlocks and character changes, and OnDestroy removes those subscriptions.
 * loadLevelData must fill the level table before xp or level targets are read.
 */
using System;
using System.Collections.Generic;
using com.norvira.gop_tt.client.worldnav.controller;
using com.norvira.gop_tt.communications.api;
using DeltaDNA;
using UnityEngine;

public class UserGameInfo : Singleton<UserGameInfo>
{
	public int GetComfortPriceValue()
	{
		// Strips every '.' before parsing, so "1.999" becomes 1999; a null, empty or non-numeric
		// comfortPrice makes the parse or Replace throw, and the catch turns that into 0.
		int comfortPriceValue;
		try
		{
			comfortPriceValue = Convert.ToInt32(this.comfortPrice.Replace(".", string.Empty));
		}
		catch (Exception)
		{
			comfortPriceValue = 0;
		}
		return comfortPriceValue;
	}

	public string fbUserToken = string.Empty;

	public Action<long, long> OnXpChanged;

	public Action<int> OnLevelChanged;

	public Action<long> OnChipsChanged;

	public Action<long> OnChipsChangedWithDifference;

	public Action<long> OnGoldChanged;

	public Action<int> OnHatIdChanged;

	public Action<int> OnShirtIdChanged;

	public Action<int> OnButtonIdChanged;

	public Action<int> OnNameChanged;

	public Action OnUnlockedLocationsUpdated;

	public Action OnSaloonMaintenance;

	public Action OnLanguageChanged;

	public Action<string> OnAccountChosen;

	public UserGameInfo.GoldChipsXpDelegate OnGoldChipsXpChanged;

	public UserGameInfo.ShowEffectDelegate OnShowEffect;

	public string steamId;

	public string avatarUrl;

	public string deviceId;

	public bool icloudChanged;

	public int achievementRewardGold;

	public int achievementRewardChips;

	public int achievementRewardXp;

	public bool _needsTutorial;

	public double bonusStartTime;

	/// <summary>
	/// -1 is the starting value, before any bonus window has been set.
	/// </summary>
	public double bonusEndTime = -1.0;

	public int faceBookBonusChips = 5000;

	public int bonusChips;

	public int bonusGold;

	public int referralsCount;

	public int AccountCreatedAt;

	private long _xp;

	private int _level = 1;

	private long _chips;

	private long _gold;

	public int userSegment;

	private int _hatId;

	private int _shirtId;

	private int _buttonId;

	public bool isElite;

	public bool isDeveloper;

	public string itemListVersion = string.Empty;

	private bool _isNew;

	public string socialConnectProvider = string.Empty;

	public string connectProvider = string.Empty;

	public string NameToCheck;

	public float currentSessionTime;

	public float totalPlayTime;

	public bool AllSaloonsUnlocked;

	public int TotalGiftsSent;

	public int CurrentGamePrivacyLevel;

	public int pushFriendsEnabled;

	public int totalHandsPlayed;

	public int onlineFriendsCount;

	public string campainId;

	public string affiliateId;

	public bool revengePopupSeen;

	public JSONObject badges;

	public int inAppPurchaseCount;

	public int loginCount;

	public string engagementDiscountGroup = "GROUP_CONTROL";

	public string engagementBonusCollectGroup = "GROUP_CONTROL";

	public string engagementPromoMessageGroup = "GROUP_CONTROL";

	public string engagementComfortPriceGroup = "GROUP_CONTROL";

	public string engagementOfferGroup = "GROUP_CONTROL";

	public string engagementIAPGroup = "GROUP_CONTROL";

	public bool XpDoublerActivated = true;

	public int MaxDailyFreeGifts = 5;

	public string token;

	public string firstName;

	public string lastName;

	public string nickname;

	public string email;

	public string gender;

	public string sessionId;

	public string country;

	public bool usedReferralCode;

	public bool scalableShopBanner;

	public bool scalableShopBannerSet;

	public Dictionary<string, string> dataPairData = new Dictionary<string, string>();

	public Dictionary<int, LevelData> levels = new Dictionary<int, LevelData>();

	public List<int> unlockedLocations = new List<int>();

	public List<AssetToLoad> assetList = new List<AssetToLoad>();

	public List<string> products = new List<string>();

	public Dictionary<int, int> giftPerLevel = new Dictionary<int, int>();

	public List<string> facebookFriendIds = new List<string>();

	public string lastAreaJoined = string.Empty;

	public string lastGameId = string.Empty;

	public string lastSaloonJoined = string.Empty;

	public string currentGameId = string.Empty;

	/// <summary>
	/// Kept as text; GetComfortPriceValue converts it to a number on demand.
	/// </summary>
	public string comfortPrice = "0";

	public string highestPricePoint = "0";

	public Dictionary<string, string> DeviceIds = new Dictionary<string, string>();

	public JSONObject claimedFreeCurrency = new JSONObject();

	public JSONObject freeCurrencyList = new JSONObject();

	/// <summary>
	/// -1 until a real id is assigned; OnDestroy still saves under the key "-1" if it was never
	/// set.
	/// </summary>
	public long userId = -1L;

	public string facebookId = string.Empty;

	public string referrerKey = string.Empty;

	public bool UseHelpshift = true;

	public List<JSONObject> userRoomInfoList = new List<JSONObject>();

	public JSONObject userRoomInfoBlackjack;

	public int Area0LockLevel = 13;

	public int MaxTablesForMultitable = 4;

	public List<int> mutedPlayers = new List<int>();

	public long lastSelectedSpinAndPlayBuyin;

	public bool chatBanned = true;

	/// <summary>
	/// In-memory cache of per-user JSON save data keyed by user id, filled lazily by getUserData
	/// and written out by savePlayerData.
	/// </summary>
	private Dictionary<string, JSONObject> userSaveData = new Dictionary<string, JSONObject>();

	/// <summary>
	/// Number of PurchaseBackup slots the purchase backup methods scan; keys run from
	/// PurchaseBackup0 to PurchaseBackup19.
	/// </summary>
	private int mMemSize = 20;

	public bool isNew
	{
		get
		{
			return this._isNew;
		}
		// Only writes while the flag is still false, so once set to true it stays true for the
		// life of this object.
		set
		{
			if (!this._isNew)
			{
				this._isNew = value;
			}
		}
	}

	public bool needsTutorial
	{
		get
		{
			return this._needsTutorial;
		}
		set
		{
			this._needsTutorial = value;
		}
	}

	private void Awake()
	{
		// These subscriptions are removed in OnDestroy; both handlers receive the call id and the
		// reply JSON.
		Singleton<ExternalCommunicator>.Instance.userService.OnBuyUnlock += this.UpdateUnlockedLocationList;
		Singleton<ExternalCommunicator>.Instance.userService.OnChangeCharacter += this.OnChangeCharacter;
	}

	public int GetCurrentLevelTarget()
	{
		// Indexes the table directly, so it throws when the current level is missing, unlike
		// xpNeeded, which returns -1.
		return this.levels[this.level].xpNeeded;
	}

	public void MutePlayer(int userId)
	{
		// Keeps the list free of duplicates, so a single UnMutePlayer call always unmutes the
		// player.
		if (this.mutedPlayers.Contains(userId))
		{
			return;
		}
		this.mutedPlayers.Add(userId);
	}

	public void UnMutePlayer(int userId)
	{
		if (this.mutedPlayers.Contains(userId))
		{
			this.mutedPlayers.Remove(userId);
		}
	}

	public bool IsPlayerMuted(int userId)
	{
		return this.mutedPlayers.Contains(userId);
	}

	public void AddGolChipsXp(long goldAmount, long chipsAmount, long xpAmount = 0, List<int> itemIds = null, Vector3 viewportPos = default(Vector3), string infoTitle = "", string infoMessage = "", string infoIconType = "", bool splashEffect = true, bool skipAnimation = false)
	{
		// The top bar is told about the incoming amounts before the balances change, because the
		// gold and chips setters fire their own change events at once.
		Singleton<TopBarController>.Instance.OnReserverValue("gold", goldAmount);
		Singleton<TopBarController>.Instance.OnReserverValue("chips", chipsAmount);
		this.gold += goldAmount;
		this.chips += chipsAmount;
		// xpAmount is only passed on to listeners; this method does not change xp.
		if (this.OnGoldChipsXpChanged != null)
		{
			this.OnGoldChipsXpChanged(goldAmount, chipsAmount, xpAmount, itemIds, viewportPos, infoTitle, infoMessage, infoIconType, splashEffect, skipAnimation);
		}
	}

	public void ShowEffect(string _spriteName, Vector3 viewportPos, Vector3 _targetPos, bool splashEffect = true)
	{
		if (this.OnShowEffect != null)
		{
			this.OnShowEffect(_spriteName, viewportPos, _targetPos, splashEffect);
		}
	}

	public int hatId
	{
		get
		{
			return this._hatId;
		}
		set
		{
			// The event fires only on a real change; assigning the same id again is silent. The
			// same holds for shirtId and buttonId.
			if (this._hatId != value)
			{
				this._hatId = value;
				if (this.OnHatIdChanged != null)
				{
					this.OnHatIdChanged(this._hatId);
				}
			}
		}
	}

	public int shirtId
	{
		get
		{
			return this._shirtId;
		}
		set
		{
			if (this._shirtId != value)
			{
				this._shirtId = value;
				if (this.OnShirtIdChanged != null)
				{
					this.OnShirtIdChanged(this._shirtId);
				}
			}
		}
	}

	public int buttonId
	{
		get
		{
			return this._buttonId;
		}
		set
		{
			if (this._buttonId != value)
			{
				this._buttonId = value;
				if (this.OnButtonIdChanged != null)
				{
					this.OnButtonIdChanged(this._buttonId);
				}
			}
		}
	}

	public long xp
	{
		get
		{
			return this._xp;
		}
		set
		{
			// Levels up while the stored xp covers the current level's requirement. Example: level
			// 1 needs 100 and level 2 needs 200, and xp is set to 350. 350-100 leaves 250 at level
			// 2, then 250-200 leaves 50 at level 3, if level 3 exists.
			this._xp = value;
			while (this.levels.ContainsKey(this.level) && this._xp - (long)this.levels[this.level].xpNeeded >= 0L)
			{
				if (this.levels.ContainsKey(this.level + 1))
				{
					// Surplus xp carries over into the next level rather than being reset to zero.
					this._xp = this.xp - (long)this.levels[this.level].xpNeeded;
					ProductBuilder productsReceived = new ProductBuilder();
					long rewardChips = 0L;
					long rewardGold = 0L;
					for (int i = 0; i < this.levels[this.level].rewards.Count; i++)
					{
						RewardData rewardData = this.levels[this.level].rewards[i];
						string type = rewardData.type;
						if (type != null)
						{
							switch (type)
							{
							case "chips":
								rewardChips += rewardData.value;
								break;
							case "gold":
								rewardGold += rewardData.value;
								break;
							}
						}
					}
					string _infoMessage = string.Empty;
					// The level-up message mentions a new area only when some area opens at the
					// level being reached.
					if (Singleton<PlayerNavigationController>.Instance.GetAreasByLevel(this.level + 1).Count > 0)
					{
						_infoMessage = Localization.Get("levelup_newarea");
					}
					// The rewards go through AddGolChipsXp, so the gold and chips setters and
					// OnGoldChipsXpChanged all fire before the level counter increments.
					this.AddGolChipsXp(rewardGold, rewardChips, 0L, null, new Vector3(0.5f, 0.5f, 0f), Localization.Get("levelup_levelup"), _infoMessage, "effectTypeLevelUp", true, false);
					if (rewardGold > 0L)
					{
						Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("PREMIUM_GRIND", "levelup_reward", (int)rewardGold);
						productsReceived.AddVirtualCurrency(AnalyticsHandler.GOLD_CURRENCY_NAME, "PREMIUM_GRIND", (int)rewardGold);
					}
					if (rewardChips > 0L)
					{
						Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("GRIND", "levelup_reward", (int)rewardChips);
						productsReceived.AddVirtualCurrency(AnalyticsHandler.CHIPS_CURRENCY_NAME, "GRIND", (int)rewardChips);
					}
					int hour = DateTime.Now.Hour;
					// The event is built before level++, so userLevel reports the old level while
					// rewardName and levelUpName carry the new one.
					global::DeltaDNA.Singleton<global::DeltaDNA.DDNA>.Instance.RecordEvent("levelUp", new global::DeltaDNA.EventBuilder().AddParam("reward", new global::DeltaDNA.EventBuilder().AddParam("rewardProducts", productsReceived).AddParam("rewardName", string.Empty + (this.level + 1))).AddParam("chipsBalance", Singleton<UserGameInfo>.Instance.chips).AddParam("goldBalance", Singleton<UserGameInfo>.Instance.gold).AddParam("userLevel", Singleton<UserGameInfo>.Instance.level).AddParam("connectProvider", Singleton<UserGameInfo>.Instance.connectProvider.ToUpper()).AddParam("sessionCount", Singleton<UserGameInfo>.Instance.loginCount).AddParam("appVersion", Singleton<YConfig>.Instance.Config.appVersion).AddParam("localTimeHour", hour).AddParam("userSegment", Singleton<UserGameInfo>.Instance.userSegment).AddParam("sessionTime", Singleton<UserGameInfo>.Instance.GetCurrentSessionTime()).AddParam("totalPlayTime", Singleton<UserGameInfo>.Instance.totalPlayTime).AddParam("totalHandsPlayed", Singleton<UserGameInfo>.Instance.totalHandsPlayed).AddParam("startDate", Singleton<AnalyticsHandler>.Instance.GetDeltaTimeStampFromUnixTime(Singleton<UserGameInfo>.Instance.AccountCreatedAt)).AddParam("levelUpName", "becomeLevel" + (this.level + 1)));
					Singleton<ShopController>.Instance.UpdateItemsAndDiscount();
					// Goes through the level setter, so OnLevelChanged fires once for each level
					// gained.
					this.level++;
					Singleton<SteamAchievementManager>.Instance.setStat("level", this.level);
				}
				else
				{
					// At the highest level in the table, xp is clamped to that level's requirement
					// and the loop ends without a level-up.
					this._xp = (long)this.levels[this.level].xpNeeded;
					break;
				}
			}
			if (this.OnXpChanged != null)
			{
				// Reports the remaining xp against the current level's target; this lookup throws
				// if the level table has no entry for the current level.
				this.OnXpChanged(this.xp, (long)this.levels[this.level].xpNeeded);
			}
		}
	}

	public int xpNeeded
	{
		get
		{
			if (this.levels.ContainsKey(this._level))
			{
				return this.levels[this._level].xpNeeded;
			}
			return -1;
		}
	}

	public int level
	{
		get
		{
			return this._level;
		}
		set
		{
			// Raises OnLevelChanged on every assignment, even when the value is unchanged.
			this._level = value;
			if (this.OnLevelChanged != null)
			{
				this.OnLevelChanged(this._level);
			}
		}
	}

	public long chips
	{
		get
		{
			return this._chips;
		}
		set
		{
			// The difference is taken before the new value is stored. Going from 1000 to 1500
			// sends 1500 to OnChipsChanged and then 500 to OnChipsChangedWithDifference.
			long difference = value - this._chips;
			this._chips = value;
			if (this.OnChipsChanged != null)
			{
				this.OnChipsChanged(value);
			}
			if (this.OnChipsChangedWithDifference != null)
			{
				this.OnChipsChangedWithDifference(difference);
			}
		}
	}

	public long gold
	{
		get
		{
			return this._gold;
		}
		set
		{
			this._gold = value;
			if (this.OnGoldChanged != null)
			{
				this.OnGoldChanged(value);
			}
		}
	}

	public JSONObject getUserData(string userId, bool withBuildVersion = false)
	{
		// A cached entry wins, so later PlayerPrefs changes are not reread until Start clears the
		// cache or cleanSaveData removes the entry.
		if (this.userSaveData.ContainsKey(userId))
		{
			return this.userSaveData[userId];
		}
		string savedJson;
		if (withBuildVersion)
		{
			// This reads a key prefixed with the build version, but the result is cached under the
			// bare userId, and savePlayerData writes back under the bare userId.
			savedJson = PlayerPrefs.GetString(Singleton<YConfig>.Instance.Config.buildVersion + "_" + userId);
		}
		else
		{
			savedJson = PlayerPrefs.GetString(userId);
		}
		// An absent key reads as an empty string, which gives a fresh empty JSON object.
		if (savedJson.Length > 0)
		{
			this.userSaveData[userId] = new JSONObject(savedJson, -2, false, false, false);
		}
		else
		{
			this.userSaveData[userId] = new JSONObject();
		}
		return this.userSaveData[userId];
	}

	public void SetUserData(string userId, JSONObject jsonObject)
	{
		this.userSaveData[userId] = jsonObject;
	}

	public void savePlayerData(string userId)
	{
		// Only cached data can be saved, so callers must go through getUserData or SetUserData
		// first.
		if (!this.userSaveData.ContainsKey(userId))
		{
			Debug.Log("there is nothing to save");
			return;
		}
		PlayerPrefs.SetString(userId, this.userSaveData[userId].ToString());
		PlayerPrefs.Save();
	}

	public void SaveConsumablePurchaseData(PurchageResponds data)
	{
		int freeSlot = -1;
		// Takes the lowest free slot; slots freed by ClearConsumablePurchaseData are reused first.
		for (int i = 0; i < this.mMemSize; i++)
		{
			if (!PlayerPrefs.HasKey("PurchaseBackup" + i))
			{
				freeSlot = i;
				break;
			}
		}
		if (freeSlot == -1)
		{
			global::UnityEngine.Debug.LogError("Memory capacity exceeded! The amount of stored <SaveConsumablePurchaseData> is bigger than " + this.mMemSize);
			return;
		}
		// Fields are joined with '*' in a fixed order that GetConsumablePurchaseData and
		// ClearConsumablePurchaseData split by position, so the order must stay the same in all
		// three methods.
		PlayerPrefs.SetString("PurchaseBackup" + freeSlot, string.Concat(new string[]
		{
			data.orderId,
			"*",
			data.packageName,
			"*",
			data.receipt,
			"*",
			data.SKU,
			"*",
			data.token,
			"*",
			data.developerPayload,
			"*",
			data.externalUserId
		}));
		PlayerPrefs.Save();
		Debug.Log("######### Amount of purchases in the backup: " + (freeSlot + 1));
	}

	public List<PurchageResponds> GetConsumablePurchaseData()
	{
		List<PurchageResponds> list = new List<PurchageResponds>();
		// Scans every slot rather than stopping at the first gap, because cleared slots can sit
		// between filled ones.
		for (int i = 0; i < this.mMemSize; i++)
		{
			if (PlayerPrefs.HasKey("PurchaseBackup" + i))
			{
				PurchageResponds purchageResponds = new PurchageResponds();
				string[] parts = PlayerPrefs.GetString("PurchaseBackup" + i).Split(new char[]
				{
					'*'
				});
				purchageResponds.orderId = parts[0];
				purchageResponds.packageName = parts[1];
				purchageResponds.receipt = parts[2];
				purchageResponds.SKU = parts[3];
				purchageResponds.token = parts[4];
				purchageResponds.developerPayload = parts[5];
				purchageResponds.externalUserId = parts[6];
				list.Add(purchageResponds);
			}
		}
		return list;
	}

	public void ClearConsumablePurchaseData(string _sku = "")
	{
		// With a SKU given, only the first slot whose SKU matches is deleted; an empty SKU deletes
		// every slot.
		if (_sku != string.Empty)
		{
			for (int i = 0; i < this.mMemSize; i++)
			{
				if (PlayerPrefs.HasKey("PurchaseBackup" + i))
				{
					PurchageResponds purchageResponds = new PurchageResponds();
					string[] parts = PlayerPrefs.GetString("PurchaseBackup" + i).Split(new char[]
					{
						'*'
					});
					purchageResponds.orderId = parts[0];
					purchageResponds.packageName = parts[1];
					purchageResponds.receipt = parts[2];
					purchageResponds.SKU = parts[3];
					purchageResponds.token = parts[4];
					purchageResponds.developerPayload = parts[5];
					if (purchageResponds.SKU.CompareTo(_sku) == 0)
					{
						PlayerPrefs.DeleteKey("PurchaseBackup" + i);
						break;
					}
				}
			}
		}
		else
		{
			for (int j = 0; j < this.mMemSize; j++)
			{
				if (PlayerPrefs.HasKey("PurchaseBackup" + j))
				{
					PlayerPrefs.DeleteKey("PurchaseBackup" + j);
				}
			}
		}
	}

	public JSONObject getTutorialData(string userId)
	{
		JSONObject tutorialData = this.getUserData(userId, false)["tutorial"];
		// The fallback object is not attached to the save data, so changes to it persist only if
		// the caller stores it back.
		if (tutorialData == null)
		{
			tutorialData = new JSONObject();
		}
		return tutorialData;
	}

	public void cleanSaveData(string userId)
	{
		// Removes both the cached copy and the stored key, so the next getUserData starts from an
		// empty object.
		this.userSaveData.Remove(userId);
		PlayerPrefs.DeleteKey(userId);
		PlayerPrefs.Save();
	}

	public void loadLevelData(List<JSONObject> levelData)
	{
		// Entries are keyed by their own levelId, so a repeated id overwrites the earlier entry
		// and the order of the list does not matter.
		foreach (JSONObject levelJson in levelData)
		{
			LevelData parsedLevel = new LevelData(levelJson);
			this.levels[parsedLevel.levelId] = parsedLevel;
		}
	}

	private void Start()
	{
		// Drops anything cached before Start, so the first later getUserData call reloads from
		// PlayerPrefs.
		this.userSaveData.Clear();
	}

	public bool IsLocationInUnlockList(int locationId)
	{
		for (int i = 0; i < this.unlockedLocations.Count; i++)
		{
			if (this.unlockedLocations[i] == locationId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A location counts as unlocked if all saloons are unlocked, if the player's level meets
	/// requiredLevel, or if the id is in the bought-unlock list; the default -1 only matches the
	/// last test when -1 is in that list.
	/// </summary>
	public bool CheckUnlockStatusLocation(int requiredLevel, int locationId = -1)
	{
		if (Singleton<UserGameInfo>.Instance.AllSaloonsUnlocked)
		{
			return true;
		}
		if (this.level >= requiredLevel)
		{
			return true;
		}
		for (int i = 0; i < this.unlockedLocations.Count; i++)
		{
			if (this.unlockedLocations[i] == locationId)
			{
				return true;
			}
		}
		return false;
	}

	public void UpdateUnlockedLocationList(int _callId, JSONObject data)
	{
		// The list is emptied even when the reply has no unlockedLocations field, but the update
		// event fires only when the field is present.
		this.unlockedLocations.Clear();
		if (data.HasField("unlockedLocations"))
		{
			foreach (JSONObject locationId in data["unlockedLocations"].list)
			{
				this.unlockedLocations.Add((int)locationId.n);
			}
			if (this.OnUnlockedLocationsUpdated != null)
			{
				this.OnUnlockedLocationsUpdated();
			}
		}
	}

	private void OnChangeCharacter(int _callId, JSONObject _data)
	{
		Debug.LogError("_data:" + _data);
		List<JSONObject> inventory = (!_data.HasField("inventory")) ? null : _data["inventory"].list;
		// Inventory is forwarded only when it is present and non-empty.
		if (inventory != null && inventory.Count > 0)
		{
			Singleton<ShopController>.Instance.UpdateInventoryData(inventory);
		}
		JSONObject looks = (!_data.HasField("looks")) ? null : _data["looks"];
		if (looks != null && !looks.IsNull)
		{
			// Each look is set through its property, so a change event fires only for the items
			// that actually changed.
			this.buttonId = (int)looks["pinId"].n;
			this.shirtId = (int)looks["shirtId"].n;
			this.hatId = (int)looks["hatId"].n;
		}
		this.gender = _data["gender"].str;
		// NameToCheck must hold the requested name before this reply arrives; it becomes the
		// nickname only when the server allows it, otherwise the nickname is left as it was.
		if (_data["nameAllowed"].b)
		{
			Debug.Log("Name " + this.NameToCheck + " is oke: continue the flow");
			Singleton<UserGameInfo>.Instance.nickname = this.NameToCheck;
			if (this.OnNameChanged != null)
			{
				this.OnNameChanged(_callId);
			}
		}
		else
		{
			Singleton<TopBarController>.Instance.OpenBadUserNamePopup();
		}
	}

	public void LanguageChanged()
	{
		if (this.OnLanguageChanged != null)
		{
			this.OnLanguageChanged();
		}
	}

	public bool CheckMinimumVersion(string _equalOrGreaterThanVersion)
	{
		// Versions are compared segment by segment, missing segments counting as 0, so "1.10"
		// ranks above "1.9.1"; parse fails throw.
		string[] required = _equalOrGreaterThanVersion.Split('.');
		Debug.Log("CheckMinimumVersion " + Singleton<YConfig>.Instance.Config.appVersion);
		string[] current = Singleton<YConfig>.Instance.Config.appVersion.Split('.');
		for (int i = 0; i < Math.Max(required.Length, current.Length); i++)
		{
			int requiredPart = (i < required.Length) ? int.Parse(required[i]) : 0;
			int currentPart = (i < current.Length) ? int.Parse(current[i]) : 0;
			if (currentPart != requiredPart)
			{
				return currentPart > requiredPart;
			}
		}
		// Reached only when all segments match, for example "2.0" against "2", so equal versions
		// pass.
		return true;
	}

	public void AddDeviceIdToList(string _deviceId, string _source)
	{
		// An existing device id keeps its entry but takes the newer source.
		if (!this.DeviceIds.ContainsKey(_deviceId))
		{
			this.DeviceIds.Add(_deviceId, _source);
		}
		else
		{
			this.DeviceIds[_deviceId] = _source;
		}
	}

	public void SetAndSaveDeviceId(string _deviceId)
	{
		this.deviceId = _deviceId;
		// An empty id falls back to the platform's device identifier, so deviceId never ends up
		// empty here.
		if (this.deviceId == string.Empty)
		{
			this.deviceId = SystemInfo.deviceUniqueIdentifier;
		}
		PlayerPrefs.SetString("deviceId", this.deviceId);
		PlayerPrefs.SetInt("AccountSet", 1);
	}

	public void CheckAccountsAndSelectLastUsed()
	{
		JSONObject deviceList = new JSONObject();
		// Every entry is sent with the same current connectProvider, whatever source was stored
		// for that device.
		foreach (KeyValuePair<string, string> keyValuePair in Singleton<UserGameInfo>.Instance.DeviceIds)
		{
			JSONObject device = new JSONObject();
			device.AddField("deviceId", keyValuePair.Key);
			device.AddField("deviceProvider", Singleton<UserGameInfo>.Instance.connectProvider);
			deviceList.Add(device);
		}
		// The handler is attached before the request is sent and removes itself on the first
		// reply, so each call gets one response.
		Singleton<ExternalCommunicator>.Instance.userService.OnUserProfilesReceived += this.HandleProfilesList;
		Singleton<ExternalCommunicator>.Instance.userService.GetProfiles(null, deviceList, true);
	}

	private void HandleProfilesList(JSONObject _data)
	{
		Singleton<ExternalCommunicator>.Instance.userService.OnUserProfilesReceived -= this.HandleProfilesList;
		List<JSONObject> profiles = _data["profiles"].list;
		string lastUsedToken = string.Empty;
		double latestLoginTime = 0.0;
		foreach (JSONObject profile in profiles)
		{
			if (profile.HasField("user") && profile.HasField("gameStatistics") && profile.HasField("providerToken"))
			{
				JSONObject user = profile["user"];
				JSONObject statistics = profile["gameStatistics"];
				if (statistics.HasField("lastLoginTime"))
				{
					// Uses a strict greater-than, so a tie keeps the earlier profile, and profiles
					// with a login time of 0 or less are never picked.
					double loginTime = (double)statistics["lastLoginTime"].n;
					if (loginTime > latestLoginTime)
					{
						latestLoginTime = loginTime;
						lastUsedToken = profile["providerToken"].str;
					}
				}
			}
		}
		// When no profile qualifies, the token is empty, and SetAndSaveDeviceId then falls back to
		// the platform device identifier.
		Singleton<UserGameInfo>.Instance.AccountChosen(lastUsedToken);
	}

	public void AccountChosen(string _deviceId)
	{
		this.SetAndSaveDeviceId(_deviceId);
		if (this.OnAccountChosen != null)
		{
			this.OnAccountChosen(_deviceId);
		}
	}

	private void OnDestroy()
	{
		// The communicator may already be gone at teardown, so the handlers are removed only if it
		// still exists.
		if (Singleton<ExternalCommunicator>.HasInstance())
		{
			Singleton<ExternalCommunicator>.Instance.userService.OnBuyUnlock -= this.UpdateUnlockedLocationList;
			Singleton<ExternalCommunicator>.Instance.userService.OnChangeCharacter -= this.OnChangeCharacter;
		}
		// The last area and saloon are written into the current user's save data and then
		// persisted under the bare userId key.
		this.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(), false).AddField("lastAreaJoined", this.lastAreaJoined);
		this.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(), false).AddField("lastSaloonJoined", this.lastSaloonJoined);
		this.savePlayerData(Singleton<UserGameInfo>.Instance.userId.ToString());
	}

	private void Update()
	{
		// Unscaled time keeps counting when timeScale is 0, such as while the game is paused.
		this.currentSessionTime += Time.unscaledDeltaTime;
		this.totalPlayTime += Time.unscaledDeltaTime;
	}

	public int GetCurrentSessionTime()
	{
		// Whole seconds rounded down: 12.9 seconds reports as 12.
		return (int)Math.Floor((double)this.currentSessionTime);
	}

	public int GeTotalSessionTime()
	{
		return (int)Math.Floor((double)this.totalPlayTime);
	}

	/// <summary>
	/// The parameters and defaults match AddGolChipsXp, which forwards its arguments to this
	/// delegate unchanged.
	/// </summary>
	public delegate void GoldChipsXpDelegate(long goldAmount, long chipsAmount, long xpAmount, List<int> itemIds, Vector3 viewportPos, string infoTitle = "", string infoMessage = "", string infoIconType = "", bool splashEffect = true, bool skipAnimation = false);

	public delegate void ShowEffectDelegate(string _spriteName, Vector3 viewportPos, Vector3 targetPos, bool splashEffect = true);
}
