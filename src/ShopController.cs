/*
 * Keeps the shop catalogue in a ShopData object and answers queries about items, packages,
 * discounts, categories and the player's inventory. Init subscribes once to item, payment, promo,
 * level and game-session callbacks. Item data arrives through OnItemDataReceived, which may reload
 * the list from a PlayerPrefs cache keyed by a version hash, then runs loadShopData to derive
 * ownership flags, item-to-package links and start prices. Purchases come in from the item service
 * (virtual currency) and the payment manager (real money); they update inventory and balances,
 * send analytics and raise events for UI listeners. At most one special offer is held at a time,
 * and Update drops it once its duration has run out against server time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.norvira.gop_tt.communications.api;
using UnityEngine;

/// <summary>
/// Most public getters below call Singleton&lt;ShopController&gt;.Instance rather than this, so
/// they act on the registered singleton's data even when invoked on another instance.
/// </summary>
public class ShopController : Singleton<ShopController>
{
	public delegate void PurchaseDelegate(string id1, bool b1);

	public delegate void StringDelegate(string id);

	public delegate void DoubleStringDelegate(string id1);

	public delegate void GenericDelegate();

	public delegate void BuyItemDelegate(int itemId, int price);

	public delegate void NotEnougeVirtualCurrencyDelegate(string type, string subtitle);

	public Color leaderboardPointsColor = new Color(72f / 255f, 157f / 255f, 235f / 255f, 1f);

	public Color epicItemColor = new Color(217f / 255f, 67f / 255f, 1f, 1f);

	public Color epicShopItemColor = new Color(1f, 75f / 255f, 237f / 255f, 1f);

	public Color legendaryItemColor = new Color(1f, 192f / 255f, 0f, 1f);

	public const string PAYMENT_POINT_PROMO = "PP_PROMO";
	public const string PAYMENT_POINT_CHIPS_SHOP = "PP_CHIPS_SHOP";
	public const string PAYMENT_POINT_GOLD_SHOP = "PP_GOLD_SHOP";
	public const string PAYMENT_POINT_CHIPS_SHOP_OFFER = "PP_CHIPS_SHOP_OFFER";
	public const string PAYMENT_POINT_GOLD_SHOP_OFFER = "PP_GOLD_SHOP_OFFER";
	public const string PAYMENT_POINT_REVENGE_POPUP = "PP_REVENGE_POPUP";

	public ShopData itemList = new ShopData();
	/// <summary>
	/// Defaults used until setBaseValues recomputes both start amounts from the cheapest chips and
	/// gold packages; it also resets both prices to 0.99.
	/// </summary>
	public long ChipsStartAmount = 20000L;
	public float ChipsStartPrice = 0.99f;
	public int GoldStartAmount = 10;
	public float GoldStartPrice = 0.99f;
	public int PercentFreeLimit = 400;
	public ItemPreview itemPreviewWindow;
	public CategoryData lastOpenCatData;
	/// <summary>
	/// Set by UpdateItems and cleared at the end of OnItemDataReceived; while it is true,
	/// OnItemsUpdated is raised one extra time before loadShopData runs.
	/// </summary>
	private bool _updatingItems;
	private bool _isOpen;

	public event BuyItemDelegate OnBuyItemEvent;

	public event BuyItemDelegate OnBuyGoldEvent;

	public event BuyItemDelegate OnBuyChipsEvent;

	public event PurchaseDelegate OnBuyRealCurrencyItemCompleteEvent;

	public event StringDelegate OnBuyRealCurrencyItemFailedToComplete;

	public event GenericDelegate OnBuyGoldCompleteEvent;

	public event GenericDelegate OnBuyChipsCompleteEvent;

	public event GenericDelegate OnShopClosedEvent;

	public event GenericDelegate OnItemUsedEvent;

	public event GenericDelegate OnItemBoughtEvent;

	public event GenericDelegate OnItemsUpdated;

	public event GenericDelegate OnItemDescriptionOpened;

	public System.Action<List<ItemData>, List<CategoryData>, List<PackageData>, List<PromoMessageData>> OnOpenShop;

	public System.Action<int> OnOpenShopWithCatTag;

	public System.Action OnCloseShop;

	public System.Action<int, int> OnBuyItemCompleteEvent;

	public System.Action<string> OnBuyCancelled;

	public event GenericDelegate OnNotEnougeVirtualCurrencyDialogClosedEvent;

	public System.Action<SpecialOfferData, bool> OnSpecialOfferTriggered;

	public System.Action OnSpecialOfferEnded;

	public List<TagData> tagList = new List<TagData>();

	/// <summary>
	/// Reused buffer that GetPackagesWithTag clears, refills and returns, so every caller gets the
	/// same list object back.
	/// </summary>
	private List<PackageData> mPackages = new List<PackageData>();

	/// <summary>
	/// Guards Init so handlers are subscribed only once, and keeps Update idle until Init has run.
	/// </summary>
	private bool initiated;

	private float specialOfferCountdown;

	private int defaultSpecialOfferCooldown = 300;

	/// <summary>
	/// The single active offer, or null; while it is set, CheckForOffers sends no request, and
	/// RemoveSpecialOffer is what clears it.
	/// </summary>
	public SpecialOfferData specialOfferData;

	/// <summary>
	/// Passed to AddGolChipsXp after a real-money purchase, so callers should set it before the
	/// payment completes.
	/// </summary>
	private Vector3 _purchaseTransformPosition;

	public static string TAG_LEGENDARY = "legendary";

	public static string TAG_EPIC = "epic";

	public static string TAG_COLLECTABLE = "collectable";

	/// <summary>
	/// The analytics event is logged on every call, but the subscriptions below run only on the
	/// first; a second pass would attach each handler twice and double every callback.
	/// </summary>
	public void Init()
	{
		Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("ShopController.init", "Log");
		if (initiated)
		{
			return;
		}
		initiated = true;
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.itemService.OnItemDataRecieved += OnItemDataReceived;
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.itemService.OnItemBought += OnItemBought;
		Singleton<PaymentVerificationManager>.Instance.PurchaseComplete += OnRealCurrencyItemBought;
		Singleton<PaymentVerificationManager>.Instance.PurchaseCancelled += OnPurchaseCancelled;
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.itemService.OnItemUsed += OnItemUsed;
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.promoMessageService.OnGetOfferById += OnSpecialOfferResponseWithOutBool;
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.promoMessageService.OnCheckForOffers += OnSpecialOfferResponseWithOutBool;
		Singleton<UserGameInfo>.Instance.OnLevelChanged += OnLevelUp;
		Singleton<PokerGamesController>.Instance.OnAllGameSessionsEnded += CheckForOffers;
		specialOfferCountdown = defaultSpecialOfferCooldown;
	}

	/// <summary>
	/// Adapter for promo-service events that deliver only the response; startUp takes its default
	/// of false.
	/// </summary>
	private void OnSpecialOfferResponseWithOutBool(JSONObject response)
	{
		OnSpecialOfferResponse(response);
	}

	public void ItemDescriptionOpened()
	{
		if (this.OnItemDescriptionOpened != null)
		{
			this.OnItemDescriptionOpened();
		}
	}

	/// <summary>
	/// Each OpenShop overload fills exactly one of the four OnOpenShop slots and passes null in the
	/// others, so listeners tell which list arrived by which argument is non-null. isOpen is set
	/// even when nobody listens.
	/// </summary>
	public void OpenShop(List<ItemData> itemList)
	{
		if (OnOpenShop != null)
		{
			OnOpenShop(itemList, null, null, null);
		}
		isOpen = true;
	}

	public void OpenShop(List<CategoryData> categoryList)
	{
		if (OnOpenShop != null)
		{
			OnOpenShop(null, categoryList, null, null);
		}
		isOpen = true;
	}

	public void OpenShop(List<PackageData> packageList)
	{
		if (OnOpenShop != null)
		{
			OnOpenShop(null, null, packageList, null);
		}
		isOpen = true;
	}

	public void OpenShop(List<PromoMessageData> promoList)
	{
		if (OnOpenShop != null)
		{
			OnOpenShop(null, null, null, promoList);
		}
		isOpen = true;
	}

	public void OpenShopWithCatTag(int _tagId)
	{
		if (OnOpenShopWithCatTag != null)
		{
			OnOpenShopWithCatTag(_tagId);
		}
		isOpen = true;
	}

	/// <summary>
	/// CloseShop and OnShopClosed both clear isOpen but raise different events (OnCloseShop versus
	/// OnShopClosedEvent).
	/// </summary>
	public void CloseShop()
	{
		if (OnCloseShop != null)
		{
			OnCloseShop();
		}
		isOpen = false;
	}

	/// <summary>
	/// These OnBuy methods only relay to their events; no balance or inventory changes happen here.
	/// </summary>
	public void OnBuyItem(int itemId, int price)
	{
		if (this.OnBuyItemEvent != null)
		{
			this.OnBuyItemEvent(itemId, price);
		}
	}

	public void OnBuyGold(int itemId, int price)
	{
		if (this.OnBuyGoldEvent != null)
		{
			this.OnBuyGoldEvent(itemId, price);
		}
	}

	public void OnBuyChips(int itemId, int price)
	{
		if (this.OnBuyChipsEvent != null)
		{
			this.OnBuyChipsEvent(itemId, price);
		}
	}

	public void OnBuyItemComplete(int _callId, int itemId)
	{
		if (OnBuyItemCompleteEvent != null)
		{
			OnBuyItemCompleteEvent(_callId, itemId);
		}
	}

	public void OnBuyGoldComplete()
	{
		if (this.OnBuyGoldCompleteEvent != null)
		{
			this.OnBuyGoldCompleteEvent();
		}
	}

	public void OnBuyChipsComplete()
	{
		if (this.OnBuyChipsCompleteEvent != null)
		{
			this.OnBuyChipsCompleteEvent();
		}
	}

	public void OnNotEnougeVirtualCurrencyDialogClosed()
	{
		if (this.OnNotEnougeVirtualCurrencyDialogClosedEvent != null)
		{
			this.OnNotEnougeVirtualCurrencyDialogClosedEvent();
		}
	}

	/// <summary>
	/// Type and subtitle are packed into the popup data array in that order.
	/// </summary>
	public void OpenNotEnoughVirtualCurrency(string type, string subtitle)
	{
		object[] data = new object[2] { type, subtitle };
		Singleton<PopupManager>.Instance.AddToQueue("NotEnoughVirtualCurrencyPopup", data, true);
	}

	/// <summary>
	/// This overload stores the given row: an existing row for the item gets its amount
	/// overwritten, otherwise the row is appended.
	/// </summary>
	public void AddItemToInventory(InventoryData _id)
	{
		addItemToInventory(_id);
	}

	/// <summary>
	/// This overload adds one unit on top of the amount already held.
	/// </summary>
	public void AddItemToInventory(int _id)
	{
		addItemToInventory(_id);
	}

	/// <summary>
	/// Subtracts from the first row with that item id only; if the item is absent nothing happens,
	/// and the amount is not clamped at zero.
	/// </summary>
	public void RemoveItemFromInventory(int _itemId, int _amount)
	{
		removeItemFromInventory(_itemId, _amount);
	}

	public void OnShopClosed()
	{
		if (this.OnShopClosedEvent != null)
		{
			this.OnShopClosedEvent();
		}
		isOpen = false;
	}

	public List<ItemData> GetItemsWithTag(int _tagId)
	{
		return Singleton<ShopController>.Instance.getItemsWithTag(_tagId);
	}

	public List<ItemData> GetItemsWithTags(List<int> _tags)
	{
		return Singleton<ShopController>.Instance.getItemsWithTags(_tags);
	}

	public List<ItemData> GetItemsOnSale()
	{
		return Singleton<ShopController>.Instance.getItemsOnSale();
	}

	public List<ItemData> GetItemsAndPackagesOnSale()
	{
		return Singleton<ShopController>.Instance.getItemsAndPackagesOnSale();
	}

	public List<ItemData> GetPackagesOnSale()
	{
		return Singleton<ShopController>.Instance.getPackagesOnSale();
	}

	public List<ItemData> GetGoldItems()
	{
		return Singleton<ShopController>.Instance.getGoldItems();
	}

	public List<ItemData> GetChipsItems()
	{
		return Singleton<ShopController>.Instance.getChipsItems();
	}

	public List<PackageData> GetChipsPackages()
	{
		return Singleton<ShopController>.Instance.getChipsPackages();
	}

	public List<PackageData> GetGoldPackages()
	{
		return Singleton<ShopController>.Instance.getGoldPackages();
	}

	public List<ItemData> GetInventoryItemsWithTag(int _tagId)
	{
		return Singleton<ShopController>.Instance.getInventoryItemsWithTag(_tagId);
	}

	public List<ItemData> GetAllInventoryItems()
	{
		return Singleton<ShopController>.Instance.getAllInventoryItems();
	}

	public List<CategoryData> GetAreaShopCategories()
	{
		return Singleton<ShopController>.Instance.getAreaShopCategories();
	}

	public List<CategoryData> GetCategoryWithId(int _id)
	{
		return Singleton<ShopController>.Instance.getCategoryWithId(_id);
	}

	public bool CheckItemOnSale(int _itemId)
	{
		return Singleton<ShopController>.Instance.checkItemOnSale(_itemId);
	}

	public ItemData GetItem(int _itemId)
	{
		return Singleton<ShopController>.Instance.getItem(_itemId);
	}

	public ItemData GetItemDataXPDoubler()
	{
		return Singleton<ShopController>.Instance.getItemDataXPDoubler();
	}

	public List<ItemData> GetItems(List<int> _itemIds)
	{
		return Singleton<ShopController>.Instance.getItems(_itemIds);
	}

	public DiscountData GetDiscountData(int _itemId)
	{
		return Singleton<ShopController>.Instance.getDiscountData(_itemId);
	}

	public int GetImageId(int _itemId)
	{
		return Singleton<ShopController>.Instance.getImageId(_itemId);
	}

	public Color GetShirtColor(int _itemId)
	{
		return Singleton<ShopController>.Instance.getShirtColor(_itemId);
	}

	public string GetCategoryNameForItem(int _itemId)
	{
		return Singleton<ShopController>.Instance.getCategoryNameForItem(_itemId);
	}

	public string GetCategoryNameFromId(int _catId)
	{
		return Singleton<ShopController>.Instance.getCategoryNameFromId(_catId);
	}

	public void UpdateItemData(List<JSONObject> _data)
	{
		Singleton<ShopController>.Instance.updateItemData(_data);
	}

	public void UpdateInventoryData(List<JSONObject> _data)
	{
		Singleton<ShopController>.Instance.updateInventoryData(_data);
	}

	public void SetInventoryData(List<JSONObject> _data)
	{
		Singleton<ShopController>.Instance.setInventoryData(_data);
	}

	public void UpdateDiscountData(List<JSONObject> _data)
	{
		Singleton<ShopController>.Instance.updateDiscountData(_data);
	}

	public void UpdatePackageData(List<JSONObject> _data)
	{
		Singleton<ShopController>.Instance.updatePackageData(_data);
	}

	public void UpdatePackageBaseData(List<JSONObject> _data)
	{
		Singleton<ShopController>.Instance.updatePackageBaseData(_data);
	}

	public void UpdateCategoryData(List<JSONObject> _data)
	{
		Singleton<ShopController>.Instance.updateCategoryData(_data);
	}

	/// <summary>
	/// Linear scan returning the first matching tag's id, or -1 when the name is unknown, which is
	/// always the case before UpdateTagList has filled tagList.
	/// </summary>
	public int GetTagIdFromName(string tagName)
	{
		for (int i = 0; i < tagList.Count; i++)
		{
			if (tagList[i].name == tagName)
			{
				return tagList[i].tagId;
			}
		}
		return -1;
	}

	/// <summary>
	/// An unknown name becomes -1, so the result is false unless the item's tags contain -1.
	/// </summary>
	public bool HasItemTag(ItemData data, string tagName)
	{
		if (data.tags.IndexOf(GetTagIdFromName(tagName)) == -1)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Replaces the whole list; an empty input leaves it empty, and every later name lookup then
	/// returns -1.
	/// </summary>
	public void UpdateTagList(List<JSONObject> data)
	{
		tagList.Clear();
		foreach (JSONObject datum in data)
		{
			tagList.Add(new TagData(datum));
		}
	}

	private void updateItemData(List<JSONObject> list)
	{
		itemList.UpdateItemList(list);
	}

	/// <summary>
	/// Stores rows only; updateInventoryData below also reruns tagItemsOwned so ownership flags
	/// follow the new rows.
	/// </summary>
	private void setInventoryData(List<JSONObject> data)
	{
		itemList.UpdateInventoryList(data);
	}

	private void updateInventoryData(List<JSONObject> data)
	{
		itemList.UpdateInventoryList(data);
		tagItemsOwned();
	}

	private void updateDiscountData(List<JSONObject> list)
	{
		itemList.UpdateDiscountList(list);
	}

	private void updatePackageData(List<JSONObject> list)
	{
		itemList.UpdatePackageList(list);
	}

	private void updatePackageBaseData(List<JSONObject> list)
	{
		itemList.UpdatePackageBaseList(list);
	}

	private void updateCategoryData(List<JSONObject> list)
	{
		itemList.UpdateCategoryList(list);
	}

	/// <summary>
	/// Both keys go together, so GetItemListVersion turns empty and the next UpdateItemsAndDiscount
	/// asks for the full list.
	/// </summary>
	public void ClearItemListVersionCache()
	{
		PlayerPrefs.DeleteKey("itemListVersionHash");
		PlayerPrefs.DeleteKey("itemList");
	}

	/// <summary>
	/// Empty when no hash is stored; UpdateItemsAndDiscount sends this value with the item request.
	/// </summary>
	public string GetItemListVersion()
	{
		string result = string.Empty;
		if (PlayerPrefs.HasKey("itemListVersionHash"))
		{
			result = PlayerPrefs.GetString("itemListVersionHash");
		}
		return result;
	}

	public string GetItemListCache()
	{
		if (PlayerPrefs.HasKey("itemList"))
		{
			return PlayerPrefs.GetString("itemList");
		}
		return string.Empty;
	}

	/// <summary>
	/// Saves the hash and the full response text as one pair; OnItemDataReceived reparses this text
	/// when the server's hash matches the stored one.
	/// </summary>
	public void UpdateItemsListVersion(string version, string datalist)
	{
		PlayerPrefs.SetString("itemListVersionHash", version);
		PlayerPrefs.SetString("itemList", datalist);
		PlayerPrefs.Save();
	}

	public bool isOpen
	{
		get
		{
			return _isOpen;
		}
		set
		{
			_isOpen = value;
		}
	}

	/// <summary>
	/// Builds up to three revenge offers from packages tagged revengePackage. First it picks the
	/// package whose currencyPrice equals comfortPrice with the highest chips per cent, and keeps
	/// it only if its chips reach maxBuyin. The rest are filled in from a sorted candidate list and
	/// the result is ordered by chips per cent. Example, maxBuyin 50000, comfortPriceValue 499:
	/// comfort pack A (499 cents, 100000 chips) is kept; C (199 cents, 40000 chips) fails the chips
	/// test; B (999 cents, 250000 chips) is added; D (2999 cents) exceeds 2500.
	/// </summary>
	public List<PackageData> GetRevengePopupPackages(long maxBuyin, float comfortPriceValue, string comfortPrice)
	{
		List<PackageData> _packages = new List<PackageData>();
		List<string> _tags = new List<string> { "revengePackage" };
		List<PackageData> candidates = new List<PackageData>();
		foreach (PackageData package in itemList.packageList)
		{
			for (int j = 0; j < package.tags.Count; j++)
			{
				for (int k = 0; k < _tags.Count; k++)
				{
					if (package.tags[j] == _tags[k])
					{
						candidates.Add(package);
					}
				}
			}
		}
		PackageData comfortPricePackage = null;
		foreach (PackageData candidate in candidates)
		{
			if (candidate.currencyPrice != comfortPrice)
			{
				continue;
			}
			if (comfortPricePackage == null)
			{
				comfortPricePackage = candidate;
			}
			else if (candidate.GetChipsPerCentValue() > comfortPricePackage.GetChipsPerCentValue())
			{
				comfortPricePackage = candidate;
			}
		}
		if (comfortPricePackage != null)
		{
			// The comfort package survives when its chips equal maxBuyin, while the later
			// candidates need strictly more chips than maxBuyin.
			if (comfortPricePackage.GetChipsValue() < maxBuyin)
			{
				comfortPricePackage = null;
			}
			else
			{
				_packages.Add(comfortPricePackage);
			}
		}
		// Values from 0 up to below 999 sort cheapest first; any other value, negative ones
		// included, sorts most expensive first, and that order decides which three get in.
		if (comfortPriceValue >= 0f && comfortPriceValue < 999f)
		{
			candidates = candidates.OrderBy((PackageData o) => o.GetDolarValueInCents()).ThenBy((PackageData o) => o.GetChipsPerCentValue()).ToList();
		}
		else
		{
			candidates = candidates.OrderByDescending((PackageData o) => o.GetDolarValueInCents()).ThenByDescending((PackageData o) => o.GetChipsPerCentValue()).ToList();
		}
		foreach (PackageData candidate in candidates)
		{
			// Candidates above 2500 cents are never offered, whatever their chips.
			if (candidate.GetDolarValueInCents() > 2500f)
			{
				continue;
			}
			bool samePriceOffered = false;
			for (int l = 0; l < _packages.Count; l++)
			{
				// Only one package per dollarPrice string is offered, which also skips candidates
				// priced the same as the comfort package.
				if (candidate.dollarPrice == _packages[l].dollarPrice)
				{
					samePriceOffered = true;
					break;
				}
			}
			if (samePriceOffered)
			{
				continue;
			}
			if (_packages.Count < 3 && candidate.GetChipsValue() > maxBuyin)
			{
				// At exactly 999 the list sorts descending but this cheaper-than-comfort filter
				// still applies; a negative comfortPriceValue never filters, since no cent value
				// falls below it.
				if (comfortPriceValue <= 999f && candidate.GetDolarValueInCents() < comfortPriceValue)
				{
					continue;
				}
				_packages.Add(candidate);
			}
		}
		_packages = _packages.OrderBy((PackageData o) => o.GetChipsPerCentValue()).ToList();
		return _packages;
	}

	/// <summary>
	/// Appends only when no package with the same packageId exists; an existing entry is kept as
	/// is, not replaced.
	/// </summary>
	public void AddPackageDataToList(PackageData pd)
	{
		Debug.LogError("pd.id:" + pd.packageId);
		foreach (PackageData package in itemList.packageList)
		{
			if (package.packageId == pd.packageId)
			{
				return;
			}
		}
		itemList.packageList.Add(pd);
	}

	/// <summary>
	/// Returns the shared mPackages list, which the next call clears and refills, so a caller that
	/// holds on to the result sees it change. A package is added once for each matching tag pair,
	/// so a package carrying two of the requested tags appears twice.
	/// </summary>
	public List<PackageData> GetPackagesWithTag(List<string> _tags, bool applyShopSegmentFilter = false, bool includeComportPricePack = false)
	{
		// The comfort-price exception only has effect for users in GROUP_CONTROL.
		if (Singleton<UserGameInfo>.Instance.engagementComfortPriceGroup != "GROUP_CONTROL")
		{
			includeComportPricePack = false;
		}
		mPackages.Clear();
		foreach (PackageData package in itemList.packageList)
		{
			for (int i = 0; i < package.tags.Count; i++)
			{
				for (int j = 0; j < _tags.Count; j++)
				{
					if (package.tags[i] == _tags[j])
					{
						mPackages.Add(package);
					}
				}
			}
		}
		if (applyShopSegmentFilter)
		{
			// Walks backward so RemoveAt does not shift unvisited entries. A package stays if any
			// of its segment ids is the user's segment or 0; for example, with user segment 3, ids
			// [0] stay and ids [2, 5] are removed. A package with no segment ids is removed unless
			// the comfort-price exception keeps it.
			for (int i = mPackages.Count - 1; i > -1; i--)
			{
				PackageData packageData = mPackages[i];
				bool remove = true;
				for (int k = 0; k < packageData.userSegmentIds.Count; k++)
				{
					if (packageData.userSegmentIds[k] == Singleton<UserGameInfo>.Instance.userSegment || packageData.userSegmentIds[k] == 0)
					{
						remove = false;
					}
				}
				// Exception: when the user's comfort value is in 100..1000 and the package's
				// currencyPrice string equals the user's comfortPrice, the package stays whatever
				// its segments.
				if (includeComportPricePack && Singleton<UserGameInfo>.Instance.GetComfortPriceValue() <= 1000 && Singleton<UserGameInfo>.Instance.GetComfortPriceValue() > 99 && Singleton<UserGameInfo>.Instance.comfortPrice == packageData.currencyPrice)
				{
					remove = false;
				}
				if (remove)
				{
					mPackages.RemoveAt(i);
				}
			}
		}
		return mPackages;
	}

	/// <summary>
	/// The order matters: ownership flags first, then item-to-package links, then setBaseValues,
	/// which looks up the first item of each chosen package.
	/// </summary>
	private void loadShopData()
	{
		tagItemsOwned();
		addPackageDataToItems();
		setBaseValues();
	}

	/// <summary>
	/// Picks the cheapest chips package (first container 2) and the cheapest gold package (first
	/// container 1) by dollar price from the base list. The full package list is searched only if
	/// either one is still missing. Entries in the base list must have at least one container,
	/// because only the fallback loop checks the count first.
	/// </summary>
	private void setBaseValues()
	{
		float cheapestChipsPrice = float.MaxValue;
		PackageData chosenChipsPackage = null;
		float cheapestGoldPrice = float.MaxValue;
		PackageData chosenGoldPackage = null;
		foreach (PackageData basePackage in itemList.packageBaseList)
		{
			if (basePackage.packageContainers[0] == 2)
			{
				// The price is read with the invariant culture, as the server writes it. A price
				// that will not parse throws and stops the whole loop.
				float chipsPrice = float.Parse(basePackage.dollarPrice, System.Globalization.CultureInfo.InvariantCulture);
				if (chipsPrice < cheapestChipsPrice)
				{
					chosenChipsPackage = basePackage;
					cheapestChipsPrice = chipsPrice;
				}
			}
			if (basePackage.packageContainers[0] == 1)
			{
				float goldPrice = float.Parse(basePackage.dollarPrice, System.Globalization.CultureInfo.InvariantCulture);
				if (goldPrice < cheapestGoldPrice)
				{
					chosenGoldPackage = basePackage;
					cheapestGoldPrice = goldPrice;
				}
			}
		}
		// The cheapest prices found so far carry over, so a package from the full list replaces a
		// base choice only when it is strictly cheaper.
		if (chosenChipsPackage == null || chosenGoldPackage == null)
		{
			foreach (PackageData package in itemList.packageList)
			{
				if (package.packageContainers.Count > 0 && package.packageContainers[0] == 2)
				{
					float chipsPrice = float.Parse(package.dollarPrice, System.Globalization.CultureInfo.InvariantCulture);
					if (chipsPrice < cheapestChipsPrice)
					{
						chosenChipsPackage = package;
						cheapestChipsPrice = chipsPrice;
					}
				}
				if (package.packageContainers.Count <= 0 || package.packageContainers[0] != 1)
				{
					continue;
				}
				float goldPrice = float.Parse(package.dollarPrice, System.Globalization.CultureInfo.InvariantCulture);
				if (goldPrice < cheapestGoldPrice)
				{
					chosenGoldPackage = package;
					cheapestGoldPrice = goldPrice;
				}
			}
		}
		// Any missing package or item logs and returns early, leaving the previous start values
		// untouched.
		if (chosenChipsPackage == null)
		{
			Debug.LogError("setBaseValues: Could not set chosenChipsPackage");
			return;
		}
		if (chosenGoldPackage == null)
		{
			Debug.LogError("setBaseValues: Could not find chosenGoldPackage");
			return;
		}
		if (Singleton<ShopController>.Instance.GetItem(chosenChipsPackage.items[0]) == null)
		{
			Debug.LogError("setBaseValues: Could not get item for chosenChipsPackage");
			return;
		}
		if (Singleton<ShopController>.Instance.GetItem(chosenGoldPackage.items[0]) == null)
		{
			Debug.LogError("setBaseValues: Could not get item for chosenGoldPackage");
			return;
		}
		// Units per dollar, rounded down; for example, a cheapest chips package at 1.99 whose
		// first item gives 40000 chips yields floor(20100.5) = 20100.
		ChipsStartAmount = Mathf.FloorToInt((float)Singleton<ShopController>.Instance.GetItem(chosenChipsPackage.items[0]).amount / cheapestChipsPrice);
		ChipsStartPrice = 0.99f;
		GoldStartAmount = Mathf.FloorToInt((float)Singleton<ShopController>.Instance.GetItem(chosenGoldPackage.items[0]).amount / cheapestGoldPrice);
		GoldStartPrice = 0.99f;
	}

	/// <summary>
	/// Compares the string forms of sku, and returns the matching packageId as a string or an empty
	/// string when none matches.
	/// </summary>
	public string getPackageFromSku(string SKU)
	{
		for (int i = 0; i < itemList.packageList.Count; i++)
		{
			PackageData packageData = itemList.packageList[i];
			if (packageData.sku.ToString() == SKU)
			{
				return packageData.packageId.ToString();
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Matches on the string form of packageId and returns null when no package matches.
	/// </summary>
	public PackageData getPackageFromId(string packageId)
	{
		for (int i = 0; i < itemList.packageList.Count; i++)
		{
			PackageData packageData = itemList.packageList[i];
			if (packageData.packageId.ToString() == packageId)
			{
				return packageData;
			}
		}
		return null;
	}

	/// <summary>
	/// Compares every item against every inventory row. It only ever sets userOwns and the amount
	/// and never resets them, so items that left the inventory keep the flags they had.
	/// </summary>
	private void tagItemsOwned()
	{
		for (int i = 0; i < itemList.itemList.Count; i++)
		{
			for (int j = 0; j < itemList.inventoryList.Count; j++)
			{
				if (itemList.itemList[i].itemId == itemList.inventoryList[j].itemId)
				{
					itemList.itemList[i].userOwns = true;
					itemList.itemList[i].userOwnsAmount = itemList.inventoryList[j].amount;
				}
			}
		}
	}

	/// <summary>
	/// Only packages with a single item are linked; when several single-item packages contain the
	/// same item, the last one in packageList wins.
	/// </summary>
	private void addPackageDataToItems()
	{
		foreach (ItemData item in itemList.itemList)
		{
			foreach (PackageData package in itemList.packageList)
			{
				if (package.items.Count > 1)
				{
					continue;
				}
				foreach (int itemId in package.items)
				{
					if (itemId == item.itemId)
					{
						item.packageData = package;
					}
				}
			}
		}
	}

	private List<ItemData> getGoldItems()
	{
		List<ItemData> list = new List<ItemData>();
		for (int i = 0; i < itemList.itemList.Count; i++)
		{
			if (itemList.itemList[i].currencyType == "gold")
			{
				list.Add(itemList.itemList[i]);
			}
		}
		return list;
	}

	private List<ItemData> getChipsItems()
	{
		List<ItemData> list = new List<ItemData>();
		for (int i = 0; i < itemList.itemList.Count; i++)
		{
			if (itemList.itemList[i].currencyType == "chips")
			{
				list.Add(itemList.itemList[i]);
			}
		}
		return list;
	}

	/// <summary>
	/// Neither currency package getter applies segment filtering, and both return the shared buffer
	/// from GetPackagesWithTag.
	/// </summary>
	private List<PackageData> getChipsPackages()
	{
		return GetPackagesWithTag(new List<string> { "chips" });
	}

	private List<PackageData> getGoldPackages()
	{
		return GetPackagesWithTag(new List<string> { "gold" });
	}

	/// <summary>
	/// Keeps shop-active items carrying the tag whose gender is UNKNOWN, both or the user's. It
	/// then sorts them by their priority for the last opened category, highest first, using 0 when
	/// no category is open or the item has no entry for it. OrderByDescending is stable, so equal
	/// priorities keep catalogue order.
	/// </summary>
	private List<ItemData> getItemsWithTag(int _tagId)
	{
		List<ItemData> _itemDataList = new List<ItemData>();
		for (int i = 0; i < itemList.itemList.Count; i++)
		{
			for (int j = 0; j < itemList.itemList[i].tags.Count; j++)
			{
				if (itemList.itemList[i].tags[j] != _tagId || !itemList.itemList[i].shopActive)
				{
					continue;
				}
				if (itemList.itemList[i].gender == "UNKNOWN" || itemList.itemList[i].gender == "both" || itemList.itemList[i].gender == Singleton<UserGameInfo>.Instance.gender)
				{
					_itemDataList.Add(itemList.itemList[i]);
				}
			}
		}
		return _itemDataList.OrderByDescending((ItemData o) => (lastOpenCatData != null && o.priority.ContainsKey(lastOpenCatData.catId)) ? o.priority[lastOpenCatData.catId] : 0).ToList();
	}

	/// <summary>
	/// An item that carries several of the requested tags appears once per tag, and the whole
	/// result is re-sorted by category priority.
	/// </summary>
	private List<ItemData> getItemsWithTags(List<int> tags)
	{
		List<ItemData> _itemDataList = new List<ItemData>();
		for (int i = 0; i < tags.Count; i++)
		{
			_itemDataList.AddRange(getItemsWithTag(tags[i]));
		}
		return _itemDataList.OrderByDescending((ItemData o) => (lastOpenCatData != null && o.priority.ContainsKey(lastOpenCatData.catId)) ? o.priority[lastOpenCatData.catId] : 0).ToList();
	}

	public bool ItemHasTag(int _itemId, int _tagId)
	{
		for (int i = 0; i < itemList.itemList.Count; i++)
		{
			if (itemList.itemList[i].itemId == _itemId)
			{
				for (int j = 0; j < itemList.itemList[i].tags.Count; j++)
				{
					if (itemList.itemList[i].tags[j] == _tagId)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Flags the request so the response handler raises OnItemsUpdated one extra time.
	/// </summary>
	public void UpdateItems()
	{
		_updatingItems = true;
		UpdateItemsAndDiscount();
	}

	/// <summary>
	/// The stored hash is sent only when a cached list exists to go with it; with no cache an empty
	/// version is sent instead.
	/// </summary>
	public void UpdateItemsAndDiscount()
	{
		string itemListVersion = GetItemListVersion();
		string itemListCache = GetItemListCache();
		if (itemListCache == string.Empty)
		{
			itemListVersion = string.Empty;
		}
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.itemService.GetAllItemInfo(itemListVersion);
	}

	/// <summary>
	/// Returns distinct tag ids of items of that type for gender both or the user's gender;
	/// UNKNOWN-gender items are left out here, unlike in getItemsWithTag.
	/// </summary>
	private List<int> getItemsTagsWithType(string _type)
	{
		List<int> list = new List<int>();
		for (int i = 0; i < itemList.itemList.Count; i++)
		{
			if (itemList.itemList[i].type != _type)
			{
				continue;
			}
			for (int j = 0; j < itemList.itemList[i].tags.Count; j++)
			{
				if (itemList.itemList[i].gender == "both" || itemList.itemList[i].gender == Singleton<UserGameInfo>.Instance.gender)
				{
					list.Add(itemList.itemList[i].tags[j]);
				}
			}
		}
		return list.Distinct().ToList();
	}

	/// <summary>
	/// Repeats each item once per owned unit, so an amount of 3 gives three references to the same
	/// ItemData, and zero or negative amounts add none.
	/// </summary>
	private List<ItemData> getAllInventoryItems()
	{
		List<ItemData> list = new List<ItemData>();
		for (int i = 0; i < itemList.itemList.Count; i++)
		{
			for (int j = 0; j < itemList.inventoryList.Count; j++)
			{
				if (itemList.itemList[i].itemId != itemList.inventoryList[j].itemId)
				{
					continue;
				}
				for (int k = 0; k < itemList.inventoryList[j].amount; k++)
				{
					list.Add(itemList.itemList[i]);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Keeps the per-unit repetition, so a chest owned twice appears twice here and becomes two
	/// popups in ConsumeChestsInInventory.
	/// </summary>
	private List<ItemData> getInventoryItemsWithTag(int _tagId)
	{
		List<ItemData> allInventoryItems = getAllInventoryItems();
		List<ItemData> _itemDataList = new List<ItemData>();
		for (int i = 0; i < allInventoryItems.Count; i++)
		{
			for (int j = 0; j < allInventoryItems[i].tags.Count; j++)
			{
				if (allInventoryItems[i].tags[j] == _tagId)
				{
					_itemDataList.Add(allInventoryItems[i]);
				}
			}
		}
		return _itemDataList;
	}

	/// <summary>
	/// Returns a new list sorted by order; categoryList itself is not reordered.
	/// </summary>
	private List<CategoryData> getAreaShopCategories()
	{
		return itemList.categoryList.OrderBy((CategoryData o) => o.order).ToList();
	}

	/// <summary>
	/// Returns the matched category's own children list rather than a copy; when no id matches, a
	/// new empty list is returned after logging.
	/// </summary>
	private List<CategoryData> getCategoryWithId(int _id)
	{
		List<CategoryData> list = new List<CategoryData>();
		for (int i = 0; i < itemList.categoryList.Count; i++)
		{
			if (itemList.categoryList[i].catId == _id)
			{
				list = itemList.categoryList[i].children;
				return list;
			}
		}
		Debug.LogError("No category found with id = " + _id);
		return list;
	}

	/// <summary>
	/// Ignores dates and segments, unlike getDiscountData, so any listed discount for the item
	/// counts.
	/// </summary>
	private bool checkItemOnSale(int _itemId)
	{
		for (int i = 0; i < itemList.discountList.Count; i++)
		{
			if (itemList.discountList[i].itemId == _itemId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Keeps items with gender both or the user's gender that have a discount live for the user
	/// now; UNKNOWN-gender items are not included.
	/// </summary>
	private List<ItemData> getItemsAndPackagesOnSale()
	{
		List<ItemData> list = new List<ItemData>();
		for (int i = 0; i < itemList.itemList.Count; i++)
		{
			if (itemList.itemList[i].gender == "both" || itemList.itemList[i].gender == Singleton<UserGameInfo>.Instance.gender)
			{
				if (getDiscountData(itemList.itemList[i].itemId) != null)
				{
					list.Add(itemList.itemList[i]);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Takes segment-filtered shop packages, comfort-price exception included, and returns the
	/// ItemData of each discounted item inside them. Unknown item ids are logged and reported to
	/// analytics instead of being added.
	/// </summary>
	private List<ItemData> getPackagesOnSale()
	{
		List<ItemData> list = new List<ItemData>();
		List<PackageData> _packageList = new List<PackageData>();
		_packageList = GetPackagesWithTag(new List<string> { "goldShopPackage", "chipsShopPackage" }, true, true);
		for (int i = 0; i < _packageList.Count; i++)
		{
			PackageData packageData = _packageList[i];
			for (int j = 0; j < packageData.items.Count; j++)
			{
				if (getDiscountData(packageData.items[j]) != null)
				{
					ItemData item = GetItem(packageData.items[j]);
					if (item == null)
					{
						Debug.LogError("itemId:" + packageData.items[j] + " itemData = null");
						Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("getPackagesOnSale itemId:" + packageData.items[j] + " itemData = null", "gameError");
					}
					else
					{
						list.Add(item);
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Dates are compared against server time divided by 1000 and truncated. Only items that are
	/// neither gold nor chips and match gender are kept; user segments are not checked here.
	/// </summary>
	private List<ItemData> getItemsOnSale()
	{
		List<ItemData> itemDataList = new List<ItemData>();
		foreach (DiscountData discount in itemList.discountList)
		{
			if (discount.startDate > (long)(Singleton<TimeManager>.Instance.serverTime / 1000.0) || discount.endDate < (long)(Singleton<TimeManager>.Instance.serverTime / 1000.0))
			{
				continue;
			}
			ItemData item = getItem(discount.itemId);
			if (item == null)
			{
				continue;
			}
			if (item.currencyType != "gold" && item.currencyType != "chips" && (item.gender == "both" || item.gender == Singleton<UserGameInfo>.Instance.gender))
			{
				itemDataList.Add(item);
			}
		}
		return itemDataList;
	}

	/// <summary>
	/// Returns the first discount for the item that is live now and open to the user's segment,
	/// where an empty userSegments list means every segment. Both bounds are inclusive: with start
	/// 100 and end 200, now = 200 matches and now = 201 does not.
	/// </summary>
	private DiscountData getDiscountData(int _itemId)
	{
		long now = (long)(Singleton<TimeManager>.Instance.serverTime / 1000.0);
		long startDate = 0L;
		long endDate = 0L;
		int userSegment = Singleton<UserGameInfo>.Instance.userSegment;
		for (int i = 0; i < itemList.discountList.Count; i++)
		{
			DiscountData discountData = itemList.discountList[i];
			startDate = discountData.startDate;
			endDate = discountData.endDate;
			if (_itemId != discountData.itemId || ((discountData.userSegments.Count != 0 && discountData.userSegments.IndexOf(userSegment) == -1) || now < startDate || now > endDate))
			{
				continue;
			}
			return discountData;
		}
		return null;
	}

	/// <summary>
	/// Unknown ids add null entries, so the result always has the same length as the input.
	/// </summary>
	private List<ItemData> getItems(List<int> _itemIds)
	{
		List<ItemData> list = new List<ItemData>();
		for (int i = 0; i < _itemIds.Count; i++)
		{
			list.Add(getItem(_itemIds[i]));
		}
		return list;
	}

	private ItemData getItem(int _itemId)
	{
		for (int i = 0; i < itemList.itemList.Count; i++)
		{
			if (itemList.itemList[i].itemId == _itemId)
			{
				return itemList.itemList[i];
			}
		}
		return null;
	}

	private ItemData getItemDataXPDoubler()
	{
		for (int i = 0; i < itemList.itemList.Count; i++)
		{
			if (itemList.itemList[i].timedConsumableType == "xp_doubler")
			{
				return itemList.itemList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Falls back to fully transparent black when no item matches.
	/// </summary>
	private Color getShirtColor(int _itemId)
	{
		Color color = new Color(0f, 0f, 0f, 0f);
		for (int i = 0; i < itemList.itemList.Count; i++)
		{
			if (itemList.itemList[i].itemId == _itemId)
			{
				return itemList.itemList[i].shirtColor;
			}
		}
		if (Debug.isDebugBuild)
		{
			Debug.Log("### No shirt found with id " + _itemId + " ###");
		}
		return color;
	}

	/// <summary>
	/// Falls back to -1 when no item matches.
	/// </summary>
	private int getImageId(int _itemId)
	{
		for (int i = 0; i < itemList.itemList.Count; i++)
		{
			if (itemList.itemList[i].itemId == _itemId)
			{
				return itemList.itemList[i].image;
			}
		}
		if (Debug.isDebugBuild)
		{
			Debug.Log("### No image found with id " + _itemId + " ###");
		}
		return -1;
	}

	private string getCategoryNameForItem(int _itemId)
	{
		return "TODO";
	}

	private string getCategoryNameFromId(int _catId)
	{
		return string.Empty;
	}

	/// <summary>
	/// Builds a row holding the current amount plus one (owning 2 gives 3) with the user id cast to
	/// int; the InventoryData overload then overwrites or appends it.
	/// </summary>
	private void addItemToInventory(int itemId)
	{
		InventoryData inventoryData = new InventoryData();
		inventoryData.itemId = itemId;
		inventoryData.userId = (int)Singleton<UserGameInfo>.Instance.userId;
		inventoryData.amount = 1 + GetInventoryAmount(itemId);
		addItemToInventory(inventoryData);
	}

	private int GetInventoryAmount(int itemId)
	{
		for (int i = 0; i < itemList.inventoryList.Count; i++)
		{
			if (itemList.inventoryList[i].itemId == itemId)
			{
				return itemList.inventoryList[i].amount;
			}
		}
		return 0;
	}

	/// <summary>
	/// For an existing row only the amount is copied over; the other fields of the passed row are
	/// dropped.
	/// </summary>
	private void addItemToInventory(InventoryData _id)
	{
		for (int i = 0; i < itemList.inventoryList.Count; i++)
		{
			if (itemList.inventoryList[i].itemId == _id.itemId)
			{
				itemList.inventoryList[i].amount = _id.amount;
				return;
			}
		}
		itemList.inventoryList.Add(_id);
	}

	private void removeItemFromInventory(int _itemId, int _amount)
	{
		for (int i = 0; i < itemList.inventoryList.Count; i++)
		{
			if (itemList.inventoryList[i].itemId == _itemId)
			{
				itemList.inventoryList[i].amount -= _amount;
				break;
			}
		}
	}

	private void OnLevelUp(int level)
	{
		CheckForOffers();
	}

	private void CheckForOffers()
	{
		if (specialOfferData == null)
		{
			Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.promoMessageService.CheckForOffers();
		}
	}

	public void RemoveSpecialOffer()
	{
		specialOfferData = null;
		if (OnSpecialOfferEnded != null)
		{
			OnSpecialOfferEnded();
		}
	}

	/// <summary>
	/// Seconds left = duration - (server seconds - start); for example, duration 3600, start 1000
	/// and now 4700 give -100, so the offer is removed.
	/// </summary>
	private void Update()
	{
		if (!initiated)
		{
			return;
		}
		if (specialOfferData != null)
		{
			double secondsLeft = specialOfferData.duration - (Singleton<TimeManager>.Instance.serverTime / 1000.0 - specialOfferData.durationStartTime);
			if (secondsLeft <= 0.0)
			{
				RemoveSpecialOffer();
			}
		}
	}

	/// <summary>
	/// Replaces any current offer without raising OnSpecialOfferEnded for the old one, and drops an
	/// offer that has no packageData. Its package is added to the catalogue if the id is new. The
	/// notification and analytics event fire only while the offer id is not stored by
	/// SaveOfferSeen, which this method never calls itself.
	/// </summary>
	public void OnSpecialOfferResponse(JSONObject data, bool startUp = false)
	{
		if (!data.HasField("offer") || data["offer"].IsNull)
		{
			return;
		}
		JSONObject offer = data["offer"];
		Debug.LogError("data:" + offer.ToString());
		specialOfferData = new SpecialOfferData(offer);
		if (specialOfferData.packageData == null)
		{
			specialOfferData = null;
			return;
		}
		AddPackageDataToList(specialOfferData.packageData);
		if (!HasPlayerSeenOffer(specialOfferData.offerId))
		{
			string topLine = Localization.Get(specialOfferData.topLineNotificationLangKey);
			TopScreenNotificationData notification = new TopScreenNotificationData();
			notification.topLine = topLine;
			// Localization.Get returning the key unchanged is taken to mean no translation, so the
			// offer's own text is used.
			if (topLine == specialOfferData.topLineNotificationLangKey)
			{
				notification.topLine = specialOfferData.topLineNotification;
			}
			notification.bottomLine = Localization.Get("topline_notification_shopupdate");
			notification.sparkles = true;
			// When the offer has neither a chips nor a gold tab, the notification keeps its
			// default type.
			if (specialOfferData.HasShopTab("chips"))
			{
				notification.type = TopScreenNotificationData.TopScreenNType.SHOP_UPDATE_CHIPS;
			}
			else if (specialOfferData.HasShopTab("gold"))
			{
				notification.type = TopScreenNotificationData.TopScreenNType.SHOP_UPDATE_GOLD;
			}
			Singleton<PopupManager>.Instance.AddToQueue("TopScreenNotification", notification, true);
			Singleton<AnalyticsHandler>.Instance.DeltaOfferEvent(specialOfferData.offerType, specialOfferData.referenceName, "OFFER_TRIGGERED", 0, (int)specialOfferData.offerId);
		}
		if (OnSpecialOfferTriggered != null)
		{
			OnSpecialOfferTriggered(specialOfferData, startUp);
		}
	}

	/// <summary>
	/// Uses the tag named chest and queues one reward popup per owned unit; inventory amounts are
	/// not changed here.
	/// </summary>
	public void ConsumeChestsInInventory()
	{
		List<ItemData> inventoryItemsWithTag = Singleton<ShopController>.Instance.GetInventoryItemsWithTag(Singleton<ShopController>.Instance.GetTagIdFromName("chest"));
		for (int i = 0; i < inventoryItemsWithTag.Count; i++)
		{
			ChestRewardAnimationData data = new ChestRewardAnimationData();
			data.prizeOrigin = inventoryItemsWithTag[i].name;
			data.itemId = inventoryItemsWithTag[i].itemId;
			data.chestType = inventoryItemsWithTag[i].animatedAssetIdentifier;
			data.chestPos = new Vector3(0f, -45f, 0f);
			data.dropChest = false;
			data.chestScale = new Vector3(130f, 130f, 130f);
			Singleton<PopupManager>.Instance.AddToQueue("ChestAnimationReward", data);
		}
	}

	/// <summary>
	/// HasPlayerSeenOffer checks only that the key exists, so the stored value 1 is never read.
	/// </summary>
	public void SaveOfferSeen(long id)
	{
		PlayerPrefs.SetFloat("PromoSeen_" + id, 1f);
		PlayerPrefs.Save();
	}

	public bool HasPlayerSeenOffer(long id)
	{
		return PlayerPrefs.HasKey("PromoSeen_" + id);
	}

	/// <summary>
	/// When the response hash differs from the stored one, a non-empty item list replaces the items
	/// and the whole response is cached under the new hash; an empty list changes nothing. When the
	/// hashes match, the items are reparsed from the cached text. A missing hash counts as an empty
	/// string.
	/// </summary>
	private void OnItemDataReceived(JSONObject data)
	{
		if (data.HasField("itemList"))
		{
			string versionHash = (data.HasField("itemListVersionHash") ? data["itemListVersionHash"].str : string.Empty);
			if (versionHash != GetItemListVersion())
			{
				List<JSONObject> items = data["itemList"].list;
				if (items.Count > 0)
				{
					updateItemData(items);
					UpdateItemsListVersion(versionHash, data.ToString());
				}
			}
			else
			{
				JSONObject cachedList = new JSONObject(GetItemListCache());
				updateItemData(cachedList["itemList"].list);
			}
		}
		if (data.HasField("categoryList"))
		{
			List<JSONObject> categories = new List<JSONObject>();
			categories = data["categoryList"].list;
			// Categories and inventory are applied only when non-empty, while discountList is
			// passed on even when empty.
			if (categories != null && categories.Count > 0)
			{
				UpdateCategoryData(categories);
			}
		}
		if (data.HasField("discountList"))
		{
			UpdateDiscountData(data["discountList"].list);
		}
		List<JSONObject> _data = new List<JSONObject>();
		if (data.HasField("inventory"))
		{
			_data = data["inventory"].list;
			if (_data != null && _data.Count > 0)
			{
				SetInventoryData(_data);
			}
		}
		// After UpdateItems, listeners hear OnItemsUpdated once before loadShopData and once
		// after; otherwise only after.
		if (_updatingItems && this.OnItemsUpdated != null)
		{
			this.OnItemsUpdated();
		}
		loadShopData();
		_updatingItems = false;
		if (this.OnItemsUpdated != null)
		{
			this.OnItemsUpdated();
		}
	}

	/// <summary>
	/// Only appearance items of type pin, shirt or hat set the matching id on UserGameInfo; other
	/// items are ignored.
	/// </summary>
	public void TryAndWearItem(ItemData item)
	{
		if (item.type == "appearance")
		{
			if (item.appearanceType == "pin")
			{
				Singleton<UserGameInfo>.Instance.buttonId = item.itemId;
			}
			if (item.appearanceType == "shirt")
			{
				Singleton<UserGameInfo>.Instance.shirtId = item.itemId;
			}
			if (item.appearanceType == "hat")
			{
				Singleton<UserGameInfo>.Instance.hatId = item.itemId;
			}
		}
	}

	public Vector3 purchaseTransformPosition
	{
		get
		{
			return _purchaseTransformPosition;
		}
		set
		{
			_purchaseTransformPosition = value;
		}
	}

	/// <summary>
	/// On success, adds up gold and chips over the package's items, using a live discount's
	/// newAmount in place of the item amount, and puts every other item into inventory with one
	/// more unit. The lifetime totals in user data add item.amount, not the discounted amount.
	/// ConsumeChestsInInventory runs after both success and failure.
	/// </summary>
	private void OnRealCurrencyItemBought(string status, string packageId, string receipt)
	{
		if (status == "Success")
		{
			PackageData packageFromId = getPackageFromId(packageId);
			int goldAmount = 0;
			long chipsAmount = 0L;
			List<int> itemIds = new List<int>();
			bool discounted = false;
			for (int i = 0; i < packageFromId.items.Count; i++)
			{
				ItemData item = Singleton<ShopController>.Instance.GetItem(packageFromId.items[i]);
				int amount = item.amount;
				DiscountData discountData = Singleton<ShopController>.Instance.GetDiscountData(item.itemId);
				if (discountData != null)
				{
					discounted = true;
					amount = discountData.newAmount;
				}
				if (item.currencyType.Equals("chips"))
				{
					chipsAmount += amount;
					Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("GRIND", "iap_purchase", amount);
					if (Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString()).HasField(PushWooshTags.TOTAL_AMOUNT_OF_SOFT_CURRENCY_BOUGHT))
					{
						Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString()).AddField(PushWooshTags.TOTAL_AMOUNT_OF_SOFT_CURRENCY_BOUGHT, (float)((long)Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString())[PushWooshTags.TOTAL_AMOUNT_OF_SOFT_CURRENCY_BOUGHT].n + (long)item.amount));
					}
				}
				else if (item.currencyType.Equals("gold"))
				{
					goldAmount += amount;
					Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("PREMIUM_GRIND", "iap_purchase", amount);
					if (Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString()).HasField(PushWooshTags.TOTAL_AMOUNT_OF_HARD_CURRENCY_BOUGHT))
					{
						Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString()).AddField(PushWooshTags.TOTAL_AMOUNT_OF_HARD_CURRENCY_BOUGHT, (float)((long)Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString())[PushWooshTags.TOTAL_AMOUNT_OF_HARD_CURRENCY_BOUGHT].n + (long)item.amount));
					}
				}
				else
				{
					addItemToInventory(item.itemId);
					itemIds.Add(item.itemId);
					Singleton<ShopController>.Instance.RegisterItemCollected("iap_purchase", item);
				}
			}
			Singleton<UserGameInfo>.Instance.AddGolChipsXp(goldAmount, chipsAmount, 0L, itemIds, purchaseTransformPosition);
			// Incremented before TrackPurchase so the tracked count includes this purchase.
			Singleton<UserGameInfo>.Instance.inAppPurchaseCount++;
			Singleton<AnalyticsHandler>.Instance.TrackPurchase(packageFromId.dollarPrice, packageFromId, receipt, discounted, Singleton<UserGameInfo>.Instance.userSegment, Singleton<UserGameInfo>.Instance.engagementDiscountGroup, Singleton<UserGameInfo>.Instance.engagementPromoMessageGroup, Singleton<UserGameInfo>.Instance.engagementOfferGroup, Singleton<UserGameInfo>.Instance.engagementBonusCollectGroup, Singleton<UserGameInfo>.Instance.inAppPurchaseCount, Singleton<UserGameInfo>.Instance.loginCount, Singleton<PaymentVerificationManager>.Instance.lastPaymentPoint, Singleton<UserGameInfo>.Instance.GetComfortPriceValue());
			if (this.OnBuyRealCurrencyItemCompleteEvent != null)
			{
				this.OnBuyRealCurrencyItemCompleteEvent(packageId, discounted);
			}
		}
		else
		{
			Debug.Log("Payment failed");
			if (this.OnBuyRealCurrencyItemFailedToComplete != null)
			{
				this.OnBuyRealCurrencyItemFailedToComplete(packageId);
			}
		}
		ConsumeChestsInInventory();
	}

	private void OnPurchaseCancelled(string e)
	{
		if (this.OnBuyCancelled != null)
		{
			this.OnBuyCancelled(e);
		}
	}

	/// <summary>
	/// Stores the inventory row from the server response, refreshes ownership flags and auto-wears
	/// appearance items. It then charges the local balance the discount's newPrice when a live
	/// discount exists, else shopPriceValue; for example, price 500 with newPrice 350 and
	/// shopPriceType 1 takes 350 gold. Types other than 0 (chips) and 1 (gold) charge nothing and
	/// report empty currency names.
	/// </summary>
	private void OnItemBought(int _callId, JSONObject response)
	{
		Singleton<TopBarController>.Instance.OpenItemBoughtPopup();
		InventoryData inventoryData = new InventoryData(response["inventoryRow"]);
		addItemToInventory(inventoryData);
		tagItemsOwned();
		ItemData item = getItem(inventoryData.itemId);
		DiscountData discountData = getDiscountData(inventoryData.itemId);
		TryAndWearItem(item);
		int price = 0;
		price = ((discountData != null) ? discountData.newPrice : item.shopPriceValue);
		string currencyType = string.Empty;
		string currencyName = string.Empty;
		string itemType = string.Empty;
		if (item.shopPriceType == 0)
		{
			currencyType = "GRIND";
			currencyName = "chips";
			Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("GRIND", "item_purchase", -price);
		}
		else if (item.shopPriceType == 1)
		{
			currencyType = "PREMIUM_GRIND";
			currencyName = "gold";
			Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("PREMIUM_GRIND", "item_purchase", -price);
		}
		itemType = GetItemType(item);
		if (itemType == "hat")
		{
			Singleton<SocialManager>.Instance.UnlockAchievement("HAT_ACHIEVEMENT_ID_PLACEHOLDER");
		}
		Singleton<AnalyticsHandler>.Instance.DeltaItemBought(itemType, item.name, Singleton<UserGameInfo>.Instance.gender.ToUpper(), item.itemId, 1, price, currencyName, currencyType, discountData != null);
		RegisterItemCollected("shop", item, discountData, price, currencyName, currencyType);
		if (item.shopPriceType == 0)
		{
			Singleton<UserGameInfo>.Instance.chips -= price;
		}
		else if (item.shopPriceType == 1)
		{
			Singleton<UserGameInfo>.Instance.gold -= price;
		}
		if (OnBuyItemCompleteEvent != null)
		{
			OnBuyItemCompleteEvent(_callId, inventoryData.itemId);
		}
	}

	/// <summary>
	/// Appearance maps to its appearanceType (such as hat) and timedConsumable stays as is; any
	/// other type is returned unchanged, null included.
	/// </summary>
	public string GetItemType(ItemData ido)
	{
		string itemType = ido.type;
		string type = ido.type;
		if (type != null)
		{
			switch (type)
			{
			case "appearance":
				itemType = ido.appearanceType;
				break;
			case "timedConsumable":
				itemType = "timedConsumable";
				break;
			}
		}
		return itemType;
	}

	/// <summary>
	/// The defaults describe a free grant: price 0, currency none and type GRIND; dd only sets the
	/// discounted flag.
	/// </summary>
	public void RegisterItemCollected(string source, ItemData itemData, DiscountData dd = null, int checkedPrice = 0, string currencyName = "none", string currencyType = "GRIND")
	{
		Singleton<AnalyticsHandler>.Instance.DeltaItemCollected(source, GetItemType(itemData), itemData.name, Singleton<UserGameInfo>.Instance.gender.ToUpper(), itemData.itemId, 1, checkedPrice, currencyName, currencyType, dd != null);
	}

	/// <summary>
	/// The response is ignored, so listeners receive no details about what was used.
	/// </summary>
	private void OnItemUsed(int _callId, JSONObject response)
	{
		if (this.OnItemUsedEvent != null)
		{
			this.OnItemUsedEvent();
		}
	}
}
