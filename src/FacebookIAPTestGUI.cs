/*
 * Test buttons that each start a Facebook canvas payment for a fixed product page, only when a
 * user is logged in, and log the raw payment result.
 */
using Facebook.Unity;
using UnityEngine;

public class FacebookIAPTestGUI : MonoBehaviour
{
	//http://developers.facebook.com/docs/payments/test-payments/
	
	public void PurchaseCurrency() {
		Debug.Log("Purchase Currency Clicked");
		
		//check if facebook is login
		if(FB.IsLoggedIn) {
			
			FB.Canvas.Pay("https://www.studio.example/gop3/FacebookIAP/Coins.html",
			          "purchaseitem", 100, 90, 120, "test request id coins " + Random.Range(0, 10000), null, null, delegate (IPayResult response) {
			    Debug.Log(response.RawResult);
			});
		}
	}
	
	public void PurchaseItem() {
		Debug.Log("Purchase Item");
		
		//check if facebook is login
		if(FB.IsLoggedIn) {
			
			FB.Canvas.Pay("https://www.studio.example/gop3/FacebookIAP/Item.html", 
			          "purchaseitem", 1, 1, 2, "test request id item " + Random.Range(0, 10000), null, null, delegate (IPayResult response) {
			    Debug.Log(response.RawResult);
			});
		}
	}
	
	public void PurchaseNotAvailableItem() {
		Debug.Log("Purchase Wrong Item");

		//check if facebook is login
		if(FB.IsLoggedIn) {
			
			// Same request as PurchaseItem, but for a different product page.
			FB.Canvas.Pay("https://www.studio.example/gop3/FacebookIAP/Item01.html", 
			          "purchaseitem", 1, 1, 2, "test request id wrong item " + Random.Range(0, 10000), null, null, delegate (IPayResult response) {
			    Debug.Log(response.RawResult);
			});
		}
	}
}
