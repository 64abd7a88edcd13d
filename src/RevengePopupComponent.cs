/*
 * Shows a popup of paid packages and sets up one purchase button per ItemCurrency. It reports
 * showing, closing and purchasing to analytics with up to three price points and package names.
 * While enabled it listens for completed real-currency purchases and closes itself after any of
 * them.
 */
using System.Collections.Generic;

public class RevengePopupComponent : PopupBase
{
	public List<ItemCurrency> itemCurrencies = new List<ItemCurrency>();

	private List<PackageData> packages;

	private void OnEnable()
	{
		Singleton<ShopController>.Instance.OnBuyRealCurrencyItemCompleteEvent += new ShopController.PurchaseDelegate(this.BuyRealCurrencyItemComplete);
	}

	private void OnDisable()
	{
		if (Singleton<ShopController>.HasInstance())
		{
			Singleton<ShopController>.Instance.OnBuyRealCurrencyItemCompleteEvent -= new ShopController.PurchaseDelegate(this.BuyRealCurrencyItemComplete);
		}
	}

	private void BuyRealCurrencyItemComplete(string packageId, bool isSale)
	{
		// Analytics is sent only when the last payment came from this popup's payment point, but
		// the popup closes after every completed purchase.
		if (Singleton<PaymentVerificationManager>.Instance.lastPaymentPoint == "PP_REVENGE_POPUP")
		{
			PackageData packageFromId = Singleton<ShopController>.Instance.getPackageFromId(packageId);
			Singleton<AnalyticsHandler>.Instance.DeltaRevengePurchaseActionEvent("PURCHASE_COMPLETE", this.GetPricePoint(0), this.GetPricePoint(1), this.GetPricePoint(2), this.GetPackageName(0), this.GetPackageName(1), this.GetPackageName(2), isSale, Singleton<UserGameInfo>.Instance.inAppPurchaseCount, Singleton<UserGameInfo>.Instance.GetComfortPriceValue(), Singleton<UserGameInfo>.Instance.userSegment, Singleton<YConfig>.Instance.Config.buildPlatform, packageFromId);
		}
		this.Close(true, false);
	}

	public void ClosePopup()
	{
		Singleton<AnalyticsHandler>.Instance.DeltaRevengeActionEvent("CLOSE_POPUP", this.GetPricePoint(0), this.GetPricePoint(1), this.GetPricePoint(2), this.GetPackageName(0), this.GetPackageName(1), this.GetPackageName(2));
		this.Close(true, false);
	}

	public override void CustomStart(object _object = null)
	{
		// _object must be a List<PackageData> with at least as many entries as itemCurrencies;
		// every button gets package 0's chips-per-cent value as its comparison base.
		this.packages = (List<PackageData>)_object;
		for (int i = 0; i < this.itemCurrencies.Count; i++)
		{
			this.itemCurrencies[i].SetupButton(2, i, this.packages[i].GetFirstItem(), this.packages[i], this.packages[0].GetChipsPerCentValue(), false);
		}
		Singleton<AnalyticsHandler>.Instance.DeltaRevengeActionEvent("SHOW_POPUP", this.GetPricePoint(0), this.GetPricePoint(1), this.GetPricePoint(2), this.GetPackageName(0), this.GetPackageName(1), this.GetPackageName(2));
		base.CustomStart(_object);
	}

	/// <summary>
	/// Returns the package's price in cents, or 0 when index is past the end; with two packages,
	/// index 2 gives 0, so analytics always gets three slots.
	/// </summary>
	private int GetPricePoint(int index)
	{
		if (this.packages.Count - 1 >= index)
		{
			return (int)this.packages[index].GetDolarValueInCents();
		}
		return 0;
	}

	private string GetPackageName(int index)
	{
		if (this.packages.Count - 1 >= index)
		{
			return this.packages[index].name;
		}
		return string.Empty;
	}
}
