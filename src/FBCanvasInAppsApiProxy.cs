/*
 * Routes in-app purchases through Facebook Canvas payments. Init creates the pending-purchase
 * list, subscribes to payment request ids from the user service and initialises
 * FacebookIAPController. PurchaseInit registers the products, and OnStoreLoaded reports readiness
 * to the purchase API once the download completes. PurchaseBuyItem queues a sku and package pair
 * and, if the user is logged in, opens a Pay dialog. Every pay callback reads and then removes
 * index 0, so results are matched to purchases in queue order.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using com.norvira.gop_tt.communications.api;


public class FBCanvasInAppsApiProxy : ApiProxy
{
    /// <summary>
    /// Pending purchases in request order; the head is taken to be the purchase any pay callback is
    /// answering.
    /// </summary>
    private List<FBPurchaseItem> purchasePathQueue;

    public FBCanvasInAppsApiProxy()
    {
    }

    protected override void Init()
    {
        Debug.Log("@@-------------------------------- FACEBOOK INAPP PROXY INITED");

        purchasePathQueue = new List<FBPurchaseItem>();

        Singleton<ExternalCommunicator>.Instance.userService.OnPaymentRequestIdReceived += OnPaymentRequestIdReceived;

        Singleton<FacebookIAPController>.Instance.Init();
    }

    public override void PurchaseInit(List<string> products, string keyStorePublicKey)
    {
        Debug.Log("@@-------------------------------- FACEBOOK INAPP PURCHASE INITED");

        GetUserCurrency();

        int i = 0;
        int len = products.Count;
        for (i = 0; i < len; ++i)
        {
            Singleton<FacebookIAPController>.Instance.AddProduct(products[i]);
        }

        // Readiness is not reported here; OnStoreLoaded does it when the controller raises its
        // download-complete event.
        Singleton<FacebookIAPController>.Instance.StartDownload();
        Singleton<FacebookIAPController>.Instance.OnDownloadCompleteEvent += OnStoreLoaded;
    }

    /// <summary>
    /// Reports an unsuccessful initialisation to the purchase API's listener, if one is set.
    /// </summary>
    public void OnStoreInitFailed()
    {
        if (ApiManager.PurchaseAPI.OnInitCompleted != null)
            ApiManager.PurchaseAPI.OnInitCompleted(false);
    }

    public void OnStoreLoaded()
    {
        // Marks the proxy active, then passes that flag, always true here, to OnInitCompleted.
        activated = true;

        if (ApiManager.PurchaseAPI.OnInitCompleted != null)
            ApiManager.PurchaseAPI.OnInitCompleted(activated);
    }

    public override string PurchaseGetLocalizedPrice(string _itemId)
    {
        Debug.Log("@@-------------------------------- FACEBOOK INAPP GET LOCALIZED PRICE:" + _itemId);

        string str = Singleton<FacebookIAPController>.Instance.GetPrice(_itemId);

        return str;
    }

    public override string GetTitle(string _itemId)
    {
        // Returns the literal text "null", not a null reference.
        return "null";
    }

    public override void PurchaseBuyItem(string _itemId, string _packageId)
    {
        Debug.Log("@@ PURCHASE BUY ITEM");

        // Every backslash is removed from the id, e.g. a\b becomes ab.
        string _sku = _itemId.Replace("\\", string.Empty);

        // The item is queued even when the user is not logged in; then no dialog opens and the
        // entry remains queued.
        purchasePathQueue.Add(new FBPurchaseItem(_sku, _packageId));

        if (FB.IsLoggedIn)
        {
            // Pays for the queue head, not necessarily the item just added. The request id is
            // "request_id_" plus a random number from 0 to 999, since the upper bound of the int
            // Range is exclusive.
            FB.Canvas.Pay(purchasePathQueue[0].Sku, "purchaseitem", 1, 1, 1, "request_id_" + UnityEngine.Random.Range(0, 1000), null, null, delegate(IPayResult response)
            {
                JSONObject payResult = new JSONObject(response.RawResult);
                JSONObject errorMessageObject = payResult["error_message"];
                PurchageResponds info = new PurchageResponds();

                // Cancellation is checked first, so a cancelled dialog reports failure with a
                // fixed message whatever the raw result holds.
                if (response.Cancelled)
                {
                    info.message = "Payment cancelled";
                    if (ApiManager.PurchaseAPI.OnBuyCompleted != null)
                        ApiManager.PurchaseAPI.OnBuyCompleted(false, info);
                }
                else if (errorMessageObject != null)
                {
                    Debug.Log("Facebook purchase item error: " + errorMessageObject.ToString());
                    info.message = errorMessageObject.ToString();
                    if (ApiManager.PurchaseAPI.OnBuyCompleted != null)
                        ApiManager.PurchaseAPI.OnBuyCompleted(false, info);
                }
                else
                {
                    Debug.Log("Facebook purchase completed");
                    // The response is built from the queue head, so this must run before the
                    // RemoveAt below.
                    info = completePurchaseRespondsObject(payResult);
                    ApiManager.PurchaseAPI.OnBuyCompleted(true, info);
                }


                // The head is removed after every outcome, so the next callback sees the next
                // pending purchase.
                purchasePathQueue.RemoveAt(0);

            });
        }
    }

    private void OnCurrencyReceived(string s)
    {
        Debug.Log("@@-------------------------------- CURRENCY IS");
        Debug.Log(Singleton<FacebookIAPController>.Instance.Currency);
    }

    /// <summary>
    /// Handles a request id pushed by the user service. If one is present and the user is logged
    /// in, it starts a Pay for the queue head with that id, and reports an error as failure with a
    /// null response.
    /// </summary>
    private void OnPaymentRequestIdReceived(JSONObject data)
    {
        if (data["requestId"] != null)
        {
            Debug.Log("@@ REQUEST ID NOT NULL " + data["requestId"].str);

            if (FB.IsLoggedIn)
            {
                FB.Canvas.Pay(purchasePathQueue[0].Sku, "purchaseitem", 1, 1, 1, data["requestId"].ToString(), null, null, delegate(IPayResult response) {

                    JSONObject payResult = new JSONObject(response.RawResult);
                    JSONObject errorMessageObject = payResult["error_message"];
                    if (errorMessageObject != null)
                    {
                        Debug.Log("There is an error: " + errorMessageObject.ToString());
                        
                        if (ApiManager.PurchaseAPI.OnBuyCompleted != null)
                            ApiManager.PurchaseAPI.OnBuyCompleted(false, null);
                    }
                    else
                    {
                        Debug.Log("Purchase Completed");
                        PurchageResponds info = completePurchaseRespondsObject(payResult);
                        ApiManager.PurchaseAPI.OnBuyCompleted(true, info);
                    }
                    purchasePathQueue.RemoveAt(0);
                
                });
            }
        }
    }

    /// <summary>
    /// Builds the success response: sku and package come from the queue head, signed_request
    /// becomes the receipt, payment_id the token, and the payload is left empty.
    /// </summary>
    private PurchageResponds completePurchaseRespondsObject(JSONObject result)
    {
        PurchageResponds info = new PurchageResponds();
        info.SKU = purchasePathQueue[0].Sku;
        Debug.LogError("result:" + result.ToString());
        info.receipt = result["signed_request"].str;
        info.token = result["payment_id"].str;
        info.packageName = purchasePathQueue[0].PackageId;
        info.developerPayload = string.Empty;

        return info;
    }

    /// <summary>
    /// Asks the controller for the user's currency; OnCurrencyReceived only logs it.
    /// </summary>
    private void GetUserCurrency()
    {
        Debug.Log("@@-------------------------------- GetUserCurrency inited");
        Singleton<FacebookIAPController>.Instance.GetUserCurrency(OnCurrencyReceived);
    }


    /// <summary>
    /// Pairs the sku sent to Facebook with the package id reported back in the response.
    /// </summary>
    private struct FBPurchaseItem
    {
        public string Sku;
        public string PackageId;

        public FBPurchaseItem(string sku, string packageId)
        {
            this.Sku = sku;
            this.PackageId = packageId;
        }
    }
}
