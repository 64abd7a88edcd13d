/*
 * Keeps the client's cached friend list and tells listeners when it changes. UpdateBuddyList asks
 * the user service for the list and then blocks further requests for mInterval seconds; calls
 * during that cooldown fire OnFriendsListUpdated at once with the cached data. The reply reaches
 * FriendsListReceived, which replaces the cache and fires the same event, so listeners read the
 * list through GetBuddyList or the online queries once they are signalled. The other public
 * methods pass calls on to the navigation controller or the user service, or raise the counter and
 * gift events.
 */
using System;
using UnityEngine;

using com.norvira.gop_tt.communications.api;
using com.norvira.gop_tt.client.worldnav.controller;
using System.Collections.Generic;
using System.Linq;

public class BuddyController : Singleton<BuddyController>
{
#region GenericDelegate
	/// <summary>
	/// Delegates for buddy list. All objects intrested in knowing when the
	/// buddy list gets updated should have this delegate register
	/// to be signaled when the buddy list get updated
	/// through the OnFriendsListUpdated event 
	/// </summary>
	public delegate void GenericDelegate();
	public event GenericDelegate OnFriendsListUpdated;
	public event GenericDelegate OnGiftSent;
#endregion

#region Delegates
	
	public Action OnCloseDialogue;
	public Action<int> OnContentRefresh;
	public Action OnRequestGameInvite;
	public Action<int> OnUpdateFriendMenuCounter;
	
#endregion

#region Global Variables
	private BuddyData buddyData = new BuddyData();
	//when a forced update is applied.
	private float mInterval = 6;
	/// <summary>
	/// mTimer counts seconds only while mCooldown is set; both are reset once mTimer reaches
	/// mInterval.
	/// </summary>
	private float mTimer;
	private bool mCooldown;

#endregion

#region MonoBehavior Event Function
	void Update()
	{
		if (mCooldown)
		{
			if (mTimer >= mInterval)
			{
				mTimer = 0;
				mCooldown = false;
			}

			else
			{
				// Unscaled time keeps the cooldown running even when Time.timeScale is 0.
				mTimer += Time.unscaledDeltaTime;
			}
		}
	}

	private BuddyController()
	{
		// Subscribed once at construction and removed in OnDestroy, provided the communicator
		// still exists at that point.
		Singleton<ExternalCommunicator>.Instance.userService.OnFriendsListReceived += FriendsListReceived;				
	}

#endregion

#region Public Method

	public void UpdateBuddyList()
	{
		//if within the cooldown interval, just invoke the listeners.
		//so our UI doesn't lag behind too much
		if (mCooldown )
		{
			if (OnFriendsListUpdated != null)
				OnFriendsListUpdated();
		}
		else
		{
			mCooldown = true;
			Singleton<ExternalCommunicator>.Instance.userService.GetFriendsList();
		}
	}

	/// <summary>
	/// Puts online friends first with the richest on top, then offline friends by chips descending,
	/// and stores that order back into buddyData. Online friends are sorted ascending and each is
	/// inserted at index 0, which reverses them: chips 100, 300, 200 sort to 100, 200, 300 and end
	/// up as 300, 200, 100.
	/// </summary>
	public BuddyData GetBuddyList()
	{
		List<UserData> online = new List<UserData>();
		List<UserData> offline = new List<UserData>();

		offline = new List<UserData>(buddyData.friendsList);

		for (int i = 0; i < offline.Count; i++){
			if (offline [i].online)
				online.Add (offline [i]);
		}
			
		offline.RemoveAll (item => {
			bool t = true;
			return item.online == t;
		});

		online = online.OrderBy (o => o.chips).ToList ();
		offline = offline.OrderByDescending (o => o.chips).ToList ();

		for (int i = 0; i < online.Count; i++)
			offline.Insert (0, online [i]);
		
		buddyData.friendsList = offline;
		return buddyData;
	}

	public int TotalOnlineFriends()
	{
		int total = 0;
		
		for (int i = 0; i < buddyData.friendsList.Count; i++)
		{
			if (buddyData.friendsList[i].online)
			{
				total ++;
			}
		}
		return total;
	}
	
	public List<UserData> GetOnlineFriendsData()
	{
		List<UserData> onlineFriends = new List<UserData>();

		for (int i = 0; i < buddyData.friendsList.Count; i++)
		{
			if (buddyData.friendsList[i].online)
			{
				onlineFriends.Add(buddyData.friendsList[i]);
			}
		}
		return onlineFriends;
	}
	
	public void CallToTable(int friendId, int gameId)
	{
		callToTable(friendId, gameId);
	}
	
	public void GetFriendsGame(int friendId)
	{
		getFriendsGame(friendId);
	}

	public void GiftSent()
	{
		giftSent();
	}

	public void RemoveFriend(int _userId)
	{
		removeFriend(_userId);
	}

	public void UpdateFriendsMenuCounter(int _amount)
	{
		if (OnUpdateFriendMenuCounter != null)
			OnUpdateFriendMenuCounter(_amount);
	}

#endregion


#region Private/Protected Method

	//handle the friendslist request
	private void FriendsListReceived(JSONObject obj)
	{
		buddyData = new BuddyData(obj);
		if (OnFriendsListUpdated != null)
			OnFriendsListUpdated();
	}

	public bool isFriend(int userId)
	{
		if (buddyData == null)
			return false;

		for (int i = 0; i < buddyData.friendsList.Count; i++)
		{
			if (buddyData.friendsList[i].userId == userId)
				return true;
		}
		return false;
	}

	private void removeFriend(int _userId)
	{
		// Removes only the first entry with this id from the local cache, without contacting the
		// server. Returning right after Remove stops the loop before the modified list would be
		// enumerated again, which would throw.
		foreach(UserData i in buddyData.friendsList)
		{
			if(i.userId == _userId)
			{
				buddyData.friendsList.Remove(i);
				return;
			}
		}
	}

	private void giftSent()
	{
		if (OnGiftSent != null)
			OnGiftSent();
	}
	
	//tell the server we are ready to play
	private void callToTable(int friendId, int gameId)
	{
		Singleton < PlayerNavigationController>.Instance.CallToTable(friendId, gameId);
	}
	
	//request information about friends Game from the server
	private void getFriendsGame(int friendId)
	{
		Singleton<ExternalCommunicator>.Instance.userService.GetFriendsGame(friendId);
	}

#endregion

    void OnDestroy()
    {
		if(Singleton<ExternalCommunicator>.HasInstance())
		{
			Singleton<ExternalCommunicator>.Instance.userService.OnFriendsListReceived -= FriendsListReceived;	
		}
    }

}
