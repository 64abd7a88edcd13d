/*
 * Holds the promotions parsed from server JSON and decides which ones to push into the popup
 * queue. SetData appends messages and re-sorts them highest priority first. Init subscribes to
 * level and chip changes, builds a hidden popup instance and runs the first check, so messages set
 * after Init are only queued on a later level or chip change or an explicit
 * CheckPromosAndAddToQueue call. Eligibility combines checkConditions (poker state, time window,
 * player ranges) with seen flags kept in the user's saved data. The in-memory messagesAddedToQueue
 * list stops a message or its group from being queued twice while this object lives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PromoMessageController : Singleton<PromoMessageController> {

	public PromoMessageData PromoMessageData;
	
	/// <summary>
	/// Sorted by descending priority after each SetData, so the queueing loop and getPromoMessage
	/// visit higher-priority promos first.
	/// </summary>
	private List<PromoMessageData> mMessageList = new List<PromoMessageData>();
	private bool startedLoading = false;
	/// <summary>
	/// Minimum number of seconds between two automatic direct-purchase promos (3600 is one hour),
	/// measured from cooldownTime in server seconds.
	/// </summary>
	private int cooldown = 3600;

	private Transform promoMessage;
	
	/// <summary>
	/// Server second at which the last direct-purchase promo passed checkBeforeShow. It is 0 until
	/// then, so the first such promo is never held back by this cooldown.
	/// </summary>
	private double cooldownTime = 0;
	private bool onCooldown = false;
	
	public System.Action OnPromoMessageClosed;
	/// <summary>
	/// Holds message ids as strings alongside group ids. A message is skipped if either its id or
	/// its group id is already here.
	/// </summary>
	public List<string> messagesAddedToQueue = new List<string>();
	
	/// <summary>
	/// Appends rather than replaces, so calling this twice with the same payload holds each message
	/// twice. Null input leaves the list as it was.
	/// </summary>
	public void SetData(JSONObject data)
	{
	    if (data == null)
			return;
		
	    List<JSONObject> list = new List<JSONObject>();
	    list = data.list;
	    for (int i = 0; i < list.Count; i++)
	    {
	        PromoMessageData pmd = new PromoMessageData(list[i]);
	        mMessageList.Add(pmd);
	    }
	
		// OrderByDescending is stable, so equal priorities keep their payload order; for example,
		// priorities 1, 5a, 5b become 5a, 5b, 1.
		mMessageList = mMessageList.OrderByDescending(o => o.priority).ToList();
	}
	
	public void Init()
	{
		Singleton<UserGameInfo>.Instance.OnLevelChanged += CheckOnLevelChanged;
		Singleton<UserGameInfo>.Instance.OnChipsChanged += CheckOnChipsChanged;
		
		// The prefab is loaded once, and this same instance is handed to PopupManager for every
		// promo, each time with a different PromoMessageData.
		promoMessage 						= (Instantiate(Resources.Load<Transform>("promos/PromoMessage")) as Transform);
		// Parents the popup under the camera that renders its layer, then sets scale and offset
		// afterwards so they are local to that parent.
		promoMessage.parent 				= NGUITools.FindCameraForLayer(promoMessage.gameObject.layer).transform;
		promoMessage.localScale 			= Vector3.one;
		promoMessage.localPosition 			= new Vector3(0, -45f, 0);
		NGUITools.SetActive(promoMessage.gameObject, false);
		
		CheckPromosAndAddToQueue();
	}
	
	private void CheckOnLevelChanged (int level)
	{
		CheckPromosAndAddToQueue ();
	}
	
	private void CheckOnChipsChanged (long chips)
	{
		CheckPromosAndAddToQueue ();
	}
	
	/// <summary>
	/// checkBeforeShow runs before the duplicate test, so a message that is already queued still
	/// sends its analytics event whenever it passes again.
	/// </summary>
	public void CheckPromosAndAddToQueue ()
	{
		for (int i = 0; i < mMessageList.Count; i++)
		{
			if (checkBeforeShow(mMessageList[i])) 
			{
				// An empty groupId is tested here too, but it never matches, because an empty
				// group is never added to the list.
				if (!messagesAddedToQueue.Contains(mMessageList[i].messageId.ToString()) && !messagesAddedToQueue.Contains(mMessageList [i].conditions.groupId))
				{
					messagesAddedToQueue.Add(mMessageList[i].messageId.ToString());
					if (mMessageList [i].conditions.groupId != string.Empty)
						messagesAddedToQueue.Add(mMessageList [i].conditions.groupId);
					Singleton<PopupManager>.Instance.AddToQueue (promoMessage.gameObject, mMessageList[i], false, "default");
				}
			}
		}
	}
	
	/// <summary>
	/// Removes every entry with that id, including copies from repeated SetData calls.
	/// messagesAddedToQueue is left untouched.
	/// </summary>
	public void RemovePromo (int _messageId)
	{
		mMessageList.RemoveAll(x => x.messageId == _messageId);
	}
	
	/// <summary>
	/// Lists the direct-purchase promos for the shop that pass checkConditions. A timed promo
	/// (duration &gt; 0) only appears once its cooldown start is set, and only until duration
	/// seconds have passed. For example, with startCooldown 1000 and duration 600, it is listed at
	/// server second 1500 and dropped at 1600. Seen flags are not consulted.
	/// </summary>
	public List<PromoMessageData> GetPromoShopList()
	{
		List<PromoMessageData> pmdList = new List<PromoMessageData>();
		
		for (int i = 0; i < mMessageList.Count; i++)
		{
			PromoMessageData pmd = mMessageList[i];
			
			if (pmd.panelType == PromoMessageData.PanelType.DIRECT_PURCHASE)
			{
				if (!checkConditions(pmd))
					continue;
				
				if (pmd.startCooldown > 0 && Singleton<TimeManager>.Instance.serverTime / 1000 - pmd.startCooldown >= pmd.duration)
				{
					continue;
				}
				
				if (mMessageList[i].duration > 0 && mMessageList[i].startCooldown == 0)
					continue;
				
				pmdList.Add(mMessageList[i]);
			}
		}
		
		return pmdList;
	}
	
	/// <summary>
	/// Each player range applies only when its lt bound is nonzero, and then the value must lie
	/// strictly between gt and lt. For example, ltLevel 20 with gtLevel 5 admits levels 6 to 19.
	/// For comfort price the lower bound is inclusive: a value equal to gtComfortPrice passes.
	/// </summary>
	private bool checkConditions (PromoMessageData _pmd)
	{
		PromoMessageData pmd = _pmd;
		
		if (!checkIfAllowed(pmd))
			return false;
		
		if (Singleton<TimeManager>.Instance.getUnixTimeSeconds() < pmd.startTime)
			return false;
		if (Singleton<TimeManager>.Instance.getUnixTimeSeconds() > pmd.endTime)
			return false;
		
		if (pmd.conditions.ltChips != 0)
		{
			if (pmd.conditions.ltChips <= Singleton<UserGameInfo>.Instance.chips)
				return false;
			if (pmd.conditions.gtChips >= Singleton<UserGameInfo>.Instance.chips)
				return false;
		}
		
		if (pmd.conditions.ltGold != 0)
		{
			if (pmd.conditions.ltGold <= Singleton<UserGameInfo>.Instance.gold)
				return false;
			if (pmd.conditions.gtGold >= Singleton<UserGameInfo>.Instance.gold)
				return false;
		}
		
		if (pmd.conditions.ltLevel != 0)
		{
			if (pmd.conditions.ltLevel <= Singleton<UserGameInfo>.Instance.level)
				return false;
			if (pmd.conditions.gtLevel >= Singleton<UserGameInfo>.Instance.level)
				return false;
		}
		
		if (pmd.conditions.ltSegment != 0)
		{
			if (pmd.conditions.ltSegment <= Singleton<UserGameInfo>.Instance.userSegment)
				return false;
			if (pmd.conditions.gtSegment >= Singleton<UserGameInfo>.Instance.userSegment)
				return false;
		}

		if (pmd.conditions.ltComfortPrice != 0)
		{
			// comfortPrice and highestPricePoint are strings parsed with the invariant culture, so
			// a dot decimal separator is expected. An unparsable string makes double.Parse throw
			// FormatException.
			if (pmd.conditions.ltComfortPrice <= double.Parse(Singleton<UserGameInfo>.Instance.comfortPrice, System.Globalization.CultureInfo.InvariantCulture))
				return false;
			if (pmd.conditions.gtComfortPrice > double.Parse(Singleton<UserGameInfo>.Instance.comfortPrice, System.Globalization.CultureInfo.InvariantCulture))
				return false;
		}

		if (pmd.conditions.ltHighestPricePoint != 0)
		{
			if (pmd.conditions.ltHighestPricePoint <= double.Parse(Singleton<UserGameInfo>.Instance.highestPricePoint, System.Globalization.CultureInfo.InvariantCulture))
				return false;
			if (pmd.conditions.gtHighestPricePoint >= double.Parse(Singleton<UserGameInfo>.Instance.highestPricePoint, System.Globalization.CultureInfo.InvariantCulture))
				return false;
		}
	
		return true;
	}
	
	/// <summary>
	/// True while any message's timed window is running, meaning its cooldown start is set and
	/// fewer than duration seconds have passed since it. checkBeforeShow uses this to refuse
	/// automatic direct-purchase promos during that window.
	/// </summary>
	public bool IsPromoCooldownActive()
	{
		for (int i = 0; i < mMessageList.Count; i++)
		{
			PromoMessageData pmd = mMessageList[i];
			
			if (pmd.startCooldown > 0 && Singleton<TimeManager>.Instance.serverTime / 1000 - pmd.startCooldown < pmd.duration)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Has side effects. A direct-purchase promo that passes starts the one-hour cooldown, and
	/// every pass sends a FLOW_AUTO analytics event, so calling this only to test eligibility
	/// changes state.
	/// </summary>
	private bool checkBeforeShow (PromoMessageData pmd)
	{	
		if (!checkConditions (pmd))
			return false;

		if (IsMessageSeen(pmd.messageId, pmd.conditions.groupId))
			return false;
		
		if (Singleton<TimeManager>.Instance.getUnixTimeSeconds() < pmd.startTime)
			return false;
		if (Singleton<TimeManager>.Instance.getUnixTimeSeconds() > pmd.endTime)
			return false;	

		if (pmd.panelType == PromoMessageData.PanelType.DIRECT_PURCHASE)
		{
			if (IsPromoCooldownActive())
				return false;	

			// Example: with cooldownTime 10000 and a server second of 12000, the difference is
			// 2000 < 3600, so onCooldown stays true and the promo is refused. At 13600 the flag
			// clears.
			if (Singleton<TimeManager>.Instance.serverTime/1000 - cooldownTime >= cooldown)
				onCooldown = false;
		
			if (onCooldown)
				return false;
		
			// Because the cooldown starts here, only the first eligible direct-purchase promo in
			// one pass over the list gets queued; later ones see onCooldown set.
			onCooldown = true;
			cooldownTime = Singleton<TimeManager>.Instance.serverTime/1000;
		}
		
		Singleton<AnalyticsHandler>.Instance.DeltaPromoEvent(pmd.panelType.ToString(), pmd.title, string.Empty, "FLOW_AUTO", 0);
		return true;
	}
	
	/// <summary>
	/// Returns the first unseen message in priority order whose panel type matches (BOTH matches
	/// any type) and that passes the poker check, or null if none does. Time and player ranges are
	/// not checked here.
	/// </summary>
	private PromoMessageData getPromoMessage (PromoMessageData.PanelType _type = PromoMessageData.PanelType.BOTH)
	{
		for (int i = 0; i < mMessageList.Count; i++)
		{
			if (IsMessageSeen(mMessageList[i].messageId, mMessageList[i].conditions.groupId))
				continue;
			if (_type == PromoMessageData.PanelType.BOTH || mMessageList[i].panelType == _type)
			{
				if (checkIfAllowed(mMessageList[i]))
					return mMessageList[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// The only filter here is poker: while a poker game is being played, the message must have
	/// showInPoker set.
	/// </summary>
	private bool checkIfAllowed (PromoMessageData _pmd)
	{
		bool isPlayingPoker = Singleton<PokerGamesController>.Instance.playingPoker;
		if (isPlayingPoker && !_pmd.conditions.showInPoker)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// Flags the message id, and its group as "GROUP_ID_" + groupId, under promoMessageData in the
	/// user's data, creating that object when it is missing, then saves the data. Once a group is
	/// flagged, IsMessageSeen treats every message in that group as seen.
	/// </summary>
	public void SaveMessageSeen (int messageId, string groupId)
	{
		if (Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(),false).HasField("promoMessageData"))
		{
			Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(),false)["promoMessageData"].AddField(messageId.ToString(), true);
			if (groupId != string.Empty)
				Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(),false)["promoMessageData"].AddField("GROUP_ID_" + groupId, true);
		}
		else
		{
			Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(),false).AddField("promoMessageData", new JSONObject());
			Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(),false)["promoMessageData"].AddField(messageId.ToString(), true);
			if (groupId != string.Empty)
				Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(),false)["promoMessageData"].AddField("GROUP_ID_" + groupId, true);
		}
		
		Singleton<UserGameInfo>.Instance.savePlayerData(Singleton<UserGameInfo>.Instance.userId.ToString());
	}
	
	/// <summary>
	/// The group flag is checked before the message's own flag. Passing an empty groupId, as
	/// GetPromoMessageWithDuration does, checks only the message id.
	/// </summary>
	private bool IsMessageSeen (int messageId, string groupId)
	{
		if (!Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(),false).HasField("promoMessageData"))
		{
			return false;
		}
		else if (groupId != string.Empty && Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(),false)["promoMessageData"].HasField("GROUP_ID_" + groupId))
		{
			return true;
		}
		else if (Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(),false)["promoMessageData"].HasField(messageId.ToString()))
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Queues the given promo directly, skipping the eligibility checks and the duplicate list, and
	/// logs it under FLOW_DEALS instead of FLOW_AUTO.
	/// </summary>
	public void ShowPromo(PromoMessageData pmd)
	{
		Singleton<PopupManager>.Instance.AddToQueue (promoMessage.gameObject, pmd, true, "default");
		Singleton<AnalyticsHandler>.Instance.DeltaPromoEvent(pmd.panelType.ToString(), pmd.title, string.Empty, "FLOW_DEALS", 0);
	}
	
	/// <summary>
	/// Picks the highest-priority timed promo the player has already seen whose window has not run
	/// out. A promo with no cooldown start yet counts as still running. On equal priority the
	/// earlier entry is kept, because only a strictly higher priority replaces it.
	/// </summary>
	public PromoMessageData GetPromoMessageWithDuration()
	{
		PromoMessageData pmd = null;

		for (int i = 0; i < mMessageList.Count; i++)
		{
			PromoMessageData tmpPmd = mMessageList[i];
			if (tmpPmd.duration > 0 && IsMessageSeen(tmpPmd.messageId, string.Empty))
			{	
				// Remaining seconds are duration minus the elapsed time. For example, duration
				// 600, start 1000 and now 1700 give -100, so this promo is skipped.
				if (tmpPmd.startCooldown > 0 && tmpPmd.duration - (Singleton<TimeManager>.Instance.serverTime / 1000 - tmpPmd.startCooldown) <= 0)
				{
					continue;
				}
				
				if (pmd == null)
				{
					pmd = tmpPmd;
				}			
				else if (pmd.priority < tmpPmd.priority)
				{
					pmd = tmpPmd;
				}
			}
		}
		
		return pmd;
	}
}
