/*
 * Carries an in-app purchase from the buy request through server verification to one completion
 * callback. InitPayments must run first: it hooks the store, Steam and server events once, guarded
 * by setListeners, and on Steam it skips store init, since approval comes back through a
 * Steamworks callback. OnBuyComplete sends a verification request, and the server's answer arrives
 * in OnVerifyPurchaseEvent, OnFinalizedSteamPaymentResponse or OnCheckPaymentQueueResponse. Each
 * of these can end in OnPurchaseComplete, which leaves purchase mode and raises PurchaseComplete.
 * The packageId, productId and receipt fields are shared by these steps, so they only describe the
 * latest purchase.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using com.norvira.gop_tt.communications.api;

public class PaymentVerificationManager : Singleton<PaymentVerificationManager>
{
	/// <summary>
	/// On Steam this is invoked with true only on the first InitPayments call; later Steam calls
	/// return without invoking it.
	/// </summary>
	public delegate void delegateInitCompleted(bool success);

	/// <summary>
	/// Holds the arguments of one VerifyPurchase call so that RetryVerification can resend the
	/// request at the head of verifyQueue.
	/// </summary>
	private struct VerifyData
	{
		public string PackageId;
		public string StoreId;
		public string Receipt;
		public string Sku;
		public string Token;
		public string ExternalUserId;

		public VerifyData(string packageId, string storeId, string receipt, string sku, string token, string externalUserId)
		{
			PackageId = packageId;
			StoreId = storeId;
			Receipt = receipt;
			Sku = sku;
			Token = token;
			ExternalUserId = externalUserId;
		}
	}

	/// <summary>
	/// Status strings passed as the first argument of PurchaseComplete.
	/// </summary>
	public const string SUCCESS = "Success";
	public const string FAILED = "Failed";

	/// <summary>
	/// Receives status, package id and the receipt field, which OnBuyComplete sets to the store
	/// token, or to the receipt for the "amazon_kindle" provider; Steam purchases leave it
	/// unchanged.
	/// </summary>
	public Action<string, string, string> PurchaseComplete;
	public Action<string> PurchaseCancelled;
	public PurchageResponds currentData;
	public string storeKey;

	/// <summary>
	/// Incremented by RetryVerification only while limitRetry is set.
	/// </summary>
	private int currentRetryCount;
	private bool limitRetry;
	/// <summary>
	/// Keeps repeated InitPayments calls from adding the same handlers twice; OnVerify is handled
	/// separately at each call.
	/// </summary>
	private bool setListeners = false;
	private string packageId = string.Empty;
	private string productId = string.Empty;
	private string receipt = string.Empty;
	private int maxRetryCount = 5;
	/// <summary>
	/// Delay in seconds before RetryVerification runs after an "initiated" status.
	/// </summary>
	private float retryVerifyInterval = 1;
	/// <summary>
	/// Snapshot taken in doPurchase of the user's segment, comfort price and payment point at the
	/// moment of buying.
	/// </summary>
	public int lastUserSegment;
	public int lastComfortPrice;
	public string lastPaymentPoint = string.Empty;
	public bool storeLoaded = false;

	/// <summary>
	/// Created by InitPayments on non-Steam platforms; the facebook branch of OnVerifyPurchaseEvent
	/// removes index 0 and RetryVerification reads it, so an entry must be present when they run.
	/// </summary>
	List<VerifyData> verifyQueue;

	public void InitPayments(List<string> _products, string key, delegateInitCompleted _OnInitComplete)
	{
		// Setting OnVerify to null first leaves exactly one OnVerifyPurchaseEvent subscription
		// across repeated calls, and also drops any other handler attached to it.
		ExternalCommunicator.Instance.userService.OnVerify = null;
		ExternalCommunicator.Instance.userService.OnVerify += OnVerifyPurchaseEvent;

		AnalyticsHandler.Instance.DeltaApplicationEvent("PaymentVerificationManager.InitPayments", "Log");

		DebugLogger.Instance.HelpshiftLog("InitPayments", "InitPayments started");

		if (Singleton<YConfig>.Instance.Config.buildPlatform == "steam")
		{
			if (!setListeners)
			{
				m_MicroTxnAuthorization = Steamworks.Callback<Steamworks.MicroTxnAuthorizationResponse_t>.Create(OnSteamAuthorizationComplete);
				ExternalCommunicator.Instance.userService.OnFinalizedSteamPayment += OnFinalizedSteamPaymentResponse;

				setListeners = true;
				_OnInitComplete(true);
			}

			return;
		}

		if (!setListeners)
		{
			DebugLogger.Instance.HelpshiftLog("InitPayments", "set listeners");

			ApiManager.PurchaseAPI.OnBuyCompleted += OnBuyComplete;
			ApiManager.PurchaseAPI.OnTransactionCancelled += transactionCancelled;
			ExternalCommunicator.Instance.userService.OnCheckPaymentQueue += OnCheckPaymentQueueResponse;

			setListeners = true;
		}

		// Recreated on every non-Steam call, so any queued verification is discarded.
		verifyQueue = new List<VerifyData>();

		// storeLoaded is only updated when a completion callback was supplied.
		ApiManager.PurchaseAPI.Init((success) =>
		{
			if(_OnInitComplete != null)
			{
				DebugLogger.Instance.HelpshiftLog("InitPayments", "ApiManager.PurchaseAPI.Init _OnInitComplete");

				storeLoaded = success;
				_OnInitComplete.Invoke(success);
			}
			else
			{
				DebugLogger.Instance.HelpshiftLog("InitPayments", "ApiManager.PurchaseAPI.Init _OnInitComplete = null");
			}
		}, _products, key);
	}

	/// <summary>
	/// Handles the server's reply to FinalizeSteamPayment: pricing fields in the reply update
	/// UserGameInfo, then only a status of exactly "success" reports SUCCESS; any other or missing
	/// status reports FAILED.
	/// </summary>
	private void OnFinalizedSteamPaymentResponse(JSONObject _data)
	{
		var status = string.Empty;
		var error = string.Empty;
		var packageId = string.Empty;

		Debug.LogError("_data:" + _data.ToString());

		if (_data.HasField("packageId"))
		{
			packageId = _data["packageId"].ToString();
		}
			   
		if (_data.HasField("status"))
		{
			status = _data["status"].str;
		}
		if (_data.HasField("comfortPrice"))
		{
			UserGameInfo.Instance.comfortPrice = _data["comfortPrice"].str;
		}
		if (_data.HasField("highestPricePoint"))
		{
			UserGameInfo.Instance.highestPricePoint = _data["highestPricePoint"].str;
		}
		if (_data.HasField("userSegment"))
		{
			UserGameInfo.Instance.userSegment = (int)_data["userSegment"].n;
		}
		Debug.Log("OnVerifyPurchaseEvent - comfortPrice=" + UserGameInfo.Instance.comfortPrice);
		Debug.Log("OnVerifyPurchaseEvent - userSegment=" + UserGameInfo.Instance.userSegment);

		Debug.LogError("_data;" + _data.ToString());
		Debug.LogError("status:" + status);

		if (status == "success")
		{
			OnPurchaseComplete(PaymentVerificationManager.SUCCESS, packageId);
		}
		else
		{
			if (_data.HasField("error"))
			{
				// The error text is only logged; callers just see FAILED.
				error = _data["error"].str;
			}

			Debug.LogError("error:" + error);

			OnPurchaseComplete(PaymentVerificationManager.FAILED, packageId);
		}
	}

	#region STEAM Authorization Step

	protected Steamworks.Callback<Steamworks.MicroTxnAuthorizationResponse_t> m_MicroTxnAuthorization;
	/// <summary>
	/// A value of 1 in m_bAuthorized means the user approved; the order id goes to the server as a
	/// decimal string, and the outcome comes back in OnFinalizedSteamPaymentResponse. Anything else
	/// is treated as a cancel with an empty reason.
	/// </summary>
	void OnSteamAuthorizationComplete(Steamworks.MicroTxnAuthorizationResponse_t callback)
	{
		ConnectionManager.Instance.ResumeLoadingTimeout(); // resuming loading animation after steam callback

		if (callback.m_bAuthorized == 1)
		{
			UInt64 orderID = callback.m_ulOrderID;

			UInt32 appID = callback.m_unAppID;

			// call server microtxns to finish the payment
			ExternalCommunicator.Instance.userService.FinalizeSteamPayment(orderID.ToString());
		}
		else
		{
			// cancelled purchase
			transactionCancelled(string.Empty);
		}

		Debug.Log("callback.m_bAuthorized:" + callback.m_bAuthorized);
		Debug.Log("m_ulOrderID" + callback.m_ulOrderID);
		Debug.Log("m_unAppID" + callback.m_unAppID);
	}

	#endregion

	#region PAYMENT_POLL LOGIC

	/// <summary>
	/// Server time at which the current poll run began.
	/// </summary>
	private double timeStarted;

	/// <summary>
	/// Walks every result in the reply; each successful one reports SUCCESS and stops the poll, so
	/// two successes in one reply raise PurchaseComplete twice. Unsuccessful results are not
	/// reported and polling goes on.
	/// </summary>
	void OnCheckPaymentQueueResponse(JSONObject data)
	{
		List<JSONObject> results = data["results"]. list;

		for(int i = 0; i < results.Count; i++)
		{
			JSONObject result = results[i];

			bool status = result["success"].b;
			string packageId = result["packageId"].str;
			if(result.HasField("comfortPrice"))
			{
				UserGameInfo.Instance.comfortPrice = result["comfortPrice"].str;
			}
			if(result.HasField("highestPricePoint"))
			{
				UserGameInfo.Instance.highestPricePoint = result["highestPricePoint"].str;
			}
			if(result.HasField("userSegment"))
			{
				UserGameInfo.Instance.userSegment = (int)result["userSegment"].n;
			}
			Debug.Log("OnCheckPaymentQueueResponse - comfortPrice=" + UserGameInfo.Instance.comfortPrice);
			Debug.Log("OnCheckPaymentQueueResponse - userSegment=" + UserGameInfo.Instance.userSegment);
			if (status == true)
			{
				OnPurchaseComplete(SUCCESS, packageId);
				CancelPaymentPoll();
			}
		}
	}

	/// <summary>
	/// Records the analytics snapshot, enters purchase mode and keeps the ids for OnBuyComplete,
	/// which the store calls later through OnBuyCompleted.
	/// </summary>
	public void doPurchase(string _productId, string _packageId, string _paymentPoint)
	{
		lastPaymentPoint = _paymentPoint;
		lastUserSegment = UserGameInfo.Instance.userSegment;
		lastComfortPrice = UserGameInfo.Instance.GetComfortPriceValue();
		ApplicationManager.Instance.PurchaseMode(true);

		packageId = _packageId;
		productId = _productId;

		AnalyticsHandler.Instance.LogGADesignEvent("PayFlow:ClickToBuy:" + _productId);

		ApiManager.PurchaseAPI.BuyItem(_productId, packageId, null);

		// The last dot-separated segment, e.g. "a.b.pack1" gives "pack1"; an id with no dots gives
		// itself.
		string[] splitId = _productId.Split(new char[] { '.' });
		string storeProductId = splitId[splitId.Length - 1];
	}

	/// <summary>
	/// Cancelling any pending Invoke before the first call keeps a single poll chain running.
	/// </summary>
	void StartPollingForPaymentComplete()
	{
		timeStarted = TimeManager.Instance.serverTime;
		CancelPaymentPoll();
		CallPaymentPoll();
	}

	void CancelPaymentPoll()
	{
		CancelInvoke("CallPaymentPoll");
	}

	/// <summary>
	/// Invoke refers to this method by name, so renaming it breaks the reschedule. Each call
	/// queries the server, then schedules itself 10 seconds later while serverTime - timeStarted
	/// stays below 180000.
	/// </summary>
	public void CallPaymentPoll()
	{
		const int intervalInSeconds = 10;

		ExternalCommunicator.Instance.userService.CheckPamentQueue();

		if (TimeManager.Instance.serverTime - timeStarted < 180000d)
		{
			Invoke("CallPaymentPoll", intervalInSeconds);
		}
	}

	#endregion

	/// <summary>
	/// Takes the saved consumable purchases, clears them, and replays each one with an orderId
	/// through OnBuyComplete as a success. Entries without an orderId are lost, since the store is
	/// already cleared. Verification only happens if the packageId field from doPurchase is still
	/// set.
	/// </summary>
	public void RestorePurchases()
	{
		List<PurchageResponds> datas = UserGameInfo.Instance.GetConsumablePurchaseData();

		UserGameInfo.Instance.ClearConsumablePurchaseData(string.Empty);

		foreach (var data in datas)
		{
			if (data.orderId != null)
			{
				Debug.Log("#### RestorePurchases: " + data.orderId + ", " + data.packageName + ", " + data.receipt + ", " + data.SKU + ", " + data.token);

				OnBuyComplete(true, data);
			}
		}
	}

	/// <summary>
	/// On success, sends verification using the packageId field set by doPurchase. The
	/// "amazon_kindle" provider sends the receipt plus the external user id and saves the data so
	/// RestorePurchases can replay it; all others send the token as "google". If packageId is empty
	/// nothing is verified and purchase mode is not left. On failure FAILED is reported at once.
	/// </summary>
	private void OnBuyComplete(bool success, PurchageResponds data)
	{
		Debug.Log("OnBuyComplete: " + success + ", " + data);

		AnalyticsHandler.Instance.DeltaApplicationEvent("PaymentVerificationManager.OnBuyComplete", "Log");

		currentData = data;

		if (success)
		{
			AnalyticsHandler.Instance.DeltaApplicationEvent("PaymentVerificationManager.OnBuyComplete.Succes", "Log");

			AnalyticsHandler.Instance.LogGADesignEvent("PayFlow:ProductBoughtSucces");

			if (packageId == string.Empty)
			{
				Debug.Log("Package:" + packageId + " could not be found!");
			}
			else
			{
				AnalyticsHandler.Instance.LogGADesignEvent("PayFlow:DoVerification");

				if (Singleton<YConfig>.Instance.Config.deviceProvider == "amazon_kindle")
				{
					Debug.Log("UserID: " + data.externalUserId + ", SKU: " + data.SKU +  ", Receipt: " + data.receipt);

					receipt = data.receipt;
					ExternalCommunicator.Instance.userService.VerifyPurchase(packageId, "amazon_kindle", string.Empty, data.SKU, data.receipt, data.externalUserId);

					UserGameInfo.Instance.SaveConsumablePurchaseData(currentData);
				}
				else
				{
					receipt = data.token;
					ExternalCommunicator.Instance.userService.VerifyPurchase(packageId, "google", string.Empty, data.SKU, data.token, string.Empty);
				}
			}
		}
		else
		{
			// The store message is turned into an event suffix, e.g. "User canceled" becomes
			// "USER_CANCELED".
			AnalyticsHandler.Instance.LogGADesignEvent("PayFlow:ProductBoughtFailed:" + data.message.Replace(" ", "_").ToUpper());

			// no need to verify. not OnVerifyPurchaseEvent will not be called
			OnPurchaseComplete(FAILED, packageId);

			string[] splitId = productId.Split(new char[] { '.' });
			string storeProductId = splitId[splitId.Length - 1];
		}
	}

	void Update()
	{
		
	}

	/// <summary>
	/// Leaves purchase mode and forwards the reason; PurchaseComplete is not raised for a cancel.
	/// </summary>
	private void transactionCancelled(string e)
	{
		Debug.LogError("TRANSACTION CANCEL");
		ApplicationManager.Instance.PurchaseMode(false);

		if (PurchaseCancelled != null)
		{
			PurchaseCancelled(e);
		}
		
	}

	/// <summary>
	/// The sku and packageId in the reply override the stored ones. Saved data is cleared and the
	/// sku consumed before the result is read, so this happens on failure too.
	/// </summary>
	private void OnVerifyPurchaseEvent(JSONObject _data)
	{
		Debug.Log("#### OnVerifyPurchaseEvent: " + _data);

		var packageId = this.packageId;
		var sku = this.productId;

		var currentRetryCount = 0;

		if (_data.HasField("packageId"))
		{
			packageId = _data["packageId"].str;
		}

		if (_data.HasField("sku"))
		{
			sku = _data["sku"].str;
		}

		if (_data.HasField("comfortPrice"))
		{
			UserGameInfo.Instance.comfortPrice = _data["comfortPrice"].str;
		}
		if (_data.HasField("highestPricePoint"))
		{
			UserGameInfo.Instance.highestPricePoint = _data["highestPricePoint"].str;
		}
		if (_data.HasField("userSegment"))
		{
			UserGameInfo.Instance.userSegment = (int)_data["userSegment"].n;
		}
		Debug.Log("OnVerifyPurchaseEvent - comfortPrice=" + UserGameInfo.Instance.comfortPrice);
		Debug.Log("OnVerifyPurchaseEvent - userSegment=" + UserGameInfo.Instance.userSegment);

		UserGameInfo.Instance.ClearConsumablePurchaseData(sku);
		ApiManager.PurchaseAPI.Consume(sku);

		bool verified = _data["verified"].b;
		string status = _data["status"].str;

		// On facebook, "initiated" schedules RetryVerification without reporting anything, and a
		// status not listed here reports nothing either.
		if (Singleton<YConfig>.Instance.Config.buildPlatform == "facebook")
		{
			if (verified == true)
			{
				verifyQueue.RemoveAt(0);
				OnPurchaseComplete(SUCCESS, packageId);
				Debug.Log("OnVerifyPurchaseEvent SUCCES");
			}
			else if (status == "initiated") // Retry verification
			{
				Invoke("RetryVerification", retryVerifyInterval);
			}
			else if (status == "completed")
			{
				verifyQueue.RemoveAt(0);
				OnPurchaseComplete(SUCCESS, packageId);
			}
			else if (status == "failed")
			{
				verifyQueue.RemoveAt(0);
				OnPurchaseComplete(FAILED, packageId);
			}
		}
		else
		{
			if (verified == true)
			{
				AnalyticsHandler.Instance.LogGADesignEvent("PayFlow:VerificationSucces");

				OnPurchaseComplete(SUCCESS, packageId);
				Debug.Log("OnVerifyPurchaseEvent SUCCES");

				AnalyticsHandler.Instance.DeltaApplicationEvent("PaymentVerificationManager.OnVerifyPurchaseEvent.Succes", "Log");

			}
			else
			{
				AnalyticsHandler.Instance.LogGADesignEvent("PayFlow:VerificationFailed");

				OnPurchaseComplete(FAILED, packageId);
				Debug.Log("OnVerifyPurchaseEvent FAILED");

				AnalyticsHandler.Instance.DeltaApplicationEvent("PaymentVerificationManager.OnVerifyPurchaseEvent.Failed", "Log");
			}
		}

		// Cleared whatever the outcome.
		currentData = null;
	}

	/// <summary>
	/// Always leaves purchase mode; on facebook it also resumes the loading timeout before
	/// listeners are told.
	/// </summary>
	private void OnPurchaseComplete(string status, string packageId)
	{
		if (Singleton<YConfig>.Instance.Config.buildPlatform == "facebook")
		{
			ConnectionManager.Instance.ResumeLoadingTimeout(); // here we resume loading
		}

		ApplicationManager.Instance.PurchaseMode(false);

		if (PurchaseComplete != null)
		{
			PurchaseComplete(status, packageId, receipt);
		}
		else
		{
			Debug.Log("WRITE PAYMENT THROUGH OTHER PROCESS");
		}
	}

	/// <summary>
	/// With limitRetry set and maxRetryCount 5, the count goes 1 to 4 with a resend each time, then
	/// reaching 5 returns without sending; later calls also return.
	/// </summary>
	void RetryVerification()
	{
		if (limitRetry)
		{
			if (++currentRetryCount >= maxRetryCount)
				return;
		}

		AnalyticsHandler.Instance.DeltaApplicationEvent("PaymentVerificationManager.RetryVerification", "Log");

		VerifyData data = verifyQueue[0];

		ExternalCommunicator.Instance.userService.VerifyPurchase(data.PackageId, data.StoreId, data.Receipt, data.Sku, data.Token, data.ExternalUserId);
	}
}
