/*
 * Runs one blackjack table session on the client. It asks the web service for a game, connects to
 * the game server it returns, turns the server's table messages into typed events, and sends the
 * player's actions back. Init either calls CallPlayGameService at once on reconnect or shows an
 * info popup first. PlayBlackjackGame then creates the SmartFox client and wires its callbacks,
 * and DestroySession unwires them. Table messages are queued in actionBuffer and replayed one at a
 * time by method name, each waiting for actionFinished or for its deadline, which Update checks
 * every 15 frames.
 */
using System;
using System.Collections.Generic;
using com.norvira.gop_tt.client.worldnav.model;
using UnityEngine;
using com.norvira.gop_tt.communications.api;
using com.norvira.gop_tt.communications.smartfox;
using com.norvira.gop_tt.communications.smartfox.services;

namespace com.norvira.gop_tt.client.blackjack
{
    /// <summary>
    /// Being a MonoBehaviour on a GameObject is what lets Update run each frame and drive the
    /// action timeout check.
    /// </summary>
    public class BlackjackController : MonoBehaviour
    {
        /// <summary>
        /// Raised with gameId; after PlayBlackjackGame that is the id assigned by the server, not
        /// the one passed to Init.
        /// </summary>
        public event Action<string>                             OnBlackjackSessionStopped;
        public event Action                                     OnConnectionLost;
        public event Action<int>                                OnResponseTime;
        public event Action<BaseClientServerServiceComponent>   OnConnectionFailed;
        public event Action<Location, string>                   OnRestartBlackjackGame;
        public event Action                                     OnRoomJoined;
        public event Action<BlackjackPlayerData>                OnPlayerAddedToSeatAction;
        public event Action<PlayerActionHitData>                OnHitAction;
        public event Action<PlayerActionSplitData>              OnSplitAction;
        public event Action<DealerCardsData>                    OnDealerCardsAction;
        public event Action<InitRoundData>                      OnInitRoundAction;
        public event Action<PlayerActionDoubleData>             OnDoubleAction;
        public event Action<NextDecisionData>                   OnNextActionAction;
        public event Action<EndRoundData>                       OnEndRoundAction;
        public event Action<AskBetData>                         OnAskBetAction;
        public event Action                                     OnMaintenance;
        public event Action<int,int,int>                        OnProcessAppearanceChanged;

        /// <summary>
        /// Command id of the pending PlayGame request, where -1 means none is pending, so
        /// PlayBlackjackGame and OnCallFailed can ignore replies to other calls.
        /// </summary>
        private int callId = -1;


        private BlackjackViewComponent mView;

        private BlackjackClientServerServiceComponent blackjackClient;

        private string saloonId;
        private string serverIp;

        private string uid;
        private string gameId;

        private bool freshStart;
        /// <summary>
        /// Set true only at the end of PlayBlackjackGame, once blackjackClient exists and is wired,
        /// and reset by DestroySession; leaving and teardown branch on it.
        /// </summary>
        private bool _init;

        private Location location;

        public BlackjackViewComponent view
        {
            get { return mView; }
        }

        public bool init { get { return _init; } set { _init = value; } }

        /// <summary>
        /// Must run before any other member, because it stores the location that nearly every
        /// method reads. The view is built on a new GameObject and given a back reference to this
        /// controller.
        /// </summary>
        public void Init(string _gameId, string _saloonId, Location _location, bool _reconnect, bool _freshStart = true)
        {
            ExternalCommunicator.Instance.OnCallFailed += OnCallFailed;
            uid = _location.uid;
            location = _location;

            saloonId = _saloonId;
            gameId = _gameId;

            reconnect = _reconnect;
            freshStart = _freshStart;


            GameObject viewParent = new GameObject("BlackjackView");
            mView = viewParent.AddComponent<BlackjackViewComponent>();
            mView.uid = uid;
            mView.blackjackController = this;
            mView.Init(_location);

            // Random.Range with int arguments excludes the upper bound, so sessionId falls in 0 to
            // 9999.
            sessionId = UnityEngine.Random.Range(0,10000);

            BlackjackEventHandler.Instance.OnLeaveRoom += HandleOnLeaveRoom;
            
            // On reconnect the info popup is skipped and the game is requested at once.
            if (_reconnect) {
                CallPlayGameService();
            }
            else {
                InitPreBjPopupFlow();
            }            
        }

        /// <summary>
        /// The popup's close event passes "play" or "close" to initPreBjPopupFlowInitPopup;
        /// DestroySession removes this subscription.
        /// </summary>
        private void InitPreBjPopupFlow()
        {
            TopBarController.Instance.OpenBlackjackInfoPopup(this.location);            
            TopBarController.Instance.OnBlackjackInfoPopupClosedEvent += initPreBjPopupFlowInitPopup;
        }

        /// <summary>
        /// Before init there is no server client, so the stop is only raised locally; after init a
        /// leave request goes to the server instead.
        /// </summary>
        public void HandleForceLeave()
        {
            if (init)
                blackjackClient.RequestToLeave();
            else
                OnBlackjackSessionStoppedEvent();
        }

        /// <summary>
        /// Kept per controller, so only the first CheckForInitialPopup call can return true.
        /// </summary>
        bool popupShownInSession = false;
        public bool CheckForInitialPopup() {
            bool showOnInit = false;
            // The else-if binds to the inner if. With no dont-show data the result is true; with a
            // dont-show entry for this location's uid it is false; with dont-show data but no
            // entry for this uid it is true.
            if (!popupShownInSession)                
                if (!Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(), false).HasField("initSaloonPopupDontShow"))
                    showOnInit = true;
                else if (Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(), false)["initSaloonPopupDontShow"].HasField(location.uid))
                    showOnInit = false;
                else
                    showOnInit = true;
            
            // Set even when the result is false, so every later call returns false.
            popupShownInSession = true;
            
            return showOnInit;
        }

        /// <summary>
        /// Any action string other than "play" or "close" is ignored.
        /// </summary>
        public void initPreBjPopupFlowInitPopup(string action){
            switch(action) {
                    case "play":
                        CallPlayGameService();
                        break;

                    case "close":
                        HandleOnLeaveRoom();
                        break;
                }           
        }


        /// <summary>
        /// Uses location.saloonId, not the saloonId passed to Init. The reply handler is attached
        /// before the request is sent, and the returned command id is kept for matching.
        /// </summary>
        public void CallPlayGameService() {
            Singleton<AnalyticsHandler>.Instance.DeltaBJPokerEvent(location.type.ToString(), location.name, location.uid, location.blackjackTemplate.worldTemplateId.ToString());
            ExternalCommunicator.Instance.blackjackService.OnPlayGame += PlayBlackjackGame;
            callId = ExternalCommunicator.Instance.blackjackService.PlayGame(location.saloonId, gameId);
        }

        public void PlayBlackjackGame(JSONObject data, int cmdId) {
            // A reply arriving when nothing is pending, for example after OnCallFailed already
            // stopped the session, is dropped.
            if (callId == -1) {
                return;
            }

            // All PlayGame replies share this event, so only the one whose cmdId matches the
            // stored callId is taken.
            if (callId != cmdId) {
                return;
            }

            // Clearing the id and detaching the handler keeps a repeated reply from building a
            // second client.
            callId = -1;

            ExternalCommunicator.Instance.blackjackService.OnPlayGame -= PlayBlackjackGame;

            // The server's integer game id replaces gameId, so restarts and stop events from here
            // on carry it.
            string id = data["id"].i.ToString();
            string serverIp = data["serverIp"].str;

            if (data["serverIp"].str != serverIp) {
                Debug.LogError("ServerIp is hardcoded but should be dynamic!");
            }

            Debug.Log("serverIp:" + serverIp);
            gameId = id;
            this.serverIp = serverIp;

            // Each handler attached below is detached in DestroySession in the same order; a new
            // one must be added to both lists.
            blackjackClient = SmartFoxClientServerCommunicator.Instance.CreateBlackjackService(id, serverIp, Singleton<UserGameInfo>.Instance.userId);
            blackjackClient.OnRoomJoined += OnRoomJoinedEvent;
            blackjackClient.OnExitRoomRequest += HandleOnExitRoomRequest;
            blackjackClient.OnPlayerLeaves += HandleOnPlayerLeaves;
            blackjackClient.OnPlayerAddedToSeat += OnPlayerAddedToSeatEvent;
            blackjackClient.OnHit += OnHitEvent;
            blackjackClient.OnSplit += OnSplitEvent;
            blackjackClient.OnDealerCards += OnDealerCardsEvent;
            blackjackClient.OnInitRound += OnInitRoundEvent;
            blackjackClient.OnDouble += OnDoubleEvent;
            blackjackClient.OnNextAction += OnNextActionEvent;
            blackjackClient.OnEndRound += OnEndRoundEvent;
            blackjackClient.OnAskBet += OnAskBetEvent;
            blackjackClient.OnSfResponseTime += OnResponseTimeEvent;
            blackjackClient.OnConnectionFailed += OnConnectionFailedEvent;
            blackjackClient.OnError += OnErrorEvent;
            blackjackClient.OnUpdateAchievement += OnAchievementUpdateEvent;
            blackjackClient.OnMaintenanceMode += OnMaintenanceModeEvent;
            blackjackClient.OnSfConnectionStateReport += OnSfConnectionStateReport;
            blackjackClient.OnConnectionLost += OnDisconnectedEvent;
            blackjackClient.OnRestartGame += RestartBlackjackGame;

            view.OnActionTimeout += HandleOnActionTimeout;
            TopBarController.Instance.OnExitRoomLeavePopupEvent += OnPlayerExits;
            Singleton<UserGameInfo>.Instance.OnChipsChangedWithDifference += UpdateChips;

            // Set only after all subscriptions, so HandleForceLeave, HandleOnLeaveRoom and
            // DestroySession treat the client as usable from here on.
            init = true;

            ///Subscribe Looks
            Singleton<UserGameInfo>.Instance.OnHatIdChanged     += OnAppearaceChanged;
            Singleton<UserGameInfo>.Instance.OnShirtIdChanged   += OnAppearaceChanged;
            Singleton<UserGameInfo>.Instance.OnButtonIdChanged  += OnAppearaceChanged;

           
            Debug.Log("Blackjack session controller inited with session.");
        }

        /// <summary>
        /// Only chip increases are reported to the server as purchases. A diff of 500 calls
        /// ProcessChipsBought, while 0 or -200 does nothing. While updateLock is set, every change
        /// is ignored.
        /// </summary>
        public void UpdateChips(long diff)
        {
            if (updateLock)
                return;

            if (diff <= 0)
                return;

            blackjackClient.ProcessChipsBought();
        }

        /// <summary>
        /// The changed id is ignored. All three current appearance ids are sent together, so one
        /// handler serves hat, shirt and button changes.
        /// </summary>
        public void OnAppearaceChanged(int id)
        {
            OnProcessAppearanceChanged(Singleton<UserGameInfo>.Instance.hatId, Singleton<UserGameInfo>.Instance.shirtId, Singleton<UserGameInfo>.Instance.buttonId);
        }

        /// <summary>
        /// The time the view reports becomes the deadline of the action that is currently running.
        /// </summary>
        private void HandleOnActionTimeout(double time)
        {
            setActionTimeOut(time);
        }

        private void HandleOnPlayerLeaves()
        {
            Debug.Log("HandleOnPlayerLeaves");
           
            OnBlackjackSessionStoppedEvent();
        }

        /// <summary>
        /// The server's moneydiff number is narrowed to float and shown in the exit popup for this
        /// location.
        /// </summary>
        private void HandleOnExitRoomRequest(JSONObject _data)
        {
            float moneyDiff         = (float)_data["moneydiff"].n;
            TopBarController.Instance.OpenExitRoomPopup(moneyDiff, this.location);
        }

        /// <summary>
        /// The pre-session subscriptions are removed every time, and the client ones only while
        /// init is set. Removing a handler that is not attached does nothing for C# events, so a
        /// repeated call is only a set of no-op removals.
        /// </summary>
        public void DestroySession()
        {
            TopBarController.Instance.OnBlackjackInfoPopupClosedEvent -= initPreBjPopupFlowInitPopup;
            Singleton<BlackjackEventHandler>.Instance.OnLeaveRoom -= HandleOnLeaveRoom;
            ExternalCommunicator.Instance.blackjackService.OnPlayGame -= PlayBlackjackGame;
            ExternalCommunicator.Instance.OnCallFailed -= OnCallFailed;
            if (init) {
                init = false;

                Debug.Log("Destroy Session Init");

                SmartFoxClientServerCommunicator.Instance.DestroySmartfoxService(blackjackClient);
                blackjackClient.OnRoomJoined -= OnRoomJoinedEvent;
                blackjackClient.OnExitRoomRequest -= HandleOnExitRoomRequest;
                blackjackClient.OnPlayerLeaves -= HandleOnPlayerLeaves;
                blackjackClient.OnPlayerAddedToSeat -= OnPlayerAddedToSeatEvent;
                blackjackClient.OnHit -= OnHitEvent;
                blackjackClient.OnSplit -= OnSplitEvent;
                blackjackClient.OnDealerCards -= OnDealerCardsEvent;
                blackjackClient.OnInitRound -= OnInitRoundEvent;
                blackjackClient.OnDouble -= OnDoubleEvent;
                blackjackClient.OnNextAction -= OnNextActionEvent;
                blackjackClient.OnEndRound -= OnEndRoundEvent;
                blackjackClient.OnAskBet -= OnAskBetEvent;
                blackjackClient.OnSfResponseTime -= OnResponseTimeEvent;
                blackjackClient.OnConnectionFailed -= OnConnectionFailedEvent;
                blackjackClient.OnError -= OnErrorEvent;
                blackjackClient.OnUpdateAchievement -= OnAchievementUpdateEvent;
                blackjackClient.OnMaintenanceMode -= OnMaintenanceModeEvent;
                blackjackClient.OnSfConnectionStateReport -= OnSfConnectionStateReport;
                blackjackClient.OnConnectionLost -= OnDisconnectedEvent;
                blackjackClient.OnRestartGame -= RestartBlackjackGame;
                view.OnActionTimeout -= HandleOnActionTimeout;
                TopBarController.Instance.OnExitRoomLeavePopupEvent -= OnPlayerExits;
                Singleton<UserGameInfo>.Instance.OnChipsChangedWithDifference -= UpdateChips;

                TopBarController.Instance.CloseBlackjackInfoPopup();

                ///Usubscribe Looks
                Singleton<UserGameInfo>.Instance.OnHatIdChanged -= OnAppearaceChanged;
                Singleton<UserGameInfo>.Instance.OnShirtIdChanged -= OnAppearaceChanged;
                Singleton<UserGameInfo>.Instance.OnButtonIdChanged -= OnAppearaceChanged;

                // Drops queued messages that were not yet replayed; currentAction itself is not
                // reset here.
                actionBuffer.Clear();
            }
        }

        /// <summary>
        /// Leaves the current game id and location in BlackjackGamesController as the next game
        /// before the session stops.
        /// </summary>
        private void RestartBlackjackGame() {
            BlackjackGamesController.Instance.nextGameId = gameId;
            BlackjackGamesController.Instance.nextGame = location;
            OnBlackjackSessionStoppedEvent();
        }

        /// <summary>
        /// Only a failure of the pending PlayGame request ends the session; failures of other calls
        /// are ignored here.
        /// </summary>
        private void OnCallFailed(WWWRequest _wwwRequest) {
            if (callId == _wwwRequest.cmdId) {
                ExternalCommunicator.Instance.OnCallFailed -= OnCallFailed;
                OnBlackjackSessionStoppedEvent();
            }
        }

        public void OnSfConnectionStateReport(BaseClientServerServiceComponent.ConnectionState connectionState) {
            BlackjackEventHandler.Instance.ReportSfStatusReport(connectionState);
        }

        private void OnPlayerExits(bool isSwitch, int _viewId) {
            blackjackClient.RequestToLeave();
        }

        /// <summary>
        /// Closes the exit popup before raising the event, so every stop path leaves that popup
        /// shut.
        /// </summary>
        public void OnBlackjackSessionStoppedEvent() {
            Debug.Log("OnBlackjackSessionStoppedEvent");
            TopBarController.Instance.OnCloseExitRoomPopup();
            if (OnBlackjackSessionStopped != null) OnBlackjackSessionStopped(gameId);
        }

        /// <summary>
        /// Each progress value is truncated to int before it is passed on, so 3.7 becomes 3.
        /// </summary>
        private void OnAchievementUpdateEvent(JSONObject _data) {
            List<JSONObject> achievements = _data["progressList"].list;

            for (var i = 0; i < achievements.Count; i++) {
                JSONObject achievement = achievements[i];
                string progressKeyword = achievement["keyword"].str;
                int progressValue = (int)achievement["value"].n;

                Singleton<AchievementsController>.Instance.addProgression(progressKeyword, progressValue);
            }
        }

        private void OnMaintenanceModeEvent(JSONObject _data) {
            if (OnMaintenance != null) OnMaintenance();
        }

        /// <summary>
        /// Once the room is joined, tells the server the player is ready to sit. It sends the
        /// analytics session id, the location data and the current doubleXp and bet config.
        /// </summary>
        private void OnRoomJoinedEvent() {
            blackjackClient.SendReadyToSit(Singleton<AnalyticsHandler>.Instance.GetDeltaSessionID(), location.name, location.uid, location.blackjackTemplate.worldTemplateId.ToString(), Singleton<BlackjackGamesController>.Instance.doubleXp, Singleton<BlackjackGamesController>.Instance.chosenBetsConfig);
        }

        public void OnConnectionFailedEvent() {
            if (OnConnectionFailed != null) OnConnectionFailed(blackjackClient);
        }

        private void OnResponseTimeEvent(float seconds) {
            BlackjackEventHandler.Instance.ReportSfResponseTime(seconds);
        }

        protected virtual void OnDisconnectedEvent(string reason) {
            if (OnConnectionLost != null) OnConnectionLost();
        }

        private void OnErrorEvent(JSONObject _data) {
            ExternalCommunicator.Instance.errorService.HandleError(_data);
        }

        /// <summary>
        /// Marks the player as seated, so HandleOnLeaveRoom uses RequestExitBlackjack rather than
        /// RequestToLeave. The flag is set when the message is queued, not when it is replayed.
        /// </summary>
        private void OnPlayerAddedToSeatEvent(JSONObject _data) {
            playerSitDown = true;
            addAction("OnPlayerAddedToSeat", _data);
        }

        /// <summary>
        /// These server handlers don't act on the message. They queue it under the name of the
        /// public method that will handle it.
        /// </summary>
        private void OnHitEvent(JSONObject _data) {
            addAction("OnHit", _data);
        }

        private void OnSplitEvent(JSONObject _data) {
            addAction("OnSplit", _data);
        }

        private void OnDealerCardsEvent(JSONObject _data) {
            addAction("OnDealerCards", _data);
        }

        private void OnInitRoundEvent(JSONObject _data) {
            addAction("OnInitRound", _data);
        }

        private void OnDoubleEvent(JSONObject _data) {
            addAction("OnDouble", _data);
        }

        private void OnNextActionEvent(JSONObject _data) {
            addAction("OnNextAction", _data);
        }

        private void OnEndRoundEvent(JSONObject _data) {
            addAction("OnEndRound", _data);
        }

        private void OnAskBetEvent(JSONObject _data) {
            addAction("OnAskBet", _data);
        }

        /// <summary>
        /// This method and the seven after it are found by name through reflection in
        /// procesNextAction. Type.GetMethod(string) finds only public methods and throws on an
        /// ambiguous overload, so renaming, hiding or overloading them breaks the replay.
        /// </summary>
        public void OnPlayerAddedToSeat(JSONObject _data) {
            BlackjackPlayerData newPlayerData = new BlackjackPlayerData(_data);

            // A value of -1 means the server left the field unset; any other value overwrites the
            // local chip count.
            if (newPlayerData.currentChips != -1) {
                Singleton<UserGameInfo>.Instance.chips = (long)newPlayerData.currentChips;
            }
            if (newPlayerData.chosenBetConfig != -1) {
                List<BlackjackBet> chosenBets = new List<BlackjackBet>();

                Singleton<BlackjackGamesController>.Instance.chosenBetsConfig = newPlayerData.chosenBetConfig;
                // Each config takes four consecutive bets from the template, so config 2 takes
                // bets[4] to bets[7]. Any other value leaves the list empty, and it is still
                // assigned to ChosenBets.
                switch (Singleton<BlackjackGamesController>.Instance.chosenBetsConfig) {
                    case 1:
                        chosenBets.Add(location.blackjackTemplate.bets[0]);
                        chosenBets.Add(location.blackjackTemplate.bets[1]);
                        chosenBets.Add(location.blackjackTemplate.bets[2]);
                        chosenBets.Add(location.blackjackTemplate.bets[3]);
                        break;

                    case 2:
                        chosenBets.Add(location.blackjackTemplate.bets[4]);
                        chosenBets.Add(location.blackjackTemplate.bets[5]);
                        chosenBets.Add(location.blackjackTemplate.bets[6]);
                        chosenBets.Add(location.blackjackTemplate.bets[7]);
                        break;

                    case 3:
                        chosenBets.Add(location.blackjackTemplate.bets[8]);
                        chosenBets.Add(location.blackjackTemplate.bets[9]);
                        chosenBets.Add(location.blackjackTemplate.bets[10]);
                        chosenBets.Add(location.blackjackTemplate.bets[11]);
                        break;
                }

                Singleton<BlackjackGamesController>.Instance.ChosenBets = chosenBets;
            }

            // Raised synchronously. The action then stays current until actionFinished is called
            // or its deadline passes.
            OnPlayerAddedToSeatAction(newPlayerData);
        }

        public void OnHit(JSONObject _data) {
            PlayerActionHitData hitData = new PlayerActionHitData(_data);
            OnHitAction(hitData);
        }

        public void OnSplit(JSONObject _data) {
            PlayerActionSplitData splitData = new PlayerActionSplitData(_data);
            OnSplitAction(splitData);
        }

        public void OnDealerCards(JSONObject _data) {
            DealerCardsData dealerCardsData = new DealerCardsData(_data);
            OnDealerCardsAction(dealerCardsData);
        }

        public void OnInitRound(JSONObject _data) {
            InitRoundData initRoundData = new InitRoundData(_data);
            OnInitRoundAction(initRoundData);
        }


        public void OnDouble(JSONObject _data) {
            PlayerActionDoubleData doubleData = new PlayerActionDoubleData(_data);
            OnDoubleAction(doubleData);
        }

        public void OnNextAction(JSONObject _data) {
            NextDecisionData nextDecisionData = new NextDecisionData(_data);
            OnNextActionAction(nextDecisionData);
        }

        public void OnEndRound(JSONObject _data) {
            EndRoundData endRoundData = new EndRoundData(_data);
            OnEndRoundAction(endRoundData);
        }


        public void OnAskBet(JSONObject _data) {
            AskBetData askBetData = new AskBetData(_data);
            OnAskBetAction(askBetData);
        }

        /// <summary>
        /// Only "bet" is sent to analytics, with the amount truncated to int, so 25.9 becomes 25.
        /// Every action, bet included, is then forwarded to the server.
        /// </summary>
        public void HandleOnProcessBjAction(string _action, int _handId, double _betAmount) {
            Debug.Log("_action" + _action + " _betAmount:" + _betAmount);

            switch (_action) {
                case "bet":
                    Singleton<AnalyticsHandler>.Instance.DeltaBlackjackAction(location.type.ToString(), location.name, location.uid, location.blackjackTemplate.worldTemplateId.ToString(), (int)_betAmount, _action);
                    break;
            }

            blackjackClient.ProcessAction(_action, _handId, _betAmount);
        }

        //process action with new buffer
        public List<ActionData> actionBuffer = new List<ActionData>();        
        /// <summary>
        /// The action being handled. It stays at actionBuffer[0] until removeAction takes it out,
        /// so a null value means nothing is waiting.
        /// </summary>
        public ActionData currentAction;
        /// <summary>
        /// Counts frames since the last timeout check; Update resets it at 15.
        /// </summary>
        public int frameCounter;

        /// <summary>
        /// A timeOut of 0 means no deadline. The timeout check runs before processing, so an
        /// expired current action doesn't hold back the new one.
        /// </summary>
        public void addAction(string _function, JSONObject _data) {
            ActionData action = new ActionData();
            action.data = _data;
            action.function = _function;
            action.timeOut = 0;

            actionBuffer.Add(action);

            checkActionTimeout();

            procesNextAction();
        }

        /// <summary>
        /// Ends the current action and starts the next queued one, if any.
        /// </summary>
        public void actionFinished() {
            removeAction();

            procesNextAction();
        }

        /// <summary>
        /// Removes by reference, so it must only be called while an action is running.
        /// </summary>
        private void removeAction() {
            actionBuffer.RemoveAt(actionBuffer.IndexOf(currentAction));
            currentAction = null;
        }


        /// <summary>
        /// The deadline is absolute, in UnixTimeNow units. With now at 1000 and _timeOut at 15, the
        /// deadline is 1015. With no running action the call is ignored.
        /// </summary>
        public void setActionTimeOut(double _timeOut) {
            if (currentAction == null) {
                return;
            }

            double time = UITools.UnixTimeNow();
            currentAction.timeOut = time + _timeOut;
        }

        /// <summary>
        /// Returns true only when it dropped an expired action; the caller must then start the next
        /// one, as Update does.
        /// </summary>
        public bool checkActionTimeout() {
            if (currentAction == null || currentAction.timeOut == 0) {
                return false;
            }
            double time = UITools.UnixTimeNow();

            if (currentAction.timeOut < time) {
                removeAction();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Handles one action at a time. currentAction is set before the invoke, so a handler that
        /// calls actionFinished at once removes the right entry and moves on.
        /// </summary>
        public void procesNextAction() {
            if (currentAction != null) {
                //wating for action to be finished
                return;
            }
            if (actionBuffer.Count > 0) {
                currentAction = actionBuffer[0];

                System.Reflection.MethodInfo method = typeof(BlackjackController).GetMethod(currentAction.function);

                Debug.Log("<color=orange>" + currentAction.function + ", " + method + ", " + currentAction.data + "</color>");
                method.Invoke(this, new object[] { currentAction.data });
            }
        }

        public void nextDecicion(JSONObject _data) {
        }

        /// <summary>
        /// Checking every 15 frames means an expired action can stay current for up to 15 more
        /// frames, about a quarter second at 60 fps.
        /// </summary>
        private void Update() {
            frameCounter++;

            if (frameCounter == 15) {
                bool any = checkActionTimeout();
                if (any) {
                    procesNextAction();
                }
                frameCounter = 0;
            }
        }

        private int sessionId;
        /// <summary>
        /// Public switch, read only by UpdateChips, that stops chip increases from being reported.
        /// </summary>
        public bool updateLock;

        private bool playerSitDown;

        /// <summary>
        /// Copied from Init, whose argument chooses between an immediate play request and the popup
        /// flow.
        /// </summary>
        private bool reconnect;


        /// <summary>
        /// Picks the way out from how far the session got: no client yet, connected but not seated,
        /// or seated.
        /// </summary>
        private void HandleOnLeaveRoom() {
            Debug.Log("<color=orange> Blackjack: HandleOnLeaveRoom</color>");

            Debug.Log("init:"+init + " playerSitDown:"+playerSitDown);

            closePopups();

            if (!init) {
                //backbutton when view not yet set up - player has clicked on a bj game
                Singleton<BlackjackGamesController>.Instance.StopGames();
            }
            else if (playerSitDown) {
                // A seated player leaves through RequestExitBlackjack.
                blackjackClient.RequestExitBlackjack();
            }
            else {
                // Connected but not yet seated, so a plain leave request is enough.
                blackjackClient.RequestToLeave();
            }
        }

        /// <summary>
        /// Closes both popups this controller can open, the info popup and the exit popup.
        /// </summary>
        public void closePopups() {
            TopBarController.Instance.CloseBlackjackInfoPopup();
            TopBarController.Instance.OnCloseExitRoomPopup();
        }
    }
}
