/*
 * Collects product skus, spawns one price-list downloader per queued sku, stores each result map
 * by sku, and raises OnDownloadCompleteEvent once the stored count equals the queue length. It
 * also asks the Graph API for the user's currency, which GetPrice and IsPriceDefaultUSD use to
 * pick an amount. Init must run before AddProduct or the price lookups, because it creates the
 * price dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

public class FacebookIAPController : Singleton<FacebookIAPController>
{
	public delegate void CallbackEvent(string s);
	CallbackEvent callbackReference;
	
	public delegate void DownloadsCompleteEvent();
	public DownloadsCompleteEvent OnDownloadCompleteEvent;
	
	string currency = "USD";
	public string Currency { get{ return this.currency; } }
	
	private Dictionary<string, Dictionary<string, float>> FBProducts;
	
	public void Init() {
		this.FBProducts = new Dictionary<string, Dictionary<string, float>>();
		this.downloadProducts = new List<string>();
	}
	
	public string GetPrice(string sku) {
		if(FBProducts.ContainsKey (sku)) {
			if(FBProducts[sku].ContainsKey(currency))
				return FBProducts[sku][currency] + " " + currency;
				
			// Without an entry in the user's currency, the USD amount is shown with a USD label.
			return FBProducts[sku]["USD"] + " USD";
		}
		
        Debug.Log("@@ FB PRODUCTS DOESNT HAVE " + sku);
		return "- " + currency;
	}
    public string IsPriceDefaultUSD(string sku)
    {
        if (FBProducts.ContainsKey(sku))
        {
            if (FBProducts[sku].ContainsKey(currency))
                return FBProducts[sku][currency] + " " + currency;

            // Unlike GetPrice, this labels the USD fallback amount with the user's currency code.
            return FBProducts[sku]["USD"] + " " +currency;
        }

        Debug.Log("@@ FB PRODUCTS DOESNT HAVE " + sku);
        return "- " + currency;
    }
	
	private List<string> downloadProducts = new List<string>();
	public void AddProduct(string sku) {
		// Backslashes are stripped, and skus that already have prices are not queued again.
		sku = sku.Replace("\\", string.Empty);
		if(FBProducts.ContainsKey(sku) == false)
			downloadProducts.Add(sku);
	}
	
	public void StartDownload() {
		for(var i=0; i < downloadProducts.Count; i++)
		{
	        FBPriceListDownloader downloader = (GameObject.Instantiate(Resources.Load("FBPriceListDownloader")) as GameObject).GetComponent<FBPriceListDownloader>();
	        downloader.OnDownloaded += new FBPriceListDownloader.OnDownloadEvent(onPriceListDownloaded);
	        downloader.GetPriceList(downloadProducts[i]);
		}
	}
	
	private void onPriceListDownloaded(string sku, Dictionary<string, float> currencies, bool succes)
	{
		// A failed download still stores its empty map, so it counts toward completion; with three
		// queued skus, the event fires when the third distinct sku returns.
		if(FBProducts.ContainsKey(sku) == false)
			FBProducts.Add(sku, currencies);

		if(FBProducts.Keys.Count == downloadProducts.Count) {
			if(OnDownloadCompleteEvent != null)
				OnDownloadCompleteEvent();
		}
	}
	
	#region FACEBOOK CALL
	public void GetUserCurrency(CallbackEvent callback) {
		// Only one pending callback is kept, so a second call before the reply replaces it.
		callbackReference = callback;
		//https://graph.facebook.com/me?fields=currency&access_token=YOURASSESSTOKEN
		string uri = "https://graph.facebook.com/" + AccessToken.CurrentAccessToken.UserId + "?fields=currency&access_token=" + AccessToken.CurrentAccessToken.TokenString;	
        WWW www = new WWW(uri);       
        StartCoroutine(WaitForCurrencyRequest(www));
    }
	
	 IEnumerator WaitForCurrencyRequest(WWW www) {
        yield return www;
        if (www.error == null) {
			JSONObject responds = new JSONObject(www.data);
			
			// The currency comes from currency.user_currency. The callback gets the raw body on
			// success or the error text on failure, and is cleared afterwards.
			this.currency = responds["currency"]["user_currency"].str;
			callbackReference(www.data);
        } else {
            Debug.Log("WWW Error: " + www.error);
			callbackReference(www.error);
        }    
		
		callbackReference = null;
    }
    #endregion
}
