/*
 * Maintains one SmartFox client connection for a Unity object and tracks its health. init
 * registers the callbacks and connects; a successful connection logs into the zone, login sends a
 * joinRoom extension request, and the room-join event sets the state to ONLINE and starts a
 * ping-pong loop. Each ping carries the client time, and its reply updates the estimated server
 * time and the lag meter, then schedules the next ping 4 seconds later. Update counts the time
 * spent waiting for a reply and switches to DISCONNECTED after 7 seconds, which starts an internet
 * re-check whose verified result raises OnRestartGame. Because ThreadSafeMode queues SmartFox
 * events, no handler runs unless FixedUpdate calls ProcessEvents.
 */
using System;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;

namespace com.norvira.gop_tt.communications.smartfox.services
{
    /// <summary>
    /// Subclasses can override init, joinRoom, OnExtensionResponse, OnConnectionLostEvent and
    /// DestroySelf, and an override that replaces a base method takes over that step of the
    /// connect, login, join and ping chain.
    /// </summary>
    public class BaseClientServerServiceComponent : MonoBehaviour
    {
        /// <summary>
        /// This is the command name OnExtensionResponse matches for replies to the
        /// "updatePingPongRequest" requests sent by sendCustomPingPong.
        /// </summary>
        public const string PING_PONG_RESPONDS = "pingPongResponds";

        /// <summary>
        /// The code here only ever assigns OFFLINE (the initial value), ONLINE, DISCONNECTED and
        /// KILLED.
        /// </summary>
        public enum ConnectionState
        { KILLED = 0, DISCONNECTED = 1, OFFLINE = 2, ONLINE = 3, ERROR = 4, RESPONSE_PENDING_TO_LONG = 5, RESPONSE_PENDING = 6, OK = 7 }

        public int userId;

        public string roomId = string.Empty;
        public SmartFox _thisSfs;

        // variables availables in the inspector
        public string serverIp;
        public string zone;

        public string lastError;

        private bool joinRoomRequestCalled = false;
        public double startTime=0;
        public double endTime=0;
        
        private float _responseTime=0f;
        private int _responseTimeSec = 0;
        private bool _pingPongBusy=false;


        private float _connectionMeterSF= 0f;
        /// <summary>
        /// Denominator of the lag meter: a lag of this many whole seconds fills the meter.
        /// </summary>
        private int _maxTimeOutSF = 7;

        private float testF=0;
        private bool testDone=false;

        public ConnectionState _sfsConnectionState = ConnectionState.OFFLINE;
        public ConnectionState sfsConnectionState
        {
            get
            {
                return _sfsConnectionState;
            }
            set
            {
                if (_sfsConnectionState != value)
                {
                    _sfsConnectionState = value;
                    // Listeners hear only real transitions, because setting the state it already
                    // holds returns before the event.
                    if (OnSfConnectionStateReport != null)
                    {
                        OnSfConnectionStateReport (_sfsConnectionState);
                    }
                }
            }
        }
        public event Action<string> OnConnectionLost;
        public event Action<int> OnLagNotification;
        public event Action OnTokenUpdated;
        public event Action OnConnectionRetry;
        public event Action OnConnectionResume;
        public event Action<float> OnSfResponseTime;
        public event Action<ConnectionState> OnSfConnectionStateReport;
        public event Action OnConnectionFailed;
        public event Action OmRoomRemoved;
        public event Action OnRestartGame;

        private Room sfsRoom;

        private bool _isDisconnected=false;

        public void OnTimePendingSmartFox(int seconds)
        {
            // The meter is lag divided by 7 and clamped to 0..1, e.g. 3 seconds gives about 0.43
            // and 9 seconds gives 1.29, which is clamped to 1.
            ConnectionMeterSF = (float)seconds /(float)_maxTimeOutSF;
            // Listeners hear the meter only when something subscribed to OnSfResponseTime.
            if (OnSfResponseTime != null)
                OnSfResponseTime.Invoke (ConnectionMeterSF);
            if (Debug.isDebugBuild)
            {
                Debug.Log ("<color=red>OnTimePendingSmartFox seconds= " + seconds + " ConnectionMeterSF= " + ConnectionMeterSF + "</color>");
            }
        }

        public SmartFox sfs
        {
            get
            {
                if (_thisSfs == null)
                {
                    // Any read of sfs while none is held builds a fresh client, including after
                    // OnConnection clears it; that new client has none of init's listeners until
                    // init runs again.
                    _thisSfs = getSmartfoxTCPConnection (serverIp);
                }
                return _thisSfs;
            }
            set
            {
              _thisSfs = value;
            }
        }


        public bool isDisconnected
        {
            get
            {
                // Reading sfs here creates a client when none is held; otherwise the getter
                // returns the flag that callers set.
                if (sfs == null)
                {
                    return true;
                }

                return _isDisconnected;
            }
            set
            {
                _isDisconnected = value;
            }
        }

        //Represents the lag in seconds
        public float ResponseTime
        {
            get
            {
                return _responseTime;
            }
            set
            {
                _responseTime = value;
                // Whole seconds are kept for the meter, so 2.6 seconds of lag is reported as 2.
                ResponseTimeSec = Mathf.FloorToInt(_responseTime);
            }
        }
    

        //Represents the lag in seconds
        private int ResponseTimeSec
        {
            get
            {
                return _responseTimeSec;
            }
            set
            {
                if (value != _responseTimeSec)
                {
                    _responseTimeSec = value;
                }
            }
        }


        private float _lastRequestUpdate;
        private float LastRequestUpdate
        {
            get
            {
                return _lastRequestUpdate;
            }
            set
            {
                _lastRequestUpdate = value;
                // The time spent waiting for a reply is accumulated by Update and cleared by any
                // extension response; crossing 7 seconds logs once and moves to DISCONNECTED, and
                // the state check stops repeats while it stays there.
                if (_lastRequestUpdate > 7 && sfsConnectionState !=ConnectionState.DISCONNECTED)
                {
                    Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent ("ConnectionStateDisconnected", "SMARTFOX");
                    Singleton<DebugLogger>.Instance.HelpshiftLog ("SMARTFOX", "ConnectionStateDisconnected");
                    sfsConnectionState = ConnectionState.DISCONNECTED;
                }
            }
        }
           

        public virtual void init()
        {
            // Removing first keeps a repeated init from stacking duplicates of the listeners
            // RemoveHandlers detaches, and of the reachability callback.
            RemoveHandlers();
            sfs.AddEventListener (SFSEvent.CONNECTION, OnConnection);
            sfs.AddEventListener (SFSEvent.CONNECTION_LOST, OnConnectionLostEvent);
            sfs.AddEventListener (SFSEvent.LOGIN, OnLogin);
            sfs.AddEventListener (SFSEvent.LOGIN_ERROR, OnLoginError);
            sfs.AddEventListener (SFSEvent.LOGOUT, OnLogout);
            sfs.AddEventListener (SFSEvent.ROOM_JOIN, OnJoinRoom);
            sfs.AddEventListener (SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
            sfs.AddEventListener (SFSEvent.ROOM_REMOVE, OnRoomRemovedFunction);
            sfs.AddEventListener (SFSEvent.CONNECTION_RESUME, OnConnectionResumeEvent);
            sfs.AddEventListener (SFSEvent.CONNECTION_RETRY, OnConnectionRetryEvent);

            InternetReachabilityVerifier.Instance.statusChangedDelegate += netStatusChanged;

            // After this call, the success callback leads to loginToZone, then OnLogin, joinRoom
            // and OnJoinRoom.
            connect();//do auto connect
        }

        void OnRoomRemovedFunction(BaseEvent e)
        {
            // The event fires for any removed room, so only one whose name equals roomId is passed
            // on.
            Room joinedRoom = (Room)e.Params["room"];

            if(joinedRoom.Name.Equals(roomId))
            {
                if(OmRoomRemoved!=null)
                    OmRoomRemoved ();
            }
        }


        /**
         * SmartFox connect.
         * */
		public void connect()
        {
            // An already connected client skips connect and login and goes straight to the room
            // request; a connect already under way is left alone.
            if (sfs.IsConnected)
            {
                joinRoom();
            }
            else if (!sfs.IsConnecting)
            {
                // Thread-safe mode holds incoming events in a queue until ProcessEvents runs in
                // FixedUpdate, so callbacks execute on Unity's main thread.
                sfs.ThreadSafeMode = true;
                sfs.Connect(serverIp, 9933);
            }
		}

        // configure and return the communication flow with the cloud server
        private SmartFox getSmartfoxTCPConnection(string serverIp)
        {
            // The constructor flag turns on SmartFox debug output only in development builds.
            SmartFox aSfs = new SmartFox(Debug.isDebugBuild);

            //enable blue box
            aSfs.UseBlueBox = true;

            return aSfs;
        }

		public void OnPingPongResponds(BaseEvent e)
		{
            int lagValue = (int)e.Params["lagValue"];
		}

        // Join the current room
        public virtual void joinRoom()
        {
            // The time is kept in Unix milliseconds, the same clock that the ping requests use.
            startTime = UITools.UnixTimeNowMs ();

            SFSObject parameters = new SFSObject();
            parameters.PutUtfString("roomId", roomId);
            sfs.Send(new ExtensionRequest("joinRoom", parameters));
        }

        void netStatusChanged (InternetReachabilityVerifier.Status newStatus)
        {
            switch (newStatus)
            {
                case InternetReachabilityVerifier.Status.NetVerified:
                    // Only a verified result matters, and only after Update has asked for a
                    // re-check; other statuses leave the wait flag set.
                    if (waitingForNetworkStatusToResolve)
                    {
                        Debug.Log ("##### isSFSRecovered #####");
                        Singleton<DebugLogger>.Instance.HelpshiftLog ("SMARTFOX", "RestartPokerGame");
                        if (OnRestartGame != null)
                            OnRestartGame ();
                        // Clearing the flag lets Update start another re-check if the state is
                        // still DISCONNECTED.
                        waitingForNetworkStatusToResolve = false;
                    }
                    break;
                case InternetReachabilityVerifier.Status.Offline:
                    break;
                case InternetReachabilityVerifier.Status.PendingVerification:
                    break;
                case InternetReachabilityVerifier.Status.Error:
                    break;
                case InternetReachabilityVerifier.Status.Mismatch:
                    break;
            }
        }

        void FixedUpdate()
        {
            // Reading sfs never yields null here, since the getter builds a client when none is
            // held.
            if (sfs == null)
                return;
            // When in threadsafe mode, we need to invoke this method manually
            sfs.ProcessEvents();
        }

        private float debugCounter = 0f;
        // callback for the extension responses
        public virtual void OnExtensionResponse(BaseEvent e)
		{
            string cmd = (string)e.Params["cmd"];
            SFSObject dataObject = (SFSObject)e.Params["params"];

            // Any extension response counts as proof that the link is alive, so the wait counter
            // is reset before the command is matched.
            this.LastRequestUpdate = 0f;
            switch (cmd)
            {
                case PING_PONG_RESPONDS:
                    {
                        double localTime, serverTime;
                        // The round trip is added to the server's time, e.g. clientTime 1000, now
                        // 1250 and serverTime 5000 give an sfServerTime of 5250.
                        localTime = (double)(UITools.UnixTimeNowMs() - dataObject.GetDouble ("clientTime"));
                        serverTime = (double)dataObject.GetDouble ("serverTime");
                        Singleton<TimeManager>.Instance.sfServerTime = serverTime + localTime;
                        bool tokenUpdated = dataObject.GetBool ("tokenUpdated");
                        if(tokenUpdated && OnTokenUpdated!=null)
                            OnTokenUpdated ();
                        // This must run before ResponseTime is zeroed, because it reads the whole
                        // seconds measured for the reply that just arrived.
                        OnTimePendingSmartFox (_responseTimeSec);
                        ResponseTime = 0f;
                        _pingPongBusy = false;

                        Singleton<DebugLogger>.Instance.HelpshiftLog ("SMARTFOX","PINGPONG RECEIVED");

                        // A KILLED connection stops the loop; otherwise CancelInvoke keeps only
                        // one pending ping, which is sent 4 seconds later.
                        if (sfsConnectionState != ConnectionState.KILLED)
                        {
                            CancelInvoke ("sendCustomPingPong");
                            Invoke ("sendCustomPingPong", 4);
                        }
                        break;
                    }
            }
		}

        void Update()
        {
            if (_pingPongBusy)
            {
                // Unscaled time keeps the lag measurement correct when Time.timeScale is paused or
                // changed.
                ResponseTime += Time.unscaledDeltaTime;
                LastRequestUpdate += Time.unscaledDeltaTime;
            }
           
            if (sfsConnectionState== ConnectionState.DISCONNECTED && !waitingForNetworkStatusToResolve)
            {
                // The wait flag makes sure only one re-check is requested per disconnection, until
                // netStatusChanged clears it.
                InternetReachabilityVerifier.Instance.forceReverification ();
                waitingForNetworkStatusToResolve = true;
            }
        }

        private float randomSetTime = 0f;
        /// <summary>
        /// This flag is set by Update when a re-check is requested and cleared by netStatusChanged
        /// on a verified network, and while it is set Update asks for no further re-checks.
        /// </summary>
        private bool waitingForNetworkStatusToResolve = false;

        public void FakeDisconnect ()
        {
            // Going through the property raises the state event as a real disconnect would, and
            // Update then starts the network re-check.
            sfsConnectionState = ConnectionState.DISCONNECTED;
        }
        // use this method to send an Extension request
        public void sendCustomPingPong()
		{
            if (sfs == null)
            {
                // This stops the scheduled repeat, although the sfs getter rebuilds a client
                // whenever none is held.
                CancelInvoke ("sendCustomPingPong");
                return;
            }
            Singleton<DebugLogger>.Instance.HelpshiftLog ("SMARTFOX","SEND PINGPONG");
			SFSObject parameters = new SFSObject();
            parameters.PutDouble("clientTime", UITools.UnixTimeNowMs());
            ResponseTime = 0f;
            // Setting the busy flag makes Update start counting lag and wait time until the reply,
            // a connection resume or ForceKilled clears it.
            _pingPongBusy = true;
            // The request is aimed at the room that getRoom finds by name in the client's room
            // list.
            sfs.Send(new ExtensionRequest("updatePingPongRequest", parameters, getRoom()));
		}
			

        public void OnLogin(BaseEvent e)
        {
            joinRoom ();
            Debug.Log ("Login succesfull");
        }

        public void OnLoginError(BaseEvent e)
        {
            Debug.LogError("sf Login Error:"+e.GetType().ToString());
            Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent ("LoginError", "SMARTFOX", e.GetType().ToString());
            Singleton<DebugLogger>.Instance.HelpshiftLog ("SMARTFOX", "LoginError error:"+e.GetType().ToString());
        }

        public void OnLogout(BaseEvent e)
        {
        }
        public void OnJoinRoom(BaseEvent e)
        {
            // Joining the room marks the link as usable and starts the first ping immediately,
            // while later pings are scheduled from each reply.
            sfsConnectionState = ConnectionState.ONLINE;

            sendCustomPingPong ();

        }

        public void OnConnectionRetryEvent(BaseEvent e)
        {
            Debug.LogError ("BaseClientServerServiceComponent- CONNECTION RETRY");

            Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent ("ConnectionRetry", "SMARTFOX");
            Singleton<DebugLogger>.Instance.HelpshiftLog ("SMARTFOX", "OnConnectionRetryEvent");

            if (OnConnectionRetry != null) {
                OnConnectionRetry ();
            }
        }

        public void OnConnectionResumeEvent(BaseEvent e)
        {
            Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent ("ConnectionResume", "SMARTFOX");
            // The reason parameter is optional, and an empty string is logged when it is missing.
            Singleton<DebugLogger>.Instance.HelpshiftLog ("SMARTFOX", "OnConnectionResumeEvent reason:"+(!e.Params.Contains("reason")?string.Empty:e.Params["reason"].ToString()));
            Debug.LogError ("BaseClientServerServiceComponent - CONNECTION RESUME");

            ResponseTime = 0f;
            // Any ping that was outstanding before the interruption is dropped and the loop
            // restarts 4 seconds later, unless the connection was killed.
            _pingPongBusy = false;
            if (sfsConnectionState != ConnectionState.KILLED)
            {
                CancelInvoke ("sendCustomPingPong");
                Invoke ("sendCustomPingPong", 4);
            }
            if (OnConnectionResume != null)
            {
                OnConnectionResume ();
            }
        }

        public void OnConnection(BaseEvent e)
        {
            // On failure the client is dropped and OnConnectionFailed lets listeners decide
            // whether to retry, since nothing here reconnects.
            bool success = (bool)e.Params["success"];

            if (success)
            {
                Debug.Log ("Connection succesfull");
                loginToZone ();
            }
            else
            {
                // Save error message
                lastError = (string)e.Params["errorMessage"];
                Debug.LogError ("BaseClientServerServiceComponent - Can't connect to server!" + e.Params["errorMessage"]);
                Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent ("ConnectionError", "SMARTFOX", e.Params["errorMessage"].ToString());
                Singleton<DebugLogger>.Instance.HelpshiftLog ("SMARTFOX",  "OnConnectionError error:"+e.Params["errorMessage"].ToString());
                if (OnConnectionFailed != null)
                {
                    OnConnectionFailed ();
                }
                sfs = null;//to avoid looong calc in GC
            }
        }


        public float ConnectionMeterSF
        {
            get
            {
                return _connectionMeterSF;
            }
            set
            {
                // Values are clamped into 0..1, so a lag above 7 seconds shows as a full meter.
                if (value > 1f)
                {
                    _connectionMeterSF = 1f;
                }
                else if (value < 0f)
                {
                    _connectionMeterSF	 = 0f;
                }
                else
                {
                    _connectionMeterSF = value;
                }
            }
        }

        public void loginToZone()
        {
            // The login uses an empty user name and password, so the zone configured on the server
            // decides the identity.
            sfs.Send(new LoginRequest("", "", zone));
        }

        public void ForceKilled()
        {
            // KILLED blocks the ping rescheduling done in the reply and resume handlers, and
            // removing the handlers stops further callbacks.
            sfsConnectionState = ConnectionState.KILLED;
            _pingPongBusy = false;
            CancelInvoke ("sendCustomPingPong");
            RemoveHandlers ();
        }

        public void KillConnection()
        {
            // No null check or exception handling is done, so this relies on the getter creating a
            // client when none exists.
            Debug.LogError("KillConnection - Connection mode:"+sfs.ConnectionMode);
            sfs.Disconnect ();
        }

        public void ForceDisconnect ()
        {
            if (sfs == null)
            {
                return;
            }
            try
            {
                // Any exception thrown by Disconnect is discarded, so the call cannot interrupt
                // the caller.
                sfs.Disconnect ();
            }
            catch (Exception)
            {
            }
        }

        public virtual void OnConnectionLostEvent(BaseEvent e)
        {
            // The reason is forwarded to OnConnectionLost, and the connection state is left
            // unchanged here.
            Debug.LogError("BaseClientServerServiceComponent - Connection lost!!:"+e.Params["reason"].ToString());

            Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent ("ConnectionLost", "SMARTFOX", e.Params["reason"].ToString());
            Singleton<DebugLogger>.Instance.HelpshiftLog ("SMARTFOX", "OnConnectionLostEvent error:"+e.Params["reason"].ToString());
            if (OnConnectionLost != null) OnConnectionLost (e.Params["reason"].ToString());
        }

		// When you quit the application
		void OnDestroy()
		{
            if (sfs == null)
                return;
			// Every listener is removed before disconnecting, so the disconnect's own events reach
			// none of these handlers.
			sfs.RemoveAllEventListeners();
			//Request disconnection
			sfs.Disconnect();
            CancelInvoke ("sendCustomPingPong");

        }

        public Room getRoom()
        {
            // The room is looked up by the name held in roomId, and the result is cached in
            // sfsRoom.
            sfsRoom = sfs.GetRoomByName(roomId.ToString());
            return sfsRoom;
        }

        public virtual void DestroySelf()
        {
            CancelInvoke ("sendCustomPingPong");
            RemoveHandlers ();
            // Destroying the GameObject leads Unity to call OnDestroy, which removes the remaining
            // listeners and disconnects.
            Destroy (this.gameObject);
        }

        public void RemoveHandlers()
        {
            //EventListener
            sfs.RemoveEventListener (SFSEvent.CONNECTION, OnConnection);
            sfs.RemoveEventListener(SFSEvent.LOGIN, OnLogin);
            sfs.RemoveEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
            sfs.RemoveEventListener(SFSEvent.LOGOUT, OnLogout);
            sfs.RemoveEventListener (SFSEvent.ROOM_JOIN, OnJoinRoom);
            sfs.RemoveEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
            sfs.RemoveEventListener (SFSEvent.CONNECTION_RESUME, OnConnectionResumeEvent);
            sfs.RemoveEventListener (SFSEvent.CONNECTION_RETRY, OnConnectionRetryEvent);


            InternetReachabilityVerifier.Instance.statusChangedDelegate -= netStatusChanged;
        }
    }
}
