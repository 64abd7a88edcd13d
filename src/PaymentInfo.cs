/*
 * Popup that closes itself when payment verification reports either a completed or a cancelled
 * purchase. It subscribes to both events in Awake and unsubscribes in OnDestroy while the manager
 * still exists.
 */
using UnityEngine;

public class PaymentInfo : PopupBase 
{
	void Awake()
	{
		PaymentVerificationManager.Instance.PurchaseComplete += BuyComplete;
		PaymentVerificationManager.Instance.PurchaseCancelled += BuyCancelled;
	}

	void BuyComplete(string status, string packageId, string receipt){
		Close (true,false);
	}
	
	void BuyCancelled(string e){
		Close (true,false);
	}

	void OnDestroy()
	{
		if(PaymentVerificationManager.HasInstance())
		{
			PaymentVerificationManager.Instance.PurchaseComplete -= BuyComplete;
			PaymentVerificationManager.Instance.PurchaseCancelled -= BuyCancelled;
		}
	}
}
