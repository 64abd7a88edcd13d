/*
 * Drives a timed sale badge that advertises one promotion at a time, with this priority: a special
 * offer the player has already seen, then a promo message that has an image, then a rotating
 * discounted shop item. TryShowing is the entry point; shop and promo events, SetActive and
 * Update's rotation all call it. It resets the visuals, stores the chosen source in fields, and
 * then checkTimeForShowing reads the remaining time through GetNextCountDownTime, which depends on
 * those fields. Update manages a show timer, a cooldown and a five-minute refresh request, and
 * UpdateTimer renders the countdown as HH:MM:SS. OnPressed routes a tap using the same field
 * priority.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SaleIndicatorComponent : MonoBehaviour 
{
	public Transform timeDisplay;
	public Transform visual;
    public UITexture textureItem;

	/// <summary>
	/// Seconds left on the promotion currently shown; it is resynced from server time and
	/// decremented between resyncs.
	/// </summary>
	private double _timeLeft = 100;
    /// <summary>
    /// Seconds a shown promotion stays before Update asks TryShowing for the next one.
    /// </summary>
    private int _showDuration = 20;
    private int _timeLeftInSec;
    private float _showingTimer;
    /// <summary>
    /// Seconds of unscaled time since the last refresh request; it only accumulates once a user id
    /// is known.
    /// </summary>
    private float _requestTimer;

    /// <summary>
    /// Cooldown clock that gates rotation; it advances only while _onCoolDown and clears it at
    /// _refreshDuration seconds.
    /// </summary>
    private float _refreshTimer = 0f;
    private int _refreshDuration = 60;

    private int _hideDuration;

	private bool _showing;
	/// <summary>
	/// Set while a hide is in progress, so UpdateTimer does not start another Hide.
	/// </summary>
	private bool _hiding;
	/// <summary>
	/// True when the shown item's currency type is anything but "UNKNOWN"; OnPressed then routes to
	/// a currency shop instead of the deals tab.
	/// </summary>
	private bool _currencySale;
    private bool _onCoolDown;
	
    private UILabel _timeText;

    private PromoMessageData promoMessageData;
    private SpecialOfferData specialOfferData;
    private DiscountItem _lastItem;
	private ItemData _selectedItem;

    [HideInInspector]
    public bool activated = false;
    public UITexture dynamicTexture;
    public UISprite backgroundSprite;
    public UISprite background;
    public UISprite stripes;
    public UISprite chipStack;
    public UISprite goldStack;
    public UISprite promoPack;
    public UILabel txtBig;
    public UILabel txtSubline;

    private float _age = 0;

    public Color defaultBackgroundColor;
    public Color defaultStripeColor;
    public Color defaultTextColor;

    /// <summary>
    /// URL of the offer image already on dynamicTexture, so TryShowing does not reload the same
    /// image.
    /// </summary>
    private string offerImageLoaded = string.Empty;

    /// <summary>
    /// Nothing is shown until this is called, because TryShowing returns early while activated is
    /// false.
    /// </summary>
    public void SetActive()
    {
        activated = true;
        TryShowing();
    }

    /// <summary>
    /// Each event re-runs TryShowing, so the badge re-selects its source whenever shop data, offers
    /// or promo messages change.
    /// </summary>
    private void Awake()
    {
        Singleton<ShopController>.Instance.OnItemsUpdated += OnItemDataRecieved;
        Singleton<PromoMessageController>.Instance.OnPromoMessageClosed += CheckPromoMessageToShow;
        Singleton<ShopController>.Instance.OnShopClosedEvent += TryShowing;
        Singleton<ShopController>.Instance.OnSpecialOfferTriggered += OnSpecialOfferTriggerd;
        Singleton<ShopController>.Instance.OnSpecialOfferEnded += OnSpecialOfferEnded;
    }

    private void OnDestroy()
    {
        // Only controllers that HasInstance reports as present are unsubscribed.
        if (Singleton<ShopController>.HasInstance())
        {
            Singleton<ShopController>.Instance.OnItemsUpdated -= OnItemDataRecieved;
            Singleton<ShopController>.Instance.OnShopClosedEvent -= TryShowing;
            Singleton<ShopController>.Instance.OnSpecialOfferTriggered -= OnSpecialOfferTriggerd;
            Singleton<ShopController>.Instance.OnSpecialOfferEnded -= OnSpecialOfferEnded;
        }
        if (Singleton<PromoMessageController>.HasInstance())
            Singleton<PromoMessageController>.Instance.OnPromoMessageClosed -= CheckPromoMessageToShow;
    }

    private void OnSpecialOfferEnded()
    {
        TryShowing();
    }

    private void OnSpecialOfferTriggerd(SpecialOfferData data, bool startUp)
    {
        TryShowing();
    }

    private void CheckPromoMessageToShow()
    {
        TryShowing();
    }
    
    private void Start()
	{
		_timeText= timeDisplay.GetComponent<UILabel>();
        InitTimer();
	}
    
    /// <summary>
    /// On regaining focus, the countdown is recomputed from server time instead of relying on the
    /// per-frame subtraction in UpdateTimer.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus)
        {
            InitTimer();
        }
    }

    private void InitTimer()
    {
        _timeLeft = GetNextCountDownTime();
    }

	/// <summary>
	/// Starts hidden at once, without the scale animation, every time the component is enabled.
	/// </summary>
	private void OnEnable()
	{
		Hide(false);
	}

	private void OnDisable()
	{

	}

    /// <summary>
    /// Picks the promotion source and shows it if enough time remains. It returns early during a
    /// tutorial, before SetActive, or when no discounted item exists.
    /// </summary>
    public void TryShowing()
    {
        if(Singleton<HintsController>.Instance.IsTutorialActive() || !activated)
            return;
        
        // Every overlay and colour is reset first, so nothing from the previously shown source
        // remains visible.
        NGUITools.SetActive(chipStack.gameObject, false);
        NGUITools.SetActive(goldStack.gameObject, false);
        NGUITools.SetActive(promoPack.gameObject, false);
        NGUITools.SetActive(txtBig.gameObject, false);
        NGUITools.SetActive(txtSubline.gameObject, false);
        backgroundSprite.color = defaultBackgroundColor;
        stripes.color = defaultStripeColor;
        txtSubline.color = defaultTextColor;        
        specialOfferData = Singleton<ShopController>.Instance.specialOfferData;

        // A special offer is only advertised here once HasPlayerSeenOffer returns true for it.
        if (specialOfferData != null && !Singleton<ShopController>.Instance.HasPlayerSeenOffer(specialOfferData.offerId))
        {
            specialOfferData = null;
        }

        // Clearing the loaded URL makes a later offer load its image again, even if it has the
        // same URL.
        if(specialOfferData == null)
        {
            offerImageLoaded = string.Empty;
        }

        promoMessageData = Singleton<PromoMessageController>.Instance.GetPromoMessageWithDuration();

        if(promoMessageData != null)
        {
            // A promo is kept only if it has an image: either an id other than -1 or 0, or a
            // non-empty URL.
            if(promoMessageData.dealsImageId == -1 || promoMessageData.dealsImageId == 0)
            {
                if(promoMessageData.dealsImageUrl == string.Empty)
                {
                    promoMessageData = null;
                }
            }
        }

        if(specialOfferData != null)
        {
            _lastItem = null;
     
            NGUITools.SetActive(txtBig.gameObject, false);
            NGUITools.SetActive(txtSubline.gameObject, true);
            txtSubline.text = Singleton<LocalizationController>.Instance.Localize(txtSubline, "saleindicator_getoffer", null);

            backgroundSprite.color = UITools.HexToColor(specialOfferData.dealsBackgroundColor);
            stripes.color = UITools.HexToColor(specialOfferData.dealsStripeColor);
            txtSubline.color = UITools.HexToColor(specialOfferData.dealsTextColor);

            // The callback records the URL only after the image arrives, so a request that never
            // returns will be retried on the next call.
            if (specialOfferData.dealsImageUrl != offerImageLoaded)
            {
                Singleton<ExternalImageLoader>.Instance.LoadImageFromWWWOrCache(specialOfferData.dealsImageUrl, (Texture tex) =>
                {
                    offerImageLoaded = specialOfferData.dealsImageUrl;
                    dynamicTexture.mainTexture = tex;
                    // Resizes the widget to the native size of the loaded texture.
                    dynamicTexture.MakePixelPerfect();
                }, string.Empty, false);
            }
        }
        else if(promoMessageData != null)
        {
            _lastItem = null;
            NGUITools.SetActive(promoPack.gameObject, true);

            NGUITools.SetActive(txtBig.gameObject, false);
            NGUITools.SetActive(txtSubline.gameObject, true);
            txtSubline.text = Singleton<LocalizationController>.Instance.Localize(txtSubline, "saleindicator_getpack", null);

            dynamicTexture.mainTexture = null;
        }
        else
        {
            dynamicTexture.mainTexture = null;
            
            // Rotates to the next discounted item. _lastItem was nulled on the offer and promo
            // paths, so coming back here restarts at the first item.
            _lastItem = GetNewItem();

            // With no discounted items there is nothing to show, and the badge keeps its current
            // visibility.
            if (_lastItem == null)
                return;
        }
  
        // Must run after the fields above are set, because GetNextCountDownTime reads
        // specialOfferData, promoMessageData and _lastItem.
        checkTimeForShowing();
    }

    private void checkTimeForShowing()
    {
        _timeLeft = GetNextCountDownTime();

        // Shows only with more than a minute left. For example, an item ending in 45 s is not
        // shown, while one ending in 61 s is.
        if (_timeLeft > 60)
        {
            Show();
        }
    }

	/// <summary>
	/// Item-specific visuals apply only on the item path. For offers and promos, TryShowing has
	/// already set them up and _lastItem is null.
	/// </summary>
	private void Show()
	{
		if (_lastItem != null)
		{
            _currencySale = false;
            _selectedItem = Singleton<ShopController>.Instance.GetItem(_lastItem.itemId);
			
			// Because _currencySale is reset above, a value left over from an earlier item cannot
			// carry into this one.
			if(_selectedItem.currencyType != "UNKNOWN")
			{
				_currencySale = true;
			}
			
			switch(_selectedItem.currencyType)
			{
				case "gold":
				{
                    NGUITools.SetActive(goldStack.gameObject, true);
                    NGUITools.SetActive(txtBig.gameObject, false);
                    NGUITools.SetActive(txtSubline.gameObject, true);
                    txtSubline.text = Singleton<LocalizationController>.Instance.Localize(txtSubline, "saleindicator_golddeal", null);
                    break;
				}
				case "chips":
				{
                    NGUITools.SetActive(chipStack.gameObject, true);
                    NGUITools.SetActive(txtBig.gameObject, false);
                    NGUITools.SetActive(txtSubline.gameObject, true);
                    txtSubline.text = Singleton<LocalizationController>.Instance.Localize(txtSubline, "saleindicator_chipdeal", null);
                    break;
				}
				// "UNKNOWN" and any other currency type fall here and show the large text instead
				// of a stack.
				default:
				{
                    NGUITools.SetActive(txtBig.gameObject, true);
					break;
				}
			}
		}
		
		NGUITools.SetActive(visual.gameObject, true);
		_showing = true;
		
		// Set countdown time for hiding
		_showingTimer = _showDuration;
				
	}

	/// <summary>
	/// With useAnim, iTween scales the visual to zero over 0.3 s and calls HidingComplete by name
	/// on this object when finished. Without it, HidingComplete runs at once.
	/// </summary>
	private void Hide(bool useAnim = true)
	{

        _hiding = true;

        if (useAnim)
        {
            Hashtable endProp;

            endProp = new Hashtable();
            endProp.Add("scale", Vector3.zero);
            endProp.Add("time", 0.3f);
            endProp.Add("easetype", iTween.EaseType.easeInBack);
            endProp.Add("oncomplete", "HidingComplete");
            endProp.Add("oncompletetarget", gameObject);


            iTween.ScaleTo(visual.gameObject, endProp);
        }
        else
        {
            HidingComplete();
        }
	}

    /// <summary>
    /// Ends a hide by deactivating the visual and clearing both flags, which lets Show and
    /// UpdateTimer act again.
    /// </summary>
    private void HidingComplete()
    {
        visual.gameObject.SetActive(false);
        _showing = false;
        _hiding = false;
    }

	/// <summary>
	/// Rotation loop. When the 20 s show timer runs out and there is no cooldown, the cooldown
	/// starts and TryShowing runs. The cooldown then holds for 60 s before another rotation can
	/// happen. If TryShowing shows nothing, _showingTimer stays expired and it is retried after
	/// each cooldown.
	/// </summary>
	private void Update()
	{
        // A refresh is only requested once a user id other than -1 exists.
        if (Singleton<UserGameInfo>.Instance.userId != -1)
        {
            _requestTimer += Time.unscaledDeltaTime;
        }

        _showingTimer -= Time.unscaledDeltaTime;

        if (_requestTimer > 300)
        {
            _requestTimer = 0;
            GetItemSaleList();
        }

		// Uses scaled Time.deltaTime, unlike the other timers, so a time scale of zero stalls the
		// cooldown.
		if(_onCoolDown)
        {

			if(_refreshTimer >= _refreshDuration)
            {
				_refreshTimer = 0;
				_onCoolDown = false;
			}
            else
            {
				_refreshTimer += Time.deltaTime;
			}
		}

		// The countdown is not updated on the frame that triggers a rotation.
		if (_showingTimer <= 0 && !_onCoolDown)
        {
            _onCoolDown = true;            
            TryShowing();
		}
        else
        {
            UpdateTimer();
        }
	}

    private void UpdateTimer()
    {

        // Resyncs with server time every 10th frame. In between, the value is just decremented by
        // frame time.
        if (Time.frameCount % 10 == 0)
        {
            _timeLeft = GetNextCountDownTime();
        }

        // Hides instantly once under a second remains. The _hiding check avoids restarting a hide
        // that is still animating.
        if (_timeLeft < 1 && !_hiding)
        {
            Hide(false);
        }

        _timeLeft -= Time.unscaledDeltaTime;
        // Negative remainders clamp to 0, which renders as 00:00:00.
        _timeLeftInSec = Mathf.FloorToInt((float)_timeLeft);

        if (_timeLeftInSec < 0)
        {
            _timeLeftInSec = 0;
        }

        // Example: 3725 s gives hours 1, minutes 62 % 60 = 2, seconds 5, rendered "01:02:05".
        // Hours do not wrap, so 100 hours or more prints three digits.
        int hours = Mathf.FloorToInt(_timeLeftInSec / 3600f);
        string strHour = (hours >= 10) ? "" + hours : "0" + hours;

        int minutes = Mathf.FloorToInt(_timeLeftInSec / 60f);
        minutes = minutes % 60;
        string strMin = (minutes >= 10) ? "" + minutes : "0" + minutes;

        int seconds = (_timeLeftInSec % 60);
        string strSec = (seconds >= 10) ? "" + seconds : "0" + seconds;

        _timeText.text = strHour + ":" + strMin + ":" + strSec;
    }
	
	private void GetItemSaleList()
	{	    
        Singleton<ShopController>.Instance.UpdateItemsAndDiscount();
	}

	private void OnItemDataRecieved()
	{
        TryShowing();
	}
	
	/// <summary>
	/// Returns seconds remaining for the source TryShowing picked, working in serverTime / 1000.
	/// Example: duration 3600, start 1000000, serverTime 1000600000 gives 3600 − 600 = 3000.
	/// </summary>
	private double GetNextCountDownTime()
	{
        //Special offer overrides other promos if active
        if(specialOfferData != null)
        {
		    return specialOfferData.duration - (((Singleton<TimeManager>.Instance.serverTime / 1000d)) - specialOfferData.durationStartTime);
        }

        if(promoMessageData == null)
        {
            if(_lastItem == null)
            {
                return 0;
            }

		    // Item countdown: the discount endDate minus the current server time in seconds. With
		    // no item, it returns 0.
		    return _lastItem.endDate - ((Singleton<TimeManager>.Instance.serverTime/1000d));
        }
        else
        {
            // A promo without a start time is stamped with the current time the first time it is
            // read, so its duration counts from then. This writes to the shared promoMessageData
            // object.
            if (promoMessageData.startCooldown == 0)
            {
                promoMessageData.startCooldown = (long)(((Singleton<TimeManager>.Instance.serverTime / 1000d)));
            }
            return promoMessageData.duration - (((Singleton<TimeManager>.Instance.serverTime / 1000d)) - promoMessageData.startCooldown);
        }
	}

	/// <summary>
	/// Round-robin over the available items, matched by itemId. Example: with ids [5, 8, 9], last 8
	/// gives 9, and last 9 wraps to 5. An empty list returns null.
	/// </summary>
	private DiscountItem GetNewItem()
	{
		List<DiscountItem> itemsAvailable = GetItemsAvailable();
        DiscountItem newItem = null;

        if (Debug.isDebugBuild) Debug.Log("itemsAvailable for discount: " + itemsAvailable.Count);

		if(itemsAvailable.Count == 0)
		{
			return newItem;
		}

		// When there is no previous item, or it is no longer on sale, rotation starts again from
		// the first entry.
		if(_lastItem == null)
		{
            Debug.Log("_lastItem == null");
			newItem = itemsAvailable[0];
		}
        else if (!ContainsItem(itemsAvailable, _lastItem))
        {
            Debug.Log("itemsAvailable !Contain _lastItem: " + _lastItem);
            newItem = itemsAvailable[0];
        }
        else
		{
            Debug.Log("Select next item");
            int indexOfLastItem = 0;
            int itemsCount = itemsAvailable.Count;

            for (int i = 0; i < itemsCount; i++)
            {
                if (itemsAvailable[i].itemId == _lastItem.itemId)
                {
                    indexOfLastItem = i; break;
                }
            }

            // With a single item, index 0 is also the last index, so the same item is picked
            // again.
            if (indexOfLastItem == (itemsCount - 1))
            {
                indexOfLastItem = 0;
            }
            else
            {
                indexOfLastItem++;
            }

            newItem = itemsAvailable[indexOfLastItem];
        }

        Debug.Log("newItem: " + newItem);
		return newItem;
	}
	
	/// <summary>
	/// Matches by itemId rather than by reference, because GetItemsAvailable builds new
	/// DiscountItem instances on every call.
	/// </summary>
	private bool ContainsItem(List<DiscountItem> list, DiscountItem item)
	{
		int listLength = list.Count;
		
		for(int i = 0; i < listLength; i++)
		{
			if(item.itemId == list[i].itemId)
			{
				return true;
			}
		}		
		return false;
	}

	/// <summary>
	/// Builds one DiscountItem per sale entry. Packages on sale are preferred, with a fallback to
	/// all items and packages on sale when there are none.
	/// </summary>
	private List<DiscountItem> GetItemsAvailable()
	{

        List<ItemData> saleItemData = Singleton<ShopController>.Instance.GetPackagesOnSale();

        if (saleItemData.Count == 0)
        {
            saleItemData = Singleton<ShopController>.Instance.GetItemsAndPackagesOnSale();
        }

        int len = saleItemData.Count;
		
		List<DiscountItem> discountItemList = new List<DiscountItem>();

		for (int i = 0; i < len; i++)
		{
            ItemData item = saleItemData[i];

            // Null entries and entries without discount data are skipped. Each one is logged and
            // reported as a "gameError" analytics event, so the rest of the list is still used.
            if (item == null)
            {
                Debug.LogError("saleItemData[" + i + "] is null");
                Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("saleItemData[" + i + "] is null", "gameError");
                continue;
            }

			DiscountData discountData = Singleton<ShopController>.Instance.GetDiscountData(item.itemId);

			if(discountData == null)
			{
                Debug.LogError("DiscountData for saleItemData.itemId" + item.itemId + " is null");
                Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("DiscountData for saleItemData.itemId" + item.itemId + " is null", "gameError");
				continue;
			}
			discountItemList.Add(new DiscountItem( discountData.endDate, item.image, item.itemId));
		}

		return discountItemList;
	}

    /// <summary>
    /// Opens the destination for whatever is shown, checking sources in the same priority order as
    /// TryShowing. The second AddToQueue argument is 2 for chips and 1 for gold, matching the
    /// analytics labels.
    /// </summary>
    public void OnPressed()
    {

        Debug.Log("OnPressed");
        Debug.Log("OnPressed promoMessageData: " + promoMessageData);
        Debug.Log("OnPressed _currencySale: " + _currencySale);

        if(specialOfferData != null)
        {
            // An offer listing a "chips" shop tab opens the chips shop; any other offer opens the
            // gold shop.
            if(specialOfferData.shopTabs.IndexOf("chips") != -1)
            {
                Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", 2, true, "default");
                Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("OpenShop", "OpenShopClick", "ChipsShop", "UIOfferDealsButton");
            }
            else
            {
                Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", 1, true, "default");
                Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("OpenShop", "OpenShopClick", "GoldShop", "UIOfferDealsButton");
            }
        }
        else if(promoMessageData != null)
        {
            Singleton<PromoMessageController>.Instance.ShowPromo(promoMessageData);
        }
        else if(_currencySale == false)
        {
            Singleton<ShopController>.Instance.OpenShopWithCatTag(4); //Deals
            Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("OpenShop", "OpenShopClick", "DealsShop", "UIDealsButton");
        }
        else
        {

            // Only "chips" and "gold" lead anywhere here. Any other currency type opens nothing.
            if(_selectedItem.currencyType == "chips")
            {
                Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", 2, true, "default");
                Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("OpenShop", "OpenShopClick", "ChipsShop", "UIDealsButton");
            }

            if(_selectedItem.currencyType == "gold")
            {
                Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", 1, true, "default");
                Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("OpenShop", "OpenShopClick", "GoldShop", "UIDealsButton");
            }
        }

    }

}

/// <summary>
/// Lightweight record of a discounted item: its id, its image id, and its discount endDate, which
/// uses the same seconds scale as serverTime / 1000. Note that constructor arguments come in
/// endDate, imageId, itemId order.
/// </summary>
public class DiscountItem
{
	public int imageId;
	public double endDate;
	public int itemId;
	
	public DiscountItem(double _endDate, int _imageId, int _itemId)
	{
        endDate = _endDate;
		imageId = _imageId;
		itemId = _itemId;
	}
}
