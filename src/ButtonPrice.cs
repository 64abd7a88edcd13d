/*
 * Shows a package's price on a purchase button and picks the button's background sprite. Builds
 * for "standalone" or "steam" show the package's own currency and amount. Other builds ask the
 * platform purchase API for a store-localized price string by SKU.
 */
using UnityEngine;

public class ButtonPrice : MonoBehaviour
{
	public UILabel PriceLabel;
	public UISprite BackgroundSprite;

	private PackageData mPackageData;
	private int mShopType;

	private string mBgNormalSprite = "cur_button_gradient_green";
	private string mBgSaleSprite = "cur_button_gradient_orange";

	public void SetPrice(PackageData _packageData, bool _onSale, int _shopType)
	{
		mPackageData = _packageData;
		mShopType = _shopType;

		string localizedPrice = string.Empty;
		
		if(Singleton<YConfig>.Instance.Config.buildPlatform == "standalone" || Singleton<YConfig>.Instance.Config.buildPlatform == "steam") 
		{
			localizedPrice = mPackageData.currency + " " + mPackageData.currencyPrice;
		}
		else
		{
			localizedPrice = "" + ApiManager.PurchaseAPI.GetLocalizedPrice(mPackageData.sku);
		}

		PriceLabel.text = localizedPrice;

		// A sale gives the orange background, and any other case sets it back to green, so a
		// reused button never keeps an earlier sale look.
		if (_onSale)
		{
			BackgroundSprite.spriteName = mBgSaleSprite;
		}
		else
		{
			BackgroundSprite.spriteName = mBgNormalSprite;
		}
	}
}
