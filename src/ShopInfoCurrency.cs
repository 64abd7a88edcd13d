/*
 * Fills one currency-pack button in the shop: price text, pack image, amount label and at most one
 * highlight badge. A sale takes precedence over best value, and best value takes precedence over
 * the most-popular badge shown at list index 3. SetupButton calls resetButton first, so a reused
 * button starts from the normal color with all badges hidden. When ShopController returns discount
 * data, the sale amount replaces the normal amount and the old amount is also shown. Update then
 * counts the remaining seconds down on unscaled time and refreshes the timer label every frame.
 */
using UnityEngine;
using com.norvira.unity.assets;

public class ShopInfoCurrency : MonoBehaviour 
{
	public UISprite ButtonBackground;
	public UILabel AmountLabel;
	public UILabel SaleAmountLabel;
	public UILabel SaleOldAmountLabel;
	
	public UILabel PriceLabel;
	
	public UITexture itemIcon;
	public UITexture itemIconShadow;
	
	public GameObject SaleHolder;
	public UILabel SaleLabel;
	public UILabel SaleTimerLabel;
	
	/// <summary>
	/// Seconds left in the current sale; decremented by unscaled frame time in Update while
	/// mSaleTimerActive is set.
	/// </summary>
	private double mTimer;
	
	
	public GameObject MostPopularHolder;
	public UILabel MostPopularLabel;
	
	public GameObject BestValueHolder;
	public UILabel BestValueLabel;
	
	private ItemData itemData;
	private DiscountData discountData;
	private bool mSaleTimerActive;
	private bool onSale;
	
	private Vector3 iconScale;
	
	private Color32 buttonColorNormal = new Color32(127, 142, 41, 255); //7f8e29ff
	private Color32 buttonColorSpecial = new Color32(175, 184, 13, 255); //afb80dff
	
	void Awake()
	{
		iconScale = itemIcon.transform.localScale;
	}
	
	
	void Update()
	{
		if (mSaleTimerActive)
		{
			mTimer -= Time.unscaledDeltaTime;
			SaleTimerLabel.text = UITools.FormatTimeSeconds(mTimer);
		}
	}
	
	public void SetupButton(ItemData _itemData, bool _withFreeLabel = false, bool _withOffset = false, int listIndex = 0)
	{
		resetButton();
		
		itemData = _itemData;
		
		Debug.LogError("YOOOO");
		
		string tempStringPrice = string.Empty;
		
		
		// On standalone builds the price is the package's currency plus its price; other builds
		// ask the purchase API for a localized price by sku.
		if(YConfig.Instance.Config.buildPlatform  == "standalone")
		{
			tempStringPrice = itemData.packageData.currency + " " + itemData.packageData.currencyPrice;
		}
		else
		{
			tempStringPrice = string.Empty + ApiManager.PurchaseAPI.GetLocalizedPrice(itemData.packageData.sku);
		}
		
		PriceLabel.text = tempStringPrice;
		
		
		Texture tempTexture = AssetBundleController.GetAsset<Texture>(itemData.packageData.imageId.ToString(), new string[] {"ex_assets/CurrencyShop/"});
		
		// Setting bestValue here makes the best-value branch below apply unless the item is on
		// sale.
		if (_withFreeLabel)
		{
			itemData.bestValue = true;
		}
		
		// When no texture is found, both icons keep whatever texture they had before.
		if (tempTexture != null)
		{
			itemIcon.mainTexture = tempTexture;
			itemIconShadow.mainTexture = tempTexture;
		}
		
		discountData = ShopController.Instance.GetDiscountData(itemData.itemId);
		
		if (discountData != null) {
			onSale = true;
			NGUITools.SetActive(SaleHolder.gameObject, true);
			ButtonBackground.color = buttonColorSpecial;
		}
		else if (itemData.bestValue)
		{
			NGUITools.SetActive(BestValueHolder.gameObject, true);
			BestValueLabel.text = Localization.Get("shop_bestvalue");
			ButtonBackground.color = buttonColorSpecial;
		}
		else if (listIndex == 3)
		{
			NGUITools.SetActive(MostPopularHolder.gameObject, true);
			MostPopularLabel.text = Localization.Get("shop_mostpopular");
			ButtonBackground.color = buttonColorSpecial;
		}
		
		// The n0 format adds group separators and no decimals; for example, 12500 shows as 12,500
		// in an English culture.
		AmountLabel.text = string.Empty + string.Format("{0:n0}", itemData.amount);
		
		if (onSale) {
			NGUITools.SetActive(AmountLabel.gameObject, false);
			NGUITools.SetActive(SaleAmountLabel.gameObject, true);
			NGUITools.SetActive(SaleOldAmountLabel.gameObject, true);
		
			SaleAmountLabel.text = string.Empty + string.Format("{0:n0}", discountData.newAmount);
			SaleOldAmountLabel.text = string.Empty + string.Format("{0:n0}", itemData.amount);
		
			// serverTime is divided by 1000 to match endDate's seconds; for example, endDate 1000
			// with serverTime 400000 leaves 1000 - 400 = 600 seconds.
			mTimer = discountData.endDate - (TimeManager.Instance.serverTime / 1000.0);
			SaleTimerLabel.text = UITools.FormatTimeSeconds(mTimer);
		
			mSaleTimerActive = true;
		}
	}
	
	private void resetButton()
	{
		onSale = false;
		discountData = null;
		ButtonBackground.color = buttonColorNormal;
		mTimer = 0;
		
		// Hides all three badges and restores the plain amount label, so only the branch chosen in
		// SetupButton turns one of them back on.
		NGUITools.SetActive(SaleHolder, false);
		NGUITools.SetActive(MostPopularHolder, false);
		NGUITools.SetActive(BestValueHolder, false);	
		
		NGUITools.SetActive(AmountLabel.gameObject, true);
		NGUITools.SetActive(SaleAmountLabel.gameObject, false);
		NGUITools.SetActive(SaleOldAmountLabel.gameObject, false);
	}
}
