/*
 * A purchase proxy whose store setup succeeds at once. PurchaseInit calls OnStoreLoaded directly,
 * and prices come back empty. Buying hands the item, package and current language to the hosting
 * page's doPayment JavaScript function through Application.ExternalCall. Nothing in this class
 * raises OnBuyCompleted.
 */
using UnityEngine;
using System.Collections.Generic;


public class SACanvasInAppsApiProxy : ApiProxy
{
    private List<SAPurchaseItem> purchasePathQueue;

    public SACanvasInAppsApiProxy()
    {
    }

    protected override void Init()
    {
        Debug.Log("@@-------------------------------- STANDALONE INAPP PROXY INITED");
    }

    public override void PurchaseInit(List<string> products, string keyStorePublicKey)
    {
        Debug.Log("@@-------------------------------- STANDALONE INAPP PURCHASE INITED");

        // Initialisation reports success immediately; the product list and key are ignored.
        OnStoreLoaded();
    }

    public void OnStoreInitFailed()
    {
        if (ApiManager.PurchaseAPI.OnInitCompleted != null)
            ApiManager.PurchaseAPI.OnInitCompleted(false);
    }

    public void OnStoreLoaded()
    {
        activated = true;

        if (ApiManager.PurchaseAPI.OnInitCompleted != null)
            ApiManager.PurchaseAPI.OnInitCompleted(activated);
    }

    public override string PurchaseGetLocalizedPrice(string _itemId)
    {
        return string.Empty;
    }

    public override string GetTitle(string _itemId)
    {
        // Returns the literal text "null", as the Facebook proxy does.
        return "null";
    }

    public override void PurchaseBuyItem(string _itemId, string _packageId)
    {
        Debug.Log("@@ PURCHASE BUY ITEM");
        // Any result must come back through the page; this call returns nothing to the game.
        Application.ExternalCall("doPayment", _itemId, _packageId, Localization.language);
    }

    /// <summary>
    /// Maps signed_request to the receipt and payment_id to the token, and reads sku and package
    /// from the head of the pending list.
    /// </summary>
    private PurchageResponds completePurchaseRespondsObject(JSONObject result)
    {
        PurchageResponds info = new PurchageResponds();
        info.SKU = purchasePathQueue[0].Sku;
        info.receipt = result["signed_request"].str;
        info.token = result["payment_id"].str;
        info.packageName = purchasePathQueue[0].PackageId;
        info.developerPayload = string.Empty;

        return info;
    }

    private void GetUserCurrency()
    {
        Debug.Log("@@-------------------------------- GetUserCurrency inited");
    }


    private struct SAPurchaseItem
    {
        public string Sku;
        public string PackageId;
        public string PriceName;

        public SAPurchaseItem(string sku, string packageId, string priceName)
        {
            this.Sku = sku;
            this.PackageId = packageId;
            this.PriceName = priceName;
        }
    }
}
