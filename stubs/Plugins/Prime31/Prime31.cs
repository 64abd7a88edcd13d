// Stand-in for the Prime31 Android plugins: Google billing (answers unpaid unless a test marked the next purchase
// paid), Play Game Services (never signed in) and Etcetera dialogs (nothing shown).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	/// <summary>
	/// Billing calls answer through GoogleIABManager's events, posted with Frames.Post. A purchase
	/// succeeds only after TestMarkPaid and is kept by SKU until it is consumed. Play Game Services
	/// report failure on authenticate and are never signed in, and the other calls do nothing.
	/// </summary>
	public class GooglePurchase
	{
		public string productId, orderId, packageName, purchaseToken, signature, developerPayload;
	}

	public class GoogleSkuInfo
	{
		public string productId, price;
	}

	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		// The plugin reports on the next frame.
		internal static void BillingSupported() { Frames.Post(() => billingSupportedEvent?.Invoke()); }
		internal static void Inventory() { Frames.Post(() => queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), new List<GoogleSkuInfo>())); }
		internal static void Bought(GooglePurchase p) { Frames.Post(() => purchaseSucceededEvent?.Invoke(p)); }
		internal static void BuyFailed(string error, int response) { Frames.Post(() => purchaseFailedEvent?.Invoke(error, response)); }
		internal static void Consumed(GooglePurchase p) { Frames.Post(() => consumePurchaseSucceededEvent?.Invoke(p)); }
		internal static void ConsumeFailed(string error) { Frames.Post(() => consumePurchaseFailedEvent?.Invoke(error)); }
	}

	public static class GoogleIAB
	{
		static bool paidNext;
		static int orders;
		static readonly Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();

		// Test hook: the next purchaseProduct succeeds.
		public static void TestMarkPaid() { paidNext = true; }

		/// <summary>
		/// The key is ignored and billing is always reported as supported, where the plugin checks
		/// with the store.
		/// </summary>
		public static void init(string publicKey) { GoogleIABManager.BillingSupported(); }

		// The store knows no products and holds no earlier purchases.
		public static void queryInventory(string[] skus) { GoogleIABManager.Inventory(); }

		public static void purchaseProduct(string sku, string developerPayload)
		{
			if (!paidNext) { GoogleIABManager.BuyFailed("Purchase not completed", 6); return; }
			paidNext = false;
			orders++;
			GooglePurchase p = new GooglePurchase { productId = sku, developerPayload = developerPayload, orderId = "test-order-" + orders,
				purchaseToken = "test-token-" + orders, signature = string.Empty };
			owned[sku] = p;
			GoogleIABManager.Bought(p);
		}

		public static void consumeProduct(string sku)
		{
			if (owned.TryGetValue(sku, out GooglePurchase p)) { owned.Remove(sku); GoogleIABManager.Consumed(p); }
			else GoogleIABManager.ConsumeFailed("Item not owned");
		}
	}

	public enum GPGQuestState { jst_GPG_QUEST_STATE_OPEN, jst_GPG_QUEST_STATE_COMPLETED }

	public class GPGQuestMilestone
	{
		public string questMilestoneId, rewardData;
	}

	public class GPGQuest
	{
		public string questId;
		public GPGQuestState state;
		public GPGQuestMilestone currentMilestone;
	}

	public static class GPGManager
	{
		public static event Action<string> authenticationSucceededEvent;
		public static event Action<string> authenticationFailedEvent;
		public static event Action<List<GPGQuest>> allQuestsLoadedEvent;
		public static event Action<GPGQuest> questCompletedEvent;

		internal static void AuthFailed(string reason) { Frames.Post(() => authenticationFailedEvent?.Invoke(reason)); }
	}

	// Nobody signs in, so quests, events and achievements go nowhere.
	public static class PlayGameServices
	{
		public static bool isSignedIn() { return false; }
		public static void authenticate() { GPGManager.AuthFailed("Play Game Services are not available"); }
		public static void signOut() { }
		public static void showAchievements() { }
		public static void showQuestList() { }
		public static void loadAllQuests() { }
		public static void incrementEvent(string eventId, int steps) { }
		public static void incrementAchievement(string achievementId, int numSteps) { }
		public static void unlockAchievement(string achievementId, bool showsCompletionNotification = true) { }
		public static void claimQuestMilestone(string questId, string milestoneId) { }
	}

	public static class EtceteraAndroid
	{
		public static void showAlert(string title, string message, string positiveButton) { }
		public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML) { }
	}
}
