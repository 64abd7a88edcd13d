/*
 * Sends coupon codes to the achievement service and turns the reply into rewards and events. The
 * first RedeemCoupon call subscribes OnCouponClaimed to the service, and each later reply goes
 * through CouponData. On success every returned item id is granted through handleItem before
 * OnRedeemSucces fires. On failure OnRedeemFailed gets the parsed data, including its message key.
 */
using System;
using System.Collections.Generic;

public class CouponController : Singleton<CouponController>
{
	#region EVENTS
	
	public Action<int, CouponData> OnRedeemSucces;
	public Action<CouponData> OnRedeemFailed;
	
	#endregion
	#region MEMBERS_VARS
	
	private bool mInited = false;
	
	private string couponValidating;
	
	#endregion
	#region PRIVATE_METHODS
	
	private void Init()
	{
		// The handler is added only on the first RedeemCoupon call; the flag stops repeated calls
		// from adding it again.
		if (mInited)
		{
			return;
		}
		mInited = true;
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.achievementService.OnRedeemCoupon += OnCouponClaimed;
	}
	
	#endregion
	#region PUBLIC_METHODS
	
	/**
	 * @Description		Redeem coupon at gop api
	 * @_coupon			Coupon code
	 * @return          Callid 
	 */
	public int RedeemCoupon(string _coupon)
	{
		Init();
		
		// Only the most recently sent code is kept, and OnCouponClaimed reports that code to
		// analytics for whichever reply arrives.
		couponValidating = _coupon;
		int callId = Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.achievementService.ClaimCoupon(_coupon);
		return callId;
	}	
	
	#endregion
	#region DELEGATES
	
	/**
	 * @Description		Coupon has been claimed at gop api
	 * @_obj			Contains result, itemIds
	 */
	private void OnCouponClaimed(int _callId, JSONObject _obj)
	{
		CouponData data = new CouponData(_obj);
		// All items are handled before listeners are told of the success.
		if (data.Result)
		{
			Singleton<AnalyticsHandler>.Instance.DeltaClaimCouponEvent(couponValidating);
			if (data.ItemIds.Count > 0)
			{
				for (int i = 0; i < data.ItemIds.Count; i++)
				{
					handleItem(data.ItemIds[i]);
				}
			}
			
			if (OnRedeemSucces != null)
			{
				OnRedeemSucces(_callId, data);
			}
		}
		else
		{
			if (OnRedeemFailed != null)
			{
				OnRedeemFailed(data);
			}
		}
	}

	private void handleItem(int _itemId)
	{
		// Get the item, either chips/gems or actual items
		ItemData itemData = Singleton<ShopController>.Instance.GetItem(_itemId);

		// Ids the shop does not know are skipped without any message.
		if (itemData == null)
		{
			return;
		}
		
		// Chips
		if (itemData.currencyType.Equals("chips"))
		{
			// currencyType must not be null here, since Equals is called on it. Chips go into the
			// second amount argument of AddGolChipsXp.
			int amount = itemData.amount;

			// analytics
			Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("GRIND", "coupon", amount);

			// Add and do effect
			Singleton<UserGameInfo>.Instance.AddGolChipsXp(0, amount, 0, null, new UnityEngine.Vector3(0.5f, 0.5f, 0f), string.Empty, string.Empty, string.Empty, true, false);
		}
		// Gems
		else if (itemData.currencyType.Equals("gold"))
		{
			// Gold goes into the first amount argument; each currency branch logs a balance event
			// under its own category before granting.
			int amount = itemData.amount;

			// analytics
			Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("PREMIUM_GRIND", "coupon", amount);

			// Add and do effect
			Singleton<UserGameInfo>.Instance.AddGolChipsXp(amount, 0, 0, null, new UnityEngine.Vector3(0.5f, 0.5f, 0f), string.Empty, string.Empty, string.Empty, true, false);
		}
		// items
		else
		{
			// Other items go to the inventory, are passed as a one-element list so the effect can
			// show them, and are then recorded as collected from "coupon".
			Singleton<ShopController>.Instance.AddItemToInventory(itemData.itemId);
			List<int> itemIds = new List<int>();
			itemIds.Add(itemData.itemId);
			Singleton<UserGameInfo>.Instance.AddGolChipsXp(0, 0, 0, itemIds, new UnityEngine.Vector3(0.5f, 0.5f, 0f), string.Empty, string.Empty, string.Empty, true, false);
			Singleton<ShopController>.Instance.RegisterItemCollected("coupon", itemData, null, 0, "none", "GRIND");
		}
	}
	
	public override void OnDestroy()
	{
		if (Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.HasInstance())
		{
			// Removes the handler that Init added, but only while the communicator still exists.
			Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.achievementService.OnRedeemCoupon -= OnCouponClaimed;
		}
	}

	#endregion
}
