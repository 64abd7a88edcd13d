/*
 * Builds and refreshes the main leaderboard list for one leaderboard type. InitMainContent and
 * ShowFriendsOnly both start with reset(). That call parks every pooled row under InactiveHolder
 * and hides the headers and the own-rank bar. They then store the list to show and raise mInit.
 * The next Update pass does the work once: it takes a row per player from the normal or big-win
 * pool, fills the own-rank bar, picks a header and lays out the grid. A time-up event from the
 * leaderboard controller swaps the list for the time-up panel when it concerns the type shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class LbMainContentComponent : MonoBehaviour {
    /// <summary>
    /// Leaderboard type key that selects the three-strikes header and turns off currency formatting
    /// of scores, both in normal rows and in the own-rank bar.
    /// </summary>
    public static string WEEKLY_CHALLENGE = "weekly_challenge";
    public GameObject ParentTimeUp;
    public GameObject ParentList;
    public UIGrid Grid;
    public UIScrollView ScrollView;
    public GameObject PlayerInfo;
    public GameObject PlayerInfoBW;
    public GameObject InactiveHolder;
    public GameObject HolderHeaderNormal;
    public GameObject HolderHeaderBigWin;
    public GameObject HolderHeaderThreeStrikes;
    public GameObject ScrollBar;
    public LbPlayerInfo OwnRankInfo;
    public LbPlayerInfoBW OwnRankInfoBW;

    /// <summary>
    /// Current type; InitMainContent must run before ShowFriendsOnly, Update or a time-up event,
    /// because all of them read it.
    /// </summary>
    private LbTypeData mTypeData;
    private List<LbPlayerData> mPlayerData = new List<LbPlayerData>();
    private List<LbBigWinData> mBigWinData = new List<LbBigWinData>();

    /// <summary>
    /// Set by the two public entry points and cleared by the first Update that sees it, so rows are
    /// built once per request, one frame later.
    /// </summary>
    private bool mInit = false;
    /// <summary>
    /// True when the current type has at least one big-win prize entry; it selects the row pool,
    /// the row prefab and the own-rank bar variant.
    /// </summary>
    private bool mIsBigWin = false;
    /// <summary>
    /// Records whether setOwnRank ran during the build; when it is still false afterwards, a
    /// placeholder own-rank entry is used.
    /// </summary>
    private bool mSetOwnRank = false;
    private bool mIsPointLeaderboard;

    /// <summary>
    /// Row pools, one per layout; rows are never destroyed here, only deactivated by reset() and
    /// reused by getPlayerInfo and getPlayerInfoBW.
    /// </summary>
    private List<GameObject> mPlayerInfos = new List<GameObject>();
    private List<GameObject> mPlayerInfosBW = new List<GameObject>();

    private void Start() {
        // Removed again in OnDestroy.
        Singleton<LeaderboardController>.Instance.OnTimeUp += showTimeUpScreen;
        Vector3 trigger = Vector3.zero;
        trigger.y = ((int)ScrollView.GetComponent<UIPanel>().GetViewSize().y + ScrollView.GetComponent<UIPanel>().topAnchor.absolute) / 2;
    }

    private void Update() {
        if (mInit) {
            mInit = false;
            foreach (LbPlayerData player in mPlayerData) {
                // A player matching the local user id also fills the separate own-rank bar,
                // besides getting its own highlighted row in the list.
                bool self = player.userId == (int)Singleton<UserGameInfo>.Instance.userId;

                if (self) {
                    setOwnRank(player);
                }

                if (!mIsBigWin) {
                    GameObject playerInfo = getPlayerInfo();
                    // Odd ranks get the striped background: rank 3 gives 3 % 2 = 1, so true, and
                    // rank 4 gives false. Weekly-challenge scores are passed as unformatted.
                    playerInfo.GetComponent<LbPlayerInfo>().SetupInfo(player, self, (player.rank % 2 == 0) ? false : true, mTypeData.leaderboardType != WEEKLY_CHALLENGE);
                    playerInfo.GetComponent<LbPlayerInfo>().SetScrollView(ScrollView);
                } else {
                    GameObject playerInfo = getPlayerInfoBW();
                    // The prize is looked up by the row's rank; ranks without a prize entry pass
                    // null.
                    playerInfo.GetComponent<LbPlayerInfoBW>().SetupInfo(player, getBigWinData(player.rank), self, (player.rank % 2 == 0) ? false : true);
                    playerInfo.GetComponent<LbPlayerInfoBW>().SetScrollView(ScrollView);
                }
            }

            // Weekly challenge is checked first, so it gets the three-strikes header even when it
            // also has prizes.
            if (mTypeData.leaderboardType == WEEKLY_CHALLENGE) {
                NGUITools.SetActive(HolderHeaderThreeStrikes, true);
            } else if (mIsBigWin) {
                NGUITools.SetActive(HolderHeaderBigWin, true);
            } else {
                NGUITools.SetActive(HolderHeaderNormal, true);
            }

            // When the local user is not in the list, a placeholder with rank 0 and score 0 goes
            // to setOwnRank, which then hides the own-rank bar again because the score is zero.
            if (!mSetOwnRank) {
                LbPlayerData playerData = new LbPlayerData();
                playerData.userId = (int)Singleton<UserGameInfo>.Instance.userId;
                playerData.name = Singleton<UserGameInfo>.Instance.nickname;
                playerData.rank = 0;
                playerData.score = 0;
                setOwnRank(playerData);
            }

            // Layout runs after all rows are active and parented to the grid; the scroll view is
            // then reset for the new content.
            Grid.Reposition();
            ScrollView.ResetPosition();
        }
    }

    /// <summary>
    /// reset() runs first so that mIsBigWin and mSetOwnRank start false. The player list is stored
    /// as a reference to the type's list, and the rows appear on the next Update.
    /// </summary>
    public void InitMainContent(LbTypeData _typeData) {
        reset();

        mTypeData = _typeData;
        mPlayerData = mTypeData.playerList;

        // The board stays open while its reset time is still ahead: with resetTime 1000 and now
        // 900 the difference is 100 > 0, so the list shows. From now 1000 onward the time-up panel
        // shows instead.
        if ((mTypeData.resetTime - Singleton<TimeManager>.Instance.getUnixTimeSeconds() > 0)) {
            NGUITools.SetActive(ParentTimeUp, false);
            NGUITools.SetActive(ScrollBar, true);
            NGUITools.SetActive(ParentList, true);
        } else {
            NGUITools.SetActive(ParentTimeUp, true);
            NGUITools.SetActive(ScrollBar, false);
            NGUITools.SetActive(ParentList, false);
        }

        mBigWinData = mTypeData.bigWinList;
        // An empty prize list leaves mIsBigWin false as reset() set it, giving the normal layout.
        if (mBigWinData.Count != 0) {
            mIsBigWin = true;
        }

        mInit = true;
    }

    /// <summary>
    /// Keeps the current type data but swaps the list; mIsBigWin is cleared by reset() and set
    /// again from the stored prize list, so a big-win board keeps its layout.
    /// </summary>
    public void ShowFriendsOnly(bool _toggle) {
        reset();
        mIsBigWin = mBigWinData.Count != 0;

        if (_toggle) {
            mPlayerData = mTypeData.friendList;
        } else {
            mPlayerData = mTypeData.playerList;
        }

        mInit = true;
    }

    /// <summary>
    /// Returns the first inactive pooled row, moved back under the grid and activated. If none is
    /// free, it instantiates a new PlayerInfo child of the grid and adds it to the pool.
    /// </summary>
    private GameObject getPlayerInfo() {
        foreach (GameObject player in mPlayerInfos) {
            if (!NGUITools.GetActive(player)) {
                player.transform.parent = Grid.transform;
                NGUITools.SetActive(player, true);
                return player;
            }
        }

        GameObject playerInfo = NGUITools.AddChild(Grid.gameObject, PlayerInfo);
        mPlayerInfos.Add(playerInfo);
        return playerInfo;
    }

    /// <summary>
    /// Same pooling as getPlayerInfo, over the big-win pool and the big-win prefab.
    /// </summary>
    private GameObject getPlayerInfoBW() {
        foreach (GameObject player in mPlayerInfosBW) {
            if (!NGUITools.GetActive(player)) {
                player.transform.parent = Grid.transform;
                NGUITools.SetActive(player, true);
                return player;
            }
        }

        GameObject playerInfo = NGUITools.AddChild(Grid.gameObject, PlayerInfoBW);
        mPlayerInfosBW.Add(playerInfo);
        return playerInfo;
    }

    /// <summary>
    /// Linear search of the prize list by place; returns null when no entry has that place, for
    /// example a rank beyond the last prize entry.
    /// </summary>
    private LbBigWinData getBigWinData(int _place) {
        foreach (LbBigWinData data in mBigWinData) {
            if (_place == data.place) {
                return data;
            }
        }

        return null;
    }

    /// <summary>
    /// Shows or hides both own-rank bar variants together.
    /// </summary>
    private void toggleOwnScore(bool _toggle) {
        NGUITools.SetActive(OwnRankInfoBW.gameObject, _toggle);
        NGUITools.SetActive(OwnRankInfo.gameObject, _toggle);
    }

    /// <summary>
    /// Acts only on time-up events for the type currently shown; events for other types are
    /// ignored.
    /// </summary>
    private void showTimeUpScreen(int _typeId) {
        if (_typeId == mTypeData.typeId) {
            NGUITools.SetActive(ParentTimeUp, true);
            NGUITools.SetActive(ScrollBar, false);
            NGUITools.SetActive(ParentList, false);
        }
    }

    /// <summary>
    /// Shows the own-rank bar variant that matches the current layout and fills it. A score of 0
    /// hides both variants again, so a user without a score gets no own-rank bar.
    /// </summary>
    private void setOwnRank(LbPlayerData _ownPlayerData) {
        mSetOwnRank = true;

        if (mIsBigWin) {
            NGUITools.SetActive(OwnRankInfoBW.gameObject, true);
            OwnRankInfoBW.SetupInfo(_ownPlayerData, getBigWinData(_ownPlayerData.rank), true);
        } else {
            NGUITools.SetActive(OwnRankInfo.gameObject, true);
            OwnRankInfo.SetupInfo(_ownPlayerData, true, false, mTypeData.leaderboardType != WEEKLY_CHALLENGE);
        }

        if (_ownPlayerData.score == 0) {
            toggleOwnScore(false);
        }
    }

    /// <summary>
    /// Returns the view to an empty state: flags cleared, every pooled row reparented to
    /// InactiveHolder and deactivated, both own-rank bars and all three headers hidden. mTypeData
    /// and the stored lists are left as they are.
    /// </summary>
    private void reset() {
        mIsBigWin = false;
        mSetOwnRank = false;

        toggleOwnScore(false);

        // Reset players
        foreach (GameObject player in mPlayerInfos) {
            player.transform.parent = InactiveHolder.transform;
            NGUITools.SetActive(player, false);
        }

        foreach (GameObject player in mPlayerInfosBW) {
            player.transform.parent = InactiveHolder.transform;
            NGUITools.SetActive(player, false);
        }

        NGUITools.SetActive(OwnRankInfo.gameObject, false);
        NGUITools.SetActive(OwnRankInfoBW.gameObject, false);

        // Reset nav bar
        NGUITools.SetActive(HolderHeaderNormal, false);
        NGUITools.SetActive(HolderHeaderBigWin, false);
        NGUITools.SetActive(HolderHeaderThreeStrikes, false);
    }

    void OnDestroy () {
        // The controller is only reached through Instance when an instance exists.
        if (Singleton<LeaderboardController>.HasInstance()) {
            Singleton<LeaderboardController>.Instance.OnTimeUp -= showTimeUpScreen;
        }
    }
}
