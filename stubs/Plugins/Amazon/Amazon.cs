// Stand-in for Amazon's In-App Purchasing v2 (knows no products; purchases answer FAILED unless a test marked the
// next one paid) and GameCircle (the service never becomes ready).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.amazon.device.iap.cpt
{
	public delegate void GetProductDataResponseDelegate(GetProductDataResponse response);
	public delegate void PurchaseResponseDelegate(PurchaseResponse response);

	public class SkuInput { public string Sku; }
	public class SkusInput { public List<string> Skus; }
	public class ProductData { public string Sku, Price; }
	public class AmazonUserData { public string UserId; }
	public class PurchaseReceipt { public string Sku, ReceiptId; }

	public class GetProductDataResponse
	{
		public string Status;
		public Dictionary<string, ProductData> ProductDataMap = new Dictionary<string, ProductData>();
	}

	public class PurchaseResponse
	{
		public string Status;
		public AmazonUserData AmazonUserData;
		public PurchaseReceipt PurchaseReceipt;
	}

	public class AmazonIapV2Impl
	{
		public static readonly AmazonIapV2Impl Instance = new AmazonIapV2Impl();

		static bool paidNext;
		static int receipts;
		GetProductDataResponseDelegate productListeners;
		PurchaseResponseDelegate purchaseListeners;

		// Test hook: the next Purchase answers SUCCESSFUL.
		public static void TestMarkPaid() { paidNext = true; }

		public void AddGetProductDataResponseListener(GetProductDataResponseDelegate listener) { productListeners += listener; }
		public void AddPurchaseResponseListener(PurchaseResponseDelegate listener) { purchaseListeners += listener; }

		// Answers on the next frame, with none of the asked SKUs known.
		public void GetProductData(SkusInput skus)
		{
			GetProductDataResponse r = new GetProductDataResponse { Status = "SUCCESSFUL" };
			Frames.Post(() => productListeners?.Invoke(r));
		}

		public void Purchase(SkuInput sku)
		{
			PurchaseResponse r = new PurchaseResponse { Status = "FAILED" };
			if (paidNext)
			{
				paidNext = false;
				receipts++;
				// A paid answer carries the fixed user id test-user rather than the buyer's Amazon
				// user id, and its receipt ids count up across calls, so the first paid purchase
				// gets test-receipt-1.
				r = new PurchaseResponse { Status = "SUCCESSFUL", AmazonUserData = new AmazonUserData { UserId = "test-user" },
					PurchaseReceipt = new PurchaseReceipt { Sku = sku.Sku, ReceiptId = "test-receipt-" + receipts } };
			}
			Frames.Post(() => purchaseListeners?.Invoke(r));
		}
	}
}

public enum GameCirclePopupLocation { TOP_LEFT, TOP_CENTER, TOP_RIGHT, BOTTOM_LEFT, BOTTOM_CENTER, BOTTOM_RIGHT }

public class AGSAchievement
{
	public string id;
	public float progress;
}

public class AGSRequestAchievementsResponse
{
	public string error;
	public List<AGSAchievement> achievements = new List<AGSAchievement>();
	public bool IsError() { return !string.IsNullOrEmpty(error); }
}

public class AGSUpdateAchievementResponse
{
	public string error;
	public bool IsError() { return !string.IsNullOrEmpty(error); }
}

public static class AGSClient
{
	public static event Action ServiceReadyEvent;
	public static event Action<string> ServiceNotReadyEvent;

	public static void Init(bool supportsLeaderboards, bool supportsAchievements, bool supportsWhispersync)
	{
		Frames.Post(() => ServiceNotReadyEvent?.Invoke("GameCircle is not available"));
	}

	public static bool IsServiceReady() { return false; }
	/// <summary>
	/// Ignores the location here, while GameCircle places its popups there.
	/// </summary>
	public static void SetPopUpLocation(GameCirclePopupLocation location) { }
}

// The service is never ready, so no request reaches it; each one answers an error.
public static class AGSAchievementsClient
{
	public static event Action<AGSUpdateAchievementResponse> UpdateAchievementCompleted;
	public static event Action<AGSRequestAchievementsResponse> RequestAchievementsCompleted;

	/// <summary>
	/// Shows nothing here, while GameCircle's call opens its achievements overlay.
	/// </summary>
	public static void ShowAchievementsOverlay() { }

	public static void RequestAchievements(int userData)
	{
		Frames.Post(() => RequestAchievementsCompleted?.Invoke(new AGSRequestAchievementsResponse { error = "Service not ready" }));
	}

	public static void UpdateAchievementProgress(string achievementId, float progress, int userData)
	{
		Frames.Post(() => UpdateAchievementCompleted?.Invoke(new AGSUpdateAchievementResponse { error = "Service not ready" }));
	}
}
