/// <summary>
/// Container ids that the CurrencyShop popup opens on (PopupManager.AddToQueue's object), the
/// same numbers the shop menu buttons and promo messages pass.
/// </summary>
public static class CURRENCY_SHOP_PATH
{
	public const int GOLD_SHOP = 1;
	public const int CHIPS_SHOP = 2;
}
