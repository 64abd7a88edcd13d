/*
 * Handles the app-wide concerns: pause and resume, opening support and web pages, gating the
 * rate-app, account-connect and push-permission prompts, taking screenshots and storing chat
 * preferences. A pause stores a Unix timestamp in pauseTime. On resume the elapsed time either
 * reloads the game through RestartGame or is reported to OnApplicationResumedAfterSecondsAction.
 * The fields purchaseMode and helpShiftActive suppress that reload. Prompt counters and cooldowns
 * live in PlayerPrefs so they survive restarts, while the once-per-session flags are plain fields
 * that last as long as this instance. Awake loads the chat settings and hooks the Unity log
 * callback so that errors reach the support log.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// Application manager, in charge of pause, restart and other application handling.
/// </summary>
public class ApplicationManager : Singleton<ApplicationManager>
{
	/// <summary>
	/// Action ids passed to PushPopupAllowed. Once the earlier checks pass, the first three return
	/// false there, GENERAL_PUSH is allowed once, and any other id returns true.
	/// </summary>
	public const int BONUS_COLLECT_PUSH = 1;
	public const int BIGWIN_PUSH = 2;
	public const int HIGH_ROLLER_PUSH = 3;
	public const int GENERAL_PUSH = 4;

	public Action OnApplicationPausedAction;
	public Action<double> OnApplicationResumedAfterSecondsAction;
	public Action<bool> OnChatDisabledOption;
	/// <summary>
	/// Time of the last pause in the units UITools.UnixTimeNow returns. A value of zero or less
	/// means no pause was recorded, so a resume skips the restart check.
	/// </summary>
	public double pauseTime;
	/// <summary>
	/// Set through PurchaseMode; while true, a long pause does not restart the game.
	/// </summary>
	private bool purchaseMode;
	/// <summary>
	/// Set when a Helpshift view opens so that the next resume does not restart, and cleared on
	/// that resume.
	/// </summary>
	private bool helpShiftActive;
	/// <summary>
	/// Unscaled seconds since the last resume; Update adds to it and a resume zeroes it.
	/// </summary>
	private float _timeGameActive;
	private int timesRateShown;
	/// <summary>
	/// Ensures RatePopupAllowed returns true at most once for this instance.
	/// </summary>
	private bool mShownThisSession;
	private int timesCollectBonus;
	private int bigWinPushPopup;
	private int highRoller;
	/// <summary>
	/// Cached copy of the persisted sessionsCounter, used only by the GENERAL_PUSH case.
	/// </summary>
	private int sessionsCounter;

	/// <summary>
	/// Persisted 1/0 values loaded in Awake; the chat properties treat any value above zero as on.
	/// </summary>
	public int _chatSuggestions;
	public int _disableChat;

	/// <summary>
	/// Unity calls this with true when the app goes to the background and with false when it comes
	/// back.
	/// </summary>
	private void OnApplicationPause(bool _pauseStatus)
	{
		if (_pauseStatus)
		{
			pauseTime = UITools.UnixTimeNow();
		}
		else
		{
			_timeGameActive = 0;
			// If no pause was recorded, the method returns here, which also skips the Facebook
			// activation below and leaves helpShiftActive set.
			if (pauseTime <= 0.0)
			{
				return;
			}

			double pauseTimeDiference = (UITools.UnixTimeNow() - pauseTime);

			Debug.LogError("_pauseStatus:" + pauseTime);

			// A pause longer than 300 reloads the game unless a purchase or support session is
			// open. For example, an absence of 400 restarts, while an absence of 120 passes 120 to
			// the subscribers.
			if (pauseTimeDiference > 300 && !purchaseMode && !helpShiftActive)
			{
				Singleton<DebugLogger>.Instance.HelpshiftLog("appAction", "RestartGame - From On Pause");
				RestartGame(false);
			}
			else if (OnApplicationResumedAfterSecondsAction != null)
			{
				OnApplicationResumedAfterSecondsAction(pauseTimeDiference);
			}

			// Cleared so that only the first resume after opening support is exempt from the
			// restart.
			helpShiftActive = false;
		}


		// Each resume that gets this far reports an app activation to the Facebook SDK,
		// initialising the SDK first if needed.
		if (!_pauseStatus)
		{
			if (Facebook.Unity.FB.IsInitialized)
			{
				Facebook.Unity.FB.ActivateApp();
			}
			else
			{
				//Handle FB.Init
				Facebook.Unity.FB.Init(() =>
				{
					Facebook.Unity.FB.ActivateApp();
				});
			}
		}

		Debug.Log("-2- OnApplicationPause - ApplicationManager:" + _pauseStatus);
	}

	public void PurchaseMode(bool _on)
	{
		purchaseMode = _on;
	}

	/// <summary>
	/// Restarts the game.
	/// </summary>
	public void RestartGame()
	{
		RestartGame(true);
	}

	/// <summary>
	/// Both overloads end here and reload by loading the scene named RestartScene.
	/// </summary>
	public void RestartGame(bool addExtraTime)
	{
		Application.LoadLevel("RestartScene");
	}

	void Update()
	{
		_timeGameActive += Time.unscaledDeltaTime;
	}

	/// <summary>
	/// Builds the key/value metadata sent with a Helpshift session: currency, level, ids, device,
	/// platform and language. It also adds an hs-tags array of three strings.
	/// </summary>
	Dictionary<string, object> getMetaDataForSupport()
	{
		Dictionary<string, object> mdss = new Dictionary<string, object>();
		mdss.Add("chips", Singleton<UserGameInfo>.Instance.chips.ToString());
		mdss.Add("gold", Singleton<UserGameInfo>.Instance.gold.ToString());
		mdss.Add("level", Singleton<UserGameInfo>.Instance.level.ToString());
		mdss.Add("userId", Singleton<UserGameInfo>.Instance.userId.ToString());
        mdss.Add("deviceId", Singleton<UserGameInfo>.Instance.deviceId);
        // Records where the current device id came from, read from DeviceIds using that id as the
        // key.
        mdss.Add("deviceIdSource", Singleton<UserGameInfo>.Instance.DeviceIds[Singleton<UserGameInfo>.Instance.deviceId]);
        mdss.Add("deviceUniqueIdentifier", SystemInfo.deviceUniqueIdentifier);
        mdss.Add("deviceModel", SystemInfo.deviceModel);
        mdss.Add("operatingSystem", SystemInfo.operatingSystem);
        mdss.Add("connectProvider", Singleton<UserGameInfo>.Instance.connectProvider);
        mdss.Add("userSegment", Singleton<UserGameInfo>.Instance.userSegment.ToString());
        mdss.Add("gameLanguage", Localization.language);
        mdss.Add("engagementData", Singleton<AnalyticsHandler>.Instance.getEngagementData().ToString());

        // Play Games sign-in is queried only when deviceProvider is not amazon_kindle.
        if(Singleton<YConfig>.Instance.Config.deviceProvider != "amazon_kindle")
        {
            mdss.Add("googlePlayServicesLoggedIn", Prime31.PlayGameServices.isSignedIn().ToString());
        }

        // Tag 0 buckets the level. For example, level 25 fails the <=10 test and passes <=30,
        // giving level_11-30; anything above 70 becomes level_71-100.
        string[] levelTag = new string[3];
		if(Singleton<UserGameInfo>.Instance.level <= 10)
		{
			levelTag[0] = "level_0-10";
		}
		else if(Singleton<UserGameInfo>.Instance.level <= 30)
		{
			levelTag[0] = "level_11-30";
		}
		else if(Singleton<UserGameInfo>.Instance.level <= 50)
		{
			levelTag[0] = "level_31-50";
		}
		else if(Singleton<UserGameInfo>.Instance.level <= 70)
		{
			levelTag[0] = "level_51-70";
		}
		else
		{
			levelTag[0] = "level_71-100";
		}
		levelTag[1] = "segment - " + Singleton<UserGameInfo>.Instance.userSegment;
		levelTag[2] = "Version " + Singleton<YConfig>.Instance.Config.appVersion;
		mdss.Add("hs-tags", levelTag);
		return mdss;
	}

    /// <summary>
    /// This function allows us to open the customer service url
    /// </summary>
    public void OpenCustomerService()
    {
        // With Helpshift enabled, the method marks support as active so a resume won't restart,
        // registers the push token, sends metadata and opens the FAQ. Otherwise it opens the
        // support URL with the user id as the uid parameter.
        if (Singleton<UserGameInfo>.Instance.UseHelpshift)
        {
            helpShiftActive = true;
            Helpshift.HelpshiftSdk.getInstance().registerDeviceToken(Pushwoosh.Instance.PushToken);
            Helpshift.HelpshiftSdk.getInstance().updateMetaData(getMetaDataForSupport());
            Helpshift.HelpshiftSdk.getInstance().showFAQsWithMeta(getMetaDataForSupport());
        }
        else
        {
            string url = Singleton<YConfig>.Instance.Config.urlSupport + "?uid=" + Singleton<UserGameInfo>.Instance.userId;
            Application.OpenURL(url);
        }
    }

	public void OpenContactForm()
	{
		if (Singleton<UserGameInfo>.Instance.UseHelpshift)
		{
			helpShiftActive = true;
			Helpshift.HelpshiftSdk.getInstance().registerDeviceToken(Pushwoosh.Instance.PushToken);
			// The user is identified to Helpshift only when userId is not -1.
			if(Singleton<UserGameInfo>.Instance.userId!=-1)
			{
				Helpshift.HelpshiftSdk.getInstance().setUserIdentifier(Singleton<UserGameInfo>.Instance.userId.ToString());
			}
			Helpshift.HelpshiftSdk.getInstance().updateMetaData(getMetaDataForSupport());
			Helpshift.HelpshiftSdk.getInstance().showConversationWithMeta(getMetaDataForSupport());
		}
		else
		{
			string url = Singleton<YConfig>.Instance.Config.urlContact + "?uid=" + Singleton<UserGameInfo>.Instance.userId;
			Application.OpenURL(url);
		}
	}

    public void OpenLegal()
    {
        string url = Singleton<YConfig>.Instance.Config.urlLegal;
        Application.OpenURL(url);
    }
    public void OpenForgotPassword()
    {
        string url = Singleton<YConfig>.Instance.Config.urlForgotPassword;
        Application.OpenURL(url);
    }

    public void OpenUrl(string url)
    {
        Application.OpenURL(url);
    }

    /// <summary>
    /// Persisted count of rate prompts. Reading it when no key is stored writes 0 and returns 0.
    /// </summary>
    public int TimesRateShown
    {
        get
        {
            if (PlayerPrefs.HasKey("timesRateShown"))
            {
                timesRateShown = PlayerPrefs.GetInt("timesRateShown");
                return timesRateShown;
            }
            else
            {
                PlayerPrefs.SetInt("timesRateShown", 0);
                return 0;
            }
        }
        set
        {
            timesRateShown = value;
            PlayerPrefs.SetInt("timesRateShown", timesRateShown);
        }
    }

    /// <summary>
    /// Returns true at most once per instance. The first case is level 5+ with no showings, the
    /// second is level 10+ with exactly one showing, and neither applies on facebook, standalone or
    /// steam builds. For example, level 12 with TimesRateShown 1 returns true from the second
    /// check.
    /// </summary>
    public bool RatePopupAllowed()
    {
        if (mShownThisSession)
        {
            return false;
        }

        if (Singleton<UserGameInfo>.Instance.level >= 5 && TimesRateShown < 1 &&
            Singleton<YConfig>.Instance.Config.buildPlatform != "facebook" && 
            Singleton<YConfig>.Instance.Config.buildPlatform != "standalone" &&
            Singleton<YConfig>.Instance.Config.buildPlatform != "steam")
        {
            mShownThisSession = true;
            return true;
        }

        if (Singleton<UserGameInfo>.Instance.level >= 10 && TimesRateShown>0 && TimesRateShown<2 &&
            Singleton<YConfig>.Instance.Config.buildPlatform != "facebook" &&
            Singleton<YConfig>.Instance.Config.buildPlatform != "standalone" &&
            Singleton<YConfig>.Instance.Config.buildPlatform != "steam")
        {
            mShownThisSession = true;
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Queues at most one connect prompt, no sooner than 259200 seconds after the time stored in
    /// ConnectPopupCD. At level 5+ the Facebook prompt comes first when not connected and not on
    /// standalone or steam. Otherwise the email prompt is used if orange is not connected. The
    /// cooldown is written only when a prompt is queued.
    /// </summary>
    public void CheckConnectPopups()
    {
		if (PlayerPrefs.HasKey("ConnectPopupCD")) 
		{
			if ((int)Singleton<TimeManager>.Instance.getUnixTimeSeconds()-PlayerPrefs.GetInt ("ConnectPopupCD")<259200)
			{
				return;
			}
		}
		
		if (Singleton<UserGameInfo>.Instance.level >= 5)
		{
			if (!Singleton<ConnectProviderController>.Instance.IsProviderProviderConnected("facebook") &&
            Singleton<YConfig>.Instance.Config.buildPlatform != "standalone" &&
            	Singleton<YConfig>.Instance.Config.buildPlatform != "steam")
			{
				Singleton<PopupManager>.Instance.AddToQueue("ConnectToFacebookPopup");
				PlayerPrefs.SetInt("ConnectPopupCD", (int)Singleton<TimeManager>.Instance.getUnixTimeSeconds());
			}
			else if (!Singleton<ConnectProviderController>.Instance.IsProviderProviderConnected("orange"))
			{
				Singleton<PopupManager>.Instance.AddToQueue("ConnectEmailPopup");
			PlayerPrefs.SetInt("ConnectPopupCD", (int)Singleton<TimeManager>.Instance.getUnixTimeSeconds());
			}
		}
	}

    /// <summary>
    /// Each call counts one showing. A yes answer jumps the count to 2, which fails both
    /// RatePopupAllowed checks.
    /// </summary>
    public void AppRated(bool _pressedYes = false)
    {
        TimesRateShown += 1;

		if(_pressedYes)
			TimesRateShown = 2;
    }

    public float TimeGameActive
    {
        get { return _timeGameActive; }
    }

	/// <summary>
	/// Persisted time of the last push registration request, stored as a float; reads 0 when
	/// absent.
	/// </summary>
	public float PushTriggered
	{
		get
		{
			if(PlayerPrefs.HasKey("pushTriggered"))
			{
				return PlayerPrefs.GetFloat("pushTriggered");
			}
			else
			{
				return 0;
			}
		}
		set
		{
			PlayerPrefs.SetFloat("pushTriggered", value);
		}
	}

	public bool acceptedPushNotification()
	{
		if(Pushwoosh.Instance.PushToken != string.Empty)
		{
			return true;
		}
		return false;
	}

	public void RegisterForPushNotification()
	{
		Pushwoosh.Instance.RegisterForPushNotifications();
		PushTriggered = (float)UITools.UnixTimeNow();
	}
	/// <summary>
	/// Returns false on facebook or standalone builds, within 90000 of the last registration
	/// request, or when a push token already exists. Otherwise the decision goes by action id.
	/// </summary>
	public bool PushPopupAllowed(int _actionId)
	{
		if(Singleton<YConfig>.Instance.Config.buildPlatform == "facebook" || Singleton<YConfig>.Instance.Config.buildPlatform == "standalone")
			return false;

		string PToken = Pushwoosh.Instance.PushToken;
		if (UITools.UnixTimeNow() - PushTriggered < 90000)
		{
			return false;
		}
		if (PToken != null && PToken != string.Empty)
		{
			return false;	
		}
		else
		{
			// No token yet, so the registration timestamp is cleared.
			PushTriggered = 0;
		}

		switch(_actionId)
		{
			case BONUS_COLLECT_PUSH:
				return false;
			case BIGWIN_PUSH:
				return false;
			case HIGH_ROLLER_PUSH:
				return false;
		case GENERAL_PUSH:
			// Returns true only on the call that raises the persisted counter from 0 to 1. After
			// that, every call in this or later sessions returns false.
			if (sessionsCounter > 0) // We only check it once per session
			{
				return false;
			}
			else
			{
				if (PlayerPrefs.HasKey("sessionsCounter"))
				{
					sessionsCounter = PlayerPrefs.GetInt("sessionsCounter");
					if (sessionsCounter > 0)
					{
						return false;
					}
				}
			}
			sessionsCounter++;
			PlayerPrefs.SetInt("sessionsCounter", sessionsCounter);
			if (sessionsCounter == 1) 
			{
				return true;
			}
			return false;
		default:
				return true;
		}
	}

    /// <summary>
    /// The coroutine waits for the end of the frame so that rendering has finished before the
    /// pixels are read.
    /// </summary>
    public void TakeScreenShot(TextureDelegate onComplete)
    {
        StartCoroutine(takeScreenShot(onComplete));
    }

    private IEnumerator takeScreenShot(TextureDelegate onComplete)
    {
        yield return new WaitForEndOfFrame();
        getScreenshot(onComplete);
    }

    /// <summary>
    /// Renders each enabled camera except NavigationCamera and TutorialCamera into one render
    /// texture, in Camera.allCameras order, so later cameras draw over earlier ones. It then copies
    /// the result into an RGB24 Texture2D and passes it to onComplete.
    /// </summary>
    public void getScreenshot(TextureDelegate onComplete)
    {
        int width = Screen.width;
        int height = Screen.height;
        List<Camera> cams = new List<Camera>(Camera.allCameras);
        RenderTexture rt = new RenderTexture(width, height, 24);
        rt.useMipMap = false;
        // ReadPixels reads from the active render texture, so rt must stay active until the copy
        // is done.
        RenderTexture.active = rt;
        foreach (Camera cam in cams)
        {
            if (cam.enabled)
            {
                if (cam.name == "NavigationCamera")
                {
                    continue;
                }
                if (cam.name == "TutorialCamera")
                {
                    continue;
                }
                float fov = cam.fov;
            cam.targetTexture = rt;
            cam.Render();
            cam.targetTexture = null;
                cam.fov = fov;
            }
        }
        Texture2D screenShot = new Texture2D(width, height, TextureFormat.RGB24, false);
        screenShot.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);   // copies camera to texture
        screenShot.Apply();     // applies pixels to gpu
        RenderTexture.active = null;
        // The temporary render texture is destroyed once its pixels have been copied.
        Destroy(rt);
        onComplete(screenShot);
    }

    /// <summary>
    /// When no value is stored, suggestions default to on (1) and chat defaults to not disabled
    /// (0).
    /// </summary>
    void Awake()
    {
        _chatSuggestions = (!PlayerPrefs.HasKey("ChatSuggestions")) ? 1 : PlayerPrefs.GetInt("ChatSuggestions");
        _disableChat = (!PlayerPrefs.HasKey("DisableChat")) ? 0 : PlayerPrefs.GetInt("DisableChat");
        Application.RegisterLogCallback(new Application.LogCallback(CaptureLog));
    }

    /// <summary>
    /// Only LogType.Error is forwarded to the support log; exceptions, warnings and asserts are
    /// not.
    /// </summary>
    void CaptureLog(string condition, string stacktrace, LogType type)
    {
        if (type.Equals(LogType.Error))
            Singleton<DebugLogger>.Instance.HelpshiftLog("gameError", "condition:" + condition + " stacktrace:" + stacktrace);
    }

    public delegate void TextureDelegate(Texture2D tex);

    /// <summary>
    /// Disabling chat overrides suggestions: this returns false whenever _disableChat is above
    /// zero.
    /// </summary>
    public bool chatSuggestions
    {
        get
        {
            if(_disableChat>0)
                return false;

            if (_chatSuggestions > 0)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Flips between 0 and 1 (any other value becomes 0) and saves PlayerPrefs at once.
    /// </summary>
    public void SetChatSuggestionToggle()
    {
        if (_chatSuggestions == 1)
            _chatSuggestions = 0;
        else
            _chatSuggestions = 1;
        PlayerPrefs.SetInt("ChatSuggestions", _chatSuggestions);
        PlayerPrefs.Save();
    }

    public bool disableChat
    {
        get
        {
            if (_disableChat > 0)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Flips between 0 and 1 and saves, then notifies subscribers with the new disabled state.
    /// </summary>
    public void SetDisableChatToggle()
    {
        if (_disableChat == 1)
            _disableChat = 0;
        else
            _disableChat = 1;
        PlayerPrefs.SetInt("DisableChat", _disableChat);
        PlayerPrefs.Save();

        if(OnChatDisabledOption != null)
        {
            OnChatDisabledOption(disableChat);
        }
    }
}
