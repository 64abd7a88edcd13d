/*
 * Shows a promotional popup built from a PromoMessageData, in one of two layouts: a
 * direct-purchase offer with a sale button, an optional countdown and a no-thanks button, or a
 * message promo whose tap runs a configured action. UpdateInfo drives each show: resetInfo hides
 * every optional element, then the data decides which elements come back, the countdown starts,
 * and the image comes from the asset bundle or, failing that, from a URL. Purchases go through
 * ShopController events subscribed in OnEnable, and the bought flag ties completions back to this
 * popup. Every exit runs through Close, which records the message as seen before the base class
 * closes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using com.norvira.unity.assets;
using com.norvira.utility;
using com.norvira.gop_tt.communications.api;

public class PromoMessage:PopupBase
{
	public GameObject BackgroundCollider;
	public UITexture ImageTexture;
	public Transform LabelObject;
	public UILabel LabelText;
	public Transform OfferObject;
	public UILabel OfferText;
	public UILabel OfferTime;
	public UILabel promoMessageBtnText;
	public Transform ButtonCurrency;
	public Transform ButtonCurrencySale;
	public Transform ButtonClose;
	public Transform ButtonNoThanks;
	public Transform ButtonPromoMessage;
	public PromoLoader promoLoader;

	/// <summary>
	/// Depth restored by every resetInfo call; UpdateInfo lowers it to 2 when the popup is shown
	/// inside the shop.
	/// </summary>
	private int panelDepth = 60;
	private Texture texture;
	public PromoMessageData promoMessageData;
	private PackageData packageData;
	private UIPanel panel;
	private int seconds;
	private int minutes;
	private int hours;
	/// <summary>
	/// Seconds left on the offer at show time, already reduced by the time elapsed since the
	/// server-side start; timer counts down from this value.
	/// </summary>
	private double duration;
	private double timer;
	private bool inShop;
	private bool timerStarted;
	/// <summary>
	/// Set only by BuyWithCurrencyPressed, so purchase completions that ShopController raises for
	/// other screens are ignored here.
	/// </summary>
	private bool bought;
	private string openType;
	/// <summary>
	/// Image id of the texture last shown, used in UpdateInfo's reload check.
	/// </summary>
	private int cachedImageId;
	private LoadingIndicator mLoadingIndicator;
	
	private void Awake()
	{
		panel = GetComponent<UIPanel>();
		mLoadingIndicator = GetComponent<LoadingIndicator>();
		// panel must be fetched before this call because resetInfo writes its depth.
		resetInfo();
	}

	void OnEnable()
	{
		// Subscribed while enabled so a purchase started from this popup can stop the loading
		// indicator on completion, failure or cancel.
		Singleton<ShopController>.Instance.OnBuyRealCurrencyItemCompleteEvent += BuyRealCurrencyItemComplete;
		Singleton<ShopController>.Instance.OnBuyRealCurrencyItemFailedToComplete += BuyRealCurrencyItemFailedToComplete;
		Singleton<ShopController>.Instance.OnBuyCancelled += onBuyCancelled;
	}
	
	void OnDisable()
	{
		if (Singleton<ShopController>.HasInstance())
		{
			Singleton<ShopController>.Instance.OnBuyRealCurrencyItemCompleteEvent -= BuyRealCurrencyItemComplete;
			Singleton<ShopController>.Instance.OnBuyRealCurrencyItemFailedToComplete -= BuyRealCurrencyItemFailedToComplete;
			Singleton<ShopController>.Instance.OnBuyCancelled -= onBuyCancelled;
		}
	}
	
	private void onBuyCancelled(string reason) 
	{
		mLoadingIndicator.CancelLoading();
	}

	private void Update()
	{
		if (timerStarted == false)
		{
			return;
		}
		
		UpdateTimer();
	}
	
	public override void CustomStart(object _object = null)
	{
		// Opened through the popup queue with an empty open type, so this path never counts as
		// in-shop.
		UpdateInfo(_object as PromoMessageData, string.Empty);
	}

	public void UpdateInfo(PromoMessageData _promoMessageData, string _openType)
	{
		resetInfo();
		openType = _openType;
		// FLOW_SHOP means the popup sits inside the shop: it then gets depth 2, no no-thanks
		// button and no background collider, keeps its position, and PopupPressed ignores taps.
		if (openType == "FLOW_SHOP")
		{
			inShop = true;
			panel.depth = 2;
		}
		else
		{
			inShop = false;
		}

		promoMessageData = _promoMessageData;

		if(promoMessageData.panelType == PromoMessageData.PanelType.DIRECT_PURCHASE)
		{
			// Only the first package id is used, so DIRECT_PURCHASE data needs at least one entry;
			// if the lookup yields null, SetupSaleButton shows a placeholder price and
			// BuyWithCurrencyPressed does nothing.
			packageData = Singleton<ShopController>.Instance.getPackageFromId(promoMessageData.packages[0].ToString());
		}

		// Copies the stored start time; StartTimer overwrites it with the current server time when
		// no start was recorded yet.
		promoMessageData.timerStarted = promoMessageData.startCooldown;
		duration = promoMessageData.duration;

		if(promoMessageData.startCooldown > 0)
		{
			// serverTime is in milliseconds and startCooldown in seconds; e.g. duration 3600 with
			// a start 600 s ago leaves 3000 s, and a start older than the duration gives a value
			// of 0 or less, so no countdown is shown.
			duration = promoMessageData.duration - (Singleton<TimeManager>.Instance.serverTime/1000d - promoMessageData.startCooldown);
		}

		if(promoMessageData.panelType == PromoMessageData.PanelType.DIRECT_PURCHASE)
		{
			if(inShop == false)
			{
				NGUITools.SetActive(ButtonNoThanks.gameObject, true);
			}
			if(duration > 0)
			{
				NGUITools.SetActive(OfferObject.gameObject , true);
				StartTimer();
			}

			NGUITools.SetActive( ButtonCurrencySale.gameObject, true );
			SetupSaleButton();
		}
		else if(promoMessageData.panelType == PromoMessageData.PanelType.MESSAGE_PROMO)
		{
			NGUITools.SetActive(ButtonClose.gameObject, true);

			// Setup the PromoMessage button, if needed          
			if((promoMessageData.languageKeyButtonText != string.Empty && promoMessageData.languageKeyButtonText != "admin_promo_"))
			{
				NGUITools.SetActive(ButtonPromoMessage.gameObject, true);
				// If the localized text comes back empty, the plain buttonText from the data is
				// used instead.
				promoMessageBtnText.text = Singleton<LocalizationController>.Instance.Localize(promoMessageBtnText, promoMessageData.languageKeyButtonText);
				if (promoMessageBtnText.text == string.Empty) 
				{
					promoMessageBtnText.text = promoMessageData.buttonText;
				}
			}
		}

		// The label is skipped whenever the countdown offer is visible; note the check uses label
		// while the text is localized from languageKeyLabel.
		if(promoMessageData.label != string.Empty && 
		   !NGUITools.GetActive(OfferObject.gameObject))
		{
			NGUITools.SetActive(LabelObject.gameObject, true);
			LabelText.text = Singleton<LocalizationController>.Instance.Localize(LabelText, promoMessageData.languageKeyLabel);
		}

		if(inShop == false)
		{
			NGUITools.SetActive(BackgroundCollider, true);
			transform.localPosition = new Vector3(0,-40,1);
		}

		// resetInfo has cleared texture, so the asset bundle is looked up on every show; an image
		// missing from the bundle falls through to the URL load below.
		if(cachedImageId != promoMessageData.promoImageId || texture == null)
		{
			texture = AssetBundleController.GetAsset<Texture>(promoMessageData.promoImageId.ToString(), new string[] { "ex_assets/Promos/" });
		}
		
		if(texture == null)
		{
			// The loader stays visible until ShowImage hides it.
			promoLoader.ShowLoader();
			
			Debug.Log("Can't find texture for message in resources " + promoMessageData.messageId 
				+ " with imageId: " + promoMessageData.promoImageId.ToString());

			// Setup the image URL, language dependent
			string imageUrl = promoMessageData.promoImageUrl;
			// URL choice: the current language's localized image, else the English one, else
			// promoImageUrl.
			if(promoMessageData.imgsPromoLocalized.ContainsKey(Localization.language)){
				imageUrl = promoMessageData.imgsPromoLocalized[Localization.language].url;
			}
			else if(promoMessageData.imgsPromoLocalized.ContainsKey("EN")){
				/* If the language dependent URL is not found, is better to preload in english than nothing. */
				imageUrl = promoMessageData.imgsPromoLocalized["EN"].url;
			}

			Singleton<ExternalImageLoader>.Instance.LoadImageFromWWWOrCache(imageUrl, delegate( Texture tex )
			{
				// Unity's overloaded equality makes a destroyed popup compare equal to null, so a
				// download that finishes after the popup is gone is dropped.
				if(this == null)
				{
					return;
				}

				if(tex == null)
				{
					// A failed download closes the popup; Close still saves the message as seen.
					closesPopup();
				}
				else
				{
					ShowImage(tex);
				}
			}, string.Empty);
		}
		else 
		{
			ShowImage(texture); // load on demand
		}
	}
	
	private void StartTimer()
	{
		// A zero startCooldown means the countdown has never begun: the start is recorded now and
		// reported to the server through SendStartPromoTimer.
		if(promoMessageData.startCooldown == 0)
		{
			promoMessageData.timerStarted = (long)(Singleton<TimeManager>.Instance.serverTime / 1000d);
			timer = duration;
			Singleton<ExternalCommunicator>.Instance.promoMessageService.SendStartPromoTimer(promoMessageData.messageId);
		}
		else
		{
			timer = duration;
		}
		
		OfferText.text = Singleton<LocalizationController>.Instance.Localize(OfferText, "promo_limitedtime");
		OfferTime.text = UITools.FormatTimeSeconds(timer);
		
		timerStarted = true;
		
		// Run once right away so the time label is set on the first frame, before Update takes
		// over.
		UpdateTimer();
	} 

	private void UpdateTimer()
	{
		OfferTime.text = UITools.FormatTimeSeconds(timer);
		
		// Unscaled time keeps the countdown running when Time.timeScale changes; once it passes
		// zero it is clamped to 0 and Update stops calling this method.
		timer -= Time.unscaledDeltaTime;
		if(timer < 0)
		{
			timerStarted = false;
			timer = 0;
		}
	}

	private void ShowImage(Texture _texture)
	{
		cachedImageId = promoMessageData.promoImageId;
		texture = _texture;
		ImageTexture.mainTexture = texture;
		NGUITools.SetActive(ImageTexture.gameObject, true);
		promoLoader.HideLoader();
	}
	
	/// <summary>
	/// Puts the real store price on the new-price label and a computed pre-discount price on the
	/// old-price label: digits are pulled out, the discount percentage is added on top, the last
	/// two digits are rounded to 00, 49 or 99, and the original separators are put back. Example:
	/// "$4.99" with discount 20 gives digits 499, then 499 + round(4.99 × 20 = 99.8) = 599; the
	/// ending 99 stays, and the '.' at index 1 is reinserted, giving 5.99.
	/// </summary>
	private void SetupSaleButton()
	{
		string price = string.Empty;
		int discount = 0;

		if(packageData != null)
		{
			// Standalone and Steam builds take currency and price straight from the package; other
			// builds ask the purchase API for its localized price string.
			if(YConfig.Instance.Config.buildPlatform == "standalone" || YConfig.Instance.Config.buildPlatform == "steam")
			{
				price = packageData.currency + " " + packageData.currencyPrice;
			}
			else
			{
				// get the price from the IAP service
				price = "" + ApiManager.PurchaseAPI.GetLocalizedPrice(packageData.sku);
			}
			discount = packageData.discountPercentage;
		}
		else
		{
			Debug.LogError("Trying to set the SaleButton, but there is no packageData. This should not happen!");
			price = "NODATA";
			discount = 0;
		}

		string priceWithoutCurrency = string.Empty;
		int discoutedPriceWithoutCurrency = 0;
		int decimalPlacesKept = 0;

		priceWithoutCurrency = price;
		// Keeps only digits and separators, so currency symbols or codes drop out.
		priceWithoutCurrency = new String(priceWithoutCurrency.Where(c => Char.IsDigit(c) || c == ',' || c == '.').ToArray());

		// Maps each separator's index in the digit string to its character, so the same positions
		// can be restored after the arithmetic.
		Dictionary<int, string> decimalCharacters = new Dictionary<int, string>();

		//Loop through the price character by character to get their position and also get position for "," or "."
		for(int i = 0; i < priceWithoutCurrency.Length; i++)
		{
			if(priceWithoutCurrency[i].ToString() == ".")
			{
				decimalCharacters.Add(i, ".");
			}
			else if (priceWithoutCurrency[i].ToString() == ",")
			{
				decimalCharacters.Add(i, ",");
			}
		}

		//Replace "." and "," with empty string
		priceWithoutCurrency = priceWithoutCurrency.Replace(".", string.Empty);
		priceWithoutCurrency = priceWithoutCurrency.Replace(",", string.Empty);

        // Digit count before the discount is applied; compared below with the new length to shift
        // separator positions.
        decimalPlacesKept = priceWithoutCurrency.Length;

		try 
		{
			// A string with no digits, such as the NODATA placeholder, fails to parse; the error
			// is logged and the value stays 0.
			discoutedPriceWithoutCurrency = int.Parse (priceWithoutCurrency);
			discoutedPriceWithoutCurrency += Mathf.RoundToInt(((discoutedPriceWithoutCurrency / 100.0f) * discount));
		}
		catch(System.FormatException) 
		{
			Singleton<AnalyticsHandler>.Instance.LogGACriticalError("FormatException: Price =" +  price + " discount=" + priceWithoutCurrency);
		}

		priceWithoutCurrency = discoutedPriceWithoutCurrency.ToString ();

		//Set the last two numbers as 49 or 99

		if(priceWithoutCurrency.Length > 2)
		{
			// Rounding of the two-digit ending: 00 stays, 01–50 becomes 49, 51–99 becomes 99; e.g.
			// 1230 becomes 1249 and 1260 becomes 1299.
			string lastTwoNumbers = priceWithoutCurrency.Substring (priceWithoutCurrency.Length -2);
			int priceNumber = int.Parse(lastTwoNumbers);

			priceWithoutCurrency = priceWithoutCurrency.Remove(priceWithoutCurrency.Length -2, 2);
			if(priceNumber == 0)
			{
				priceWithoutCurrency = priceWithoutCurrency.Insert(priceWithoutCurrency.Length, "00");
			}
			else if(priceNumber <= 50)
			{
				priceWithoutCurrency = priceWithoutCurrency.Insert(priceWithoutCurrency.Length, "49");
			}
			else
			{
				priceWithoutCurrency = priceWithoutCurrency.Insert(priceWithoutCurrency.Length, "99");
			}

		}

		//Add decimals with the characters we had in the original string separated with .
		var newLength = priceWithoutCurrency.Length - decimalPlacesKept;
		// newLength is the number of digits the discount added; e.g. "9.99" at 20 percent gives
		// 999 + 200 = 1199, so the separator at index 1 moves to index 2, giving 11.99.
		foreach (KeyValuePair<int, string> entry in decimalCharacters)
		{
			priceWithoutCurrency = priceWithoutCurrency.Insert (entry.Key + newLength, entry.Value);
		}

		UILabel newPriceLabel = ButtonCurrencySale.FindChild( "Label - New").GetComponent< UILabel >();
		UILabel oldPriceLabel = ButtonCurrencySale.FindChild( "Label - Old").GetComponent< UILabel >();
		
		newPriceLabel.text = price;
		oldPriceLabel.text = priceWithoutCurrency;
	}

	/// <summary>
	/// Returns the popup to a blank state with no image, label, offer or buttons, the loader
	/// showing and the default depth, so UpdateInfo can enable only what the current data needs; it
	/// runs in Awake and at the start of every UpdateInfo.
	/// </summary>
	private void resetInfo()
	{
		bought = false;
		timer = 0;
		texture = null;

		panel.depth = panelDepth;
		
		promoLoader.ShowLoader();
		NGUITools.SetActive(ImageTexture.gameObject, false);
		NGUITools.SetActive(BackgroundCollider, false);
		NGUITools.SetActive(LabelObject.gameObject, false);
		NGUITools.SetActive(OfferObject.gameObject , false);
		NGUITools.SetActive(ButtonPromoMessage.gameObject, false);
		NGUITools.SetActive(ButtonCurrency.gameObject, false);
		NGUITools.SetActive(ButtonCurrencySale.gameObject, false);
		NGUITools.SetActive(ButtonClose.gameObject, false);
		NGUITools.SetActive(ButtonNoThanks.gameObject, false);
	}
	
	public void ButtonNoThanksPressed()
	{
		// Stops the countdown before closing.
		timerStarted = false;
		closesPopup();
	}
	
	public void BuyWithCurrencyPressed()
	{
		// Without a resolved package there is nothing to buy, so the press is ignored.
		if(packageData == null)
		{
			return;
		}

		bought = true;
		Singleton<AnalyticsHandler>.Instance.DeltaPromoEvent(promoMessageData.panelType.ToString(), promoMessageData.title, "PURCHASE_PRESSED", openType, 0);
		Singleton<ShopController>.Instance.purchaseTransformPosition = NGUITools.FindCameraForLayer(gameObject.layer).WorldToViewportPoint(transform.position);
		Singleton<PaymentVerificationManager>.Instance.doPurchase(packageData.sku, packageData.packageId.ToString(), "PP_PROMO");
		// The indicator stays up until ShopController reports completion, failure or cancel
		// through the handlers subscribed in OnEnable.
		mLoadingIndicator.StartLoading(-1, true);
	}
	
	private void closesPopup()
	{
		Close(true);
	}
	
	/// <summary>
	/// Every exit path, including no-thanks, a failed image download and a completed purchase,
	/// reaches this method, so the message and its group are saved as seen and listeners are
	/// notified before the base close.
	/// </summary>
	public override void Close(bool _checkForNextPopup = true, bool _forceClosed = false)
	{
		Singleton<PromoMessageController>.Instance.SaveMessageSeen(promoMessageData.messageId, promoMessageData.conditions.groupId);
		if (Singleton<PromoMessageController>.Instance.OnPromoMessageClosed != null) 
		{
			Singleton<PromoMessageController>.Instance.OnPromoMessageClosed();
		}
		base.Close(_checkForNextPopup, _forceClosed);
	}

	public void PopupPressed()
	{
		// Image taps act only for message promos outside the shop; direct-purchase panels use
		// their own buttons.
		if(inShop || promoMessageData.panelType == PromoMessageData.PanelType.DIRECT_PURCHASE)
		{
			return;
		}

		Singleton<AnalyticsHandler>.Instance.DeltaPromoEvent(promoMessageData.panelType.ToString(), promoMessageData.title, promoMessageData.action.ToString(), openType, 0);

		// Each action opens its target screen; NONE, and any action not listed, just closes the
		// popup below.
		switch (promoMessageData.action)
		{
			case PromoMessageData.MessageAction.OPEN_SHOP:
				Singleton<ShopController>.Instance.OpenShop(Singleton<ShopController>.Instance.GetAreaShopCategories());
				break;
			
			case PromoMessageData.MessageAction.OPEN_ACHIEVEMENT_MENU:
				Singleton<TopBarController>.Instance.OpenAchievementMenu();
				break;
			
			case PromoMessageData.MessageAction.OPEN_POKER_SALOON:
				Singleton<com.norvira.gop_tt.client.worldnav.controller.PlayerNavigationController>.Instance.OpenPokerSaloon(Singleton<com.norvira.gop_tt.client.worldnav.controller.PlayerNavigationController>.Instance.GetLocationIdBySaloonId(promoMessageData.locationId));
				break;

			case PromoMessageData.MessageAction.OPEN_FRIENDS_MENU:
				Singleton<PopupManager>.Instance.AddToQueue("FriendsMenu", null, true);
				break;

			case PromoMessageData.MessageAction.OPEN_FREE_CURRENCY_MENU:
				Singleton<TopBarController>.Instance.OpenFreeCurrencyDialog();
				break;

			case PromoMessageData.MessageAction.OPEN_SHOP_WITH_BUNDLES:
				Singleton<ShopController>.Instance.OpenShopWithCatTag(55);
				break;

			case PromoMessageData.MessageAction.OPEN_SHOP_WITH_CHIPS:
				Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", 2, true);
				Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("OpenShop", "OpenShopClick", "ChipsShop", "PromoMessage");
				break;

			case PromoMessageData.MessageAction.OPEN_SHOP_WITH_DEALS:
				Singleton<ShopController>.Instance.OpenShopWithCatTag(4);
				break;

			case PromoMessageData.MessageAction.OPEN_SHOP_WITH_GOLD:
				Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", 1, true);
				Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("OpenShop", "OpenShopClick", "GoldShop", "PromoMessage");
				break;

			case PromoMessageData.MessageAction.OPEN_SHOP_WITH_HATS:
				Singleton<ShopController>.Instance.OpenShopWithCatTag(2);
				break;

			case PromoMessageData.MessageAction.OPEN_SHOP_WITH_PINS:
				Singleton<ShopController>.Instance.OpenShopWithCatTag(49);
				break;

			case PromoMessageData.MessageAction.OPEN_NOTIFICATION_MENU:
				Singleton<PopupManager>.Instance.AddToQueue("NotificationMenu", null, true);
				break;

			case PromoMessageData.MessageAction.CLAIM_COUPON_CODE:
				Singleton<PopupManager>.Instance.AddToQueue("ClaimCouponPopup", promoMessageData.couponCode, true);
				break;

			case PromoMessageData.MessageAction.OPEN_URL:
				Singleton<ApplicationManager>.Instance.OpenUrl(promoMessageData.url);
				break;

			case PromoMessageData.MessageAction.NONE:
				// do nothing
				break;
		}
		
		closesPopup();
	}
	
	private void BuyRealCurrencyItemComplete(string packageId, bool isSale)
	{
		if(bought)
		{
			// The indicator is finished for any completion once a purchase was started here, but
			// the promo is consumed only when the completed package is this promo's own.
			mLoadingIndicator.FinishLoading(-1);
			
			if(packageData.packageId.ToString() == packageId)
			{
				// timer is truncated to the whole seconds left on the offer.
				Singleton<AnalyticsHandler>.Instance.DeltaPromoEvent(promoMessageData.panelType.ToString(), promoMessageData.title, "PURCHASE_COMPLETE", openType, (int)timer);
				
				Singleton<SoundEngine>.Instance.PlayAudioFromResource("purchase", 1);
				// Tells the server the cooldown is zero and removes the promo from
				// PromoMessageController before closing.
				Singleton<ExternalCommunicator>.Instance.promoMessageService.SendCooldownZero(promoMessageData.messageId);
				Singleton<PromoMessageController>.Instance.RemovePromo(promoMessageData.messageId);
				closesPopup();
			}
		}
	}
	
	private void BuyRealCurrencyItemFailedToComplete(string _id)
	{
		mLoadingIndicator.CancelLoading();
	}

	private void OnDestroy()
	{
		if(Singleton<ShopController>.HasInstance())
		{
			Singleton<ShopController>.Instance.OnBuyRealCurrencyItemCompleteEvent -= BuyRealCurrencyItemComplete;
		}
	}
}
