/*
 * Keeps the client-side list of achievements, built from server JSON, and turns progress and claim
 * messages into popups, hints and the top bar's count of claimable achievements. The private
 * constructor subscribes to the communicator's progression and claim events and, except on one
 * device provider, asks Play Games to load quests; OnDestroy detaches the two communicator
 * handlers. loadAchievementData seeds the list, progression messages add progress per keyword and
 * then check for newly reached levels, and a claim reply replaces the claimed entry with its next
 * one. After each change the claimable count is recomputed from levels[0] of every entry and
 * pushed to TopBarController.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Prime31;
using Steamworks;
using com.norvira.gop_tt.communications.api;

/// <summary>
/// Singleton whose achievementList is the state read by every query method; entries stay unique by
/// achievementId because addAchievement, the only place that adds, first removes any entry with the
/// same id.
/// </summary>
public class AchievementsController : Singleton<AchievementsController>
{

    public delegate void GenericDelegate();
    public delegate void AchievementDataDelegate(AchievementData _data);
    /// <summary>
    /// Receives the id the server reports as claimed, not the id of the next achievement that
    /// replaces it.
    /// </summary>
    public delegate void AchievementClaimedDelegate(int claimedAchievementId);

    protected Callback<UserStatsStored_t> m_UserStatsStored;
    protected Callback<UserAchievementStored_t> m_UserAchievementStored;
    protected Callback<UserStatsReceived_t> m_UserStatsReceived_t;
    
    /// <summary>
    /// Handlers are attached once, when the singleton is created; the Play Games quest load is
    /// asynchronous and its list arrives later in OnAllQuestsLoaded, which recounts missionsToDo.
    /// </summary>
    private AchievementsController()
    {
        ExternalCommunicator.Instance.achievementService.OnAchievementProgressionRecieved += this.OnProgressionRecieved;
        ExternalCommunicator.Instance.achievementService.OnAchievementClaimed += this.OnAchievementClaimed;
        if (YConfig.Instance.Config.deviceProvider != "amazon_kindle")
        {
            GPGManager.allQuestsLoadedEvent += OnAllQuestsLoaded;
            PlayGameServices.loadAllQuests();
        }
    }

    /// <summary>
    /// Raised by showMessage for each entry whose checkLevelMessageShown returns true after
    /// progress is added.
    /// </summary>
    public event AchievementDataDelegate OnShowPopup;
	public event AchievementClaimedDelegate OnClaimedAchievement;
    // Achievement List
    private List<AchievementData> achievementList = new List<AchievementData>();

	/// <summary>
	/// Number of completed Play Games quests not yet marked as seen in PlayerPrefs; set by
	/// OnAllQuestsLoaded, zeroed by ResetMissionsToDo, and not part of GetAmountClaimAchievements.
	/// </summary>
	public int missionsToDo;

    // Quest
    public const string QUEST_EVENT_WIN_POKER_HANDS = "CgkI1OyVzfYIEAIQDA";

    public const string QUEST_EVENT_PLAY_POKER_HANDS = "CgkI1OyVzfYIEAIQHA";

    public const string QUEST_EVENT_WIN_POKER_HANDS_MILLIONAIRE_SALOON = "CgkI1OyVzfYIEAIQFA";

    public const string QUEST_EVENT_PLAY_POKER_HANDS_MILLIONAIRE_SALOON = "CgkI1OyVzfYIEAIQGg";

    public const string QUEST_EVENT_WIN_SIT_N_GO_TOURNAMENTS = "CgkI1OyVzfYIEAIQFQ";

    public const string QUEST_EVENT_WIN_SIT_N_GO_BIGBULL = "CgkI1OyVzfYIEAIQFg";

    public const string QUEST_EVENT_GET_BLACKJACK = "CgkI1OyVzfYIEAIQFw";

    public const string QUEST_EVENT_PLAY_BLACKJACK_HANDS = "CgkI1OyVzfYIEAIQGA";

    public const string QUEST_EVENT_WIN_BLACKJACK_HANDS = "CgkI1OyVzfYIEAIQGQ";

    public const string QUEST_EVENT_PLAY_HANDS_ROYALPOKER = "CgkI1OyVzfYIEAIQGw";

    public const string QUEST_EVENT_WIN_CHIPS = "CgkI1OyVzfYIEAIQHQ";

    public const string QUEST_EVENT_WIN_CHIPS_MILLIONAIRE_SALOON = "CgkI1OyVzfYIEAIQHg";
    
    /// <summary>
    /// The key is one of the QUEST_EVENT constants; inc is narrowed to int by a cast, which in the
    /// default unchecked context wraps, e.g. 2147483648 becomes -2147483648. Nothing is sent on the
    /// excluded device provider.
    /// </summary>
    public void IncrementGPEvent(string key, long inc)
    {
        if (YConfig.Instance.Config.deviceProvider != "amazon_kindle")
        {
            PlayGameServices.incrementEvent(key, (int)inc);
        }
    }

    /// <summary>
    /// Levels 2 to 9 map to a sprite name ending in the two-digit level, e.g. 4 gives
    /// "ach_border_04"; level 1 and every value outside 1 to 9, including 0 and negatives, give an
    /// empty string.
    /// </summary>
    public string GetAchievementBorderImage(int level)
    {
        switch (level)
        {
            case 1:
                return "";
            case 2:
                return "ach_border_02";
            case 3:
                return "ach_border_03";
            case 4:
                return "ach_border_04";
            case 5:
                return "ach_border_05";
            case 6:
                return "ach_border_06";
            case 7:
                return "ach_border_07";
            case 8:
                return "ach_border_08";
            case 9:
                return "ach_border_09";
            default:
                return "";
        }
    }

	/// <summary>
	/// Only the quest count is cleared; the top bar is refreshed with the achievement claimable
	/// count.
	/// </summary>
	public void ResetMissionsToDo()
	{
		missionsToDo = 0;
		TopBarController.Instance.OnUpdateAchievements (GetAmountClaimAchievements ());
	}
    /// <summary>
    /// Counts completed quests not seen before and marks each in PlayerPrefs under QUEST_SEEN_ plus
    /// its id, so it counts only once across sessions; e.g. three completed quests with one already
    /// marked give missionsToDo 2, and a later reload gives 0 because the count restarts from zero.
    /// </summary>
    public void OnAllQuestsLoaded(List<GPGQuest> quests)
    {
        missionsToDo = 0;
        Debug.LogError("quests.Count:" + quests.Count);
        for (int i = 0; i < quests.Count; i++)
        {
            GPGQuest q = quests[i];
            Debug.LogError("PlayerPrefs.HasKey" + PlayerPrefs.HasKey("QUEST_SEEN_" + q.questId));
            // Both conditions must hold before marking, so a quest first seen while still in
            // progress stays unmarked and is counted once it completes.
            if (!PlayerPrefs.HasKey("QUEST_SEEN_" + q.questId) && q.state == GPGQuestState.jst_GPG_QUEST_STATE_COMPLETED)
            {
                PlayerPrefs.SetInt("QUEST_SEEN_" + q.questId, 1);
                missionsToDo += 1;
            }
        }
        TopBarController.Instance.OnUpdateAchievements(GetAmountClaimAchievements());
    }

    /// <summary>
    /// Returns a new ordered list on each call; the order is built in getAchievementData.
    /// </summary>
    public List<AchievementData> GetAchievementData()
    {
        return getAchievementData();
    }
    
    /// <summary>
    /// Builds and sorts the whole list, with shop lookups for ties, only to count it; the count
    /// always equals achievementList.Count because every removed entry is added back.
    /// </summary>
    public int TotalAchievements()
    {
        return getAchievementData().Count;
    }
    
    /// <summary>
    /// Counts entries whose accumulated progress has reached the target of levels[0] while
    /// levels[0] is unclaimed; e.g. progress 50 against target 50 counts, 49 does not. Only the
    /// first level is checked, and an entry with no levels makes the index throw.
    /// </summary>
    public int GetAmountClaimAchievements()
    {
        long progress = 0;
        long target = 0;
        int amount = 0;
        for (int a = 0; a < achievementList.Count; a++)
        {  
            progress = achievementList[a].progress;
            target = achievementList[a].levels[0].target;
        
			if(progress >= target  && !achievementList[a].levels[0].claimed)
            {  
                amount++;
            }
        }
        return amount;
    }
    
    /// <summary>
    /// Only sends the request; the list and counts change when the server's answer reaches
    /// OnAchievementClaimed.
    /// </summary>
    public void ClaimAchievements(int _achievementId)
    {
		ExternalCommunicator.Instance.achievementService.ClaimAchievement(_achievementId);
        
    }
    
    /// <summary>
    /// The nextAchievement object goes through addAchievement, replacing any entry with its
    /// achievementId or else appending, before listeners hear the claimed id and the top bar count
    /// is refreshed.
    /// </summary>
    void OnAchievementClaimed(JSONObject _data)
    {
        JSONObject achievementData = _data["nextAchievement"];
        this.addAchievement(achievementData);

        int claimedAchievementId = (int)_data["claimedAchievementId"].n;
        
        if (OnClaimedAchievement != null) OnClaimedAchievement(claimedAchievementId);


        TopBarController.Instance.OnUpdateAchievements(GetAmountClaimAchievements());
    }

    /// <summary>
    /// Each progressList element carries a keyword and a value and is applied separately, so one
    /// message may raise several popups; the top bar is refreshed again once at the end.
    /// </summary>
    void OnProgressionRecieved(JSONObject _data)
    {
        // achievementList
        JSONObject progressListData = _data["progressList"];
        foreach (JSONObject progressData in progressListData.list)
        {
            string keyword = progressData["keyword"].str;
            int value = (int)progressData["value"].n;
            this.addProgression(keyword, value);
        }

        TopBarController.Instance.OnUpdateAchievements(GetAmountClaimAchievements());
    }
    
    public void addProgression(string keyword, long value)
    {
        this.addProgressionToAchievement(keyword, value);
    }
    
    /// <summary>
    /// Seeds or replaces entries from the server list; on the facebook build platform the entry
    /// with keyword fbConnect is left out. The result of checkLevelMessageShown is ignored here,
    /// unlike in checkIfAchievementsCompleted where true raises a popup.
    /// </summary>
    public void loadAchievementData(List<JSONObject> achievements)
    {
		foreach (JSONObject achievement in achievements)
		{
			bool add = false;
			if(YConfig.Instance.Config.buildPlatform == "facebook")
			{
				if (!(achievement["keyword"].str == "fbConnect"))
				{
					add = true;
				}
			}else{
				add = true;
			}
            if (add)
            {
                AchievementData data = this.addAchievement(achievement);
                data.checkLevelMessageShown();
            }
		}
    }
    
    /// <summary>
    /// Removes at most one existing entry with the same achievementId before appending, so a
    /// replaced entry moves to the end of achievementList; the new entry is returned for the caller
    /// to use.
    /// </summary>
    private AchievementData addAchievement(JSONObject achievement)
    {
        AchievementData data = new AchievementData(achievement);
        for (int i = 0; i < achievementList.Count; i++)
        {
            if (achievementList[i].achievementId == data.achievementId)
            {
                achievementList.Remove(achievementList[i]);
                break;
            }
        }
        achievementList.Add(data);
        
				
        return data;
    }
    

    
    /// <summary>
    /// Orders a shallow copy: unclaimed social entries, then unclaimed non-social ones by
    /// progressPercentage descending, then claimed non-social, then claimed social. Example: S1
    /// social unclaimed, S2 social claimed, A at 80%, B at 30%, C claimed gives S1, A, B, C, S2.
    /// The copy holds the same objects, so SetProgressPercentage updates the stored entries.
    /// </summary>
    private List<AchievementData> getAchievementData()
    {
		List<AchievementData> newList = new List<AchievementData>();
		List<AchievementData> tempList = new List<AchievementData>();
        List<AchievementData> copyList = new List<AchievementData>();
 
        copyList = new List<AchievementData>(this.achievementList);
        for (int i = 0; i < copyList.Count; i++)
        {
            copyList[i].SetProgressPercentage();
        }
		for (int i = 0; i < copyList.Count; i++)
		{
			if (copyList[i].type == "social")
						newList.Add(copyList[i]);
		}
        copyList.RemoveAll(delegate(AchievementData item)
        {
            return item.type == "social";
        });
        for (int i = 0; i < copyList.Count; i++)
        {
			if (copyList[i].levels[0].claimed)
                tempList.Add(copyList[i]);
        }
		copyList.RemoveAll(delegate(AchievementData item)
        {
            bool trueFalse = true;
			return item.levels[0].claimed == trueFalse;
        });
		// On equal percentage, an entry with a reward item of known appearanceType (neither empty
		// nor UNKNOWN) sorts first; if both or neither have one, rank is 0. List.Sort is not
		// stable, so such ties may come out in any order.
		copyList.Sort(delegate(AchievementData a, AchievementData b) {
            int compare = b.progressPercentage.CompareTo(a.progressPercentage);
            if (b.progressPercentage == a.progressPercentage)
            {
                int rank = 0;
                List<ItemData> Items = ShopController.Instance.GetItems(b.GetItemRewards());
                for (int i = 0; i < Items.Count; i++)
                {
                    ItemData item = Items[i];
                    if (item.appearanceType != "UNKNOWN" && item.appearanceType != "")
                    {
                        rank += 1;
                        break;
                    }
                }

                Items = ShopController.Instance.GetItems(a.GetItemRewards());
                for (int i = 0; i < Items.Count; i++)
                {
                    ItemData item = Items[i];
                    if (item.appearanceType != "UNKNOWN" && item.appearanceType != "")
                    {
                        rank -= 1;
                        break;
                    }
                }
                return rank;
            }
            return compare;
        });
        
        // Claimed non-social entries follow the sorted ones in their list order.
        for (int a = 0; a < tempList.Count; a++)
        {
            copyList.Insert(copyList.Count, tempList[a]);
        }
		
		// Each unclaimed social entry is inserted at the front, so several of them end up in
		// reverse list order; claimed ones go at the end.
		for (int i = 0; i < newList.Count; i++)
		{
			if(newList[i].levels[0].claimed)
			{
				copyList.Insert(copyList.Count, newList[i]);
			}else{
				copyList.Insert(0, newList[i]);
			}
		}

		return copyList;
    }
    
    
    /// <summary>
    /// Adds value to every entry with a matching keyword, since several achievements may share one;
    /// an unknown keyword changes nothing, yet the completion check still runs over all entries.
    /// </summary>
    private void addProgressionToAchievement(string keyword, long value)
    {   
        if (Debug.isDebugBuild)
        {
            Debug.Log("<color=yellow>## ADD ACHIEVEMENT PROGRESSION:" + keyword + " value:" + value + " </color>");
        }
        for (int i = 0; i < achievementList.Count; i++)
        {
            if (achievementList[i].keyword == keyword)
            {
                achievementList[i].progress += value;
            }

        }
        checkIfAchievementsCompleted();
    }
    
    /// <summary>
    /// Every entry for which checkLevelMessageShown returns true requests the achievements hint and
    /// raises a popup, so the hint is requested once per such entry.
    /// </summary>
    private void checkIfAchievementsCompleted()
    {
        for (int i = 0; i < achievementList.Count; i++)
        {
            if (achievementList[i].checkLevelMessageShown())
            {
                HintsController.Instance.ShowHint("HintAchievements");
                showMessage(achievementList[i]);
            }
        }
    }

    
    
    private void showMessage(AchievementData data) {
        if (OnShowPopup != null) OnShowPopup(data);
        TopBarController.Instance.OnUpdateAchievements(GetAmountClaimAchievements());
	}
    
    /// <summary>
    /// HasInstance keeps Instance from being touched when the communicator is already gone during
    /// teardown.
    /// </summary>
    private void OnDestroy()
    {
        if (ExternalCommunicator.HasInstance())
        {
            ExternalCommunicator.Instance.achievementService.OnAchievementProgressionRecieved -= this.OnProgressionRecieved;
            ExternalCommunicator.Instance.achievementService.OnAchievementClaimed -= this.OnAchievementClaimed;
        }
    }
}
