/*
 * Keeps each running poker table as a PokerController in pokerGames, keyed by a view id that also
 * sets where the shared session camera looks. StartPokerGame creates a controller on a new
 * GameObject, gives it the lowest free view id, wires its events back into this class and
 * activates its view. DestroyGame tears down positions, events, session and objects, removes the
 * entry and, if that view was active, moves focus to a remaining one. RestartGames, run whenever
 * ApplicationManager reports a resume, records each restartable game's id and location uid,
 * destroys every game and starts those again silently. Awake must find the camera and load the UI
 * prefab before any game starts.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Sfs2X.Util;
using Sfs2X.Entities.Variables;
using com.norvira.gop_tt.client.poker;

/// <summary>
/// This class is derived from Singleton pattern. It controlls all the running games the player has. It instantiate the game objects.
/// </summary>
public class PokerGamesController : Singleton<PokerGamesController>
{
    public const int ROOM_HEIGHT_OFFSET = 1980;
    /// <summary>
    /// Multiplied by (viewId - 1) in ActivateView to place the session camera: view 1 sits at y 0
    /// and view 3 at y -30.
    /// </summary>
    public const int ROOM_HEIGHT_OFFSET_ROOT = -15;

    /// <summary>
    /// Each of these actions that this class raises is invoked only after a null check, so one with
    /// no subscriber is skipped without error.
    /// </summary>
    public Action<int> OnGameSessionEnded;
    public Action OnAllGameSessionsEnded;
    public Action<string, string> OnConnectionSmartfoxLost;
    public Action<string, string> OnConnectionSmartfoxResumed;
    public Action<string, string, int> OnPublicNotificationReceived;
    public Action OnPokerStarted;
    public Action<int> OnResponseTime;
    public Action<com.norvira.gop_tt.communications.smartfox.services.BaseClientServerServiceComponent> OnConnectionFailed;
    public Action<int, bool> OnGameActivated;
    public Action<int> OnGameRemoved;

    /// <summary>
    /// Set together with nextUidToJoin and nextGameIdToSkip by setSwitch.
    /// </summary>
    public com.norvira.gop_tt.client.worldnav.model.Location nextLocationToJoin;
    /// <summary>
    /// Live tables keyed by view id; a game started with _noView is not stored here.
    /// </summary>
    public Dictionary<int, PokerController> pokerGames = new Dictionary<int, PokerController>();
    public string nextRoomToJoin = string.Empty;
    public string nextUidToJoin = string.Empty;
    public string nextGameIdToSkip = string.Empty;

    public bool skipPokerPopupFlow = false;

    /// <summary>
    /// Set true when a game starts and recomputed from pokerGames after all sessions end.
    /// </summary>
    public bool playingPoker = false;

    private PokerGamesController() //private constructor to avoid the default public constructor injection.
    {

    }

    
    public void PublicNotificationReceived(string msg, string gameId, int viewId)
    {
        if (OnPublicNotificationReceived != null)
            OnPublicNotificationReceived(msg, gameId, viewId);
    }

    /// <summary>
    /// The camera on layer 12, found in Awake; its cached local position is edited and written back
    /// whenever the view changes.
    /// </summary>
    Camera mPokerSessionCam;
    Vector3 mPokerSessionCamPosition;
    int mActivatedViewId;
    /// <summary>
    /// Instance id of the active view's own transform, recorded only when ActivateView focuses a
    /// room.
    /// </summary>
    int mActivatedViewInstanceId;

    Transform mPokerUI;

    public int timeWaiting = 0;
    /// <summary>
    /// serverTime of the last setSwitch; 0 means no switch has happened yet, which canSwitch treats
    /// as allowed.
    /// </summary>
    public double lastSwitch = 0.0f;

    void Start()
    {
        // Start runs after Awake, so the camera and UI prefab are ready before a resume can
        // restart games.
        Singleton<ApplicationManager>.Instance.OnApplicationResumedAfterSecondsAction += OnApplicationResumed;
    }

    void Update()
    {
    }

    public int GetCurrentGamesCount()
    {
        return pokerGames.Count;
    }

    void Awake()
    {
        // ActivateView moves this camera and Init receives mPokerUI, so both must be set here
        // before any StartPokerGame.
        mPokerSessionCam = NGUITools.FindCameraForLayer(12);//find the poker session cam
        mPokerSessionCamPosition = mPokerSessionCam.transform.localPosition;
        PreLoadPokerUI();
    }

    public void PreLoadPokerUI()
    {
        // Loads the prefab once and keeps its transform. The prefab must exist at this Resources
        // path, because Resources.Load returns null otherwise.
        mPokerUI = Resources.Load<GameObject>("pokerroom/gui/Poker UI").transform;
    }

    public void OnApplicationResumed(double time)
    {
        // The resumed-time argument is not used; every resume restarts all games.
        RestartGames();
    }

    public void RestartGame(int viewId, string gameId, string uid, long buyIn)
    {
        // Passing false to DestroyGame keeps another view from being activated in between, so the
        // restarted game regains focus only if it was active. It takes the lowest free view id,
        // which may differ from the old one: with views 1 and 3 open, restarting 3 puts it in slot
        // 2.
        bool focusOnRoom = viewId == GetActiveViewId();
        DestroyGame(viewId, false); //destroy game and stop session
        StartPokerGame(gameId, uid, false, 0, 1, buyIn, false, true, true, focusOnRoom);
    }

    public void RestartGames()
    {
        if (pokerGames.Count == 0) return;

        List<JSONObject> userRoomData = new List<JSONObject>();
        foreach (KeyValuePair<int, PokerController> currentGame in pokerGames)
        {
            // PreRestart runs on every controller, including those skipped below.
            currentGame.Value.PreRestart();

            // Games with no game id or with an ended tournament are dropped and not restarted.
            if (currentGame.Value.gameId == string.Empty)
                continue;

            if (currentGame.Value.isTournyEnded)
            {
                continue;
            }

            JSONObject roomData = new JSONObject();
            // Convert.ToInt32 throws FormatException if gameId is not an integer string;
            // StartPokerGames later turns this number back into a string.
            roomData.AddField("game_id", Convert.ToInt32(currentGame.Value.gameId));
            roomData.AddField("location_uid", currentGame.Value.location.uid);
            userRoomData.Add(roomData);
        }

        // The ids are gathered before this call because DestroyGames removes every controller.
        DestroyGames(); //destroy all games and stop sessions

        // If no game qualified for restart, the all-ended path runs instead.
        if (userRoomData.Count <= 0)
            triggerAllSessionsended();
        else
            StartPokerGames(userRoomData, true, true);
    }


    /// <summary>
    /// True if any open table is at a THREE_STRIKE_CHALLENGE_SALOON location.
    /// </summary>
    public bool IsHeadUpChallenge()
    {
        foreach(KeyValuePair<int, PokerController> currentGame in pokerGames)
        {
            if (currentGame.Value.location.type == com.norvira.gop_tt.client.worldnav.model.Location.LocationType.THREE_STRIKE_CHALLENGE_SALOON)
                return true;
        }
        return false;
    }


    public List<int> GetActiveViews()
    {
        List<int> games = new List<int>();
        foreach (KeyValuePair<int, PokerController> currentGame in pokerGames)
        {
            games.Add(currentGame.Key);
        }
        return games;
    }

    /// <summary>
    /// Returns one above the highest key, or 1 when none are open: keys {1, 4} give 5. Unlike
    /// getGameId, it does not reuse gaps.
    /// </summary>
    public int GetNewViewId()
    {
        int highest = 0;
        foreach (KeyValuePair<int, PokerController> currentGame in pokerGames)
        {
            if (currentGame.Key > highest)
                highest = currentGame.Key;
        }
        highest++;
        return highest;
    }

    public void ActivateView(int _id, bool _focusOnRoom = true)
    {

        if (pokerGames.ContainsKey(_id))
        {

            // Only a focused activation moves the camera and changes the active ids.
            // OnGameActivated fires either way, and an unknown id does nothing at all.
            if (_focusOnRoom)
            {
                mPokerSessionCamPosition.y = ((_id - 1) * ROOM_HEIGHT_OFFSET_ROOT);
                mPokerSessionCam.transform.localPosition = mPokerSessionCamPosition;
                mActivatedViewId = _id;
                mActivatedViewInstanceId = pokerGames[_id].view.transform.GetInstanceID();
            }

            if (OnGameActivated != null)
                OnGameActivated(_id, _focusOnRoom);
        }

       
    }

    public int GetViewIdFromInstanceId(int instanceId)
    {
        foreach(KeyValuePair<int, PokerController> currentGame in pokerGames)
        {
            // Compares against the root transform's instance id. A miss logs an error and returns
            // 0, an id that getGameId does not hand out while at least one table is allowed.
            if (currentGame.Value.view.transform.root.GetInstanceID() == instanceId)
            {
                return currentGame.Key;
            }
        }
         Debug.LogError("GetViewIdFromInstanceId NO VIEW ID FOUND FOR INSTANCE ID:" + instanceId);
        return 0;
    }

    public int GetTotalActiveSaloonsById(int _saloonId)
    {
        int instances = 0;
        // Counts the tables whose saloonId matches, so two open tables of the same saloon give 2.
        foreach (KeyValuePair<int, PokerController> currentGame in Singleton<PokerGamesController>.Instance.pokerGames)
        {
            if (_saloonId == currentGame.Value.saloonId)
            {
                instances++;
            }
        }
        return instances;
    }

    public int GetActiveViewInstanceId()
    {
        return mActivatedViewInstanceId;
    }

    public int GetActiveViewId()
    {
        return mActivatedViewId;
    }

    /// <summary>
    /// Allows a switch if none has happened, or if more than 30000 serverTime units have passed:
    /// with lastSwitch at 100000, serverTime 125000 gives false and 131000 gives true; exactly
    /// 30000 gives false.
    /// </summary>
    public bool canSwitch()
    {
        if (lastSwitch == 0.0f)
            return true;

        if (Singleton<TimeManager>.Instance.serverTime - lastSwitch > 30000)
            return true;

        return false;
    }

    /// <summary>
    /// Stamps the switch time and records the location, its uid and the game id for the next join.
    /// </summary>
    public void setSwitch(com.norvira.gop_tt.client.worldnav.model.Location location,string gameId)
    {
        lastSwitch = Singleton<TimeManager>.Instance.serverTime;
        nextUidToJoin = location.uid;
        nextLocationToJoin = location;
        nextGameIdToSkip = gameId;
    }

    public void DestroyGameAndStartNew(PokerController pokerController)
    {
        // The location is read before DestroyGame tears the controller down. The new game gets an
        // empty game id, the old privacy level and buy-in, and takes focus.
        com.norvira.gop_tt.client.worldnav.model.Location location = pokerController.location;
        DestroyGame(pokerController.viewId, true); //let our handler switch views
        StartPokerGame(string.Empty, location.uid, false, pokerController.PrivacyLevel, 1, pokerController.spinAndPlayBuyin, false, false, false, true);
    }

    public static Transform getTransform()
    {
        return Singleton<PokerGamesController>.Instance.transform;
    }

    public void DestroyGame(int _viewId, bool handleViewSwitching = true)
    {
        // A view id that is not present skips the teardown, but the switching below still runs if
        // it matches the active id.
        if (pokerGames.ContainsKey(_viewId))
        {
            Singleton<PokerPositionManager>.Instance.RemovePokerPositions(_viewId);
            Singleton<PokerEventHandler>.Instance.RemovePokerEvents(_viewId);

			if (pokerGames [_viewId].bigWinId != -1) {
				Singleton<BigWinEventController>.Instance.UpdateBigWinData (Singleton<TimeManager> .Instance.getUnixTimeSeconds());
			}

            pokerGames[_viewId].DestroySession();
            pokerGames[_viewId].view.DestroyView();
            Destroy(pokerGames[_viewId].view.gameObject);
            Destroy(pokerGames[_viewId].gameObject);
            // Removal comes before the switching loop so the destroyed id cannot be chosen again,
            // and before OnGameRemoved so listeners see the reduced count.
            pokerGames.Remove(_viewId);

            if (OnGameRemoved != null)
                OnGameRemoved(_viewId);


        }

        if (_viewId == GetActiveViewId())
        {
            //check for views to switch to

            if (handleViewSwitching)
            {

                // higher and lower end as the last keys enumerated above and below the removed id.
                // Removing 2 from {1, 3} activates 3, and removing 2 from {1, 2} activates 1. With
                // none left, both stay 0 and ActivateView(0) does nothing, so the removed id stays
                // active.
                int higher = 0;
                int lower = 0;
                foreach (KeyValuePair<int, PokerController> currentGame in pokerGames)
                {
                    if (currentGame.Key < _viewId)
                        lower = currentGame.Key;
                    else
                        higher = currentGame.Key;
                }

                if (higher == 0)
                    higher = lower;

                ActivateView(higher,true);
            }
        }
    }

	public void DestroyGames()
    {
		Singleton<TopBarController>.Instance.ResetBigwinLeaderboardCache();
		// Keys are copied first because DestroyGame removes entries, and changing a Dictionary
		// while enumerating it throws InvalidOperationException.
		List<int> games = new List<int>();

        foreach (KeyValuePair<int, PokerController> currentGame in pokerGames)
        {
            games.Add(currentGame.Key);
        }

        for (int i = 0; i < games.Count; i++)
        {
            DestroyGame(games[i],true);
        }
    }

    public void StopGames()
    {

    }

    public void StartPokerGames(List<JSONObject> userRoomData, bool retryAttempt, bool silentRestart)
    {
        // Each game starts with focusRoom at its default of true, so the last one in the list ends
        // up as the active view.
        for(int i = 0; i < userRoomData.Count; i++)
        {
            JSONObject ud = userRoomData[i];
            // game_id is read as a number and turned back into a string for StartPokerGame.
            string gameId = ud["game_id"].n.ToString();
            string uid = ud["location_uid"].str;

            StartPokerGame(gameId, uid, false, 0, 1, 0, false, retryAttempt,silentRestart);
        }
               

    }

    /// <summary>
    /// Returns the lowest free slot from 1 to _maxTables: with 4 tables and keys {1, 2, 4} it
    /// returns 3. When every slot is taken, it logs an error and returns _maxTables, so
    /// StartPokerGame's assignment replaces the controller stored there; with _maxTables of 0 or
    /// less it returns 0.
    /// </summary>
    int getGameId(int _maxTables)
    {
        int index = 0;
        for (int i = 0; i < _maxTables; i++)
        {
            index = i + 1;
            if (!pokerGames.ContainsKey(index))
            {
                return index;
            }
        }
        Debug.LogError("No free table slot found! This should not happen!");
        return index;
    }

    public void StartPokerGame(string gameId, string uid, bool isPlayNow, int _privacyLevel, int _multiTableId = 1, long _spinAndPlayBuyin = 0, bool _noView = false, bool _retryAttempt = false, bool _silentRestart = false,bool focusRoom = true)
    {
        com.norvira.gop_tt.client.worldnav.model.Location location = Singleton<com.norvira.gop_tt.client.worldnav.controller.PlayerNavigationController>.Instance.GetLocationByUid(uid);
        PokerController pokerController = null;

        //this speeds up state changed and first time initiating the room
        //it is used to show which game to select from friends or speed up another game
        com.norvira.gop_tt.client.worldnav.controller.PlayerNavigationController.selectedLocation = location;

        GameObject controllerHolder = new GameObject("Poker Controller");
        pokerController = controllerHolder.AddComponent<PokerController>(); 
        int _viewId = 1;
        // With _noView, the controller is not stored in pokerGames and keeps view id 1, so the
        // later ActivateView acts on whichever game holds slot 1, if any.
        if (!_noView)
        {
            _viewId = getGameId(Singleton<UserGameInfo>.Instance.MaxTablesForMultitable);
            pokerGames[_viewId] = pokerController;
        }
        // Handlers are attached before Init, so any of these events raised during Init reach this
        // class.
        pokerController.OnPokerSessionStopped += OnPokerSessionStopped;
        pokerController.OnPlayAgain += DestroyGameAndStartNew;
        pokerController.OnConnectionLost += OnConnectionLost;
        pokerController.OnResponseTime += OnResponseTimeEvent;
        pokerController.OnRestartPokerGame += RestartGame;
        pokerController.Init(gameId, location, _retryAttempt, _silentRestart, isPlayNow, _privacyLevel, _viewId, _spinAndPlayBuyin, _noView, mPokerUI);
        //when the new session arrives we choose that as the one to view on
        playingPoker = true;
        if (OnPokerStarted != null)
            OnPokerStarted();

        ActivateView(_viewId,focusRoom);

        // The table count drops to 1 during the first-time poker flow, which keeps the switch
        // buttons from being shown.
        int screens = Singleton<UserGameInfo>.Instance.MaxTablesForMultitable;
        if (Singleton<HintsController>.Instance.FirstTimePoker)
            screens = 1;

        // Switch buttons are set up only when this game took slot 1 with a view.
        if (_viewId == 1 && !_noView)
        {
            // The area id is taken from the location being joined.
            int areaId = location.pokerTemplate.areaId;
            if (screens > 1 && location.pokerTemplate.maxTablesForMultitable > 0)
            {
                //exclude locations by areaId
                if (areaId != 0)
                {
                    Singleton<TopBarController>.Instance.TopBarComponent.ShowTableSwitchButtons(true, screens);
                }
                else
                {
                    // Caps the buttons at the smaller of the two limits: screens 4 with a template
                    // max of 2 gives 2, while a nonzero areaId would show all 4.
                    int maxTablesForMultitable = location.pokerTemplate.maxTablesForMultitable >= screens ? screens : location.pokerTemplate.maxTablesForMultitable;
                    Singleton<TopBarController>.Instance.TopBarComponent.ShowTableSwitchButtons(true, maxTablesForMultitable);
                }
            }
        }
    }

    private void OnPokerSessionStopped(string gameId, int viewId)
    {

        // The analytics event is sent before the flag is cleared, so later stops skip it.
        if (Singleton<HintsController>.Instance.FirstTimePoker)
        {
            Singleton<HintsController>.Instance.SendSFAnalyticEvent("starterFlow_leavePoker");
            Singleton<HintsController>.Instance.FirstTimePoker = false;
        }

        DestroyGame(viewId);
        //if there's no pokerGames left, we initialize lobby
        if (pokerGames.Count == 0)
            triggerAllSessionsended();

        // Unloads assets left unreferenced after the teardown.
        Resources.UnloadUnusedAssets();
    }






    /// <summary>
    /// Acts only when OnAllGameSessionsEnded has a listener; without one, the buttons, the camera
    /// and playingPoker are left as they were. Camera y 0 is the view 1 position.
    /// </summary>
    private void triggerAllSessionsended()
    {
        if (OnAllGameSessionsEnded != null)
        {
            Singleton<TopBarController>.Instance.TopBarComponent.ShowTableSwitchButtons(false, 1);
            mPokerSessionCamPosition.y = 0f;
            mPokerSessionCam.transform.localPosition = mPokerSessionCamPosition;
            OnAllGameSessionsEnded();

            // A game queued to follow (a switch) may have started in the handlers above.
            playingPoker = pokerGames.Count > 0;
        }
    }


    #region Public properties
    /// <summary>
    /// Returns empty when the active id is not in pokerGames. That is the case after the last game
    /// is removed, because the active id is not reset.
    /// </summary>
    public string CurrentUid
    {
        get
        {
            if (!pokerGames.ContainsKey(mActivatedViewId))
                return string.Empty;
            else
                return pokerGames[mActivatedViewId].uid;
        }
    }

    public string CurrentGameId
    {
        get
        {
            if (!pokerGames.ContainsKey(mActivatedViewId))
                return string.Empty;
            else
                return pokerGames[mActivatedViewId].gameId;
        }
    }
    #endregion
    #region Events from SmartFox2X class

    public void OnConnectionFailedEvent(com.norvira.gop_tt.communications.smartfox.services.BaseClientServerServiceComponent client)
    {
        if (OnConnectionFailed != null)
        {
            OnConnectionFailed(client);
        }
    }

    /// <summary>
    /// Triggers the OnResponseTime event. 
    /// </summary>
    /// <param name="seconds"></param>
    private void OnResponseTimeEvent(int seconds)
    {
        Debug.LogError("OnResponseTimeEvent");
        if (OnResponseTime != null)
        {
            OnResponseTime(seconds);
        }
    }
    #endregion

    #region Connection handling
    private void OnConnectionLost(string gameId, string uid)
    {
    }

    private void OnConnectionResumed()
    {
    }
    #endregion

    #region Miscelaneous
    /// <summary>
    /// Only the active game is asked to leave; its entry is not removed here.
    /// </summary>
    public void LeaveCurrentGame()
    {
        if (pokerGames.ContainsKey(mActivatedViewId))
        {
            PokerController pokerController = pokerGames[mActivatedViewId];
            if (pokerController != null)
                pokerController.HandleForceLeave();
        }

    }

    public void LeaveAllGames()
    {
        // Controllers are copied first so pokerGames is not being enumerated while
        // HandleForceLeave runs, which matters if leaving removes entries.
        List<PokerController> pokerControllers = new List<PokerController>();
        foreach (KeyValuePair<int, PokerController> currentGame in pokerGames)
        {
            pokerControllers.Add(currentGame.Value);
        }

        for(int i = 0;i < pokerControllers.Count;i++)
        {
            pokerControllers[i].HandleForceLeave();
        }
    }
    #endregion

}
