/*
 * Invite-friends popup. CustomStart fetches invitable friends from SocialManager, drops those
 * whose id appears in the excluded-id string, and feeds the rest to an InfiniteListPopulator.
 * Searching filters fList by name and resupplies the populator. ActionLeft applies the select-all
 * state to every friend. ActionRight collects selected ids from the full list, sends the invites
 * and closes. fList stays null until the fetch callback runs, so search and select-all do nothing
 * before then.
 */
using UnityEngine;
using System.Collections.Generic;

public class InviteFriendsComponent : PopupBase 
{	
	public Transform FriendColum;
	public UIGrid grid;

	private InfiniteListPopulator populator;
	public UIInput textInput;
    public UISprite cross;
    public UISprite searchGlass;
    public GameObject HolderContent;

    public InviteFriendsCheckMarkComponent checkSelectAll;
    
    private LoadingIndicator mLoadingIndicator;
    
    private List<InviteFriendColumData> fList;

	void Awake()
	{
		mLoadingIndicator = GetComponent<LoadingIndicator>();
	}
		void OnEnable()
		{
			textInput.defaultText = Localization.Get("fbinvite_searchmore");
		}

	public void Searching()
	{
		DelaySearching();
	}

	private void DelaySearching()
	{
		// Does nothing until friends have loaded and CustomStart has found the populator.
		if (fList == null || fList.Count <= 0)
		return;

		if (populator == null)
		{
			return;
		}

		// An empty query restores the full list and swaps the cross for the search glass. The
		// filter below still runs, and because every name contains "", it supplies the same full
		// list again.
		if (textInput.value == string.Empty)
		{
			NGUITools.SetActive(cross.gameObject, false);
			NGUITools.SetActive(searchGlass.gameObject, true);
			
			populator.SupplyData(fList);
		}
		else
		{
			NGUITools.SetActive(cross.gameObject, true);
			NGUITools.SetActive(searchGlass.gameObject, false);
		}
		
		List<InviteFriendColumData> fListComparison = new List<InviteFriendColumData>();
		
		for (int i = 0; i < fList.Count; i ++)
		{
			InviteFriendColumData d = fList[i];
			
			// Names are joined without a space and lower-cased. For example, "Ann" + "Lee" becomes
			// "annlee", which matches the query "nle" but not "ann lee".
			string firstLastName = d.firstName + d.lastName;
			firstLastName = firstLastName.ToLower();
			
			if (firstLastName.IndexOf(textInput.value.ToLower()) != -1)
			{
				fListComparison.Add(d);
			}
		}
		
		populator.SupplyData(fListComparison);
	}

	public void OnCrossClicked()
	{
		textInput.value = string.Empty;
		Searching();
	}

	public void OnDataIndexChanged(int index)
	{
	}

	public override void CustomStart(object _object = null)
	{
		mLoadingIndicator.StartLoading();

		// _object must be a string. A friend is skipped when its id occurs anywhere inside that
		// string.
		string excludedIds = (string)_object;

		// Resets the select-all mark, the query and the search icons so a reopened popup starts
		// clean.
		checkSelectAll.status = false;

		textInput.value = string.Empty;

		NGUITools.SetActive(cross.gameObject, false);
		NGUITools.SetActive(searchGlass.gameObject, true);

		populator = GetComponent<InfiniteListPopulator>();
		populator.InfiniteItemIsClickedEvent += OnDataIndexChanged;

		Singleton<SocialManager>.Instance.GetInvitableFriendsList((JSONObject friendData) =>
        {            
			// A response without "data" returns before FinishLoading, leaving fList as it was.
			if (!friendData.HasField("data")) { return; }

			List<JSONObject> fJSONObject = friendData["data"].list;

			// Filling InviteFriendColumData only with friends that are not excluded.
			fList = new List<InviteFriendColumData>();
			for (int i = 0; i < fJSONObject.Count; i++)
			{
				JSONObject d = fJSONObject[i];

				InviteFriendColumData iFriendColumData = new InviteFriendColumData();
				iFriendColumData.firstName = d["first_name"].str;
				iFriendColumData.lastName = d["last_name"].str;
				iFriendColumData.facebookId = d["id"].str;
				iFriendColumData.isSelected = false;
				// subIndex is the position in the raw response, counted before excluded friends
				// are removed.
				iFriendColumData.subIndex = i;
				
				// Picture
				JSONObject picture = d["picture"];
				JSONObject data = picture["data"];
				iFriendColumData.imageUrl = data["url"].str;
				
				if (excludedIds.IndexOf(iFriendColumData.facebookId) != -1)
					continue;

				fList.Add(iFriendColumData);
			}
			
			// The populator is supplied only when at least one friend remains.
			if (fList.Count > 0)
				populator.SupplyData(fList);
			
			mLoadingIndicator.FinishLoading();
		});
	}

	public void Close()
	{
		base.Close(true);
	}

	public void ActionRight()
	{
		// Loop trough data. Get all selected objects' facebook id and
		// send the invites to them.
		List<InviteFriendColumData> data = fList ?? populator.dataList;
		
		List<string> facebookIds = new List<string>();
		// Reads the full friend list, so selected friends hidden by a search are invited too.
		for (int i = 0; i < data.Count; i++)
		{
			InviteFriendColumData d = data[i];
			
			if (d.isSelected)
			{
				facebookIds.Add(d.facebookId);
			}
		}
		// Send invites.
		Singleton<SocialManager>.Instance.SendInviteToFriends(facebookIds);
		
		Close();
	}

	public void ActionLeft()
	{
		// Clears the search first so the view shows the full list before the rows are updated
		// below.
		textInput.value = string.Empty;

		Searching();

		if (fList == null)
			return;

		// Select all.
		for (int i = 0; i < fList.Count; i ++)
		{
			InviteFriendColumData d = fList[i];

			// Every loaded friend takes the current select-all state, whichever way it was
			// toggled.
			d.isSelected = checkSelectAll.GetStatus();
		}
		
		populator.UpdateViewsByData(fList);
	}
}
