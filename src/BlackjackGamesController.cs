/*
 * Starts, tracks and tears down blackjack game sessions, keeping at most one BlackjackController
 * under the fixed key INSTANCE_ID and relaying its connection and timing events through this
 * class's Action fields. When a controller reports that its session stopped, it is unsubscribed,
 * removed and destroyed, and then either the queued nextGame is started or OnAllGameSessionsEnded
 * is raised.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using com.norvira.gop_tt.client.blackjack;
using com.norvira.gop_tt.communications.smartfox.services;
using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.gop_tt.client.worldnav.controller;

public class BlackjackGamesController : Singleton<BlackjackGamesController> {

    /// <summary>
    /// Every game is stored under this one key, so starting a game replaces whichever controller
    /// was registered before.
    /// </summary>
    private const string INSTANCE_ID = "0";

    public Action OnAllGameSessionsEnded;
    public Action OnConnectionSmartfoxLost;
    public Action<int> OnResponseTime;
    public Action<BaseClientServerServiceComponent> OnConnectionFailed;
    public Action OnBlackjackStarted;

    /// <summary>
    /// When set, this is the game started automatically as soon as the current session stops; it is
    /// cleared once started.
    /// </summary>
    public Location nextGame;
    public string nextGameId;

    public List<BlackjackBet> ChosenBets;
    public int chosenBetsConfig = -1;
    public bool doubleXp;
    public bool playingBlackjack;


    private Dictionary<string,BlackjackController> BlackjackGames = new Dictionary<string, BlackjackController>();

    private GameObject gObject;

    private BlackjackGamesController()
    {
        
    }

	public Transform getTransform(){
		return transform;
	}

    /// <summary>
    /// Ends each session and destroys its view before raising OnAllGameSessionsEnded and emptying
    /// the registry.
    /// </summary>
    public void DestroyGames()
    {
        playingBlackjack = false;

        foreach (BlackjackController bGame in BlackjackGames.Values)
        {

            bGame.DestroySession();

            if (bGame.view != null)
            {
                UnityEngine.Object.Destroy(bGame.view.gameObject);
            }
        }

        if (OnAllGameSessionsEnded != null)
        {
            OnAllGameSessionsEnded();
        }

        BlackjackGames.Clear();
    }

    public void StopGames()
    {
		// Loops over a copy so that handlers which remove entries from BlackjackGames, as
		// OnBlackjackSessionStopped does, don't invalidate the enumeration.
		Dictionary<string,BlackjackController> blackjackGames = new Dictionary<string, BlackjackController>(BlackjackGames);
        foreach (BlackjackController bGame in blackjackGames.Values)
        {
            bGame.OnBlackjackSessionStoppedEvent();
        }
    }

    public void StartBlackjackGame(string saloonId, string gameId, string uid, bool reconnect, bool freshStart = true)
    {
        Location userLocation = PlayerNavigationController.Instance.GetLocationByUid(uid);

        gObject = new GameObject("Blackjack Controller");
        BlackjackController gameInstance = gObject.AddComponent<BlackjackController>();

        // Init runs before this class subscribes to the controller, so events raised during Init
        // are not forwarded.
        gameInstance.Init(gameId, saloonId, userLocation, reconnect, freshStart);

        BlackjackGames[INSTANCE_ID] = gameInstance;

        gameInstance.OnBlackjackSessionStopped += OnBlackjackSessionStopped;
        gameInstance.OnConnectionLost += OnConnectionLost;
        gameInstance.OnResponseTime += OnResponseTimeEvent;
        gameInstance.OnConnectionFailed += OnConnectionFailedEvent;
        gameInstance.OnRestartBlackjackGame += RestartGame;

        playingBlackjack = true;

        if (OnBlackjackStarted != null)
        {
            OnBlackjackStarted();
        }
    }

    void RestartGame(Location locaton, string gameId)
    {
    }

    private void OnBlackjackSessionStopped(string gameId)
    {
        playingBlackjack = false;
        // Guards against a stop report arriving when no game is registered, for example after
        // DestroyGames has cleared the registry.
        if (!BlackjackGames.ContainsKey(INSTANCE_ID))
        {
            Debug.LogError("Try to destroy a game that is not there");
            return;
        }

        BlackjackController gameInstance = BlackjackGames[INSTANCE_ID];

        gameInstance.OnBlackjackSessionStopped -= OnBlackjackSessionStopped;
        gameInstance.OnConnectionLost -= OnConnectionLost;
        gameInstance.OnResponseTime -= OnResponseTimeEvent;

        BlackjackGames.Remove(INSTANCE_ID);
        UnityEngine.Object.Destroy(gObject);

        // Only INSTANCE_ID is ever used as a key, so after its removal the registry is empty here.
        if (BlackjackGames.Count == 0)
        {
            gameInstance.DestroySession();
            UnityEngine.Object.Destroy(gameInstance.view.gameObject);

            if (nextGame != null)
            {
                // A queued game is started as a reconnect with freshStart false; its arguments are
                // read before nextGame and nextGameId are cleared, and clearing them keeps the
                // next stop from starting it again.
                StartBlackjackGame(nextGame.saloonId.ToString(), nextGameId, nextGame.uid, true, false);

                nextGameId = string.Empty;
                nextGame = null;
            }
            else if (OnAllGameSessionsEnded != null)
            {
                OnAllGameSessionsEnded();
            }
        }
    }

    public void OnConnectionFailedEvent(BaseClientServerServiceComponent client)
    {
        if (OnConnectionFailed != null)
        {
            OnConnectionFailed(client);
        }       
    }

    private void OnResponseTimeEvent(int seconds)
    {
        if (OnResponseTime != null)
        {
            OnResponseTime(seconds);
        }
    }

    private void OnConnectionLost()
    {
        if (OnConnectionSmartfoxLost != null)
        {
            OnConnectionSmartfoxLost();
        }
    }

    public void LeaveCurrentGame()
    {
        BlackjackController gameController;
        // Does nothing when no game is registered or the stored entry is null.
        if (BlackjackGames.TryGetValue(INSTANCE_ID, out gameController) && gameController != null)
        {
            gameController.HandleForceLeave();
        }
    }

}
