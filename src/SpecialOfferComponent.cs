/*
 * Shows a special-offer panel and handles buying its package. Init sets texts, colors and
 * gradients from SpecialOfferData and starts a countdown. It loads the full image, spawns one item
 * tile per offered item, marks the offer seen, sets the price and logs OFFER_SHOWN. ButtonPressed
 * runs BuyPromo, which shows the loading indicator and passes the sku to
 * PaymentVerificationManager. The ShopController events subscribed in Awake stop the indicator; on
 * success they also remove the offer and close the shop popup. Two self-restarting HOTween loops
 * can animate the background through the tbottomGradientColor, ttopGradientColor and alpha
 * properties.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class SpecialOfferComponent : MonoBehaviour 
{
	public UILabel txtTitle;
	public UILabel txtSubtitle;
	public UILabel txtTimer;
	public UILabel txtValue;
	public UILabel txtPrice;
	public UISpriteGradient background;
	public UISpriteGradient bbackground;
	public UISprite leftButtonBackground;
	public UISprite rightButtonBackground;
	public UITexture fullImage;
	
	public UIGrid itemGrid;
	public GameObject bigItemOffer;
	public GameObject smallItemOffer;
	
	/// <summary>
	/// Seconds left on the offer: set in Init, decremented and clamped at zero in Update, and sent
	/// as an int with analytics events.
	/// </summary>
	private double timer;
	public SpecialOfferData offerData;
	public Color topGradientColor;
	public Color bottomGradientColor;
	
	public Color btopGradientColor;
	public Color bbottomGradientColor;
	
	/// <summary>
	/// Ease for the next TweenColor pass; each pass flips it between EaseInCubic and EaseOutCubic.
	/// </summary>
	EaseType et = EaseType.EaseInCubic;
	string openType = "SHOP";
	
	private int mShopType;
	private Texture loadedTexture;
	
	private bool showTexture;
	
	public GameObject plusIcon;
	
	private LoadingIndicator mLoadingIndicator;
	
	public float _alpha = 1.0f;
	
	public void DisableImage()
	{
		NGUITools.SetActive(fullImage.gameObject, false);
	}
	
	
	public void EnableImage()
	{
		StartCoroutine(EnableImageCo());
	}
	
	
	System.Collections.IEnumerator EnableImageCo()
	{
		yield return new WaitForEndOfFrame();
		NGUITools.SetActive(fullImage.gameObject, true);
	}
	
	
	void Awake()
	{
		DisableImage();
		
		mLoadingIndicator = GetComponent<LoadingIndicator>();
	
		// Subscribed here and removed in OnDestroy, which touches the controller only when
		// ShopController.HasInstance() reports one.
		ShopController.Instance.OnBuyRealCurrencyItemCompleteEvent += onBuyRealCurrencyItemComplete;
		ShopController.Instance.OnBuyRealCurrencyItemFailedToComplete += onBuyRealCurrencyItemFailedToComplete;
		ShopController.Instance.OnBuyCancelled += onBuyCancelled;	
	}
	
	
	void OnDestroy()
	{
		if (ShopController.HasInstance()) 
		{
			ShopController.Instance.OnBuyRealCurrencyItemCompleteEvent -= onBuyRealCurrencyItemComplete;
			ShopController.Instance.OnBuyRealCurrencyItemFailedToComplete -= onBuyRealCurrencyItemFailedToComplete;
			ShopController.Instance.OnBuyCancelled -= onBuyCancelled;	
		}
	}
	
	
	void onBuyRealCurrencyItemComplete(string _packageId, bool _isSale)
	{
		// int.Parse throws on a non-numeric id. Every subscribed panel receives the event, so only
		// the panel whose package id matches reacts.
		int packageId = int.Parse(_packageId);
		
		if (offerData != null && offerData.packageData != null && packageId == offerData.packageData.packageId) 
		{
			if (mLoadingIndicator != null)
			{
				mLoadingIndicator.FinishLoading(-1);
			}
			
			AnalyticsHandler.Instance.DeltaOfferEvent(offerData.offerType, offerData.referenceName, "PURCHASE_COMPLETED", (int)timer, (int)offerData.offerId);
			ShopController.Instance.RemoveSpecialOffer();
			
			// After the offer is removed, the CurrencyShop popup is closed and ShopController is
			// told the shop has closed.
			PopupManager.Instance.ClosePopup("CurrencyShop");
			ShopController.Instance.OnShopClosed();
		}
	}
	
	
	void onBuyRealCurrencyItemFailedToComplete(string _packageId)
	{
		int packageId = int.Parse(_packageId);
		
		if (offerData != null && offerData.packageData != null && packageId == offerData.packageData.packageId)
		{
			if (mLoadingIndicator != null)
			{
				mLoadingIndicator.FinishLoading(-1);
			}
		}
	}
	
	
	void onBuyCancelled(string _message)
	{
		// Unlike the other two handlers, this one checks no package id, so any cancelled purchase
		// cancels this panel's loading indicator.
		if (mLoadingIndicator != null)
		{
			mLoadingIndicator.CancelLoading();
		}
	}

	void Start() 
	{
	
	}
	
	public void Init(SpecialOfferData data, int _shopType)
	{
		
		fullImage.mainTexture = null;
		mShopType = _shopType;
		
		NGUITools.SetActive(plusIcon, true);
		
		offerData = data;
		
		txtTitle.text = Localization.Get(offerData.titleLangKey);
		// When the lookup comes back equal to the key, the raw title from the offer data is shown
		// instead; the subtitle and value below follow the same rule.
		if (txtTitle.text == offerData.titleLangKey)
		{
			txtTitle.text = offerData.title;
		}
		
		txtSubtitle.text = Localization.Get(offerData.subTitleLangKey);
		if (txtSubtitle.text == offerData.subTitleLangKey)
		{
			txtSubtitle.text = offerData.subTitle;
		}
		
		txtValue.text = Localization.Get(offerData.valueLangKey);
		if (txtValue.text == offerData.valueLangKey)
		{
			txtValue.text = offerData.value;
		}
		
	
		
		txtTitle.color = UITools.HexToColor(offerData.titleColor);
		txtSubtitle.color = UITools.HexToColor(offerData.subTitleColor);
		txtValue.color = UITools.HexToColor(offerData.valueColor);
		txtTimer.color = UITools.HexToColor(offerData.timerTxtColor);
		
		
		leftButtonBackground.color = UITools.HexToColor(offerData.buttonLeftColor);
		rightButtonBackground.color = UITools.HexToColor(offerData.buttonRightColor);
		
		// The main background takes its colors from the offer data; bbackground uses the colors
		// set in the inspector.
		background.SetGradient(UISpriteGradient.GradientType.HORIZONTAL, UITools.HexToColor(offerData.bottomGradientColor), UITools.HexToColor(offerData.topGradientColor));
		
		bbackground.SetGradient(UISpriteGradient.GradientType.HORIZONTAL, bbottomGradientColor,btopGradientColor);
		
		// These stored colors are where the gradient tweens and the alpha setter start from.
		bottomGradientColor = UITools.HexToColor(offerData.bottomGradientColor);
		topGradientColor = UITools.HexToColor(offerData.topGradientColor);
		
		// Remaining time is duration minus the seconds since durationStartTime; for example,
		// duration 3600, start 1000 and serverTime 1600000 give 3600 - (1600 - 1000) = 3000
		// seconds.
		timer = offerData.duration - ((TimeManager.Instance.serverTime / 1000.0) - offerData.durationStartTime);
		
		ExternalImageLoader.Instance.LoadImageFromWWWOrCache(data.imageUrl, delegate(Texture tex) 
		{
			fullImage.mainTexture = tex;
		});
		
		// Tiles use the small prefab unless the package holds exactly one item, which gets the big
		// prefab and hides the plus icon.
		GameObject goIcon = smallItemOffer;
		
		
		if (offerData.packageData.items.Count == 1)
		{
			goIcon = bigItemOffer;
			NGUITools.SetActive(plusIcon, false);
		}
		
		
		
		// Builds the display order: chests first in package order, then the other items in package
		// order, with a non-chest item skipped if IndexOf already finds it. For example, items A,
		// chest C, B show as C, A, B.
		List<ItemData> chestItems = new List<ItemData>();
	
		for (int k = 0; k < offerData.packageData.items.Count; k++) 
		{
			int itemId = offerData.packageData.items[k];
			ItemData chestItemData = ShopController.Instance.GetItem(itemId);
			
			if (chestItemData == null)
			{
				Debug.LogError("ITEM " + itemId + " IN OFFER DOES NOT EXIST");
				continue;
			}
			
			if (chestItemData.type == "chest")
			{
				chestItems.Add(chestItemData);
			}
		}
	
	
		for (int i = 0; i < offerData.packageData.items.Count; i++) 
		{
			int itemId = offerData.packageData.items[i];
			ItemData itemData = ShopController.Instance.GetItem(itemId);
			
			if (itemData == null)
			{
				Debug.LogError("ITEM " + itemId + " IN OFFER DOES NOT EXIST");
				AnalyticsHandler.Instance.DeltaApplicationEvent("ITEM " + itemId + " IN OFFER DOES NOT EXIST", "offerItem");
				continue;
			}
			
			int indexId = chestItems.IndexOf(itemData);
			if (indexId == -1)
			{
				chestItems.Add(itemData);
			}
		}
	
	
	
		for (int j = 0; j < chestItems.Count; j++) 
		{
			ItemData itemData = chestItems[j];
			
			if (itemData == null) 
			{
				Debug.LogError("ITEM " + chestItems[j] + " IN OFFER DOES NOT EXIST");
				AnalyticsHandler.Instance.DeltaApplicationEvent("ITEM " + chestItems[j] + " IN OFFER DOES NOT EXIST", "offerItem");
				continue;
			}

			// Each entry gets a tile created as a child of itemGrid from the prefab chosen above.
			GameObject go = NGUITools.AddChild(itemGrid.gameObject, goIcon);
			SpecialOfferItemDisplay item = go.GetComponent<SpecialOfferItemDisplay>();
			item.Init(itemData);
		}
		
		ShopController.Instance.SaveOfferSeen(offerData.offerId);
		
		SetupPrice();
		AnalyticsHandler.Instance.DeltaOfferEvent(offerData.offerType, offerData.referenceName, "OFFER_SHOWN", 0, (int)offerData.offerId);
	}
	
	
	/// <summary>
	/// Each pass flips the ease and starts two 2.5-second tweens that swap the two gradient colors;
	/// the second tween's completion starts the next pass, so the loop never ends on its own.
	/// </summary>
	void TweenColor()
	{
		
		if (et == EaseType.EaseOutCubic)
		{
			et = EaseType.EaseInCubic;
		}
		else
		{
			et = EaseType.EaseOutCubic;
		}
		
		Debug.LogError("et:" + et);
		
		Color gc1 = topGradientColor;
		Color gc2 = bottomGradientColor;
		
		
		object obj = HOTween.To(this, 2.5f, new TweenParms()
				 .Prop("tbottomGradientColor", gc1)
        		.Ease(et));
				
		
		
		obj = HOTween.To(this, 2.5f, new TweenParms()
				 .Prop("ttopGradientColor", gc2)
        		.Ease(et)
				.OnComplete(TweenColor));
	}
	
	
	public Color tbottomGradientColor
	{
		// Only ttopGradientColor's setter redraws the background, and it uses both current colors,
		// so this value shows on the next top-color update.
		get {return bottomGradientColor;}
		set {bottomGradientColor = value; 
			
		}
	}
	
	public Color ttopGradientColor
	{
		get {return topGradientColor;}
		set {topGradientColor = value; 
			background.SetGradient(UISpriteGradient.GradientType.HORIZONTAL, bottomGradientColor, topGradientColor);
		}
	}
	
	
	
	void StartTween()
	{
		// Pulses the gradient alpha: 0.6 over 2 seconds, then tweenComplete returns it to 1 and
		// calls StartTween again, looping indefinitely.
		object obj = HOTween.To(this, 2f, new TweenParms()
				 .Prop("alpha", 0.6f)
        		.Ease(EaseType.Linear)
				.OnComplete(tweenComplete));
				
	}
	
	void tweenComplete()
	{
		Debug.LogError("TWEEN COMPLETE");
		object obj = HOTween.To(this, 2f, new TweenParms()
				 .Prop("alpha", 1f)
        		.Ease(EaseType.Linear)
				.OnComplete(StartTween));
	}
	
	
	
	
	public float alpha
	{
		get {return _alpha;}
		// Writes the alpha of both gradient colors and redraws the background with them.
		set 
		{
			
			bottomGradientColor.a = value;
			topGradientColor.a = value;
			
			background.SetGradient(UISpriteGradient.GradientType.HORIZONTAL, bottomGradientColor, topGradientColor);
			_alpha = value;
		}
	}
	
	
	void SetupPrice()
	{
		string tempStringPrice = string.Empty;
		
		if (offerData.packageData == null) {
			Debug.LogError("Trying to set the offer price button, but there is no packageData. This should not happen!");
			tempStringPrice = "NODATA";
		} else {
			// Standalone and steam builds show the currency plus the price; other builds use the
			// purchase API's localized price by sku.
			if(YConfig.Instance.Config.buildPlatform  == "standalone" || YConfig.Instance.Config.buildPlatform  == "steam")
			{
				tempStringPrice = offerData.packageData.currency + " " + offerData.packageData.currencyPrice;
			}
			else
			{
				tempStringPrice = string.Empty + ApiManager.PurchaseAPI.GetLocalizedPrice(offerData.packageData.sku);
			}
		}
		
		txtPrice.text = tempStringPrice;
	}
	
	
	// Update is called once per frame
	void Update () 
	{
		// The label shows the time before this frame's decrement, and the timer stops at zero.
		txtTimer.text = UITools.FormatTimeSeconds(timer);
		
		timer -= Time.unscaledDeltaTime;
		
		if (timer < 0)
		{
			timer = 0;	
		}
	}
	
	public void ButtonPressed() 
	{
		// Presses are ignored while a purchase is loading.
		if (mLoadingIndicator.IsLoading)
		{
			return;
		}
		
		StartCoroutine("BuyPromo");
	}
	
	System.Collections.IEnumerator BuyPromo()
	{
		if (offerData.packageData == null) 
		{
			Debug.LogError("There is no package to buy real currency item");
			yield break;
		}
		
		AnalyticsHandler.Instance.DeltaOfferEvent(offerData.offerType, offerData.referenceName, "PURCHASE_PRESSED", (int)timer, (int)offerData.offerId);
		
		// When stored consumable purchase data exists, RestorePurchases runs before the new
		// purchase starts.
		List<PurchageResponds> backupPurchases = UserGameInfo.Instance.GetConsumablePurchaseData();
		if ( backupPurchases.Count > 0 )
		{
			PaymentVerificationManager.Instance.RestorePurchases();
		}
		
		if(YConfig.Instance.Config.buildPlatform  == "standalone")
		{
			
		}
		else if(YConfig.Instance.Config.buildPlatform  == "steam")
		{
			// Steam passes an extra 20f argument to StartLoading; standalone starts no indicator
			// at all.
			mLoadingIndicator.StartLoading(-1, 20f, true);
		}
		else
		{
			mLoadingIndicator.StartLoading(-1, true);
		}
		
		// The panel's viewport position is stored on ShopController before the purchase starts.
		ShopController.Instance.purchaseTransformPosition = NGUITools.FindCameraForLayer(gameObject.layer).WorldToViewportPoint(transform.position);
	
    	// The purchase call waits 0.1 seconds after the indicator starts.
    	yield return new WaitForSeconds(0.1f);
		
		string pp_flow = string.Empty;
		// mShopType from Init picks the flow tag: 2 for chips, 1 for gold, and an empty string
		// otherwise.
		switch (mShopType) 
		{
			case 2:
				pp_flow = "PP_CHIPS_SHOP_OFFER";
				break;
			case 1:
				pp_flow = "PP_GOLD_SHOP_OFFER";
				break;
			default:
				break;
		}
			
		PaymentVerificationManager.Instance.doPurchase(offerData.packageData.sku, offerData.packageData.packageId.ToString(), pp_flow);
	}
}
