/*
 * Fetches a product page whose address is passed in as the sku, scans it line by line for price
 * meta tags, and reports a currency-to-amount map through OnDownloaded before destroying its own
 * GameObject. Each amount tag sets a running value that the next currency tag records, so the page
 * must list an amount before its currency.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class FBPriceListDownloader : MonoBehaviour
{
	public delegate void OnDownloadEvent(string sku, Dictionary<string, float> currencies, bool succes);
	public OnDownloadEvent OnDownloaded;
	
    string sku;
    public void GetPriceList(string sku) {
        this.sku = sku;
        WWW www = new WWW(this.sku);       
        StartCoroutine(WaitForCurrencyRequest(www));
    }

    IEnumerator WaitForCurrencyRequest(WWW www) {
        yield return www;
        if (www.error == null) {
			StringReader strReader = new StringReader(www.data);
			string line = null;
			
			var currencies = new Dictionary<string, float>();
			var amount = 0f;
			
			while((line = strReader.ReadLine()) != null)
			{
				if(line.Contains("<meta property=\"product:price:amount\""))
				{
					// Cuts at the last quote, then drops everything up to and including the quote
					// before it, which leaves the last quoted value: content="0.99" /> yields
					// 0.99.
					var data = line.Substring(0, line.LastIndexOf('"'));
				    data = data.Remove(0, data.LastIndexOf('"') + 1);
					amount = Single.Parse(data, CultureInfo.InvariantCulture);
				}
				else if(line.Contains("<meta property=\"product:price:currency\""))
				{
					var data = line.Substring(0, line.LastIndexOf('"'));
				    data = data.Remove(0, data.LastIndexOf('"') + 1);
					currencies[data] = amount;
				}
			}
			
			if(OnDownloaded != null)
				OnDownloaded(sku, currencies, true);
        } else {
            Debug.Log("WWW Error: " + www.error);
			if(OnDownloaded != null)
				OnDownloaded(sku, new Dictionary<string, float>(), false);
        }
		
		Destroy(this.gameObject);
    }
}
