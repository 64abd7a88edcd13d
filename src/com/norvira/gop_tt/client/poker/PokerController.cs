/*
 * Runs one poker table session in a Unity scene, from choosing a buy-in through joining a SmartFox
 * game room to passing in-game server messages on to the table view. Init stores the location and
 * may build a PokerViewComponent. It then either calls the play service directly or runs
 * initPrePokerPopupFlow, which opens dialogs, shop screens and big-win checks and re-enters itself
 * from their callbacks until CallPlayGameService is reached. The play or join reply arrives in
 * PlayPokerGame, which creates the poker client and subscribes to its messages. Turn-related
 * messages are queued in actionBuffer and run one at a time by method name, with Update pacing and
 * speeding up the queue. removeActions and DestroySession undo the subscriptions made on the
 * shared singletons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using com.norvira.gop_tt.client.poker;
using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.gop_tt.client.worldnav.controller;
using com.norvira.gop_tt.communications.api.services;
using com.norvira.gop_tt.communications.smartfox;
using com.norvira.gop_tt.communications.smartfox.services;
using com.norvira.gop_tt.communications.api;

namespace com.norvira.gop_tt.client.poker
{
    /// <summary>
    /// A MonoBehaviour, so Unity calls Update every frame and StartCoroutine is available. One
    /// instance serves one table, identified by viewId among the open games.
    /// </summary>
    public class PokerController : MonoBehaviour
    {
        /// <summary>
        /// Values for PrivacyLevel. Only PRIVATE_GAME and TUTORIAL_GAMEv3 are compared in this
        /// class. PRIVATE_GAME makes PlayPokerGame queue the friends menu, and TUTORIAL_GAMEv3
        /// makes isTutorialGame return true.
        /// </summary>
        public const int PUBLIC_GAME = 0;
        public const int PRIVATE_GAME = 1;
        public const int TUTORIAL_GAME = 2;
        public const int TUTORIAL_GAMEv2 = 3;
        public const int TUTORIAL_GAMEv3 = 4;

        /// <summary>
        /// Created in PlayPokerGame by the SmartFox communicator and handed back in DestroySession.
        /// Every outgoing table message goes through it, so it stays null until a play or join
        /// reply has been accepted.
        /// </summary>
        public PokerClientServerServiceComponent pokerClient;
        /// <summary>
        /// Null when the controller was created with noView. Many handlers reach it through view or
        /// mView, so they assume a visible table.
        /// </summary>
        private PokerViewComponent mView;

        /// <summary>
        /// Buy-in for a spin-and-play game. A value above zero lets Init skip the popups, and the
        /// result dialog can replace it with a newly selected amount.
        /// </summary>
        public long spinAndPlayBuyin = 0;
        public string gameId;
        /// <summary>
        /// Maps seat index to the seated player's phpId. It is filled from the initial game state
        /// and from seat additions, and emptied by removals. A second addition for an occupied seat
        /// is reported and ignored rather than overwriting the entry.
        /// </summary>
        public Dictionary<int, int> ActiveUsers = new Dictionary<int, int>();
        /// <summary>
        /// Stays -1 unless the location is a big-win saloon. In that case Init asks
        /// BigWinEventController for the id used by the admission, leaderboard, cooldown and hat
        /// calls.
        /// </summary>
        public int bigWinId = -1;

        /// <summary>
        /// Copied from the location in Init and sent with PlayGame when no specific game is
        /// requested.
        /// </summary>
        public int saloonId;
        private string serverIp;
        public string uid;
        /// <summary>
        /// Set to true at the end of PlayPokerGame once the client is wired. procesNextAction does
        /// nothing while it is false, HandleOnLeaveRoom and HandleForceLeave choose their path by
        /// it, and DestroySession only unsubscribes the client when it is true.
        /// </summary>
        public bool init;
        /// <summary>
        /// Becomes true when the first initial game state arrives. Before that, addAction and the
        /// direct seat, emotion, player-back, rebuy and consumable handlers drop incoming messages.
        /// </summary>
        bool initRoom;
        /// <summary>
        /// Server messages waiting to be replayed through their Q_ method, in arrival order. Index
        /// 0 is the entry in progress whenever currentAction is set.
        /// </summary>
        private List<ActionData> actionBuffer = new List<ActionData>();
        /// <summary>
        /// The queued entry being presented. It stays set until actionFinished removes it, and
        /// while it is set procesNextAction will not start the next entry.
        /// </summary>
        private ActionData currentAction;
        bool dontShutdownOnLeave;

        /// <summary>
        /// Short history of seat additions and removals. It is only printed in the diagnostics sent
        /// when a seat is added twice.
        /// </summary>
        private ArrayList logList = new ArrayList();

        /// <summary>
        /// Set once the big-win cooldown is over, so the admission check is not repeated on the
        /// next pass through initPrePokerPopupFlow.
        /// </summary>
        bool noBigWinCooldown;
        bool isBigWin;
        /// <summary>
        /// bigWinChecked limits the leaderboard request to one per controller. bigWinEntered
        /// records whether the user already has a non-zero score there, which lets a fixed buy-in
        /// skip the chip shortfall check.
        /// </summary>
        bool bigWinChecked;
        bool bigWinEntered;
        /// <summary>
        /// Keeps the generic saloon info popup to at most one showing per controller.
        /// CheckForInitialPopup sets it after its first full evaluation.
        /// </summary>
        bool popupShownInSession = false;

        /// <summary>
        /// Buy-in of the last play or join request. RestartPokerGame and the ready-to-sit message
        /// both reuse it.
        /// </summary>
        private long selectedBuyin;
        private bool isPlayNow;
        /// <summary>
        /// Read from the initial state and set on the first new hand of a tournament. While it is
        /// false, removing the own seat from a tournament stops the session, and leaving is
        /// reported to analytics.
        /// </summary>
        public bool isTournyStarted;
        /// <summary>
        /// Set by the sit-n-go and spin-and-play result handlers.
        /// </summary>
        public bool isTournyEnded;

        private Location _location;
        /// <summary>
        /// Seat additions minus removals after the initial state. It is only reported in the
        /// leave-tournament analytics.
        /// </summary>
        private int playersInGame;
        public int PrivacyLevel;
        /// <summary>
        /// Chip difference from the latest exit request. It is shown in the exit popup and later
        /// passed to the revenge check when the player leaves.
        /// </summary>
        private float moneyDifference;
        /// <summary>
        /// Headless mode. No view is built, turns of the own seat are answered automatically, and
        /// queued actions finish as soon as they run.
        /// </summary>
        private bool noView;
        /// <summary>
        /// Index of this game among the open games. It positions the view and filters shared popup
        /// events that are meant for another table.
        /// </summary>
        public int viewId;

        /// <summary>
        /// When true, the play call skips the popups unless instant poker is configured, and the
        /// loading text shows reconnection instead of searching.
        /// </summary>
        public bool retryAttemped = false;
        /// <summary>
        /// Command id returned by PlayGame or JoinGame. Replies, failures and errors carrying
        /// another id belong to other requests and are ignored.
        /// </summary>
        int callId = -1;
        /// <summary>
        /// Set when the challenge selection is confirmed, so CheckForInitialPopup stops showing it
        /// for a three-strike saloon.
        /// </summary>
        bool startChallenge = false;

        /// <summary>
        /// Seat of the local player, taken from the initial state. Removal and turn handlers
        /// compare against it to recognise the own seat.
        /// </summary>
        public int playerSeatIndex;
        /// <summary>
        /// Counts frames in Update so the queue retry runs every sixteenth frame while entries
        /// wait.
        /// </summary>
        int frameCounter;
        /// <summary>
        /// Remembers that Time.timeScale was raised, so the speed-up analytics and log are sent
        /// once per burst.
        /// </summary>
        bool speedUp;
        /// <summary>
        /// Prize held between a spin-and-play win and the delayed result popup. PreRestart pays it
        /// out if a restart comes first.
        /// </summary>
        private long spinAndPlayChipsWon;

        /// <summary>
        /// Table events for the view and other listeners. Each one carries an object parsed from
        /// the server JSON by the handlers further down.
        /// </summary>
        public event Action<PokerRoomData> OnInitRoom;
        public event Action<PokerPlayer> OnUserJoined;
        public event Action<PokerPlayerRemoveData> OnUserLeft;
        public event Action<PokerMoveData> OnMove;
        public event Action<PokerTurnStartData> OnTurnStart;
        public event Action<PokerDealerIndexData> OnDealerIndex;
        public event Action<PokerPlayer, PokerPlayer.Action, int> OnPlayerActionCompleted;
        public event Action<PokerNewRoundData> OnNewRound;
        public event Action<PokerCardsData> OnDealCards;
        public event Action<PokerDevideWinningsData> OnDevideWin;
        public event Action<PokerCardsRevealedData> OnPlayerCardsRevealed;
        public event Action<PokerShowOrHideCardsData> OnShowOrHideCards;
        public event Action<PokerPlayerAwayData> OnPlayerIsAway;
        public event Action<PokerPlayerAwayData> OnPlayerIsBack;
        public event Action<PokerPerks> OnPerkStatus;
        public event Action<RebuyStatus> OnRebuyStatus;
        public event Action<RebuyActivated> OnRebuyActivated;
        public event Action OnDealOver;
        public event Action<PokerPlayerStatusData> OnPlayerStatus;
        public event Action<XpData> OnGainedXp;
        public event Action<int, ChatMessageData, int, string> OnPlayerChatRecieved;
        public event Action<PublicNotificationData> OnPublicNotificationReceived;
        public event Action<PokerNewHandData> OnNewHandStarted;
        public event Action OnRequestRematch;
        public event Action<PokerAddXpData> OnAddXp;
        public event Action OnBigWinEventFinished;
        public event Action OnMaintenanceMode;
        public event Action<ConsumablesData> OnConsumableUpdate;
        public event Action<AppearanceUpdateData> OnProcessAppearanceChanged;
        public event Action<string,int> OnPokerSessionStopped;
        public event Action<PokerController> OnPlayAgain;
        public event Action<string, string> OnConnectionLost;
        public event Action<int> OnResponseTime;
        public event Action OnConnectionFailed;
        public event Action<int, string, string, long> OnRestartPokerGame;
        public event Action<int, string> OnCloseAndStartNewPokerGame;

        /// <summary>
        /// Read-only access to the table view. It returns null in headless mode.
        /// </summary>
        public PokerViewComponent view
        {
            get
            {
                return mView;
            }
        }

        public Location location
        {
            get
            {
                return _location;
            }
        }

        /// <summary>
        /// Must run once before anything else. It copies the location and flags, then picks the
        /// first step toward a seat. The order of the checks matters: a spin-and-play buy-in wins
        /// over a retry, a retry or skip flag wins over the tutorial, and only a visible start
        /// without those flags reaches the popup flow.
        /// </summary>
        public void Init(string _gameId, Location _location, bool _retryAttemped, bool _silentRestart, bool _isPlayNow, int _privacyLevel, int _gameIndex, long _spinAndPlayBuyin, bool _noView, Transform _ui)
        {
            viewId = _gameIndex;
            this.uid = _location.uid;
            this._location = _location;
            this.saloonId = _location.saloonId;
            this.gameId = _gameId;
            this.isPlayNow = _isPlayNow;
            this.PrivacyLevel = _privacyLevel;
            this.retryAttemped = _retryAttemped;
            this.noView = _noView;

            // Big-win saloons need the event id before the popup flow runs, because the admission,
            // hat and leaderboard checks all use it.
            if(location.type == Location.LocationType.BIG_WIN_SALOON)
            {
                bigWinId = Singleton<BigWinEventController>.Instance.GetBigWinId(location.saloonId);
                isBigWin = true;
            }

            // A pending tutorial request forces PrivacyLevel 4, which equals TUTORIAL_GAMEv3. That
            // makes isTutorialGame true a few steps below, so the game starts at maximum buy-in
            // without popups. The singleton flag is cleared so that only one game consumes the
            // request.
            if (Singleton<HintsController>.Instance.CreateTutorialGame)
            {
                this.PrivacyLevel = 4; // Tutorial = 4 -> auto-start
                Singleton<HintsController>.Instance.CreateTutorialGame = false;
            }

            if (!noView)
            {
                // Each visible table gets its own game object, named after its game index.
                GameObject pokerViewObject = new GameObject("PokerView_" + _gameIndex);
                pokerViewObject.layer = 12;

                Vector3 position = pokerViewObject.transform.position;
                position.x = 0;
                // Views are stacked 15 units apart vertically so several tables do not overlap.
                // Index 1 sits at y 0, index 2 at y -15 and index 3 at y -30.
                position.y = -15 * (_gameIndex - 1);

                pokerViewObject.transform.position = position;
                mView = pokerViewObject.AddComponent<PokerViewComponent>();
                mView.uid = uid;
                mView.pokerController = this;
                mView.silentRestart = _silentRestart;
                mView.Init(_location, _gameIndex, _ui);

                // A retry request coming from this view's event set reconnects the existing client
                // through RetrySmartfoxConnection.
                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnRetrySmartfoxConnection += RetrySmartfoxConnection;
            }
            this.spinAndPlayBuyin = _spinAndPlayBuyin;

            // A spin-and-play game with a chosen buy-in, outside a retry, skips the popups. If
            // chips fall short, the shop dialog opens: buying chips or closing the shop re-enters
            // initPrePokerPopupFlow, and dismissing the shortfall dialog ends the flow.
            if (location.type == Location.LocationType.SPIN_AND_PLAY_SALOON && _spinAndPlayBuyin > 0 && !_retryAttemped)
            {
                //Check first if user has enough chips
                if (Singleton<UserGameInfo>.Instance.chips < spinAndPlayBuyin)
                {
                    Singleton<ShopController>.Instance.OnBuyChipsCompleteEvent += initPrePokerPopupFlow;
                    Singleton<ShopController>.Instance.OnNotEnougeVirtualCurrencyDialogClosedEvent += initPrePokerFlowInteruped;
                    Singleton<ShopController>.Instance.OpenNotEnoughVirtualCurrency("chips", NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_CHIPS_BUYIN);
                    Singleton<ShopController>.Instance.OnShopClosedEvent += initPrePokerPopupFlow;
                }
                else
                {
                    CallPlayGameService(spinAndPlayBuyin, 0);
                }
                return;
            }
            else
            if ((retryAttemped && (!Singleton<YConfig>.Instance.Config.instantPoker)) || (Singleton<PokerGamesController>.Instance.skipPokerPopupFlow))
            {
                // Always take the low buyin because more often they are used by players so more games start to play at the same time
                CallPlayGameService(location.minBuyin, PrivacyLevel);
                return;
            }
            else
            if (isTutorialGame())
            { 
                // Tutorial games always use the maximum buy-in with the forced privacy level.
                CallPlayGameService(location.maxBuyin, PrivacyLevel);
                return;
            }
            else
            if(noView)
            {
                // Headless controllers cannot show popups, so they go straight to the play call at
                // the maximum buy-in.
                CallPlayGameService(location.maxBuyin, PrivacyLevel);
                return;
            }
            // Only the popup path clears the seat map before its flow begins.
            ActiveUsers.Clear();
            initPrePokerPopupFlow();
        }

        /// <summary>
        /// Only TUTORIAL_GAMEv3 counts. The other tutorial constants return false here.
        /// </summary>
        public bool isTutorialGame()
        {
            return PrivacyLevel == TUTORIAL_GAMEv3;
        }

        /// <summary>
        /// Decides whether the next pass of the popup flow must show an entry dialog instead of
        /// moving on. Tutorials never show one. Cash games with a buy-in range and full access
        /// never show one. Three-strike saloons show one until a challenge is chosen. Every other
        /// case shows one on the first full evaluation only, subject to the saved "don't show"
        /// preference.
        /// </summary>
        public bool CheckForInitialPopup()
        {
            if (isTutorialGame())
            {
                return false;
            }

            // A cash game with a buy-in range skips the popup once checkLocationAccess reports
            // full access. Without full access it falls through to the saved-preference check.
            if (location.type == Location.LocationType.CASHGAME_SALOON && location.minBuyin != location.maxBuyin)
            {
                location.checkLocationAccess();
                if (location.accessFlag == Location.ACCESS_FLAG.FULL_ACCESS) { return false; }
            }

            // Returns true until OnChallengePlay sets startChallenge. This path returns before
            // popupShownInSession is touched, so the saved preference is still read later for
            // other types.
            if (location.type == Location.LocationType.THREE_STRIKE_CHALLENGE_SALOON)
            {
                return false == startChallenge;
            }

            bool rtn = false;
            // The first evaluation returns true unless the user's saved data has an
            // initSaloonPopupDontShow object containing this location's uid. Later evaluations
            // return false because of the flag set below.
            if (!popupShownInSession)
            {
                //Check SavedData
                if (!Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString()).HasField("initSaloonPopupDontShow")) { rtn = true; }
                else
                {
                    #region check dont show popup
                    if (Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString())["initSaloonPopupDontShow"].HasField(location.uid)) { rtn = false; }
                    else { rtn = true; }
                    #endregion
                }
            }

            // Set on every pass that reaches this point, including one that returned false. This
            // means the saved preference is read only once per controller.
            popupShownInSession = true;

            return rtn;
        }

        /// <summary>
        /// Callback of the saloon info popup. "play" re-enters the flow, which no longer shows the
        /// popup, and "close" ends it. Any other action string is ignored and leaves the flow
        /// waiting.
        /// </summary>
        public void initPrePokerPopupFlowInitPopup(string action)
        {
            switch (action)
            {
                case "play":
                    initPrePokerPopupFlow();
                    break;

                case "close":
                    initPrePokerFlowInteruped();
                    break;
            }
        }

        /// <summary>
        /// Play from the sit-n-go entry dialog re-enters the flow, which continues past the dialog
        /// because the popup flag is already set.
        /// </summary>
        public void OnSitNGoResultDialogPlay()
        {
            initPrePokerPopupFlow();
        }

        public void OnSitNGoResultDialogClosed()
        {
            initPrePokerFlowInteruped();
        }

        /// <summary>
        /// Stores the buy-in chosen in the spin-and-play dialog before re-entering the flow. The
        /// flow then uses spinAndPlayBuyin for both the chip check and the play call.
        /// </summary>
        public void OnSpinAndPlayResultDialogPlay(long buyinSelected = 0)
        {
            spinAndPlayBuyin = buyinSelected;
            initPrePokerPopupFlow();
        }

        public void OnSpinAndPlayResultDialogClosed()
        {
            initPrePokerFlowInteruped();
        }

        public void OnChallengePopupClosed()
        {
            initPrePokerFlowInteruped();
        }

        /// <summary>
        /// Re-entrant step of the pre-game flow. Each pass first removes the callbacks a previous
        /// pass may have subscribed. It then either opens one dialog and returns, waiting for that
        /// dialog's callback to call this method again, or ends in CallPlayGameService or the shop.
        /// It needs a view, since several subscriptions go through mView.
        /// </summary>
        public void initPrePokerPopupFlow()
        {
            removeActions();
            // Leaving the room while any of these dialogs is open ends the flow through
            // initPrePokerFlowInteruped.
            Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnLeaveRoom += initPrePokerFlowInteruped;
            if (CheckForInitialPopup())
            {
                // Entry dialog chosen by saloon type. Each dialog's play callback re-enters this
                // method, and its close callback ends the flow.
                if (location.type == Location.LocationType.THREE_STRIKE_CHALLENGE_SALOON)
                {
                    Singleton<ChallengeController>.Instance.OpenChallengeSelect();
                    Singleton<ChallengeController>.Instance.OnChallengeClosed += OnChallengePopupClosed;
                    Singleton<ChallengeController>.Instance.OnChallengePlay += OnChallengePlay;
                }
                else
                if (location.type == Location.LocationType.SPIN_AND_PLAY_SALOON)
                {
                    Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSpinAndPlayExit += OnSpinAndPlayResultDialogClosed;
                    Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSpinAndPlayPlay += OnSpinAndPlayResultDialogPlay;
                    // The two -1 arguments open the dialog in its entry form.
                    // OnSpinAndPlayResultEvent passes the real prize and place instead.
                    view.OpenSpinAndPlayPopup(location, -1, -1);
                }
                else
                if (location.type == Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON)
                {
                    Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSitNGoExit += OnSitNGoResultDialogClosed;
                    Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSitNGoPlay += OnSitNGoResultDialogPlay;
                    // A null result opens the sit-n-go dialog in its entry form, while
                    // OnSitNGoResultEvent passes the parsed result.
                    view.OpenSitNGoPopup(null, location);
                }
                else
                {
                    Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSaloonInfoPopupClosed += initPrePokerPopupFlowInitPopup;
                    view.OpenSaloonInfoPopup(location);
                }
                return;
            }

            // Big-win checks run in a fixed order: admission and cooldown first, then the hat,
            // then the leaderboard. Each step returns and re-enters the flow when done.
            if (isBigWin)
            {
                if (noBigWinCooldown)
                {
                    // The user's current hat must carry the tag tied to this saloon. Otherwise the
                    // hat selection popup opens, and applying a hat restarts the flow.
                    int hatTagIdBySaloonId = Singleton<BigWinEventController>.Instance.GetHatTagIdBySaloonId(location.saloonId);
                    if (!Singleton<ShopController>.Instance.ItemHasTag(Singleton<UserGameInfo>.Instance.hatId, hatTagIdBySaloonId))
                    {
                        Singleton<TopBarController>.Instance.OpenHatSelectionPopup(bigWinId);
                        Singleton<TopBarController>.Instance.OnClosedHatSelectionPopupEvent += initPrePokerFlowInteruped;
                        Singleton<TopBarController>.Instance.OnAppliedHatSelectionPopupEvent += initPrePokerPopupFlow;
                        return;
                    }
                }
                else
                {
                    // Admission is requested from the big-win service and the answer arrives in
                    // OnBigWinAdmissionChecked. The cooldown popup's play and close callbacks are
                    // wired in advance, in case that answer opens it.
                    Singleton<ExternalCommunicator>.Instance.bigWinService.OnAdmissionChecked += OnBigWinAdmissionChecked;
                    Singleton<TopBarController>.Instance.OnClosedCooldownPopupEvent += initPrePokerFlowInteruped;
                    Singleton<TopBarController>.Instance.OnPlayCooldownPopupEvent += OnCooldownComplete;
                    Singleton<ExternalCommunicator>.Instance.bigWinService.CheckAdmission(bigWinId);
                    return;
                }

                // The leaderboard is fetched once. OnBigWinEnteredChecked sets bigWinChecked
                // before re-entering, so this branch is not taken again.
                if (bigWinChecked == false)
                {
                    Singleton<ExternalCommunicator>.Instance.bigWinService.OnLeaderBoardReceived += OnBigWinEnteredChecked;
                    Singleton<ExternalCommunicator>.Instance.bigWinService.GetLeaderBoard(bigWinId, 10);
                    return;
                }
            }

            if (location.type == Location.LocationType.THREE_STRIKE_CHALLENGE_SALOON)
            {
                // Three-strike saloons always play at the maximum buy-in once the challenge was
                // picked.
                CallPlayGameService(location.maxBuyin, PrivacyLevel);
            }
            else
            if (location.type == Location.LocationType.SPIN_AND_PLAY_SALOON)
            {
                //Check first if user has enough chips. if yes skip popup else show popup
                if (Singleton<UserGameInfo>.Instance.chips < spinAndPlayBuyin)
                {
                    Singleton<ShopController>.Instance.OnBuyChipsCompleteEvent += initPrePokerPopupFlow;
                    Singleton<ShopController>.Instance.OnNotEnougeVirtualCurrencyDialogClosedEvent += initPrePokerFlowInteruped;
                    Singleton<ShopController>.Instance.OpenNotEnoughVirtualCurrency("chips", NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_CHIPS_BUYIN);
                    Singleton<ShopController>.Instance.OnShopClosedEvent += initPrePokerPopupFlow;
                }
                else
                {
                    CallPlayGameService(spinAndPlayBuyin, 0);
                }
            }
            else
            if (location.minBuyin == location.maxBuyin && (Singleton<UserGameInfo>.Instance.chips < location.minBuyin + location.fee && false == bigWinEntered))
            {
                // A fixed buy-in needs buy-in plus fee in chips, unless the user already entered
                // this big-win event. With minBuyin 1000 and fee 50, 1020 chips open the shop and
                // 1050 go straight to the play call.
                Singleton<ShopController>.Instance.OnBuyChipsCompleteEvent += initPrePokerPopupFlow;
                Singleton<ShopController>.Instance.OnNotEnougeVirtualCurrencyDialogClosedEvent += initPrePokerFlowInteruped;
                Singleton<ShopController>.Instance.OpenNotEnoughVirtualCurrency("chips", NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_CHIPS_BUYIN);
                Singleton<ShopController>.Instance.OnShopClosedEvent += initPrePokerPopupFlow;
            }
            else
            if(location.minBuyin == location.maxBuyin)
            {
                // Fixed buy-in with enough chips plays at that amount.
                CallPlayGameService(location.maxBuyin, PrivacyLevel);
            }
            else
            {
                // A buy-in range lets the user pick. The popup's play event passes the chosen
                // amount and privacy level straight to CallPlayGameService, which then runs its
                // own upper-bound check.
                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSelectBuyinPopupPlayEvent += CallPlayGameService;
                view.OpenSelectBuyinPopup(location.minBuyin, location.maxBuyin, location.getBlindByTypeAndLevel(1, 0).amount, location.uid, false, 0, location.pokerTemplate.privateGameOption, false);
            }
        }

        /// <summary>
        /// Confirming the challenge sets startChallenge, so the re-entered flow skips the selection
        /// and reaches the play call.
        /// </summary>
        public void OnChallengePlay()
        {
            startChallenge = true;
            initPrePokerPopupFlow();
        }

        /// <summary>
        /// Unsubscribes the pre-game and rebuy callbacks from the shared singletons and closes the
        /// top bar popups. Removing a handler that is not attached has no effect in C#, so this can
        /// safely start every step of the flow.
        /// </summary>
        public void removeActions()
        {
            // When returning to the salon select there are some actions, that need
            // to be removed if leave is hit
            Singleton<ChallengeController>.Instance.OnChallengeClosed -= OnChallengePopupClosed;
            Singleton<ChallengeController>.Instance.OnChallengePlay -= OnChallengePlay;

            Singleton<ShopController>.Instance.OnBuyChipsCompleteEvent -= initPrePokerPopupFlow;
            Singleton<ShopController>.Instance.OnNotEnougeVirtualCurrencyDialogClosedEvent -= initPrePokerFlowInteruped;
            Singleton<ShopController>.Instance.OnShopClosedEvent -= initPrePokerPopupFlow;

            Singleton<TopBarController>.Instance.OnClosedHatSelectionPopupEvent -= initPrePokerFlowInteruped;
            Singleton<TopBarController>.Instance.OnAppliedHatSelectionPopupEvent -= initPrePokerPopupFlow;

            // The per-view lookups need mView. In headless mode that lookup throws, and the empty
            // catch lets the singleton unsubscriptions below still run.
            try
            {
                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnLeaveRoom -= initPrePokerFlowInteruped;
                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSelectBuyinPopupPlayEvent -= CallPlayGameService;
                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSaloonInfoPopupClosed -= initPrePokerPopupFlowInitPopup;

                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSitNGoExit -= OnSitNGoResultDialogClosed;

                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSitNGoExit -= OnResultDialogClosedOnFinished;
                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSitNGoPlay -= OnSitNGoResultDialogPlay;
                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSitNGoPlay -= OnSitNGoResultDialogPlayAgain;

                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSpinAndPlayExit -= OnSpinAndPlayResultDialogClosed;
                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSpinAndPlayPlay -= OnSpinAndPlayResultDialogPlay;

                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSelectBuyinPopupClosedEvent -= HandleCloseAfterRebuy;
            }
            catch { };

            Singleton<ExternalCommunicator>.Instance.bigWinService.OnAdmissionChecked -= OnBigWinAdmissionChecked;
            Singleton<ExternalCommunicator>.Instance.bigWinService.OnLeaderBoardReceived -= OnBigWinEnteredChecked;

            Singleton<TopBarController>.Instance.OnClosedCooldownPopupEvent -= initPrePokerFlowInteruped;
            Singleton<TopBarController>.Instance.OnPlayCooldownPopupEvent -= OnCooldownComplete;
            Singleton<TopBarController>.Instance.OnPlayCooldownPopupEvent -= OnCooldownCompleteForRebuy;

            // Drops the play reply handler so a late reply cannot start a game after the flow has
            // moved on.
            Singleton<ExternalCommunicator>.Instance.pokerService.OnPlayGame -= PlayPokerGame;

            closePopups();
        }

        /// <summary>
        /// Closing a tournament result dialog ends the session after clearing the dialog callbacks.
        /// </summary>
        public void OnResultDialogClosedOnFinished()
        {
            removeActions();
            OnPokerSessionStoppedEvent();
        }

        /// <summary>
        /// Play again from the sit-n-go result dialog hands this controller to the OnPlayAgain
        /// listeners, which start the next game.
        /// </summary>
        public void OnSitNGoResultDialogPlayAgain()
        {
            OnPlayAgain(this);
        }

        /// <summary>
        /// The spin-and-play variant first stores the buy-in chosen in the result dialog, so the
        /// next game can use it.
        /// </summary>
        public void OnResultDialogPlayAgain(long buyinSelected = 0)
        {
            spinAndPlayBuyin = buyinSelected;
            OnPlayAgain(this);
        }

        /// <summary>
        /// Closes the top bar dialogs this flow may have opened, including the saloon info, exit
        /// room and hat selection popups.
        /// </summary>
        public void closePopups()
        {
            Singleton<TopBarController>.Instance.CloseSaloonInfoPopup();
            Singleton<TopBarController>.Instance.OnCloseExitRoomPopup();
            Singleton<TopBarController>.Instance.ClosedHatSelectionPopup();
        }

        /// <summary>
        /// Abandons the flow. It clears the queued next location, room and uid on
        /// PokerGamesController so no follow-up game is joined, then reports the session as
        /// stopped.
        /// </summary>
        public void initPrePokerFlowInteruped()
        {
            removeActions();
            Singleton<PokerGamesController>.Instance.nextLocationToJoin = null;
            Singleton<PokerGamesController>.Instance.nextRoomToJoin = string.Empty;
            Singleton<PokerGamesController>.Instance.nextUidToJoin = string.Empty;
            OnPokerSessionStoppedEvent();
        }

        /// <summary>
        /// Marks the big-win cooldown as done and restarts the flow, which then moves on to the hat
        /// and leaderboard checks.
        /// </summary>
        void OnCooldownComplete()
        {
            noBigWinCooldown = true;
            initPrePokerPopupFlow();
        }

        /// <summary>
        /// Reads status.cooldown from the admission answer. Zero or less continues at once. A
        /// positive value opens the cooldown popup with the skip price, and its play callback later
        /// lands in OnCooldownComplete.
        /// </summary>
        void OnBigWinAdmissionChecked(JSONObject jsonObject)
        {
            JSONObject statusObject = jsonObject["status"];

            int cooldown = (int)statusObject["cooldown"].n;
            if (cooldown <= 0)
            {
                OnCooldownComplete();
            }
            else
            {
                Singleton<TopBarController>.Instance.OnOpenCooldownPopup(cooldown, Singleton<BigWinEventController>.Instance.GetCooldownSkipPrice(bigWinId), bigWinId);
            }
        }

        /// <summary>
        /// Marks the user as entered when a leaderboard entry with their userId has a non-zero
        /// score, then re-enters the flow either way. It returns the call id it was given.
        /// </summary>
        int OnBigWinEnteredChecked(int _callId, JSONObject jsonObject)
        {
            bigWinChecked = true;
            // An empty entries list skips the loop and leaves bigWinEntered false.
            List<JSONObject> myEntries = jsonObject["leaderboard"]["entries"].list;
            for (int leaderIndex = 0; leaderIndex < myEntries.Count; leaderIndex++)
            {
                long userId = (long)myEntries[leaderIndex]["userId"].n;
                long rank = (long)myEntries[leaderIndex]["score"].n;

                if (userId == Singleton<UserGameInfo>.Instance.userId && rank != 0)
                {
                    bigWinEntered = true;
                    initPrePokerPopupFlow();
                    return _callId;
                }
            }

            bigWinEntered = false;

            initPrePokerPopupFlow();
            return _callId;
        }

        /// <summary>
        /// Final step of the pre-game flow. It sends a play request for a new game or a join
        /// request for gameId, and subscribes to the replies. The reply handlers filter by callId,
        /// so the command id returned by the service is stored before any reply can be matched.
        /// </summary>
        public void CallPlayGameService(long buyin, int _privacyLevel)
        {
            // Clears the dialog callbacks first, so a late dialog event cannot re-enter the flow
            // once the request is out.
            removeActions();
            Singleton<PokerGamesController>.Instance.skipPokerPopupFlow = false;
            selectedBuyin = buyin;
            PrivacyLevel = _privacyLevel;

            if (location == null) { Debug.LogError("Location should not be null!"); }

            // A buy-in above the location maximum is sent back into the flow. Spin-and-play is the
            // exception, since its buy-in does not come from the location range.
            if(selectedBuyin > location.maxBuyin && location.type != Location.LocationType.SPIN_AND_PLAY_SALOON)
            {
                initPrePokerPopupFlow();
                return;
            }
            
                // Subscribed before the request is sent. The failure, error, maintenance and play
                // replies each remove these four again.
                Singleton<ExternalCommunicator>.Instance.OnCallFailed += OnCallFailed;
                Singleton<ExternalCommunicator>.Instance.errorService.OnErrorReceived += OnError;
                Singleton<ExternalCommunicator>.Instance.pokerService.OnPlayGame += PlayPokerGame;
                Singleton<ExternalCommunicator>.Instance.pokerService.OnSaloonMaintenance += OnSaloonMaintenance;

                Singleton<AnalyticsHandler>.Instance.DeltaPrivateGameActionEvent("createPrivateTable");
                Singleton<AnalyticsHandler>.Instance.DeltaPlayPokerEvent(location.type.ToString(), location.name, location.uid, location.pokerTemplate.worldTemplateId.ToString(), buyin, isPlayNow, Singleton<PokerGamesController>.Instance.GetCurrentGamesCount());

                if (Singleton<HintsController>.Instance.TrackNextSaloonJoined)
                {
                    Singleton<HintsController>.Instance.TrackNextSaloonJoined = false;
                    Singleton<AnalyticsHandler>.Instance.DeltaTutorialEvent("starterFlow_EnterSaloonAgain", location.name, location.uid);
                }

                // An empty gameId asks for any game in the saloon, passing the game id to avoid
                // and then clearing it so it applies to one request only. A set gameId joins that
                // exact game.
                if (gameId == string.Empty)
                {
                    callId = Singleton<ExternalCommunicator>.Instance.pokerService.PlayGame(saloonId, selectedBuyin, _privacyLevel, Singleton<PokerGamesController>.Instance.nextGameIdToSkip);
                    Singleton<PokerGamesController>.Instance.nextGameIdToSkip = string.Empty;
                }
                else
                {
                    callId = Singleton<ExternalCommunicator>.Instance.pokerService.JoinGame(gameId, selectedBuyin);
                }

                // Headless controllers show nothing. Visible ones show a reconnection or searching
                // text tied to callId.
                if (noView) { }
                else if (retryAttemped) view.GUIManager.LoadingIndicator.StartLoading(callId, Localization.Get("reconnection_gameserver"), 3f, string.Empty, -1);
                else view.GUIManager.LoadingIndicator.StartLoading(callId, Localization.Get("searching_game"), 3f, string.Empty, -1);
            
        }

        /// <summary>
        /// Maintenance reply to the play call. It stops the loading indicator, drops the reply
        /// handlers, refreshes location states from locationStates, notifies UserGameInfo listeners
        /// and ends the flow.
        /// </summary>
        public void OnSaloonMaintenance(JSONObject data)
        {
            view.GUIManager.LoadingIndicator.FinishLoading();
            Singleton<ExternalCommunicator>.Instance.OnCallFailed -= OnCallFailed;
            Singleton<ExternalCommunicator>.Instance.errorService.OnErrorReceived -= OnError;
            Singleton<ExternalCommunicator>.Instance.pokerService.OnPlayGame -= PlayPokerGame;
            Singleton<ExternalCommunicator>.Instance.pokerService.OnSaloonMaintenance -= OnSaloonMaintenance;

            List<JSONObject> locationList = data["locationStates"].list;
            Singleton<PlayerNavigationController>.Instance.setPlayerStates(locationList);

            if (Singleton<UserGameInfo>.Instance.OnSaloonMaintenance != null) {
                Singleton<UserGameInfo>.Instance.OnSaloonMaintenance();
            }
            initPrePokerFlowInteruped();
        }

        /// <summary>
        /// Only a failure of this controller's own request ends the flow. Failures of other calls
        /// pass through untouched.
        /// </summary>
        private void OnCallFailed(WWWRequest _wwwRequest)
        {
            if (callId == _wwwRequest.cmdId)
            {
                Singleton<ExternalCommunicator>.Instance.OnCallFailed -= OnCallFailed;
                Singleton<ExternalCommunicator>.Instance.errorService.OnErrorReceived -= OnError;
                Singleton<ExternalCommunicator>.Instance.pokerService.OnPlayGame -= PlayPokerGame;
                Singleton<ExternalCommunicator>.Instance.pokerService.OnSaloonMaintenance -= OnSaloonMaintenance;
                initPrePokerFlowInteruped();
            }
        }

        /// <summary>
        /// Handles errors from the error service and, through OnErrorEvent, from the game client.
        /// An error is considered when it came from the proxy or carries callId. Only the
        /// close_game action ends the flow, and other actions leave the request waiting.
        /// </summary>
        private void OnError(ErrorMessageObject _message)
        {
            Debug.LogError("OnError");
            if(_message.javaProxy == false && _message.CmdId != callId)
            {
                return;
            }
            if (_message.Action == "close_game")
            {
                view.GUIManager.LoadingIndicator.CancelLoading();
                Singleton<ExternalCommunicator>.Instance.OnCallFailed -= OnCallFailed;
                Singleton<ExternalCommunicator>.Instance.errorService.OnErrorReceived -= OnError;
                Singleton<ExternalCommunicator>.Instance.pokerService.OnPlayGame -= PlayPokerGame;
                Singleton<ExternalCommunicator>.Instance.pokerService.OnSaloonMaintenance -= OnSaloonMaintenance;
                initPrePokerFlowInteruped();
            }
        }

        /// <summary>
        /// Reply to PlayGame or JoinGame. After checking the command id and game id, it drops the
        /// reply handlers, stores the game and server, creates the SmartFox poker client and
        /// subscribes to its messages, the view's player events and the shared top bar events.
        /// Setting init last lets the action queue run.
        /// </summary>
        public void PlayPokerGame(JSONObject data, int cmdId)
        {
            if (cmdId != callId)
            {
                return;
            }
            // Switches the loading text from searching to connecting while the game server
            // connection is set up.
            if (noView) { }
            else if (retryAttemped) view.GUIManager.LoadingIndicator.StartLoading(-1, Localization.Get("reconnection_gameserver"), 3f, string.Empty, -1);
            else view.GUIManager.LoadingIndicator.StartLoading(-1, Localization.Get("connection_gameserver"), 3f, string.Empty, -1);

            // The game id is numeric in the JSON and converted to a string here, so comparisons
            // with gameId are string comparisons.
            string gameId = data["id"].n.ToString();
            string serverIp = data["serverIp"].str;

            // A controller created for a specific game ignores replies naming another game and
            // keeps its handlers subscribed for the right one.
            if (this.gameId != string.Empty && this.gameId != gameId)
            {
                return;
            }

            if(!noView) Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnLeaveRoom -= initPrePokerFlowInteruped;
            Singleton<ExternalCommunicator>.Instance.OnCallFailed -= OnCallFailed;
            Singleton<ExternalCommunicator>.Instance.errorService.OnErrorReceived -= OnError;
            Singleton<ExternalCommunicator>.Instance.pokerService.OnPlayGame -= PlayPokerGame;
            Singleton<ExternalCommunicator>.Instance.pokerService.OnSaloonMaintenance -= OnSaloonMaintenance;

            if (data["serverIp"].str != serverIp) { Debug.LogError("ServerIp is hardcoded but should be dynamic!"); }
            this.gameId = gameId;
            this.serverIp = serverIp;
            // Publishes this game as current on UserGameInfo. A first entry into a private game
            // also queues the friends menu, but a retry does not.
            Singleton<UserGameInfo>.Instance.CurrentGamePrivacyLevel = PrivacyLevel;
            Singleton<UserGameInfo>.Instance.currentGameId = this.gameId;
            if (Singleton<UserGameInfo>.Instance.CurrentGamePrivacyLevel == PRIVATE_GAME && retryAttemped == false)
            {
                object[] tempData = { "open_friends", true };
                Singleton<PopupManager>.Instance.AddToQueue("FriendsMenu", tempData, true);
            }

            // Creates the SmartFox client for this game and server. Its messages are handled by
            // the methods subscribed below.
            pokerClient = Singleton<SmartFoxClientServerCommunicator>.Instance.CreatePokerService(gameId, serverIp, Singleton<UserGameInfo>.Instance.userId);

            Singleton<DebugLogger>.Instance.HelpshiftLog("play", "PokerController Init - _saloonId:" + location.saloonId + " _gameId: " + gameId + " uid:" + _location.uid);

            if (!noView)
            {
                // The view's player actions, chat, leave and consumable requests are forwarded to
                // the client through these handlers.
                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnPlayerAction += HandleOnPlayerAction;
                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnChatMessageSend += HandleOnPlayerChat;
                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnFreeChatMessageSend += HandleOnPlayerFreeChat;
                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnLeaveRoom += HandleOnLeaveRoom;
                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnConsumableUpdate += HandleOnConsumableUpdate;
            }

            Singleton<AnalyticsHandler>.Instance.LogGoogleUserScreen(location.name);

            // Client messages. DestroySession unsubscribes from this client, so when adding a
            // message here, add its removal there too.
            pokerClient.OnInitGameStateData += OnInitGameStateDataEvent;
            pokerClient.OnPlayerAddedToSeat += OnPlayerAddedToSeatEvent;
            pokerClient.OnPlayerRemovedFromSeat += OnPlayerRemovedFromSeatEvent;
            pokerClient.OnPlayerMove += OnPlayerMoveEvent;

            pokerClient.OnDealerIndex += OnDealerIndexEvent;

            pokerClient.OnDealPlayerCards += OnDealPlayerCardsEvent;
            pokerClient.OnHandUpdate += OnHandUpdateEvent;
            pokerClient.OnNewRound += OnNewRoundEvent;
            pokerClient.OnDevideWinnings += OnDevideWinningsEvent;
            pokerClient.OnPlayersTurnStart += OnPlayerTurnStartEvent;

            pokerClient.OnPlayerCardsRevealed += OnPlayerCardsRevealedEvent;
            pokerClient.OnShowOrHideCards += OnShowOrHideCardsEvent;

            pokerClient.OnPlayerIsAway += OnPlayerIsAwayEvent;
            pokerClient.OnPlayerIsBack += OnPlayerIsBackEvent;

            pokerClient.OnPerkStatus += OnPerkStatusEvent;
            pokerClient.OnRebuyStatus += OnRebuyStatusEvent;
            pokerClient.OnRebuyActivated += OnRebuyActivatedEvent;

            pokerClient.OnPlayerEmotion += OnPlayerEmotionEvent;
            pokerClient.OnPublicNotificationSend += OnPublicNotificationSendEvent;
            pokerClient.OnUpdateAchievement += OnAchievementUpdateEvent;
            pokerClient.OnUpdatePlayerStatus += OnPlayerStatusEvent;
            pokerClient.OnGainedXp += OnGainedXpEvent;
            pokerClient.OnNewHandStarted += OnNewHandStartedEvent;

            pokerClient.OnError += OnErrorEvent;
            pokerClient.OnRoomJoined += OnRoomJoinedEvent;

            pokerClient.OnAddXp += OnAddXpEvent;
            pokerClient.OnExitRoomRequest += ShowExitRoomEvent;

            pokerClient.OnBigWinEventFinished += OnBigWinEventFinishedEvent;

            pokerClient.OnMaintenanceMode += OnMaintenanceModeEvent;

            pokerClient.OnSfResponseTime += OnResponseTimeEvent;
            pokerClient.OnRestartGame += RestartPokerGame;
            pokerClient.OnSfConnectionStateReport += OnSfConnectionStateReport;
            pokerClient.OnConnectionFailed += OnConnectionFailedEvent;

            pokerClient.OnConsumableUpdate += OnConsumableUpdateEvent;

            pokerClient.OnAppearanceChanged += OnAppearaceChangedEvent;

            pokerClient.OnRoomRemoved += OnRoomRemovedEvent;

            pokerClient.OnBlindsRaised += OnBlindsRaisedEvent;

            pokerClient.OnSitNGoResult += OnSitNGoResultEvent;
            pokerClient.OnSpinAndPlayResult += OnSpinAndPlayResultEvent;
            pokerClient.OnSpinAndPlaySpin += OnSpinAndPlaySpinEvent;

            pokerClient.OnTokenUpdated += OnTokenUpdated;

            // The top bar and user info are singletons shared by every open game. OnPlayerExits
            // filters by viewId for that reason.
            Singleton<TopBarController>.Instance.OnExitRoomLeavePopupEvent += OnPlayerExits;
            Singleton<TopBarController>.Instance.OnHeadsupEndGamePopupNewGameEvent += OnHeadsupNewGame;
            Singleton<TopBarController>.Instance.OnHeadsupRematchPopupExitEvent += OnHeadsupPlayerLeave;
            Singleton<TopBarController>.Instance.OnRematchRequestEvent += RequestRematch;
            Singleton<TopBarController>.Instance.OnHeadsupEndGamePopupExitEvent += OnCloseRoom;

            // Any hat, shirt or button change is sent to the table as a full appearance update.
            Singleton<UserGameInfo>.Instance.OnHatIdChanged += OnAppearaceChanged;
            Singleton<UserGameInfo>.Instance.OnShirtIdChanged += OnAppearaceChanged;
            Singleton<UserGameInfo>.Instance.OnButtonIdChanged += OnAppearaceChanged;
            

            // Set last. procesNextAction and DestroySession's client cleanup both depend on this
            // flag.
            init = true;
        }

        /// <summary>
        /// Raised on the client's restart message. It passes the view index, game id, location uid
        /// and last buy-in, so the owner can rebuild the same table.
        /// </summary>
        public void RestartPokerGame()
        {
            OnRestartPokerGame(viewId, gameId, uid, selectedBuyin);
        }

        /// <summary>
        /// Asks the owner to close this table and open a new one for the same view index and
        /// location uid.
        /// </summary>
        public void CloseAndStartNewPokerGame()
        {
            OnCloseAndStartNewPokerGame(viewId, uid);
            
        }

        /// <summary>
        /// The changed id is ignored. The current hat, shirt and button are all sent together with
        /// the view's seat index.
        /// </summary>
        public void OnAppearaceChanged(int id)
        {
            pokerClient.UpdateAppearance(Singleton<UserGameInfo>.Instance.hatId, Singleton<UserGameInfo>.Instance.shirtId, Singleton<UserGameInfo>.Instance.buttonId, view.playerSeatIndex);
        }

        /// <summary>
        /// Stops the loading indicator before telling listeners that the game server connection
        /// failed.
        /// </summary>
        public void OnConnectionFailedEvent()
        {
            view.GUIManager.LoadingIndicator.FinishLoading();
            if (null != OnConnectionFailed) {
                OnConnectionFailed();
            }            
        }

        /// <summary>
        /// Shows the connecting indicator and re-initializes the existing client rather than
        /// creating a new one.
        /// </summary>
        public void RetrySmartfoxConnection()
        {
            view.GUIManager.LoadingIndicator.StartLoading(-1, Localization.Get("connection_gameserver"), 3f, string.Empty, -1);
            pokerClient.init();
        }

        /// <summary>
        /// On disconnect the view shows a status line and detaches its listeners. Every state,
        /// including disconnect, is then forwarded to this view's event set.
        /// </summary>
        public void OnSfConnectionStateReport(BaseClientServerServiceComponent.ConnectionState connectionState)
        {
            if (noView) return;
            if (connectionState == BaseClientServerServiceComponent.ConnectionState.DISCONNECTED)
            {
                view.GUIManager.ShowPokerSessionStatus(Localization.Get("poker_disconnected_bottom_text"));
                view.RemoveEventListeners();
            }
            Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).ReportSfStatusReport(connectionState);
        }

        /// <summary>
        /// Forwards the SmartFox response time to this view's event set. It does nothing in
        /// headless mode.
        /// </summary>
        public void OnResponseTimeEvent(float value)
        {
            if (noView) return;
            Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).ReportSfResponseTime(value);
        }

        /// <summary>
        /// Ends the session. It drops the play reply and pre-game callbacks, and if the client was
        /// wired, unsubscribes from it, returns it to the communicator and clears the location.
        /// </summary>
        public void DestroySession()
        {
            Singleton<ExternalCommunicator>.Instance.pokerService.OnPlayGame -= PlayPokerGame;
            removeActions();
            // The init guard means a second call skips the client part, so the client is handed
            // back only once.
            if (init)
            {
                init = false;
                pokerClient.OnInitGameStateData -= OnInitGameStateDataEvent;
                pokerClient.OnPlayerAddedToSeat -= OnPlayerAddedToSeatEvent;
                pokerClient.OnPlayerRemovedFromSeat -= OnPlayerRemovedFromSeatEvent;
                pokerClient.OnPlayerMove -= OnPlayerMoveEvent;

                pokerClient.OnDealerIndex -= OnDealerIndexEvent;

                pokerClient.OnDealPlayerCards -= OnDealPlayerCardsEvent;
                pokerClient.OnHandUpdate -= OnHandUpdateEvent;
                pokerClient.OnNewRound -= OnNewRoundEvent;
                pokerClient.OnDevideWinnings -= OnDevideWinningsEvent;
                pokerClient.OnPlayersTurnStart -= OnPlayerTurnStartEvent;

                pokerClient.OnPlayerCardsRevealed -= OnPlayerCardsRevealedEvent;
                pokerClient.OnShowOrHideCards -= OnShowOrHideCardsEvent;

                pokerClient.OnPlayerIsAway -= OnPlayerIsAwayEvent;
                pokerClient.OnPlayerIsBack -= OnPlayerIsBackEvent;

                pokerClient.OnPerkStatus -= OnPerkStatusEvent;
                pokerClient.OnRebuyStatus -= OnRebuyStatusEvent;
                pokerClient.OnRebuyActivated -= OnRebuyActivatedEvent;

                pokerClient.OnPlayerEmotion -= OnPlayerEmotionEvent;
                pokerClient.OnUpdateAchievement -= OnAchievementUpdateEvent;
                pokerClient.OnUpdatePlayerStatus -= OnPlayerStatusEvent;
                pokerClient.OnGainedXp -= OnGainedXpEvent;
                pokerClient.OnNewHandStarted -= OnNewHandStartedEvent;

                pokerClient.OnError -= OnErrorEvent;
                pokerClient.OnRoomJoined -= OnRoomJoinedEvent;

                pokerClient.OnAddXp -= OnAddXpEvent;
                pokerClient.OnExitRoomRequest -= ShowExitRoomEvent;

                pokerClient.OnBigWinEventFinished -= OnBigWinEventFinishedEvent;

                pokerClient.OnMaintenanceMode -= OnMaintenanceModeEvent;

                pokerClient.OnSfResponseTime -= OnResponseTimeEvent;
                pokerClient.OnRestartGame -= RestartPokerGame;
                pokerClient.OnSfConnectionStateReport -= OnSfConnectionStateReport;
                pokerClient.OnConnectionFailed -= OnConnectionFailedEvent;

                pokerClient.OnConsumableUpdate -= OnConsumableUpdateEvent;
                pokerClient.OnAppearanceChanged -= OnAppearaceChangedEvent;

                pokerClient.OnRoomRemoved -= OnRoomRemovedEvent;

                pokerClient.OnBlindsRaised -= OnBlindsRaisedEvent;

                pokerClient.OnSitNGoResult -= OnSitNGoResultEvent;
                pokerClient.OnSpinAndPlayResult -= OnSpinAndPlayResultEvent;
                pokerClient.OnSpinAndPlaySpin -= OnSpinAndPlaySpinEvent;

                pokerClient.OnTokenUpdated -= OnTokenUpdated;

                Singleton<TopBarController>.Instance.OnExitRoomLeavePopupEvent -= OnPlayerExits;
                Singleton<TopBarController>.Instance.OnHeadsupEndGamePopupNewGameEvent -= OnHeadsupNewGame;
                Singleton<TopBarController>.Instance.OnHeadsupRematchPopupExitEvent -= OnHeadsupPlayerLeave;
                Singleton<TopBarController>.Instance.OnRematchRequestEvent -= RequestRematch;
                Singleton<TopBarController>.Instance.OnHeadsupEndGamePopupExitEvent -= OnCloseRoom;

                Singleton<UserGameInfo>.Instance.OnHatIdChanged -= OnAppearaceChanged;
                Singleton<UserGameInfo>.Instance.OnShirtIdChanged -= OnAppearaceChanged;
                Singleton<UserGameInfo>.Instance.OnButtonIdChanged -= OnAppearaceChanged;
                

                // Hands the client back to the communicator after its handlers are removed, so no
                // message reaches this controller during teardown.
                Singleton<SmartFoxClientServerCommunicator>.Instance.DestroySmartfoxService(pokerClient);

                // Clears the location. Methods that read location after this point see null.
                _location = null;
                if (!noView) view.GUIManager.LoadingIndicator.FinishLoading();
            }
        }

        /// <summary>
        /// A token update from the game server resets the connection manager's expiry timer.
        /// </summary>
        public void OnTokenUpdated()
        {
            Singleton<ConnectionManager>.Instance.ResetTokenExpiringTime();
        }

        #region delay queue

        /// <summary>
        /// The initial state sets initRoom before queuing itself, so it becomes the first entry
        /// that addAction accepts.
        /// </summary>
        private void OnInitGameStateDataEvent(JSONObject _data)
        {
            if (!noView) view.GUIManager.LoadingIndicator.FinishLoading();
            initRoom = true;
            addAction("Q_OnInitGameStateDataEvent", _data);
        }

        /// <summary>
        /// Seat changes bypass the queue and update ActiveUsers at once, but only after the initial
        /// state has filled it.
        /// </summary>
        private void OnPlayerAddedToSeatEvent(JSONObject _data)
        {
            if (!initRoom)
            {
                return;
            }
            Q_OnPlayerAddedToSeatEvent(_data);
        }

        private void OnPlayerRemovedFromSeatEvent(JSONObject _data)
        {
            if (!initRoom)
            {
                return;
            }
            Q_OnPlayerRemovedFromSeatEvent(_data);
        }

        /// <summary>
        /// Queued messages wait for the entry in progress to finish, so the view plays them in
        /// arrival order.
        /// </summary>
        private void OnPlayerMoveEvent(JSONObject _data)
        {
            addAction("Q_OnPlayerMoveEvent", _data);
        }

        /// <summary>
        /// Importance 1 marks turn starts, card deals, winnings, card reveals and new hands. Update
        /// speeds up time when two such entries are waiting.
        /// </summary>
        private void OnPlayerTurnStartEvent(JSONObject _data)
        {
            addAction("Q_OnPlayerTurnStartEvent", _data, 1);
        }

        private void OnDealerIndexEvent(JSONObject _data)
        {
            addAction("Q_OnDealerIndexEvent", _data);

        }

        private void OnDealPlayerCardsEvent(JSONObject _data)
        {
            addAction("Q_OnDealPlayerCardsEvent", _data, 1);
        }

        private void OnDevideWinningsEvent(JSONObject _data)
        {
            addAction("Q_OnDevideWinningsEvent", _data, 1);
        }

        private void OnShowOrHideCardsEvent(JSONObject _data)
        {
            addAction("Q_OnShowOrHideCardsEvent", _data);
        }

        private void OnPlayerCardsRevealedEvent(JSONObject _data)
        {
            addAction("Q_OnPlayerCardsRevealedEvent", _data, 1);
        }

        private void OnNewRoundEvent(JSONObject _data)
        {
            addAction("Q_OnNewRoundEvent", _data);
        }

        private void OnPlayerStatusEvent(JSONObject _data)
        {
            addAction("Q_OnPlayerStatusEvent", _data);
        }

        private void OnPlayerEmotionEvent(JSONObject _data)
        {
            if (!initRoom)
            {
                return;
            }
            Q_OnPlayerEmotionEvent(_data);
        }

        /// <summary>
        /// Public notifications and gained XP are passed on at once, even before the initial state
        /// has arrived.
        /// </summary>
        private void OnPublicNotificationSendEvent(JSONObject _data)
        {
            Q_OnPublicNotificationSendEvent(_data);
        }

        private void OnPlayerIsAwayEvent(JSONObject _data)
        {
            addAction("Q_OnPlayerIsAwayEvent", _data);
        }

        private void OnPlayerIsBackEvent(JSONObject _data)
        {
            if (!initRoom)
            {
                return;
            }
            Q_OnPlayerIsBackEvent(_data);
        }

        private void OnRebuyStatusEvent(JSONObject _data)
        {
            if (!initRoom)
            {
                return;
            }
            Q_OnRebuyStatusEvent(_data);
        }

        private void OnRebuyActivatedEvent(JSONObject _data)
        {
            addAction("Q_OnRebuyActivatedEvent", _data);
        }

        private void OnGainedXpEvent(JSONObject _data)
        {
            Q_OnGainedXpEvent(_data);
        }

        private void OnNewHandStartedEvent(JSONObject _data)
        {
            addAction("Q_OnNewHandStartedEvent", _data, 1);
        }

        private void OnBigWinEventFinishedEvent(JSONObject _data)
        {
            addAction("Q_OnBigWinEventFinishedEvent", _data);
        }

        private void OnMaintenanceModeEvent(JSONObject _data)
        {
            addAction("Q_OnMaintenanceModeEvent", _data);
        }

        private void OnConsumableUpdateEvent(JSONObject _data)
        {
            if (!initRoom)
            {
                return;
            }
            Q_OnConsumableUpdateEvent(_data);
        }

        /// <summary>
        /// Only the table currently shown posts the notification, with the small and big blind as
        /// its two parameters.
        /// </summary>
        public void OnBlindsRaisedEvent(JSONObject obj)
        {
            if (viewId != Singleton<PokerGamesController>.Instance.GetActiveViewId()) return;

            RaiseBlindsData rbd = new RaiseBlindsData(obj);
            Notification not = new Notification();
            not.languageKeyTitle = "notification_blindschanged";
            not.paramValues = new List<string> {"" + rbd.smallBlind, "" + rbd.bigBlind};
            Singleton<NotificationsController>.Instance.showMessage(not);
        }

        /// <summary>
        /// The spin message is passed to the view as parsed data for the wheel animation.
        /// </summary>
        public void OnSpinAndPlaySpinEvent(JSONObject obj)
        {
            SpinAndPlaySpinData sngr = new SpinAndPlaySpinData(obj);
            view.ShowSpinningWheel(sngr);
        }

        /// <summary>
        /// Place 0 shows the winner prize first and opens the result dialog after four seconds,
        /// while other places get the dialog at once. Either way the client is force-killed
        /// afterwards, since the tournament is over.
        /// </summary>
        public void OnSpinAndPlayResultEvent(JSONObject obj)
        {
            SpinAndPlaySpinData sngr = new SpinAndPlaySpinData(obj);
            isTournyEnded = true;

            if (sngr.place == 0)
            {
                view.ShowWinnerPrize(sngr, view.UiScale);
                spinAndPlayChipsWon = (long)sngr.prize;
                StartCoroutine(DelayOpenSpinAndPlayPopup(sngr));
            }
            else
            {
                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSpinAndPlayExit += OnResultDialogClosedOnFinished;
                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSpinAndPlayPlay += OnResultDialogPlayAgain;
                view.OpenSpinAndPlayPopup(location, sngr.prize, sngr.place);
            }

            pokerClient.ForceKilled();
        }

        /// <summary>
        /// Waits four seconds before the result dialog, in Unity scaled time, so a raised
        /// Time.timeScale shortens it. The stored prize is cleared here, which ends the window in
        /// which PreRestart pays it out.
        /// </summary>
        IEnumerator DelayOpenSpinAndPlayPopup(SpinAndPlaySpinData sngr)
        {
            yield return new WaitForSeconds(4);

            spinAndPlayChipsWon = 0;
            Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSpinAndPlayExit += OnResultDialogClosedOnFinished;
            Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSpinAndPlayPlay += OnResultDialogPlayAgain;
            view.OpenSpinAndPlayPopup(location, sngr.prize, sngr.place);
        }

        /// <summary>
        /// The sit-n-go result opens its dialog with exit and play-again callbacks, then
        /// force-kills the client.
        /// </summary>
        public void OnSitNGoResultEvent(JSONObject obj)
        {
            isTournyEnded = true;
            SitNGoResultData sngr = new SitNGoResultData(obj);
            Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSitNGoExit += OnResultDialogClosedOnFinished;
            Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSitNGoPlay += OnSitNGoResultDialogPlayAgain;
            view.OpenSitNGoPopup(sngr, location);
            pokerClient.ForceKilled();
        }

        /// <summary>
        /// Appearance changes of players at the table are parsed and passed to listeners.
        /// </summary>
        public void OnAppearaceChangedEvent(JSONObject obj)
        {
            AppearanceUpdateData aud = new AppearanceUpdateData(obj);
            if (OnProcessAppearanceChanged != null)
            {
                OnProcessAppearanceChanged(aud);
            }
        }

        /// <summary>
        /// Before the room was initialised, a removed room always closes the session. After that,
        /// tournament rooms stay open because their result handlers end the session instead.
        /// </summary>
        public void OnRoomRemovedEvent()
        {
            Debug.LogError("Room closed because sfs room was crashed or removed");
            if (initRoom == false)
            {
                OnCloseRoom();
            }
            else
            if (location.type != Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON && location.type != Location.LocationType.SPIN_AND_PLAY_SALOON)
            {
                OnCloseRoom();
            }
        }

        /// <summary>
        /// Builds the room from the initial state. It records the own seat, fills ActiveUsers with
        /// the seated players, takes the tournament state, raises OnInitRoom and then asks for a
        /// seat.
        /// </summary>
        public void Q_OnInitGameStateDataEvent(JSONObject _data)
        {
            PokerRoomData data = new PokerRoomData(_data);

            playerSeatIndex = data.seatIndex;

            foreach (PokerPlayer pp in data.playerData)
            {
                // Dictionary.Add throws if a seat index appears twice in the list or was left in
                // the map from before.
                ActiveUsers.Add(pp.seatIndex, pp.phpId);
                WriteMiniLog("INIT_ADD_USER index:" + pp.seatIndex + "id:" + pp.phpId);
            }
            // A sit-n-go with nobody waiting to be seated means this player opened the tournament.
            if (data.playersToSetOnTable.Count == 0 && location.type == Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON)
            {
                // the first player created the tournament
                Singleton<AnalyticsHandler>.Instance.DeltaPlayerCreatedTournament(location.pokerTemplate.badge,location.type.ToString(),location.name, location.uid, gameId);
            }
           
            isTournyStarted = data.tourneyStarted;
            if (null != OnInitRoom)
            {
                OnInitRoom(data);
            }

            // Asks for a seat only after listeners have built the room from the state.
            pokerClient.RequestSeat(0);
        }

        /// <summary>
        /// Appends one entry to the diagnostic seat history.
        /// </summary>
        private void WriteMiniLog(string log)
        {
            logList.Add(log);
        }

        /// <summary>
        /// Joins the history with " | " before each entry, so entries "A" and "B" give " | A | B".
        /// </summary>
        private string GetMiniLogString()
        {
            string logText = string.Empty;

            for (int x = 0; x < logList.Count; x++)
            {
                logText += " | " + logList[x];
            }

            return logText;
        }

        /// <summary>
        /// Seats a new player. The seat is registered and listeners are told, and then the local
        /// player's chips and achievements are updated or a friend's join is tracked.
        /// </summary>
        public void Q_OnPlayerAddedToSeatEvent(JSONObject _data)
        {
            PokerPlayer pp = new PokerPlayer(_data);

            // An occupied seat is reported with the mini log and whether the same user is already
            // on it. The player is not added and no event is raised.
            if (ActiveUsers.ContainsKey(pp.seatIndex))
            {
                Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("user ids = " + (ActiveUsers[pp.seatIndex] == pp.phpId), "addToSeatError");
                Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("pp.seatIndex:" + pp.seatIndex + " pp.phpId:" + pp.phpId + " gameID:" + gameId + " " + GetMiniLogString() + " user ids = " + (ActiveUsers[pp.seatIndex] == pp.phpId), "addToSeatError");
                Debug.LogError("gameID:" + gameId + " addToSeatError" + GetMiniLogString() + "user ids = " + (ActiveUsers[pp.seatIndex] == pp.phpId));
                return;
            }

            ActiveUsers.Add(pp.seatIndex, pp.phpId);
            WriteMiniLog("ADD_USER index:" + pp.seatIndex + "id:" + pp.phpId);
            this.playersInGame++;
            if (null != OnUserJoined)
            {
                OnUserJoined(pp);
            }

            // For the own player, the chips taken by the server are subtracted from the locally
            // shown balance, since the server handles the actual deduction.
            if (pp.playerGopId == Singleton<UserGameInfo>.Instance.userId)
            {
                Singleton<UserGameInfo>.Instance.chips -= pp.chipsDeducted;

                if (location.pokerTemplate.feeCostValue > 0 && pp.chipsDeducted > 0)
                {
                    Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("GRIND", "fee", -location.pokerTemplate.feeCostValue);
                }

                if (location.type == Location.LocationType.BIG_WIN_SALOON)
                {
                    if (pp.chipsDeducted > 0)
                    {
                        // The buy-in part excludes the fee. A deduction of 1050 with a fee of 50
                        // records -1000.
                        Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("GRIND", "bigwin_buyin", -(pp.chipsDeducted - location.pokerTemplate.feeCostValue));
                    }
                    Singleton<SocialManager>.Instance.UnlockAchievement("ACHIEVEMENT_ID_PLAY_BIG_WIN");
                    Singleton<SteamAchievementManager>.Instance.incrementStat("play_bigwin", 1);
                }
                if (location.type == Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON)
                {
                    Singleton<SocialManager>.Instance.UnlockAchievement("ACHIEVEMENT_ID_PLAY_SIT_N_GO");
                    Singleton<SteamAchievementManager>.Instance.incrementStat("play_sit_n_go", 1);
                }
            }
            else
            // if its not me and this is a tournament and the player is my friend
            if(Singleton<BuddyController>.Instance.isFriend(pp.playerGopId) && location.type == Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON)
            
            {
                // a friend joined the lobby
                Singleton<AnalyticsHandler>.Instance.DeltaTournamentFriendJoined(location.pokerTemplate.badge, location.type.ToString(), location.name, location.uid, gameId);
            }
        }

        /// <summary>
        /// Removes a player from a seat. For the own seat, it returns the remaining chips and
        /// decides whether the session ends, restarts or continues.
        /// </summary>
        public void Q_OnPlayerRemovedFromSeatEvent(JSONObject _data)
        {
            PokerPlayerRemoveData data = new PokerPlayerRemoveData(_data);
            // Reading ActiveUsers by index throws KeyNotFoundException when the seat is not in the
            // map.
            WriteMiniLog("REMOVE_USER index:" + data.index + "id:" + ActiveUsers[data.index]);

            ActiveUsers.Remove(data.index);
            this.playersInGame--;
            if (null != OnUserLeft)
            {
                OnUserLeft(data);
            }

            if (data.index == playerSeatIndex)
            {
                // Chips still at the table return to the local balance, and a positive result
                // counts toward the earn-chips achievement.
                Singleton<UserGameInfo>.Instance.chips += data.chipsLeft;

                if (data.chipsResult > 0)
                {
                    Singleton<AchievementsController>.Instance.IncrementGPEvent("ACHIEVEMENT_ID_EARN_CHIPS", data.chipsResult);
                    // One specific location uid also counts toward the high-stakes achievement.
                    if (this.location.uid == "r1a2l0")
                    {
                        Singleton<AchievementsController>.Instance.IncrementGPEvent("ACHIEVEMENT_ID_EARN_CHIPS_IN_HIGH_STAKES", data.chipsResult);
                    }
                }
                
                // Leaving a tournament before its first hand ends the session. Once it has
                // started, the result handlers take over. A three-strike game starts again through
                // OnPlayAgain, and every other type ends the session.
                if (location.type == Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON || location.type == Location.LocationType.SPIN_AND_PLAY_SALOON)
                {
                    if (isTournyStarted == false)
                    {
                        OnPokerSessionStoppedEvent();
                    }
                }
                else
                if (location.type == Location.LocationType.THREE_STRIKE_CHALLENGE_SALOON)
                {
                    OnPlayAgain(this);
                }
                else
                {
                    OnPokerSessionStoppedEvent();
                }
            }
        }

        public void Q_OnPlayerMoveEvent(JSONObject _data)
        {
            PokerMoveData data = new PokerMoveData(_data);
            if (null != OnMove)
            {
                OnMove(data);
            }
        }

        /// <summary>
        /// In headless mode the own turn is answered on the spot. Otherwise the turn is passed to
        /// the view.
        /// </summary>
        public void Q_OnPlayerTurnStartEvent(JSONObject _data)
        {
            PokerTurnStartData data = new PokerTurnStartData(_data);

            if (noView == true && data.index == playerSeatIndex)
            {
                // A positive call cost sends action 5 with value 0, and a zero cost sends action 3
                // with that cost.
                if (data.costCall > 0)
                {
                    HandleOnPlayerAction(5, 0);
                }
                else
                {
                    HandleOnPlayerAction(3, data.costCall);
                }
                // Finishes the queued entry right away, since no view will.
                this.actionFinished();
            }
            else
            {
                if (null != OnTurnStart)
                {
                    OnTurnStart(data);
                }
            }
        }

        public void Q_OnDealerIndexEvent(JSONObject _data)
        {
            PokerDealerIndexData data = new PokerDealerIndexData(_data);
            if (null != OnDealerIndex)
            {
                OnDealerIndex(data);
            }

        }

        public void Q_OnDealPlayerCardsEvent(JSONObject _data)
        {
            PokerCardsData pcd = new PokerCardsData(_data);
            if (null != OnDealCards)
            {
                OnDealCards(pcd);
            }
        }

        public void Q_OnDevideWinningsEvent(JSONObject _data)
        {
            PokerDevideWinningsData pcd = new PokerDevideWinningsData(_data);
            if (null != OnDevideWin)
            {
                OnDevideWin(pcd);
            }
        }

        public void Q_OnShowOrHideCardsEvent(JSONObject _data)
        {
            PokerShowOrHideCardsData pcd = new PokerShowOrHideCardsData(_data);
            if (null != OnShowOrHideCards)
            {
                OnShowOrHideCards(pcd);
            }
        }

        public void Q_OnPlayerCardsRevealedEvent(JSONObject _data)
        {
            PokerCardsRevealedData pcd = new PokerCardsRevealedData(_data);
            if (null != OnPlayerCardsRevealed)
            {
                OnPlayerCardsRevealed(pcd);
            }
        }

        public void Q_OnNewRoundEvent(JSONObject _data)
        {
            PokerNewRoundData pnrd = new PokerNewRoundData(_data);
            if (null != OnNewRound)
            {
                OnNewRound(pnrd);
            }
        }

        public void Q_OnPlayerStatusEvent(JSONObject _data)
        {
            PokerPlayerStatusData ppsd = new PokerPlayerStatusData(_data);
            if (null != OnPlayerStatus)
            {
                OnPlayerStatus(ppsd);
            }
        }

        public void Q_OnPublicNotificationSendEvent(JSONObject _data)
        {
            PublicNotificationData ppsd = new PublicNotificationData(_data);

            if (null != OnPublicNotificationReceived)
            {
                OnPublicNotificationReceived(ppsd);
            }
        }

        /// <summary>
        /// Turns a chat message into ChatMessageData. The chatType string must name a
        /// ChatMessageData.ChatType member, and nickname is optional and defaults to empty.
        /// </summary>
        public void Q_OnPlayerEmotionEvent(JSONObject _data)
        {
            int sender = (int)_data["userId"].n;
            string chatId = _data["chatId"].str;
            string chatType = _data["chatType"].str;
            string nickname = !_data.HasField("nickname") ? string.Empty : _data["nickname"].str;
            
            ChatMessageData _message = null;
            try
            {
                // An unknown chat type or id lands in the catch, is logged, and the message is
                // dropped.
                _message = ChatDataConfig.getChatMessageDataFor((ChatMessageData.ChatType)Enum.Parse(typeof(ChatMessageData.ChatType), chatType), chatId);
            }
            catch
            {
                Debug.LogError("client does not support this chat");
                return;
            }
            int seatIndex = (int)_data["seatIndex"].n;

            if (null != OnPlayerChatRecieved)
            {
                OnPlayerChatRecieved(sender, _message, seatIndex, nickname);
            }
        }

        public void Q_OnPlayerIsAwayEvent(JSONObject _data)
        {
            PokerPlayerAwayData ppad = new PokerPlayerAwayData(_data);
            if (null != OnPlayerIsAway)
            {
                OnPlayerIsAway(ppad);
            }
        }

        public void Q_OnPlayerIsBackEvent(JSONObject _data)
        {
            PokerPlayerAwayData ppad = new PokerPlayerAwayData(_data);
            if (null != OnPlayerIsBack)
            {
                OnPlayerIsBack(ppad);
            }
        }

        /// <summary>
        /// A rebuy offer may carry a cooldown. A missing or zero cooldownTime opens the rebuy popup
        /// at once. A positive one opens the cooldown popup first, and its play callback opens the
        /// rebuy popup.
        /// </summary>
        public void Q_OnRebuyStatusEvent(JSONObject _data)
        {
            int cooldownTime = 0;
            if (_data.HasField("cooldownTime"))
            {
                cooldownTime = (int)_data["cooldownTime"].n;
            }

            if (cooldownTime > 0)
            {
                Singleton<TopBarController>.Instance.OnOpenCooldownPopup(cooldownTime, Singleton<BigWinEventController>.Instance.GetCooldownSkipPrice(bigWinId), bigWinId);
                Singleton<TopBarController>.Instance.OnPlayCooldownPopupEvent += OnCooldownCompleteForRebuy;
            }
            else
            {
                OpenRebuyPopup();
            }
        }

        /// <summary>
        /// Unsubscribes itself first, so a later cooldown popup does not reopen the rebuy popup.
        /// </summary>
        private void OnCooldownCompleteForRebuy()
        {
            Singleton<TopBarController>.Instance.OnPlayCooldownPopupEvent -= OnCooldownCompleteForRebuy;
            OpenRebuyPopup();
        }

        public void Q_OnRebuyActivatedEvent(JSONObject _data)
        {
            RebuyActivated ra = new RebuyActivated(_data);
            if (null != OnRebuyActivated)
            {
                OnRebuyActivated(ra);
            }
        }

        public void Q_OnGainedXpEvent(JSONObject _data)
        {
            XpData xpd = new XpData(_data);
            if (OnGainedXp != null)
            {
                OnGainedXp(xpd);
            }
        }

        /// <summary>
        /// The first new hand of a tournament marks it as started. It sends analytics only when the
        /// template has a badge. The hand data is then passed to listeners.
        /// </summary>
        public void Q_OnNewHandStartedEvent(JSONObject _data)
        {
            // if its the first hand in a tourney update the statistic
            if (location.type == Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON || location.type == Location.LocationType.SPIN_AND_PLAY_SALOON)
            {
                if (isTournyStarted == false)
                {
                    isTournyStarted = true;
                    if (location.pokerTemplate.badge != string.Empty)
                    {
                        Singleton<AnalyticsHandler>.Instance.DeltaPlayerTournamentStarted(location.pokerTemplate.badge, Singleton<PokerGamesController>.Instance.timeWaiting, location.type.ToString(), location.name, location.uid, gameId);
                    }
                }
            }

            PokerNewHandData phd = new PokerNewHandData(_data);
            if (null != OnNewHandStarted)
            {
                OnNewHandStarted(phd);
            }
        }

        public void Q_OnBigWinEventFinishedEvent(JSONObject _data)
        {
            if (OnBigWinEventFinished != null)
            {
                OnBigWinEventFinished();
            }
        }

        public void Q_OnMaintenanceModeEvent(JSONObject _data)
        {
            if (OnMaintenanceMode != null)
            {
                OnMaintenanceMode();
            }
        }

        public void Q_OnConsumableUpdateEvent(JSONObject _data)
        {
            ConsumablesData ud = new ConsumablesData(_data);
            if (OnConsumableUpdate != null)
            {
                OnConsumableUpdate(ud);
            }
        }
        #endregion

        /// <summary>
        /// With a live client the leave goes through the client's exit popup, and without one every
        /// game is stopped.
        /// </summary>
        private void HandleOnLeaveRoom()
        {
            Debug.Log("<color=orange> Poker: HandleOnLeaveRoom init "+init+" </color>");
            dontShutdownOnLeave = false;
            if (init)
            {
                pokerClient.ExitPopup();
            }
            else
            {
                Singleton<PokerGamesController>.Instance.StopGames();
            }
        }

        /// <summary>
        /// Leaves without a popup. A live client asks the server to leave, while an unwired
        /// controller clears its callbacks and ends the session itself.
        /// </summary>
        public void HandleForceLeave()
        {
            dontShutdownOnLeave = false;
            if (init)
            {
                pokerClient.RequestToLeave();
            }
            else
            {
                removeActions();
                OnPokerSessionStoppedEvent();
            }
        }

        /// <summary>
        /// Stores the chip difference from the exit request, so OnPlayerExits can pass it on after
        /// the popup is confirmed.
        /// </summary>
        private void ShowExitRoomEvent(JSONObject _data)
        {
            moneyDifference = (float)_data["moneydiff"].n;
            Singleton<TopBarController>.Instance.OpenExitRoomPopup(moneyDifference, location);
        }

        /// <summary>
        /// Opens the buy-in popup in its rebuy form, wired to HandleUseRebuy and
        /// HandleCloseAfterRebuy. With at most one open game, the revenge check runs first.
        /// </summary>
        public void OpenRebuyPopup()
        {
            if (Singleton<PokerGamesController>.Instance.GetCurrentGamesCount() <= 1)
            {
                Singleton<PlayerNavigationController>.Instance.CheckRevengePopup(location.maxBuyin, location.maxBuyin);
            }
            Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSelectBuyinPopupPlayEvent += HandleUseRebuy;
            Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSelectBuyinPopupClosedEvent += HandleCloseAfterRebuy;
            view.OpenSelectBuyinPopup(location.minBuyin, location.maxBuyin, location.getBlindByTypeAndLevel(1, 0).amount, location.uid, true, 0, location.pokerTemplate.privateGameOption, true);
        }
        

        /// <summary>
        /// The exit popup is shared by every table, so only the table whose viewId matches reacts.
        /// Switching records the location and game for the switch, and a plain exit runs the
        /// revenge check with the stored chip difference.
        /// </summary>
        private void OnPlayerExits(bool isSwitch, int _viewId)
        {
            if (_viewId == viewId)
            {
                if (isSwitch)
                {
                    Singleton<PokerGamesController>.Instance.setSwitch(location, gameId);
                }
                else
                {
                    Singleton<PlayerNavigationController>.Instance.CheckRevengePopup(location.maxBuyin, moneyDifference);
                }
                // Sends action 13 through this view's event set. 13 is the code
                // HandleOnPlayerAction handles as Leave Table.
                Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).PlayerAction(13, 0);
            }
        }

        /// <summary>
        /// Closes the top bar popups, then reports the game id and view index to the
        /// session-stopped listeners.
        /// </summary>
        public void OnPokerSessionStoppedEvent()
        {
            closePopups();
            if (OnPokerSessionStopped != null)
            {
                OnPokerSessionStopped(gameId, viewId);
            }
        }

        private void RequestRematch()
        {
            pokerClient.RequestRematch();
        }

        /// <summary>
        /// A heads-up new game queues this location as the next one to join before the session
        /// ends.
        /// </summary>
        private void OnHeadsupNewGame()
        {
            Singleton<PokerGamesController>.Instance.nextLocationToJoin = location;
            OnPokerSessionStoppedEvent();// load next game
        }

        private void OnCloseRoom()
        {
            OnPokerSessionStoppedEvent();
        }

        /// <summary>
        /// Leaving after a rematch offer sends the Leave Table action through this view's event
        /// set.
        /// </summary>
        private void OnHeadsupPlayerLeave()
        {
            Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).PlayerAction(13, 0);
        }

        /// <summary>
        /// Converts a client error through the error service and runs it through OnError. A failed
        /// joinGame also closes the room.
        /// </summary>
        private void OnErrorEvent(JSONObject _data)
        {
            string serviceMethod = !_data.HasField("serviceMethod") ? string.Empty : _data["serviceMethod"].str;
            OnError(Singleton<ExternalCommunicator>.Instance.errorService.HandleError(_data));
            if (serviceMethod == "joinGame")
            {
                OnCloseRoom();
            }
        }

        /// <summary>
        /// Once the room is joined, this sends ready-to-sit with the buy-in chosen before the play
        /// call, plus session and location details.
        /// </summary>
        private void OnRoomJoinedEvent()
        {
            pokerClient.SendReadyToSit(selectedBuyin, Singleton<AnalyticsHandler>.Instance.GetDeltaSessionID() , location.name, location.uid, location.pokerTemplate.worldTemplateId.ToString());
        }

        /// <summary>
        /// Hand updates are only logged.
        /// </summary>
        private void OnHandUpdateEvent(JSONObject _data)
        {
            Debug.Log("PokerController: On Hand Update");
        }

        /// <summary>
        /// Parsed perk status is passed to listeners without waiting for the room state.
        /// </summary>
        private void OnPerkStatusEvent(JSONObject _data)
        {
            PokerPerks pp = new PokerPerks(_data);
            if (null != OnPerkStatus)
            {
                OnPerkStatus(pp);
            }
        }

        /// <summary>
        /// Parsed XP additions are passed to listeners without waiting for the room state.
        /// </summary>
        private void OnAddXpEvent(JSONObject _data)
        {
            PokerAddXpData pa = new PokerAddXpData(_data);
            if (OnAddXp != null)
            {
                OnAddXp(pa);
            }
        }

        /// <summary>
        /// Each progressList entry gives an achievement keyword and its progress value, which are
        /// added to AchievementsController.
        /// </summary>
        private void OnAchievementUpdateEvent(JSONObject _data)
        {
            List<JSONObject> ous = _data["progressList"].list;

            for (int ouIndex = 0; ouIndex < ous.Count; ouIndex++)
            {
                JSONObject ou = ous[ouIndex];
                string uid = ou["keyword"].str;
                long achievenemntProgress = (long)ou["value"].n;
                Singleton<AchievementsController>.Instance.addProgression(uid, achievenemntProgress);
            }
        }

        /// <summary>
        /// A consumable change in the view asks the client to send the update.
        /// </summary>
        private void HandleOnConsumableUpdate()
        {
            pokerClient.UpdateConsumables();
        }

        /// <summary>
        /// Show, hide, back and leave map to their own client calls. Every other code is sent as a
        /// decision together with its value.
        /// </summary>
        public virtual void HandleOnPlayerAction(int _action, long _value)
        {
            switch (_action)
            {
                case 6: //Show
                    pokerClient.SendShowOrHideCards(true);
                    break;
                case 7: //Hide
                    pokerClient.SendShowOrHideCards(false);
                    break;
                case 8: //Back
                    pokerClient.SendPlayerBack();
                    break;
                case 13: //Leave Table
                    // Leaving a sit-n-go before it starts reports the waiting time and player
                    // count.
                    if (location.type == Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON && isTournyStarted == false)
                    {
                        Singleton<AnalyticsHandler>.Instance.DeltaPlayerLeftTournament(location.pokerTemplate.badge, Singleton<PokerGamesController>.Instance.timeWaiting,location.type.ToString(), location.name, location.uid, gameId,playersInGame);
                    }
                    pokerClient.RequestToLeave();
                    break;
                default:
                    pokerClient.SubmitUserDecision(_action, _value);
                    break;
            }
        }

        /// <summary>
        /// Applies a rebuy. The client is asked to rebuy, then gold and chips are deducted locally
        /// and the rebuy popup callbacks are removed. With a buy-in of 2000 and a fee of 100, chips
        /// drop by 2100.
        /// </summary>
        private void HandleUseRebuy(long buyin, int _privacyLevel)
        {
            Debug.Log("buyin:" + buyin);
            if (pokerClient == null)
            {
                Debug.LogError("Should not happen but return for security");
                return;
            }

            pokerClient.DoRebuy(buyin);
            Singleton<UserGameInfo>.Instance.gold -= location.pokerTemplate.rematchCostValue;
            Singleton<UserGameInfo>.Instance.chips -= (buyin + location.pokerTemplate.feeCostValue);

            Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSelectBuyinPopupPlayEvent -= HandleUseRebuy;
            Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSelectBuyinPopupClosedEvent -= HandleCloseAfterRebuy;
            Singleton<SocialManager>.Instance.UnlockAchievement("ACHIEVEMENT_ID_REUPGRADED");
            Singleton<SteamAchievementManager>.Instance.incrementStat("rebuy", 1);
        }

        /// <summary>
        /// Closing the rebuy popup without buying removes its callbacks and leaves the table.
        /// </summary>
        private void HandleCloseAfterRebuy()
        {
            Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSelectBuyinPopupPlayEvent -= HandleUseRebuy;
            Singleton<PokerEventHandler>.Instance.GetPokerEvents(mView.transform.GetInstanceID()).OnSelectBuyinPopupClosedEvent -= HandleCloseAfterRebuy;
            pokerClient.RequestToLeave();
        }

        /// <summary>
        /// Forwards the pause state to the client.
        /// </summary>
        public virtual void HandleOnPauzeGame(bool _on)
        {
            pokerClient.PauzeGame(_on);
        }

        /// <summary>
        /// Preset chat messages are sent with their id, type and the view's seat, then counted in
        /// analytics.
        /// </summary>
        private void HandleOnPlayerChat(ChatMessageData _message)
        {
            pokerClient.SendEmotionMessage(_message.chatId, _message.type.ToString(), mView.playerSeatIndex);
            Singleton<AnalyticsHandler>.Instance.DeltaChatEvent(location.type.ToString(), location.name, location.uid, location.pokerTemplate.worldTemplateId.ToString(), _message.chatId, Singleton<YConfig>.Instance.Config.appVersion);
        }

        private void HandleOnPlayerFreeChat(String message)
        {
            Singleton<AnalyticsHandler>.Instance.DeltaChatEvent(location.type.ToString(), location.name, location.uid, location.pokerTemplate.worldTemplateId.ToString(), "FREE_CHAT", Singleton<YConfig>.Instance.Config.appVersion);
            pokerClient.SendFreeChatMessage(message, mView.playerSeatIndex);
        }

        /// <summary>
        /// Queues a server message by the name of its Q_ method. The entry is dropped before the
        /// initial state has arrived. The importance is stored in timeOut for Update's speed-up
        /// check, and the queue is tried at once.
        /// </summary>
        public void addAction(string _function, JSONObject _data, int _importance = 0)
        {
            if (!initRoom)
            {
                return;
            }
            ActionData ad = new ActionData();
            ad.data = _data;
            ad.function = _function;
            ad.timeOut = _importance;
            actionBuffer.Add(ad);
            procesNextAction();
        }

        /// <summary>
        /// Starts the head of the queue when the client is wired and nothing is in progress. The
        /// entry stays current until actionFinished removes it.
        /// </summary>
        public void procesNextAction()
        {
            if (!init)
            {
                return;
            }
            // if there is a current action being processed wait with processing the next one
            if (currentAction != null)
            {
                return;
            }
            if (actionBuffer.Count > 0)
            {
                currentAction = actionBuffer[0];
                // Type.GetMethod with a name finds public methods only. Q_ methods must therefore
                // stay public, not overloaded, and named exactly as the strings passed to
                // addAction.
                MethodInfo doIt = typeof(PokerController).GetMethod(currentAction.function);
                doIt.Invoke(this, new JSONObject[] { currentAction.data });
                // With no view nothing else presents the action, so it is finished here.
                if (noView) actionFinished();
            }
        }

        /// <summary>
        /// Pays out a spin-and-play prize that is still held because the restart came before the
        /// delayed result dialog. Zeroing it afterwards makes sure it is paid only once.
        /// </summary>
        public void PreRestart()
        {
            if (location.type == Location.LocationType.SPIN_AND_PLAY_SALOON)
            {
                if (spinAndPlayChipsWon > 0)
                {
                    Singleton<UserGameInfo>.Instance.AddGolChipsXp(0, spinAndPlayChipsWon, 0, new List<int>(), new Vector3(0.5f, 0.5f, 0), string.Empty, string.Empty, string.Empty, true);
                    spinAndPlayChipsWon = 0;
                }
            }
        }

        /// <summary>
        /// Paces the action queue. While more than one entry waits, it retries procesNextAction
        /// every sixteenth frame. When the entry in progress and a later one both have importance
        /// 1, it raises the global Time.timeScale to 3. With one entry or none, it restores normal
        /// speed.
        /// </summary>
        void Update()
        {
            if (actionBuffer.Count > 1)
            {
                if (currentAction.timeOut == 1)
                {
                    for (int x = 1; x < actionBuffer.Count; x++)
                    {
                        if (actionBuffer[x].timeOut == 1)
                        {
                            if (speedUp == false)
                            {
                                Time.timeScale = 3;
                                speedUp = true;
                                Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("speedUp", "PokerActionBuffer");
                                Singleton<DebugLogger>.Instance.HelpshiftLog("PokerActionBuffer", "SpeedUp");
                            }
                        }
                    }
                }

                // The counter runs 0 to 15 and only fires on 15. procesNextAction still returns
                // early while an entry is in progress.
                if (frameCounter == 15)
                {
                    procesNextAction();
                    frameCounter = 0;
                }
                else
                {
                    frameCounter++;
                }
            }
            else
            {
                Time.timeScale = 1;
                speedUp = false;
            }
        }

        /// <summary>
        /// Called when the current entry has been presented, and in headless mode by the queue
        /// itself. It removes the entry and starts the next one.
        /// </summary>
        public void actionFinished()
        {
            removeAction();
            procesNextAction();
        }

        /// <summary>
        /// Does nothing when currentAction is null or not in the buffer, and then leaves
        /// currentAction unchanged.
        /// </summary>
        private void removeAction()
        {
            int i = actionBuffer.IndexOf(currentAction);
            if (i == -1)
            {
                return;
            }
            actionBuffer.RemoveAt(actionBuffer.IndexOf(currentAction));
            currentAction = null;
        }
    }
}
