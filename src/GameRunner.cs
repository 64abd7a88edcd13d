/*
 * Bootstraps the game, splitting startup across Unity's lifecycle. Awake initializes the exception
 * and connection managers and starts a network check that only reports its result to analytics.
 * Start waits for ResolutionManagement to complete before ContinueStart runs. ContinueStart
 * applies runtime settings and loads YConfig from the serverType name. It then uses that config to
 * set up SDKs, the device and session ids, and the API. Last, waitForCache waits for the cache,
 * publishes master variables and hands control to RunState.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

using com.norvira.gop_tt.communications;
using com.norvira.gop_tt.communications.api;
using com.norvira.gop_tt.client.game.state;

public class GameConfig
{
	public static string configName = "Apollo";
	public static string version = "0.1";
	
	/// <summary>
	/// MAX_ASPECT matches MAX_SCREENSIZE_WIDTH / MAX_SCREENSIZE_HEIGHT, that is 1920 / 1080 ≈
	/// 1.7778.
	/// </summary>
	public static float MAX_SCREENSIZE_WIDTH = 1920;
	public static float MAX_SCREENSIZE_HEIGHT = 1080;
	public static float MAX_ASPECT = 1.77777f;
}

public class GameRunner : Singleton<GameRunner>
{
	/// <summary>
	/// Static, so it outlives this component; ContinueStart fills it only while it is still empty.
	/// </summary>
	public static string SESSION_ID = string.Empty;
	
	/// <summary>
	/// Unity serializes enum fields by integer value, so inserting or reordering members changes
	/// which config existing scenes select.
	/// </summary>
	public enum ConfigType
	{
		AmazonAcceptServerConfig,		// 0
		AmazonLiveServerConfig,			// 1
		
		SteamWindowsAcceptServerConfig,	// 2
		
		WebPlayerAcceptServerConfig,	// 3
		WebPlayerFBLiveServerConfig, 	// 4
		WebPlayerFBAcceptServerConfig,	// 5
		
		WebGLFBAcceptServerConfig,		// 6
		WebGLFBLiveServerConfig,		// 7
		ApolloConfig,					// 8
		
		IOSTestServerConfig,			// 9
		IOSAcceptServerConfig,			// 10
		IOSLiveServerConfig,			// 11
		IOSAmazonAcceptConfig,			// 12
		IOSAmazonProductionTestConfig,	// 13

		AndroidTestServerConfig,		// 14
		AndroidAcceptServerConfig,		// 15
		AndroidLiveServerConfig,		// 16
		
		TeaserTestServerConfig,			// 17
		
		ValtarelConfig,					// 18
		
		StressServerConfig,				// 19
		
		WebPlayerStandaloneAcceptServerConfig,	// 20
		WebPlayerStandaloneLiveServerConfig,	// 21
	}
	
	/// <summary>
	/// ContinueStart passes the member name from ToString to YConfig, so renaming a member changes
	/// the string YConfig receives.
	/// </summary>
	public enum ServerType
	{
		LocalServerConfig,	// 0
		AcceptServerConfig,	// 1
		LiveServerConfig,	// 2
	}
	
	public enum DeveveloperName
	{
		Apollo,		// 0
		Valtarel,		// 1
		Paul,		// 2
		Richard,	// 3
	}
	
	/// <summary>
	/// waitForCache sets RunState.nextState only for START; with NOTHING it still calls
	/// RunState.Done without choosing a state.
	/// </summary>
	public enum RunType
	{
		NOTHING,
		START,
	}

	public ConfigType configType = ConfigType.ApolloConfig;
	public RunType runType = RunType.START;
	public string bundleVersion;
	public ServerType serverType;
	public string developerName;
	public bool IsAmazon;
	private bool mIcloudDone = true;
	
	void Awake()
	{
		Singleton<ExceptionManager>.Instance.Init();
		Singleton<ConnectionManager>.Instance.Init();
		
		StartCoroutine(waitForNetwork());
	}
	
	/// <summary>
	/// Runs alongside Start and nothing waits on it; after one frame and the verifier's check, it
	/// reports the resulting status to analytics.
	/// </summary>
	IEnumerator waitForNetwork()
	{
		yield return new WaitForEndOfFrame();
		yield return StartCoroutine(InternetReachabilityVerifier.Instance.waitForNetVerifiedStatus());
		Singleton<AnalyticsHandler>.Instance.DeltaConnectionHandelingEvent(InternetReachabilityVerifier.Instance.status.ToString(),"PHP", "initialNetworkCheck", 0f, string.Empty);
	}
	
	void Start()
	{
		// Subscribing before Init means a completion raised synchronously inside Init still
		// reaches ContinueStart.
		Singleton<ResolutionManagement>.Instance.OnComplete += ContinueStart;
		Singleton<ResolutionManagement>.Instance.Init();
	}

	void ContinueStart()
	{
		// Unsubscribing keeps a later OnComplete from running the whole startup a second time.
		Singleton<ResolutionManagement>.Instance.OnComplete -= ContinueStart;

		Time.timeScale = 1;
		Application.runInBackground = true;
		// -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on.
		Screen.sleepTimeout = -1;
		Input.multiTouchEnabled = false;

		// Every Config read below depends on this call, so it must stay ahead of them.
		Singleton<YConfig>.Instance.InitWithServerType(serverType.ToString());
		
		if (Singleton<YConfig>.Instance.Config.deviceProvider == "amazon_kindle")
		{
			Screen.orientation = ScreenOrientation.Landscape;
		} else
		{
			Screen.orientation = ScreenOrientation.AutoRotation;
			// On non-Kindle devices, rotation is allowed only between the two landscape
			// orientations.
			Screen.autorotateToLandscapeRight = Screen.autorotateToLandscapeLeft = true;
			Screen.autorotateToPortrait = Screen.autorotateToPortraitUpsideDown = false;
		}

		UnityEngine.CrashLog.CrashReporting.Init("YOUR-CRASH-REPORTING-APP-ID", Singleton<YConfig>.Instance.Config.appVersion, String.Empty);
		
		Singleton<FreeCurrencyController>.Instance.InitSDK();
		
		Singleton<AnalyticsHandler>.Instance.SetupGameAnalytics();
		Singleton<AnalyticsHandler>.Instance.LogGADesignEvent("StartupFlow:OpenGame");
		
		Singleton<YConfig>.Instance.Config.apiManagerProfile = Singleton<YConfig>.Instance.Config.apiManagerProfile;
		
		if(Singleton<YConfig>.Instance.Config.buildPlatform == "steam")
		{
			// The SteamManager object is created only while Steam is not initialized, so a second
			// one is not added.
			if(!SteamManager.Initialized)
			{
				GameObject g = new GameObject();
				g.name = "SteamManager";
				g.AddComponent<SteamManager>();
			}
		}

		Application.targetFrameRate = 60;

		//Initing of userinfo
		Singleton<UserGameInfo>.Instance.deviceId = SystemInfo.deviceUniqueIdentifier;
		
		if(SESSION_ID == string.Empty)
		{
			SESSION_ID = System.Guid.NewGuid().ToString();
		}
		
		// The current hardware id is always registered. A saved "deviceId" preference is added as
		// well and then overrides deviceId, so the log lines below can show two different ids.
		Singleton<UserGameInfo>.Instance.AddDeviceIdToList(SystemInfo.deviceUniqueIdentifier, "Local");
		if(PlayerPrefs.HasKey("deviceId"))
		{
			Singleton<UserGameInfo>.Instance.AddDeviceIdToList(PlayerPrefs.GetString("deviceId"), "Local");
			Singleton<UserGameInfo>.Instance.deviceId = PlayerPrefs.GetString("deviceId");
		}
		
		// A missing LanguageVersion preference is treated as a first launch, so the age lock flag
		// is set and saved.
		if(!PlayerPrefs.HasKey("LanguageVersion"))
		{
			//show agegate first launch
			
			Singleton<UserGameInfo>.Instance.getUserData("general", false).SetField("showAgelock", true);
			Singleton<UserGameInfo>.Instance.savePlayerData("general");
	
		}

		initICloud();

		Singleton<SettingsController>.Instance.InitHelpshift();
		
		Debug.Log("#### SessionId: " + UserInfo.sessionId + " ####");
		Debug.Log("#### DeviceId: " + SystemInfo.deviceUniqueIdentifier + " ####");
		Debug.Log("#### DeviceId (Saved): " + Singleton<UserGameInfo>.Instance.deviceId + " ####");
		
		Singleton<PushWooshHandler>.Instance.Init(Singleton<YConfig>.Instance.Config.pwApplicationCode);
		
		if(Singleton<YConfig>.Instance.Config.deviceProvider == "amazon_kindle")
		{
			Singleton<AmazonGameCircle>.Instance.Init();
		}
		
		// The API URL is assigned before ApiManager.Init.
		Singleton<ExternalCommunicator>.Instance.apiUrl = Singleton<YConfig>.Instance.Config.apiUrl;
		
		ApiManager.Init(Singleton<YConfig>.Instance.Config.apiManagerProfile);
		

		
		StartCoroutine(waitForCache());
	}

	void initICloud()
	{
	}

	/// <summary>
	/// Yielding false waits one frame, so Caching.ready is polled once per frame until it turns
	/// true.
	/// </summary>
	IEnumerator waitForCache()
	{
		while (!Caching.ready)
			yield return false;
		
		Singleton<ExternalCommunicator>.Instance.setMasterVariable("gameVersion", Singleton<YConfig>.Instance.Config.appVersion);
		Singleton<ExternalCommunicator>.Instance.setMasterVariable("deviceProvider", Singleton<YConfig>.Instance.Config.buildPlatform);
		Singleton<ExternalCommunicator>.Instance.setMasterVariable("deviceId", Singleton<UserGameInfo>.Instance.deviceId);
		
		switch (runType)
		{
			case RunType.START:
				Debug.Log("================== Running the game! ====================");
				RunState.nextState = typeof(RS_Login);
				break;
		}
		
		// Called whatever runType is, once the master variables are set.
		RunState.Done();
	}

	void OnDestroy()
	{

	}
	
	public void LogOut()
	{
		Singleton<ExternalCommunicator>.Instance.userService.LogOutFacebook();
	}
}
