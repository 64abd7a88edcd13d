/*
 * Singleton behind the settings screen: it passes connect actions to other managers, sends the
 * friend-notification flag to the server, and raises toggle events for subscribers. It also
 * installs the Helpshift SDK and asks for the unread notification count every five seconds or so
 * of unscaled time, forwarding the answer through OnNotificationCount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Helpshift;
using com.norvira.gop_tt.communications.api;

public class SettingsController : Singleton<SettingsController>
{
    public event GenericDelegate OnFacebookConnectEvent = null;
    public event BoolDelegate OnSoundToggleEvent = null;
    public event BoolDelegate OnMusicToggleEvent = null;
    public event BoolDelegate OnCustomerServiceToggleEvent = null;
    public event BoolDelegate OnContactFormToggleEvent = null;
    public event BoolDelegate OnLegalToggleEvent = null;
    public event BoolDelegate OnFreeChipsToggleEvent = null;
    public event BoolDelegate OnFriendsActivityToggleEvent = null;
    public event BoolDelegate OnGameAlertsToggleEvent = null;

    /// <summary>
    /// Receives the unread support notification count, or 0 after ResetNotificationCount.
    /// </summary>
    public Action<int> OnNotificationCount = null;

    /// <summary>
    /// Unscaled seconds since the last notification-count request.
    /// </summary>
    private float timePassedHelpshift;

	#region Delegates

    /*
     * Generic delegate
     */
	public delegate void GenericDelegate();

    /*
     * Delegate for boolean values.
     */
    public delegate void BoolDelegate(bool _toggle);
	#endregion

	#region Automated Items

    public enum SettingType
    {
        COUPON,
        LANGUAGE,
        MUSIC,
        SOUND,
        USER_NAME,
        CUSTOMER_SERVICE,
        LEGAL,
        FULLSCREEN,
        EMAIL,
        FACEBOOK,
        FREE_CHIPS,
        FRIENDS_ACTIVITY,
        GAME_ALERTS,
        VIBRATE,
        CONTACT_US,
        HAND_RANKINGS,
        GAME_CENTER,
        DISABLE_CHAT,
        CHAT_SUGGESTIONS,
        RESTORE,
        FRIENDS_NOTIFICATIONS,
        REFER_FRIENDS,
        REFER_A_FRIEND
    }
    #endregion
   
    /*
     * Connect to Facebook.
     */
    public void ConnectFacebook()
    {
        AnalyticsHandler.Instance.DeltaUIEvent("ConnectToFacebook", "ConnectToFacebook", "SocialEngagement", "SettingsMenu");
        ConnectAccountController.Instance.ConnectFacebook();
    }


    /*
     * Facebook invite friends.
     */
    public void FacebookInviteFriends()
    {
		SocialManager.Instance.OpenFriendsSelector(string.Empty);
    }

    /*
     * Open email connect home screen.
     */
    public void EmailConnect()
    {
        ConnectAccountController.Instance.OpenEmailConnect();
    }

    #region Helpshift
    public void InitHelpshift()
    {
        var apikey = YConfig.Instance.Config.helpShiftApiKey;
        var domain = YConfig.Instance.Config.helpShiftDomain;
        var appid = YConfig.Instance.Config.helpshiftAppId;

        var defaultUser = new Dictionary<string, object>();
        // Gives the SDK this object's name as "unityGameObject", the target it uses for callbacks
        // such as didReceiveNotificationCount.
        defaultUser.Add("unityGameObject", gameObject.name);

        HelpshiftSdk.getInstance().install(apikey, domain, appid, defaultUser);
        HelpshiftSdk.getInstance().registerSessionDelegates();
    }

    /// <summary>
    /// Unscaled time keeps polling while timeScale is zero. A request goes out only once more than
    /// 5 seconds have passed; the timer then resets to 0, dropping the overshoot, and the count
    /// arrives later in didReceiveNotificationCount.
    /// </summary>
    private void Update()
    {
        if(timePassedHelpshift > 5)
        {
            HelpshiftSdk.getInstance().getNotificationCount(true);
            timePassedHelpshift = 0;
        }
        else
        {
            timePassedHelpshift += Time.unscaledDeltaTime;
        }
    }

    /// <summary>
    /// Convert.ToInt32 gives 0 for a null string and throws FormatException on text that is not a
    /// number.
    /// </summary>
    public void didReceiveNotificationCount(String count)
    {
        if (OnNotificationCount != null)
        {
            OnNotificationCount(System.Convert.ToInt32(count));
        }
    }

    /// <summary>
    /// Only tells local listeners the count is 0; the SDK is not told.
    /// </summary>
    public void ResetNotificationCount()
    {
        if (OnNotificationCount != null)
        {
            OnNotificationCount(0);
        }
    }

    #endregion

    /*
     * Facebook logout.
     */ 
	public void FacebookLogOut()
    {
        // Listeners are raised after logout so they can redraw the connect state.
        FacebookManager.Instance.CallFBLogout();

        if (OnFacebookConnectEvent != null)
            OnFacebookConnectEvent();
    }

    /*
     * Called when external facebook authentication is completed.
     */
    void OnFacebookAuthenticationComplete()
    {
        // Unsubscribes itself, so it handles only one completion per subscription.
        UserFacebookAuthentication.Instance.OnComplete -= OnFacebookAuthenticationComplete;
    }

    #region CONTROLLER

    /// <summary>
    /// Enable or disable the friend notifications.
    /// </summary>
    /// <param name="enabled"></param>
    public void OnFriendNotificationsToggle(bool enabled)
    {
        // The flag goes to the server as 1 or 0.
        ExternalCommunicator.Instance.userService.EnableFriendNotifications(enabled ? 1 : 0);
    }
    #endregion

    /// <summary>
    /// These toggle handlers only relay the value; with no subscriber nothing happens.
    /// </summary>
    public void OnCustomerServiceToggle(bool _toggle)
    {
        if (OnCustomerServiceToggleEvent != null)
            OnCustomerServiceToggleEvent(_toggle);
    }

    public void OnContactUsToggle(bool _toggle)
    {
        if (OnContactFormToggleEvent != null)
            OnContactFormToggleEvent(_toggle);
    }

    public void OnLegalToggle(bool _toggle)
    {
        if (OnLegalToggleEvent != null)
            OnLegalToggleEvent(_toggle);
    }

    public void OnFreeChipsToggle(bool _toggle)
    {
        if (OnFreeChipsToggleEvent != null)
            OnFreeChipsToggleEvent(_toggle);
    }

    public void OnFriendsActivityToggle(bool _toggle)
    {
        if (OnFriendsActivityToggleEvent != null)
            OnFriendsActivityToggleEvent(_toggle);
    }

    public void OnGameAlertsToggle(bool _toggle)
    {
        if (OnGameAlertsToggleEvent != null)
            OnGameAlertsToggleEvent(_toggle);
    }
}
