/*
 * Runs the leaderboard popup. On start it subscribes to LeaderboardController's events, then
 * either requests fresh server data or reuses the data it already holds. Once data is processed,
 * it builds the side bar and opens a category. Opening a category fills the bottom bar and opens
 * the category's first type. Opening a type updates the top bar and the main content and keeps the
 * friends filter. Close removes the subscriptions that CustomStart added.
 */
using System.Collections.Generic;
using UnityEngine;

using com.norvira.gop_tt.client.worldnav.controller;

public class LeaderboardComponent : PopupBase
{
    public LbSideBarComponent SideBarComponent;
    public LbBottomBarComponent BottomBarComponent;
    public LbMainContentComponent MainContentComponent;
    public LbTopBarComponent TopBarComponent;

    private int mSelectedCatId;
    private int mSelectedTypeId;
    private List<GameObject> mPlayerInfoObjectList = new List<GameObject>();
    private LeaderboardData mLbData = new LeaderboardData();
    private bool mFriendsListOpen = false;
    /// <summary>
    /// Unix seconds of the last server request; 0 means no request has been made yet.
    /// </summary>
    private double lastCheckTime = 0;
    private LoadingIndicator mLoadingIndicator;

    void Awake()
    {
        mLoadingIndicator = GetComponent<LoadingIndicator>();
    }

    public override void CustomStart(object _object=null)
    {
        // Handlers are added on every start and removed in Close, so each start needs a matching
        // close or the handlers pile up.
        Singleton<LeaderboardController>.Instance.OnOpenCategory       += this.openCategory;
        Singleton<LeaderboardController>.Instance.OnOpenType           += this.openType;
        Singleton<LeaderboardController>.Instance.OnToggleFriendsList += this.toggleFriendsList;
        Singleton<LeaderboardController>.Instance.OnDataProcessed      += this.leaderboardDataProcessed;

        mFriendsListOpen = false;
        Singleton<LeaderboardController>.Instance.Init();

        // Limit the leaderboard refresh call
        if (lastCheckTime == 0 
            || Singleton<TimeManager>.Instance.getUnixTimeSeconds() - lastCheckTime > 60 
            || Singleton<LeaderboardController>.Instance.ResetTimerNow)
        {
            // A request goes out if none was made yet, if more than 60 seconds have passed, or if
            // the controller asked for a reset; e.g. with the last request at 1000, a start at
            // 1045 reuses the data while a start at 1061 fetches again.
            Singleton<LeaderboardController>.Instance.ResetTimerNow = false;
            lastCheckTime = Singleton<TimeManager>.Instance.getUnixTimeSeconds();
            int callId = Singleton<LeaderboardController>.Instance.GetServerData();
            // The call id ties this loading state to the reply, and leaderboardDataProcessed
            // finishes it.
            mLoadingIndicator.StartLoading(callId);
        }
        else
        {
            // Reuses mLbData from an earlier reply; an instance's first start always takes the
            // request branch because lastCheckTime begins at 0.
            openLeaderboard();
        }
    }

    void leaderboardDataProcessed(int _callId)
    {
        // The side bar is rebuilt only when new data arrives.
        mLbData = Singleton<LeaderboardController>.Instance.LbData;

        SideBarComponent.InitSideBar(mLbData.categoryList);
        mLoadingIndicator.FinishLoading(_callId);
        openLeaderboard();
    }

    /// <summary>
    /// The bottom bar shows the selected area's types, and the selected area's first type is
    /// opened.
    /// </summary>
    void openCategory(int _catId)
    {
        // Set before openType, which looks up the type inside this category.
        mSelectedCatId = _catId;
        SideBarComponent.SetActiveButton(_catId);
        BottomBarComponent.InitBottomBar(Singleton<LeaderboardController>.Instance.GetTypeList(_catId));
        foreach (LbCatData catData in mLbData.categoryList)
        {
            if (catData.areaId == _catId && catData.typeList.Count > 0)
            {
                openType(catData.typeList[0].typeId);
                return;
            }
        }
        // If no area matches, or the area has no types, the first category's first type opens
        // while mSelectedCatId keeps _catId.
        openType(mLbData.categoryList[0].typeList[0].typeId);
    }

    void openLeaderboard()
    {
        // Opens the area the player is navigating if the leaderboard has it, and the first
        // category otherwise; categoryList must not be empty.
        if (Singleton<PlayerNavigationController>.Instance.selectedArea != null)
        {
            foreach (LbCatData catData in mLbData.categoryList)
            {
                if (catData.areaId == Singleton<PlayerNavigationController>.Instance.selectedArea.areaId)
                {
                    openCategory(catData.areaId);
                    return;
                }
            }
            
            openCategory(mLbData.categoryList[0].areaId);
        }
        else
            openCategory(mLbData.categoryList[0].areaId);
    }

    void openType(int _typeId)
    {
        mSelectedTypeId = _typeId;
        BottomBarComponent.SetActiveButton(_typeId);
        LbTypeData type = Singleton<LeaderboardController>.Instance.GetTypeData(mSelectedCatId, mSelectedTypeId);
        TopBarComponent.InitTopBar(type);
        openBoard(type);
    }

    void toggleFriendsList()
    {
        mFriendsListOpen = !mFriendsListOpen;
        MainContentComponent.ShowFriendsOnly(mFriendsListOpen);
    }

    void openBoard(LbTypeData _typeData)
    {
        MainContentComponent.InitMainContent(_typeData);
        // Reapplied so the friends filter survives switching types.
        MainContentComponent.ShowFriendsOnly(mFriendsListOpen);
    }

    public void HideLeaderboard()
    {
        Close(true, false);
    }

    public override void Close(bool _checkForNextPopup = false, bool _forceClosed = false)
    {
        if (Singleton<LeaderboardController>.HasInstance())
        {
            Singleton<LeaderboardController>.Instance.OnOpenCategory -= this.openCategory;
            Singleton<LeaderboardController>.Instance.OnOpenType -= this.openType;
            Singleton<LeaderboardController>.Instance.OnToggleFriendsList -= this.toggleFriendsList;
            Singleton<LeaderboardController>.Instance.OnDataProcessed -= this.leaderboardDataProcessed;
        }
        
        // Always passes true and false to the base, whatever values the caller gave.
        base.Close(true, false);
    }
}
