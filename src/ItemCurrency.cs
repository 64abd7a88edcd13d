/*
 * Drives one currency package tile in a shop list. SetupButton takes a package and one of its
 * items, applies a discount if ShopController has one for the item, and picks at most one badge by
 * priority. It then sets the icon, amount, bonus message and price button in that order. Pressing
 * the tile starts a purchase through PaymentVerificationManager and shows a loading indicator,
 * which the ShopController events subscribed in Awake stop or cancel. revengePopupVersion switches
 * the icon, badges, message and purchase flow tag to another variant.
 */
using UnityEngine;
using System.Collections;

public class ItemCurrency : MonoBehaviour
{
	public UILabel AmountLabel;
	public UILabel MessageLabel;
	public UISprite IconSprite;
	public ButtonPrice ButtonPrice;
	public BonusMessage BonusMessage;

	//Special Flags
	public GameObject HolderMostPopular;
	public GameObject HolderBestValue;
	public GameObject HolderDiscount;

	public bool revengePopupVersion;

	private int mAmount;
	private int mPosition;
	private int mShopType;

	private ItemData mItemData;
	private PackageData mPackageData;
	private DiscountData mDiscountData;

	private bool mIsOnSale;
	/// <summary>
	/// Chips-per-cent baseline that only the revenge variant of SetMessage compares packages
	/// against.
	/// </summary>
	private float mDefaultChipValue;

	private LoadingIndicator mLoadingIndicator;

	private string chipsSpritePrefix = "cur_icon_chips0";
	private string goldSpritePrefix = "cur_icon_gold0";

	private Color32 mAmountColorNormal = new Color32(50, 48, 49, 255);
	private Color32 mAmountColorSale = new Color32(255, 92, 6, 255);

	private Color32 mMessageColorNormal = new Color32(156, 169, 53, 255);
	private Color32 mMessageColorSale = new Color32(0, 0, 0, 80);

	#region public functions
	void Awake()
	{
		// ButtonPressed reads this component from the same GameObject.
		mLoadingIndicator = GetComponent<LoadingIndicator>();

		// OnDestroy removes these handlers, so the singleton stops calling a destroyed tile.
		Singleton<ShopController>.Instance.OnBuyRealCurrencyItemCompleteEvent += onBuyRealCurrencyItemComplete;
		Singleton<ShopController>.Instance.OnBuyRealCurrencyItemFailedToComplete += onBuyRealCurrencyItemFailedToComplete;
		Singleton<ShopController>.Instance.OnBuyCancelled += onBuyCancelled;
	}

	public void SetupButton(int _shopType, int _position, ItemData _itemData, PackageData _packageData, float _defaultChipValue = 0.0f, bool _setBestValue = false)
	{
		// Clears sale state, colors and all three badges first, because pooled tiles are set up
		// again with different packages.
		reset();

		mItemData = _itemData;
		mPackageData = _packageData;
		mPosition = _position;
		mShopType = _shopType;
		mDefaultChipValue = _defaultChipValue;

		mDiscountData = Singleton<ShopController>.Instance.GetDiscountData(mItemData.itemId);

		// A discount replaces the displayed amount and marks the tile as on sale. For example, an
		// item of 1000 with a discount newAmount of 1500 shows 1,500.
		mAmount = mItemData.amount;

		// Badge priority is discount first, then most popular at position 2, then best value; only
		// one of these branches runs.
		if (mDiscountData != null)
		{
			mAmount = mDiscountData.newAmount;
			SetDiscount();
		}
		else if(mPosition == 2)
		{
			SetMostPopular();
		}
		else if(_setBestValue)
		{
			SetBestValue();
		}

		// In the revenge variant SetMostPopular returns early, so position 2 without a discount
		// gets the best-value badge instead.
		if(revengePopupVersion && mDiscountData == null && mPosition == 2)
		{
			SetBestValue();
		}

		// Order matters here: SetAmount, SetMessage and SetPrice read mIsOnSale, which SetDiscount
		// set above.
		SetSprite();
		SetAmount();
		SetMessage();
		SetPrice();
	}

	public void DisableSprite()
	{
		NGUITools.SetActive(IconSprite.gameObject, false);
	}
	
	public void EnableSprite()
	{
		StartCoroutine(EnableImageCo());
	}

	/// <summary>
	/// The icon becomes active only at the end of the current frame, after the caller's layout work
	/// in that frame.
	/// </summary>
	private IEnumerator EnableImageCo()
	{
		yield return new WaitForEndOfFrame();

		NGUITools.SetActive(IconSprite.gameObject, true);
	}

	#endregion

	#region private functions

	private void SetSprite()
	{
		if (revengePopupVersion)
		{
			return;
		}

		// Positions above 5 share the fifth icon; for example, position 7 uses chipsSpritePrefix +
		// 5.
		int pos = mPosition;

		if (pos > 5)
		{
			pos = 5;
		}

		switch (mShopType)
		{
			case ShopData.CHIPS:
				IconSprite.spriteName = chipsSpritePrefix + pos;
				break;
			case ShopData.GOLD:
				IconSprite.spriteName = goldSpritePrefix + pos;
				break;
		}

		// Resizes the sprite to the source image's native pixel size.
		IconSprite.MakePixelPerfect();
	}

	private void SetMessage()
	{
		// On sale the message shows the item's original amount, not the discounted mAmount, in the
		// faded sale color.
		if (mIsOnSale)
		{
            BonusMessage.SetMessage(UITools.StringFormatCurrencyWithoutSymbol(mItemData.amount), mMessageColorSale, true);
		}
		else
		{
			int freepercent = 0;

			if (revengePopupVersion)
			{
					// Percent by which this package's chips-per-cent value beats the default,
					// floored to a multiple of 5. For example, 1.37 against 1.0 gives 37, which
					// becomes 35.
					freepercent = Mathf.FloorToInt(((mPackageData.GetChipsPerCentValue() - mDefaultChipValue) / mDefaultChipValue) * 100.0f);
					freepercent = Mathf.FloorToInt(freepercent / 5) * 5;
					
					// A negative value means the package is worse than the default, and it gets an
					// empty message.
					if (freepercent >= 0)
					{
						BonusMessage.SetMessage(freepercent + Localization.Get("shopcurrency_free"), mMessageColorNormal, false);
					}
					else
					{
						BonusMessage.SetMessage(string.Empty, mMessageColorNormal, false);
					}
				
				// Position 0 overrides whatever was set above with the default package name.
				if (mPosition == 0)
				{
					BonusMessage.SetMessage(Localization.Get("shopcurrency_revenge_defaultname"), mMessageColorNormal, false);
				}
			}
			else
			{
				// The baseline is how many units this dollar price buys at the starting rate,
				// counted in whole start packages. For example, 9.99 at a start price of 4.99
				// floors to 2, giving 2 × startAmount.
				int startAmount = (int)(mShopType == ShopData.GOLD ? Singleton<ShopController>.Instance.GoldStartAmount : Singleton<ShopController>.Instance.ChipsStartAmount);
				float startPrice = mShopType == ShopData.GOLD ? Singleton<ShopController>.Instance.GoldStartPrice : Singleton<ShopController>.Instance.ChipsStartPrice;
				// The invariant culture lets a "." decimal parse whatever the device locale is.
				int amount = Mathf.FloorToInt(float.Parse(mPackageData.dollarPrice, System.Globalization.CultureInfo.InvariantCulture) / startPrice) * startAmount;
					// For example, mAmount 2500 against a baseline of 2000 gives 25 percent, which
					// is already a multiple of 5.
					freepercent = Mathf.FloorToInt(((mAmount - amount) / (float)amount) * 100.0f);
					freepercent = Mathf.FloorToInt((int)(freepercent / 5)) * 5;
					
					int limit = Singleton<ShopController>.Instance.PercentFreeLimit;
					
					// Above the configured limit, the text shows the limit with an "over" prefix
					// instead of the real percent.
					if (freepercent > limit)
					{
						BonusMessage.SetMessage(Localization.Get("shopcurrency_over") + " " + limit + Localization.Get("shopcurrency_free"), mMessageColorNormal, false);
					}
					else
					{
						BonusMessage.SetMessage(freepercent + Localization.Get("shopcurrency_free"), mMessageColorNormal, false);
					}
				
				// Position 0 replaces the percent text with the beginner package text.
				if (mPosition == 0)
				{
					BonusMessage.SetMessage(Localization.Get("shopcurrency_beginnerpackage"), mMessageColorNormal, false);
				}
			}
		}
	}

	private void SetAmount()
	{
		// Only the sale color is set here; reset() restores the normal color before each setup.
		if (mIsOnSale)
		{
			AmountLabel.color = mAmountColorSale;
		}

		// The n0 format adds group separators and no decimals, e.g. 25000 becomes 25,000 under an
		// English culture.
		AmountLabel.text = string.Format("{0:n0}", mAmount);
	}

	private void SetPrice()
	{
		ButtonPrice.SetPrice(mPackageData, mIsOnSale, mShopType);
	}
	
	private void SetMostPopular()
	{
		if (revengePopupVersion)
		{
			return;
		}

		NGUITools.SetActive(HolderMostPopular, true);
	}

	private void SetBestValue()
	{
		NGUITools.SetActive(HolderBestValue, true);
	}
	
	private void SetDiscount()
	{
		mIsOnSale = true;

		HolderDiscount.GetComponent<DateStartEndTimer>().SetTimer(mDiscountData.endDate, true);

		NGUITools.SetActive(HolderDiscount, true);
	}

	public void ButtonPressed()
	{
		// Presses are ignored while this tile's loading indicator is running.
		if (mLoadingIndicator.IsLoading)
		{
			return;
		}

		StartCoroutine("BuyPressed");
	}

	private IEnumerator BuyPressed()
	{
		if(mItemData.packageData == null)
		{
			Debug.LogError("There is no package to buy real currency item");
			yield break;
		}

		// if the receipt data for a consumable purchase is still avaible on the iphone
		// then we use this as a backup validation method.
		System.Collections.Generic.List<PurchageResponds> backupPurchases =Singleton<UserGameInfo>.Instance.GetConsumablePurchaseData ();
		if (backupPurchases.Count > 0)
		{
			Singleton<PaymentVerificationManager>.Instance.RestorePurchases();
		}

		// Standalone builds start no loading indicator. Steam passes an extra 20 to StartLoading,
		// and other platforms leave it out.
		if (Singleton<YConfig>.Instance.Config.buildPlatform == "standalone")
		{
		}
		else if (Singleton<YConfig>.Instance.Config.buildPlatform == "steam")
		{
			mLoadingIndicator.StartLoading(-1, 20, true);
		}
		else
		{
			mLoadingIndicator.StartLoading(-1, true);
		}
	
		// Stores the tile's viewport position on ShopController before the purchase starts.
		Singleton<ShopController>.Instance.purchaseTransformPosition = NGUITools.FindCameraForLayer(gameObject.layer).WorldToViewportPoint(transform.position);

		// Short delay between starting the indicator and the purchase call.
		yield return new WaitForSeconds(0.1f);

		string pp_flow = string.Empty;

		switch (mShopType)
		{
		case ShopData.CHIPS:
			pp_flow = "PP_CHIPS_SHOP";
			break;
		case ShopData.GOLD:
			pp_flow = "PP_GOLD_SHOP";
			break;
		}

		// The revenge variant replaces the shop-based flow tag.
		if (revengePopupVersion)
		{
			pp_flow = "PP_REVENGE_POPUP";
		}

		// Uses the package attached to the item, which was checked for null at the top, rather
		// than mPackageData.
		Singleton<PaymentVerificationManager>.Instance.doPurchase(mItemData.packageData.sku, mItemData.packageData.packageId.ToString(), pp_flow);
	}

	void onBuyRealCurrencyItemComplete(string _packageId, bool _isSale)
	{
		// Every tile receives this event, but only the tile whose package id matches stops its
		// indicator. int.Parse throws on a non-numeric id.
		int id = int.Parse(_packageId);

		if (mPackageData != null && id == mPackageData.packageId && mLoadingIndicator != null)
		{
			mLoadingIndicator.FinishLoading(-1);
		}
	}

	void onBuyRealCurrencyItemFailedToComplete(string _packageId)
	{
		int id = int.Parse(_packageId);

		if (mPackageData != null && id == mPackageData.packageId && mLoadingIndicator != null)
		{
			mLoadingIndicator.FinishLoading(-1);
		}
	}

	void onBuyCancelled(string _message)
	{
		// Cancellation carries no package id, so every subscribed tile cancels its loading
		// indicator.
		if (mLoadingIndicator != null)
		{
			mLoadingIndicator.CancelLoading();
		}
	}

	void reset()
	{
		mIsOnSale = false;
		AmountLabel.color = mAmountColorNormal;
		MessageLabel.color = mMessageColorNormal;

		resetFlags();
	}

	void resetFlags()
	{
		NGUITools.SetActive(HolderMostPopular, false);
		NGUITools.SetActive(HolderBestValue, false);
		NGUITools.SetActive(HolderDiscount, false);
	}

	#endregion

	void OnDestroy()
	{
		// When the ShopController singleton no longer exists, there is nothing to unsubscribe
		// from.
		if(!Singleton<ShopController>.HasInstance()) return;

		Singleton<ShopController>.Instance.OnBuyRealCurrencyItemCompleteEvent -= onBuyRealCurrencyItemComplete;
		Singleton<ShopController>.Instance.OnBuyRealCurrencyItemFailedToComplete -= onBuyRealCurrencyItemFailedToComplete;
		Singleton<ShopController>.Instance.OnBuyCancelled -= onBuyCancelled;
	}
}
