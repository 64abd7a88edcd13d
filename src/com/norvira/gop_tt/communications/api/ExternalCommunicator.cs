/*
 * Runs a single-file queue of API commands over HTTP and manages the session token's lifetime.
 * Each service object's OnCallApi is wired to CallApi, which stamps the payload, adds a checksum
 * and queues it. ProcessQueue sends only the head, and only when pendingCmdId is 0 and the queue
 * is not paused. The response goes through OnWWWResponds, which passes each server response entry
 * to OnSMFResponds, and then the HandleWWWResponds coroutine, which either removes the command and
 * sends the next one or retries it after a delay. LateUpdate watches token age and triggers a
 * heartbeat, a restart screen or a game restart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.norvira.gop_tt.communications.api.services;

namespace com.norvira.gop_tt.communications.api {
	public class ExternalCommunicator : Singleton<ExternalCommunicator> {

		#region ---public-members---

		/// <summary>
		/// Default for CallApi's _timeOutSeconds; it is stored on each command and passed to
		/// WWWRequest.Make on every attempt.
		/// </summary>
		public const int DEFAULT_TIME_OUT = 12;
		public const int MAX_PENDING_CALLS = 1;

		/// <summary>
		/// MakeRequest prefixes this to the method path with no separator, for example apiUrl +
		/// "v1.0/item/get-items.json".
		/// </summary>
		public string apiUrl { get { return _apiUrl; } set { _apiUrl = value; } }
		public string checksum { get { return _checksum; } set { _checksum = value; } }
		/// <summary>
		/// Raised by HandleWWWResponds when a failed command is given up on or gets a 500 to 503
		/// response.
		/// </summary>
		public System.Action<WWWRequest> OnCallFailed;
		/// <summary>
		/// Raised only while ConnectionManager reports no token set, carrying a retry popup
		/// description instead of an automatic retry.
		/// </summary>
		public System.Action<ErrorMessageObject> OnWwwError;
		/// <summary>
		/// Invoked once per entry of the response's data.responseList, including entries whose cmd
		/// is "Error".
		/// </summary>
		public System.Action<JSONObject> OnSMFResponds;
		public System.Action<string> OnConnectionLost;
		public System.Action<int> OnTimeIdle;
		public System.Action<int> OnTimePending;
        /// <summary>
        /// When true, CallApi logs an error and returns -1 without assigning an id or queuing
        /// anything.
        /// </summary>
        public bool Disconnected = false;
        
		#endregion
		#region ---private-members---	

		private string _apiUrl = string.Empty;
		private string _checksum = string.Empty;
		/// <summary>
		/// Fields set through setMasterVariable; addMasterVariables merges them into every payload
		/// built after they are set.
		/// </summary>
		private JSONObject _baseData = new JSONObject();
		/// <summary>
		/// FIFO of commands. The head stays in the list while in flight, so retries resend the same
		/// entry; it leaves only through the end of HandleWWWResponds or Clear.
		/// </summary>
		private List<CMDDataHolder> cmdQueue = new List<CMDDataHolder>();
		/// <summary>
		/// Pre-incremented per call, so ids start at 1 and 0 can mean "nothing in flight" in
		/// pendingCmdId.
		/// </summary>
		private int cmdId;
		/// <summary>
		/// Gate for ProcessQueue: nonzero means a request is in flight. HandleWWWResponds, Resume,
		/// Clear and TryAgain reset it to 0.
		/// </summary>
		private int pendingCmdId;
		private int _timeOut = DEFAULT_TIME_OUT;
		private bool handlingCmdError = false;
		/// <summary>
		/// Method path of the last request sent, attached to analytics events and logs.
		/// </summary>
		public string lastServiceCalled;
		

		private float _timer;
		private int _timerSec;
		private AreaService _areaService;
		private UserService _userService;
		private ErrorService _errorService;
		private BigWinService _bigWinService;
		private AchievementService _achievementService;
		private ItemService _itemService;
		private NotificationService _notificationService;
		private PokerService _pokerService;
		private BlackjackService _blackjackService;
		private PromoMessageService _promoMessageService;
		private LeaderboardService _leaderboardService;
		private BonusSpinService _bonusSpinService;
		private ChallengeService _challengeService;
		/// <summary>
		/// MakeRequest checks the method string for an exact match here; a match passes gzip as
		/// true to WWWRequest.Make.
		/// </summary>
		private List<string> gzipEnabledServices = new List<string>{"v1.0/config/get-game-data.json", "v1.0/item/get-items.json", "v1.0/user/get-friend-list.json", "v1.0/world/get-region-data.json"};
		private float timeUserOffline;

		/// <summary>
		/// State machine for the session token. LateUpdate moves ACTIVE to EXPIRED and then
		/// possibly to PENDING_VERIFICATION. OnHeartbeatComplete returns PENDING_VERIFICATION to
		/// ACTIVE, and netStatusChanged restarts the game while verification is pending.
		/// </summary>
		private TokenState tokenState = TokenState.ACTIVE;
		/// <summary>
		/// Unscaled seconds spent in PENDING_VERIFICATION; LateUpdate compares it with 4 and 10.
		/// </summary>
		private float tokenVerficationTimer = 0f;
		private bool tokenVerficationLoaderSet = false;

		enum TokenState {
			EXPIRED,
			NO_TOKEN,
			ACTIVE,
			PENDING_VERIFICATION
		}

		/// <summary>
		/// Per-method retry caps used by the timeout path; getMaxRetryAmountsPerMethod returns 0
		/// for methods not listed here.
		/// </summary>
		private Dictionary<string, int> maxRetryInfoByMethodName = new Dictionary<string, int>
		{
			{ "v1.0/config/get-game-data.json", 3 }, 
			{"v1.0/item/get-items.json", 2 }, 
			{"v1.0/heartbeat/heartbeat.json", 4 }, 
			{"v1.0/config/get-config.json", 3 }, 
			{"v1.0/user/set-engagement-variable.json", 3 }, 
			{"v1.0/user/do-account-authentication.json", 3 },
			{"v1.0/poker/play-game.json", 2 }, 
			{"v1.0/blackjack/play-game.json", 2 },
			{"v1.0/payment/verify.json", 4 }
		};

		/// <summary>
		/// Retry counter shared by whichever command is at the head; it sets the retry delay of 2 ×
		/// count seconds and is reset to 0 when a command is removed.
		/// </summary>
		public int retryAttemped = 0;
		/// <summary>
		/// Last status delivered to netStatusChanged; LateUpdate reads it to choose between a
		/// heartbeat and a restart screen.
		/// </summary>
		public InternetReachabilityVerifier.Status netStatus = InternetReachabilityVerifier.Status.PendingVerification;
		/// <summary>
		/// Set when a failure happens while the network is out; netStatusChanged then resumes the
		/// queue once status becomes NetVerified.
		/// </summary>
		private bool waitingForNetworkStatusToResolve = false;

		#endregion

		#region ---unity-methods---

		/// <summary>
		/// Sets the BestHTTP logger to log everything in debug builds and only errors otherwise.
		/// </summary>
		public ExternalCommunicator()
		{
			if (UnityEngine.Debug.isDebugBuild)
			{
				BestHTTP.HTTPManager.Logger.Level = BestHTTP.Logger.Loglevels.All;
			}
			else {
				BestHTTP.HTTPManager.Logger.Level = BestHTTP.Logger.Loglevels.Error;
			}

		}

        /// <summary>
        /// Reading userService here creates that service and wires its OnCallApi, so heartbeat
        /// completion can move the token state back to ACTIVE.
        /// </summary>
        private void Awake()
        {
			InternetReachabilityVerifier.Instance.statusChangedDelegate += netStatusChanged;
			ApplicationManager.Instance.OnApplicationResumedAfterSecondsAction += OnApplicationResumed;
			this.userService.OnHeartbeatComplete += OnHeartbeatComplete;
		}

		#endregion
		#region ---properties--- 

		/// <summary>
		/// Each service getter creates its service on first access and subscribes CallApi to its
		/// OnCallApi, so every call the service makes enters this queue; the subscription happens
		/// only once per instance.
		/// </summary>
		public AreaService areaService {
			get {
				if (_areaService == null) {
					_areaService = new AreaService();
					_areaService.OnCallApi += CallApi;
				}

				return _areaService;
			}
		}

		public ChallengeService challengeService {
			get {
				if (_challengeService == null) {
					_challengeService = new ChallengeService();
					_challengeService.OnCallApi += CallApi;
				}

				return _challengeService;
			}
		}

		public UserService userService {
			get {
				if (_userService == null) {
					_userService = new UserService();
					_userService.OnCallApi += CallApi;
				}

				return _userService;
			}
		}

		public ErrorService errorService {
			get {
				if (_errorService == null) {
					_errorService = new ErrorService();
					_errorService.OnCallApi += CallApi;
				}

				return _errorService;
			}
		}

		public BigWinService bigWinService {
			get {
				if (_bigWinService == null) {
					_bigWinService = new BigWinService();
					_bigWinService.OnCallApi += CallApi;
				}

				return _bigWinService;
			}
		}

		public AchievementService achievementService {
			get {
				if (_achievementService == null) {
					_achievementService = new AchievementService();
					_achievementService.OnCallApi += CallApi;
				}

				return _achievementService;
			}
		}

		public PokerService pokerService
		{
			get
			{
				if (_pokerService == null)
				{
					_pokerService = new PokerService();
					_pokerService.OnCallApi += CallApi;
				}

				return _pokerService;
			}
		}

		public ItemService itemService {
			get {
				if (_itemService == null) {
					_itemService = new ItemService();
					_itemService.OnCallApi += CallApi;
				}

				return _itemService;
			}
		}

		public NotificationService notificationService {
			get {
				if (_notificationService == null) {
					_notificationService = new NotificationService();
					_notificationService.OnCallApi += CallApi;
				}

				return _notificationService;
			}
		}

		public BlackjackService blackjackService
		{
			get
			{
				if (_blackjackService == null)
				{
					_blackjackService = new BlackjackService();
					_blackjackService.OnCallApi += CallApi;
				}

				return _blackjackService;
			}
		}

		public PromoMessageService promoMessageService{
			get{
				if (_promoMessageService == null){
					_promoMessageService = new PromoMessageService();
					_promoMessageService.OnCallApi += CallApi;
				}

				return _promoMessageService;
			}
		}

		public LeaderboardService leaderboardService {
			get {
				if (_leaderboardService == null) {
					_leaderboardService = new LeaderboardService();
					_leaderboardService.OnCallApi += CallApi;
				}

				return _leaderboardService;
			}
		}

		public BonusSpinService bonusSpinService {
			get {
				if (_bonusSpinService == null) {
					_bonusSpinService = new BonusSpinService();
					_bonusSpinService.OnCallApi += CallApi;
				}

				return _bonusSpinService;
			}
		}

		/// <summary>
		/// Returns the new command id, or -1 when Disconnected. The caller's _data is modified in
		/// place. The order matters: cmdId, the queue timestamp and the master variables are added
		/// first, and addChecksum runs last so the hash covers them. For example, the first
		/// accepted call returns 1 and the next returns 2.
		/// </summary>
		public int CallApi(string _method, JSONObject _data, string errorMsg, int _timeOutSeconds = DEFAULT_TIME_OUT, bool testDebug = false)
        {
			if(Disconnected)
            {
                Debug.LogError("DISCONNECTED!");
                return -1;
            }
			cmdId++;
			_data.AddField("cmdId", cmdId);
			_data.AddField("addToQueueTime", Singleton<TimeManager>.Instance.serverTime.ToString ());
			_data = addMasterVariables(_data);
			_data = addChecksum(_data);
			
			if (UnityEngine.Debug.isDebugBuild) UnityEngine.Debug.Log("CallApi - _method:" + _method);
			AddCmdToQueue(_method, _data, errorMsg, cmdId, _timeOutSeconds ,testDebug);
			// If another command is in flight or the queue is paused, this does nothing and the
			// new command waits its turn.
			ProcessQueue();
			return cmdId;

		}

		/// <summary>
		/// Wraps the stamped payload and per-call settings in a holder and appends it to the tail
		/// of the queue.
		/// </summary>
		private void AddCmdToQueue(string _method, JSONObject _data, string errorMsg, int _cmdId, int _timeOutSeconds, bool testDebug)
        {
			CMDDataHolder cmdData = new CMDDataHolder();
			cmdData.method = _method;
			cmdData.data = _data;
			cmdData.cmdId = _cmdId;
			cmdData.testDebug = testDebug;
			cmdData.errorMsg = errorMsg;
			cmdData.timeOutSeconds = _timeOutSeconds;
			cmdQueue.Add(cmdData);
		}

		/// <summary>
		/// Returns the live list rather than a copy, so changes by the caller alter the queue
		/// itself.
		/// </summary>
		public List<CMDDataHolder> GetCmdQueue()
        {
			return cmdQueue;
		}

		/// <summary>
		/// Iterates backwards so that RemoveAt does not shift unvisited items past the index and
		/// skip them. It removes every entry that has the id.
		/// </summary>
		private void RemoveCmdFromQueue(int _cmdId)
        {
			for (int i = cmdQueue.Count - 1; i >= 0; i--) {
				if (cmdQueue [i].cmdId == _cmdId) {
					cmdQueue.RemoveAt (i);
				}
			}
		}

		/// <summary>
		/// Linear scan returning the first match, or null when the id is gone, for example after
		/// Clear.
		/// </summary>
		private CMDDataHolder GetCmdFromQueue(int _cmdId)
        {
			for (int i = 0; i < cmdQueue.Count; i++) {
				if (cmdQueue [i].cmdId == _cmdId) {
					return cmdQueue [i];
				}
			}

			return null;
		}

		/// <summary>
		/// Id of the most recently sent command; OnWWWResponds drops responses whose id is lower
		/// than this.
		/// </summary>
		private int lastCmdId = 0;
		private bool paused = false;
		/// <summary>
		/// Sends only the queue head, and only when nothing is in flight and not paused; an empty
		/// queue does nothing.
		/// </summary>
		private void ProcessQueue()
        {
			if (pendingCmdId > 0)
            {
				return;
			}

			if(paused)
            {
				return;
			}
			if (cmdQueue != null && cmdQueue.Count > 0) {
				MakeRequest (cmdQueue [0]);
			}
		}

		/// <summary>
		/// Also clears pendingCmdId, so a head that is still in flight is sent again as a new
		/// attempt.
		/// </summary>
		public void Resume()
        {
			pendingCmdId = 0;
			paused = false;
			ProcessQueue();
		}


		/// <summary>
		/// Stops new sends only; a request already in flight still completes and is handled.
		/// </summary>
		public void Pause()
        {
			paused = true;
		}

		/// <summary>
		/// Drops every command, including one in flight. A late response for it then finds no entry
		/// in GetCmdFromQueue and is ignored. The paused flag is left unchanged.
		/// </summary>
		public void Clear()
        {
			pendingCmdId = 0;
			cmdQueue.Clear();
		}

		/// <summary>
		/// Marks the command as in flight, counts the attempt (1 on the first send, 2 on the first
		/// retry) and records the send time in milliseconds.
		/// </summary>
		private void MakeRequest(CMDDataHolder cmdData)
        {
			pendingCmdId = cmdData.cmdId;
			lastCmdId = pendingCmdId;
			cmdData.requestAttempt += 1;
			cmdData.time = UITools.UnixTimeNowMs ();
			cmdData.data.AddField ("processRequestTime", Singleton<TimeManager>.Instance.serverTime.ToString ());

			string url = apiUrl + cmdData.method;
			url += "?uid=" + Singleton<UserGameInfo>.Instance.userId;
			url += "&cmdId=" + cmdData.cmdId;

			// Appends server time followed directly by a random 7-digit integer, so repeated
			// attempts of one command normally get different URLs. For example, time 1234.5 and
			// 4821937 give "1234.54821937".
			url += "&time=" + Singleton<TimeManager>.Instance.serverTime + string.Empty + Random.Range (1000000, 9999999);

			bool gzip = gzipEnabledServices.Contains(cmdData.method);

			// Make reads testDebug before the check below, so attempts 1 to 3 carry the original
			// value and attempts 4 and later carry false.
			WWWRequest wwwRequest = WWWRequest.Make (url, cmdData.data, cmdData.cmdId, cmdData.requestAttempt, cmdData.timeOutSeconds, cmdData.testDebug, cmdData.method, gzip);
			
			if (UnityEngine.Debug.isDebugBuild) UnityEngine.Debug.Log ("MakeRequest " + UnityEngine.Time.time + " url= " + url + " \n_data:" + cmdData.data.ToString ());
			NetworkLog ("MakeRequest " + UnityEngine.Time.time + " url = " + url + " \n_data: " + cmdData.data.ToString ());
			if (cmdData.requestAttempt == 3) {
				cmdData.testDebug = false;
			}

			lastServiceCalled = cmdData.method;
			wwwRequest.OnComplete += OnWWWResponds;		
		}

		/// <summary>
		/// Returns ConnectionManager's GetTokenExpireTime value unchanged; LateUpdate treats a
		/// value above 75 as an expired token.
		/// </summary>
		public double getTimeSinceLastTokenUpdate(){
			double offsetTime = ConnectionManager.Instance.GetTokenExpireTime ();
			return offsetTime;
		}	

		/// <summary>
		/// Serializes the payload, strips space characters only (not tabs or newlines), appends the
		/// fixed key, and stores the MD5 of that text as the "checksum" field. Fields added to the
		/// payload later, such as processRequestTime in MakeRequest, are not part of the hashed
		/// text.
		/// </summary>
		private JSONObject addChecksum(JSONObject _data)
        {
			string _key = "==?d:??@";
			string _all = _data.ToString();
			
			System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex("[ ]");
			_all = rgx.Replace(_all, string.Empty);
			_all += _key;
			_all = CalculateMD5Hash (_all);
			_data.AddField("checksum", _all);
			return _data;
		}

        /// <summary>
        /// Encodes the input as ASCII, so non-ASCII characters become '?' before hashing. The 16
        /// hash bytes become 32 uppercase hex characters because of the "X2" format.
        /// </summary>
        public string CalculateMD5Hash(string input)
        {
			// step 1, calculate MD5 hash from input
			System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
			byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
			byte[] hash = md5.ComputeHash(inputBytes);

			// step 2, convert byte array to hex string
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < hash.Length; i++)
			{
				sb.Append(hash[i].ToString("X2"));
	        }
	        return sb.ToString();
		}

		/// <summary>
		/// Merges the stored master variables into the payload and adds a clientStats object
		/// holding the player's current gold and chips as floats.
		/// </summary>
		private JSONObject addMasterVariables(JSONObject _data)
        {
			_data.Merge(_baseData);

			JSONObject clientVariables = new JSONObject ();
			clientVariables.AddField ("gold", (float)Singleton<UserGameInfo>.Instance.gold);
			clientVariables.AddField ("chips", (float)Singleton<UserGameInfo>.Instance.chips);
			_data.AddField ("clientStats", clientVariables);

			return _data;
		}

		/// <summary>
		/// Stored values are sent with every later CallApi payload, not only the next one.
		/// </summary>
		public void setMasterVariable(string key, string value){
			_baseData.AddField (key, value);
		}

		public void setMasterVariable(string key, long value){
			_baseData.AddField (key, (float)value);
		}

		/// <summary>
		/// Only SUCCESS and ERROR are acted on. Any other status leaves pendingCmdId set, so the
		/// queue stays blocked until Resume, TryAgain or Clear is called.
		/// </summary>
		public void OnWWWResponds(WWWRequest _wwwRequest)
        {
			// A stale response is dropped. For example, after Clear, command 7 is sent and a late
			// response for command 5 arrives; since 5 < 7, it is ignored.
			if (_wwwRequest.cmdId < lastCmdId) {
				UnityEngine.Debug.Log ("<color=red> EXTERNAL COMMUNICATOR : old response received => " + _wwwRequest.cmdId + " </color>");
				return;
			}
			NetworkLog ("OnWWWResponds StatusInfo:" + _wwwRequest.getStatusInfoString ());
			CMDDataHolder cmdData = GetCmdFromQueue (_wwwRequest.cmdId);
			if (cmdData == null) {
				NetworkLog ("OnWWWResponds GetCmdFromQueue = null");
				return;
			}
			
			if(UnityEngine.Debug.isDebugBuild) UnityEngine.Debug.Log (_wwwRequest.getStatusInfoString ());
			
			switch (_wwwRequest.status) {
			case WWWRequest.Status.SUCCESS:
				
				// The body is parsed only when a listener exists. It must contain data.time as a
				// string, parsed with the invariant culture into TimeManager's server time, and
				// data.responseList as an array.
				if (OnSMFResponds != null) {
					JSONObject jsonObject = new JSONObject(_wwwRequest.www.Response.DataAsText);
					JSONObject data = jsonObject ["data"];
					if (data == null) {
						Debug.Log ("<color=red>" + _wwwRequest.getStatusInfoString () + "</color>");
						NetworkLog ("OnWWWResponds lastServiceCalled:" + lastServiceCalled + " data = null:" + _wwwRequest.www.Response.DataAsText);
					} else {
						JSONObject responseList = data ["responseList"];	
						double serverTime = double.Parse (data ["time"].str, System.Globalization.CultureInfo.InvariantCulture);
						Singleton<TimeManager>.Instance.serverTime = serverTime;
				
						foreach (JSONObject _data in responseList.list) {
							if (OnSMFResponds != null) {

								string cmd = _data ["cmd"].str;
								// Error entries are reported to analytics twice, with and without
								// status details, and are still passed to the listener.
								if (cmd == "Error") {
									Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent (InternetReachabilityVerifier.Instance.status.ToString (), "PHP", "WWWWCmdError " + _wwwRequest.getStatusInfoString (), 0, lastServiceCalled);
									Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent (InternetReachabilityVerifier.Instance.status.ToString (), "PHP", "WWWWCmdError", 0, lastServiceCalled);
								}

								OnSMFResponds (_data);
							}
						}

						double responseTime = UITools.UnixTimeNowMs () - cmdData.time;

					}
				} else {
					NetworkLog ("OnWWWResponds lastServiceCalled:" + lastServiceCalled + " OnSMFResponds = null");
				}
				// Runs even when data was missing, so such a response still removes the command
				// and advances the queue.
				StartCoroutine (HandleWWWResponds (_wwwRequest));
				break;
			case WWWRequest.Status.ERROR:
				Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent (InternetReachabilityVerifier.Instance.status.ToString (), "PHP", "WWWWebError " + _wwwRequest.getErrorMessage (), 0, lastServiceCalled);
				Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent (InternetReachabilityVerifier.Instance.status.ToString(), "PHP", "WWWWebError" , 0, lastServiceCalled);
				StartCoroutine (HandleWWWResponds (_wwwRequest));
				break;
			}
		}

		private void OnApplicationResumed(double secconds){
		}

		/// <summary>
		/// Acts only while verification is pending. It hides the loader, marks the token ACTIVE and
		/// resets the expiry time so LateUpdate's 75 check starts over. It also reports the elapsed
		/// verification time.
		/// </summary>
		private void OnHeartbeatComplete(JSONObject data) {
			if (tokenState == TokenState.PENDING_VERIFICATION) {
				tokenVerficationLoaderSet = false;
				Singleton<TopBarController>.Instance.ToggleLoading(false);
				tokenState = TokenState.ACTIVE;
				ConnectionManager.Instance.ResetTokenExpiringTime();
				NetworkLog("token expired time hit on client - tokenState = TokenState.ACTIVE");
				Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent(InternetReachabilityVerifier.Instance.status.ToString(), "PHP", "WWWRe-AutenticationPending - AuthenticationComplete", tokenVerficationTimer, lastServiceCalled);
			}
		}

		/// <summary>
		/// While verification is pending, the loader appears once after 4 unscaled seconds, and
		/// after 10 seconds the game is restarted.
		/// </summary>
		void LateUpdate() {
			if(tokenState == TokenState.PENDING_VERIFICATION) {
				tokenVerficationTimer += Time.unscaledDeltaTime;

				if(tokenVerficationTimer > 4f && !tokenVerficationLoaderSet){
					tokenVerficationLoaderSet = true;
					Singleton<TopBarController>.Instance.ToggleLoading(true, Localization.Get("checking_authentication"));
					NetworkLog("token expired time hit on client - tokenState = TokenState.ACTIVE");
					Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent(InternetReachabilityVerifier.Instance.status.ToString(), "PHP", "WWWRe-AutenticationPending - AuthenticationLoaderShown", 0f, lastServiceCalled);
				}
				if(tokenVerficationTimer > 10f){
					NetworkLog("failed to refetch token - Restarting the game");
					Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent(InternetReachabilityVerifier.Instance.status.ToString(), "PHP", "WWWRe-AutenticationPending - AuthenticationFailed", 0f, lastServiceCalled);
					Singleton<ApplicationManager>.Instance.RestartGame();
				}
			}


			// Fires once per expiry because the state leaves ACTIVE. With the network verified it
			// sends a heartbeat and waits. Otherwise the state stays EXPIRED, a restart screen is
			// shown, and this check stops running.
			if (getTimeSinceLastTokenUpdate() > 75 && tokenState == TokenState.ACTIVE && ConnectionManager.Instance.tokenIsSet) {
				tokenState = TokenState.EXPIRED;
				if (netStatus == InternetReachabilityVerifier.Status.NetVerified) {
					tokenState = TokenState.PENDING_VERIFICATION;
					tokenVerficationTimer = 0f;
					userService.CallHeartBeat(false);
					NetworkLog("token expired time hit on client - tokenState = TokenState.PENDING_VERIFICATION");
				} else if (netStatus == InternetReachabilityVerifier.Status.Mismatch) {
					ConnectionManager.Instance.EnableRestartScreen("restart_msg_2");
					NetworkLog ("token expired time hit on client -  InternetReachabilityVerifier.Status.Mismatch");
				} else {
					ConnectionManager.Instance.EnableRestartScreen("restart_msg_3");
					NetworkLog ("token expired time hit on client -  InternetReachabilityVerifier.Status.NetVerified = FALSE");
				}
			}
		}

		/// <summary>
		/// For example, "v1.0/heartbeat/heartbeat.json" gives 4, while an unlisted method gives 0,
		/// so its timeout fails at once through OnCallFailed.
		/// </summary>
		public int getMaxRetryAmountsPerMethod(string method) {
			if (maxRetryInfoByMethodName.ContainsKey(method)) {
				return maxRetryInfoByMethodName [method];
			} else {
				return 0;//dont retry from error...
			}
		}

		/// <summary>
		/// Clears the in-flight gate and resends the head; unlike Resume, it leaves paused
		/// unchanged, so a paused queue still sends nothing.
		/// </summary>
		public void TryAgain () {
			
			pendingCmdId = 0;
			ProcessQueue ();
		}



		/// <summary>
		/// -1 means no cap is known yet. HandleWWWResponds sets it on each failure and checks it at
		/// the start of the next one. For get-items timeouts (cap 2), the first two retries wait 2
		/// s and 4 s, and the third timeout finds 2 &gt;= 2 and gives up.
		/// </summary>
		int maxRetryAttempts = -1;
		bool done = false;

		/// <summary>
		/// Any status other than NetVerified restarts the game if token verification is pending.
		/// Because netStatus is updated only at the end, the "from" value in the analytics messages
		/// is the previous status.
		/// </summary>
		private void netStatusChanged(InternetReachabilityVerifier.Status newStatus) {

			switch (newStatus) {
			case InternetReachabilityVerifier.Status.Offline:
			case InternetReachabilityVerifier.Status.Error:
			case InternetReachabilityVerifier.Status.Mismatch:
			default:
				if(tokenState == TokenState.PENDING_VERIFICATION){
					Singleton<ApplicationManager>.Instance.RestartGame();
				}
				break;
			case InternetReachabilityVerifier.Status.NetVerified:

			         // Resumes a queue that stalled while the network was out and hides the
			         // connection popup.
			         if (waitingForNetworkStatusToResolve) {
					Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent (InternetReachabilityVerifier.Instance.status.ToString (), "PHP", "network status changed from " + netStatus + " to " + newStatus, InternetReachabilityVerifier.Instance.getTimeWithoutInternetConnection (), lastServiceCalled);
					if(cmdQueue.Count > 0) {
						ProcessQueue();
					}
					Singleton<ConnectionManager>.Instance.DisableConnectionProblemPopup ();
				}
				break;
			}
			NetworkLog ("netStatus - newStatus changed to:" + newStatus);
			if (netStatus != newStatus) {
				Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent (InternetReachabilityVerifier.Instance.status.ToString (), "PHP", "network status changed from " + netStatus + " to " + newStatus, 0, lastServiceCalled);
			}
			netStatus = newStatus;
		}

		/// <summary>
		/// WaitForSeconds uses scaled game time, so this delay stretches or shrinks with
		/// Time.timeScale.
		/// </summary>
		IEnumerator ProcessQueueOnDelay(int delay) {
			yield return new WaitForSeconds (delay);
			ProcessQueue ();
		}

		/// <summary>
		/// Clears the in-flight gate first so that ProcessQueue can send again. Success and
		/// given-up paths reach the end, which resets retry state, removes the command and sends
		/// the next one. Retry and popup paths return early and leave the command at the head.
		/// </summary>
		IEnumerator HandleWWWResponds(WWWRequest _wwwRequest){
			pendingCmdId = 0;
			CMDDataHolder cmdData = GetCmdFromQueue (_wwwRequest.cmdId);
			ErrorMessageObject message = new ErrorMessageObject();
			message.Action = "block";
			if (_wwwRequest.status == WWWRequest.Status.ERROR) {
				NetworkLog ("HandleWWWResponds Request status = ERROR:" + _wwwRequest.getStatusInfoString ());
				// After OnCallFailed this branch falls through to the end, so the command is
				// removed and the queue moves on.
				if (retryAttemped >= maxRetryAttempts && maxRetryAttempts > 0) {
					
					NetworkLog ("HandleWWWResponds: - Max retry attempts hit");
					if (OnCallFailed != null) {
						OnCallFailed (_wwwRequest);
					}
				} else {
					NetworkLog ("HandleWWWResponds: - Request status = ERROR - Moving to retry flow for state:" + _wwwRequest.www.State);

					// Request states not listed here also fall through to the removal at the end.
					switch(_wwwRequest.www.State) {
					case BestHTTP.HTTPRequestStates.Error:
					case BestHTTP.HTTPRequestStates.Finished:
						// A 500 to 503 response is reported through OnCallFailed without an
						// automatic retry. The command stays at the head and is resent only when
						// something calls ProcessQueue again, such as the next CallApi, TryAgain
						// or Resume.
						if (_wwwRequest.www.Response != null && _wwwRequest.www.Response.StatusCode >= 500 && _wwwRequest.www.Response.StatusCode < 504) {
							if(OnCallFailed != null) { OnCallFailed(_wwwRequest); }
							if (!ConnectionManager.Instance.tokenIsSet) {
								message.MessageCode = _wwwRequest.www.Response.StatusCode;
								message.HeaderKey = "connection_issue";
								message.MessageKey = _wwwRequest.getStatusInfoString(true);
								string networkStatus = Localization.Get ("network_status");
								networkStatus = networkStatus.Replace ("*", InternetReachabilityVerifier.Instance.status.ToString ());
								message.MessageKey2 = networkStatus;
								message.ButtonKey = "retry";
								message.Action = "retry";
								Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent (InternetReachabilityVerifier.Instance.status.ToString (), "PHP", "PreTokensetConnectionIssue " + _wwwRequest.www.Response.StatusCode, 0, lastServiceCalled);
								if (OnWwwError != null) {
									OnWwwError (message);
								}
								yield break;
							}

							yield break;
						}

						//send out forced netverification
						InternetReachabilityVerifier.Instance.forceReverification ();
					
						//wait 3 seconds
						yield return new WaitForSeconds (3);


						// Status is read after a forced recheck and a 3-second wait, so it
						// reflects the fresh verification where one has completed.
						bool netVerified = InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified;

						Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent (InternetReachabilityVerifier.Instance.status.ToString (), "PHP", "ontErrorNetworkCheck " + _wwwRequest.getStatusInfoString (true), 0, lastServiceCalled);
						Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent (InternetReachabilityVerifier.Instance.status.ToString (), "PHP", "ontErrorNetworkCheck", 0, lastServiceCalled);
						// Before a token exists, a failure shows a retry popup through OnWwwError
						// instead of retrying automatically.
						if (!ConnectionManager.Instance.tokenIsSet) {
							message.HeaderKey = "connection_issue";
							message.MessageKey = _wwwRequest.getStatusInfoString(true);
							string networkStatus = Localization.Get ("network_status");
							networkStatus = networkStatus.Replace ("*", InternetReachabilityVerifier.Instance.status.ToString ());
							message.MessageKey2 = networkStatus;
							message.ButtonKey = "retry";
							message.Action = "retry";
							Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent (InternetReachabilityVerifier.Instance.status.ToString (), "PHP", "PreTokensetConnectionIssue " + _wwwRequest.www.State, 0, lastServiceCalled);
							Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent (InternetReachabilityVerifier.Instance.status.ToString (), "PHP", "PreTokensetConnectionIssue", 0, lastServiceCalled);

							if (OnWwwError != null) {
								OnWwwError (message);
							}
							yield break;
						}

						// Error-state failures use a fixed cap of 5 regardless of method. Retries
						// wait 2, 4, 6, 8 and 10 seconds, and the sixth error reaches the give-up
						// branch.
						maxRetryAttempts = 5;
						
						if (maxRetryAttempts <= 0) {
							NetworkLog ("HandleWWWResponds: - error accured and we have hit maximum amount of retries");
							if (OnCallFailed != null) {
								OnCallFailed (_wwwRequest);
							}
						} else if (netVerified) {
							NetworkLog ("HandleWWWResponds: - error accured and netstatus is fine, trying again");
							retryAttemped += 1;
							StartCoroutine(ProcessQueueOnDelay (retryAttemped * 2));
						} else {
							NetworkLog ("HandleWWWResponds: - error accured and netstatus is out, waiting for network to resolve");
							// No retry is scheduled here; netStatusChanged restarts the queue when
							// status becomes NetVerified.
							Singleton<ConnectionManager>.Instance.EnableConnectionProblemPopup ("connection_problems_msg_1");
							waitingForNetworkStatusToResolve = true;
						}
						yield break;
						case BestHTTP.HTTPRequestStates.TimedOut:
						case BestHTTP.HTTPRequestStates.ConnectionTimedOut:
						
						InternetReachabilityVerifier.Instance.forceReverification ();
						yield return new WaitForSeconds (3);
						 netVerified = InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified;
						
						Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent (InternetReachabilityVerifier.Instance.status.ToString (), "PHP", "ontimeoutNetworkCheck", 0, lastServiceCalled);
						if (!ConnectionManager.Instance.tokenIsSet) {
							
							message.HeaderKey = "connection_issue";
							message.MessageKey = _wwwRequest.getStatusInfoString(true);
							string networkStatus = Localization.Get ("network_status");
							networkStatus = networkStatus.Replace ("*", InternetReachabilityVerifier.Instance.status.ToString ());
							message.MessageKey2 = networkStatus;
							message.ButtonKey = "retry";
							message.Action = "retry";
							Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent (InternetReachabilityVerifier.Instance.status.ToString (), "PHP", "PreTokensetConnectionIssue" + _wwwRequest.www.State, 0, lastServiceCalled);
							Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent (InternetReachabilityVerifier.Instance.status.ToString (), "PHP", "PreTokensetConnectionIssue", 0, lastServiceCalled);
							if (OnWwwError != null) {
								OnWwwError (message);
							}
							yield break;
						}
						
						// Timeouts use the per-method cap, so methods missing from
						// maxRetryInfoByMethodName fail on their first timeout.
						maxRetryAttempts = getMaxRetryAmountsPerMethod (cmdData.method);
						
						if (maxRetryAttempts <= 0) {
							NetworkLog ("HandleWWWResponds: - timeout accured and we wont try again for now");
							if (OnCallFailed != null) {
								OnCallFailed (_wwwRequest);
							}
						} else if (netVerified) {
							
							NetworkLog ("HandleWWWResponds: - timeout accured but the netstatus is fine, we try again");
							// On timeouts the connection popup is shown even while an automatic
							// retry is scheduled.
							Singleton<ConnectionManager>.Instance.EnableConnectionProblemPopup ("connection_problems_msg_2");
							retryAttemped += 1;
							StartCoroutine(ProcessQueueOnDelay (retryAttemped * 2));
						} else {
							NetworkLog ("HandleWWWResponds: - timeout accured and netstatus is out, waiting for network to resolve");
							Singleton<ConnectionManager>.Instance.EnableConnectionProblemPopup ("connection_problems_msg_1");
							waitingForNetworkStatusToResolve = true;
						}
						yield break;
					}
				}
			} else {
				// A successful response hides any connection popup left from earlier failures
				// before the command is removed.
				Singleton<ConnectionManager>.Instance.DisableConnectionProblemPopup ();
			}

			NetworkLog("WWWRequest succesfull:" + cmdData.method);
			retryAttemped = 0;
			maxRetryAttempts = -1;
			handlingCmdError = false;
			RemoveCmdFromQueue (_wwwRequest.cmdId);
			ProcessQueue ();


		}

		/// <summary>
		/// Sends network diagnostics to DebugLogger under the "network" tag.
		/// </summary>
		private void NetworkLog(string message) {
			Singleton<DebugLogger>.Instance.HelpshiftLog ("network", message);
		}

		#endregion
	}
}
