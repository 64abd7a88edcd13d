/*
 * Fetches user profiles through userService and reuses the last response for requestInterval
 * seconds. Tracks user ids the player is friends with or has asked to befriend, so
 * CheckFriendToAdd can refuse them. GetProfile also makes sure the buddy list is loaded, raising
 * OnFriendsListUpdated at once or after BuddyController reports. Responses arrive in
 * OnRequestComplete, which records the time and user id that the cache check uses.
 */
using System.Collections.Generic;
using UnityEngine;
using com.norvira.gop_tt.communications.api;

public class ProfileController : Singleton<ProfileController>
{

	public OnRequestingDelegate OnRequesting;
	public OnRequestSuccessDelegate OnRequestSuccess;
	public OnFriendsListUpdatedDelegate OnFriendsListUpdated;

	int requestInterval = 5; // seconds
	float lastRequestTime;
	int lastRequestUserId;

	int testValue = 0;


	List<int> addFriendList;

	JSONObject profileData = null;
	public int currentUserId;

	bool receivedBuddyList = false;

	void Awake(){
		ExternalCommunicator.Instance.userService.OnUserProfileReceived += OnRequestComplete;
		BuddyController.Instance.OnFriendsListUpdated += OnFriendsListUpdatedEvent;

	}

	/// <summary>
	/// Returns -1 when served from cache, otherwise whatever userService.GetProfile returns.
	/// </summary>
	public int GetProfile(int requestedUserId){

		currentUserId = requestedUserId;

		// If friend data not available, retrieve
		if (!receivedBuddyList) {
			BuddyController.Instance.UpdateBuddyList ();
		} else {
			if(OnFriendsListUpdated != null)
				OnFriendsListUpdated();
		}

		// Return last data if it has already been retrieved
		if (lastRequestUserId == requestedUserId && profileData != null &&  Time.time - lastRequestTime < requestInterval) {
			// Example: a response for the same user at time 9.0 and a new request at 12.0 gives 3
			// < 5, so the cache is used; at 15.0 a new request is sent. Cached hits reach
			// listeners with cmdId -1.
			if (OnRequestSuccess!=null)
				OnRequestSuccess (-1,profileData);
			return -1;
		}

		return ExternalCommunicator.Instance.userService.GetProfile (requestedUserId);

	}

	void OnFriendsListUpdatedEvent(){
		receivedBuddyList = true;

		// Update friend requests list
		BuddyData buddyData = BuddyController.Instance.GetBuddyList ();
		if(addFriendList == null)
			addFriendList = new List<int>();
		// Adds friends without duplicates; entries are never removed.
		for (int i = 0; i < buddyData.friendsList.Count; i++) {
			if (!addFriendList.Contains (buddyData.friendsList [i].userId))
				addFriendList.Add (buddyData.friendsList [i].userId);
		}
		
		// Notify UI that friend info is available
		if(OnFriendsListUpdated != null)
			OnFriendsListUpdated();
	}

	private void OnRequestComplete(JSONObject data){

		profileData = data ["profile"];
		int cmdId = (int)data["cmdId"].n;
		JSONObject jUser = profileData["user"];
		lastRequestTime = Time.time;
		// The cache key comes from the response's user id, not the id that was requested.
		lastRequestUserId = (int)jUser["userId"].n;

		if (OnRequestSuccess != null)
			OnRequestSuccess (cmdId, profileData);


	}

	public void SendFriendRequest(int userId){

		// Negative ids are ignored; the id is recorded locally before the request is sent.
		if (userId < 0)
			return;

		if(addFriendList == null)
			addFriendList = new List<int>();

		if (!addFriendList.Contains (userId)) {
			addFriendList.Add (userId);
		}

		ExternalCommunicator.Instance.notificationService.SendFriendRequest (userId, string.Empty);
	}


	/// <summary>
	/// Returns false for the local player and for anyone already in addFriendList.
	/// </summary>
	public bool CheckFriendToAdd (int userId){
		if (userId == UserGameInfo.Instance.userId) {
			return false;
		}

		// Has the local player tried to add this person as friend?
		if (addFriendList != null && addFriendList.Contains (userId)) {
			return false;
		}

		return true;
	}

	void OnDestroy(){
		if(ExternalCommunicator.HasInstance())
			ExternalCommunicator.Instance.userService.OnUserProfileReceived -= OnRequestComplete;
	}

	// Delegates

	public delegate void OnRequestingDelegate();
	public delegate void OnRequestSuccessDelegate(int cmdId, JSONObject user);
	public delegate void OnFriendsListUpdatedDelegate();

}
