/*
 * Drives one row of the settings list. Awake hides every optional child. InitButton then shows
 * only the parts the setting type needs, seeds the local flags and the ToggleButtonComponent from
 * current settings, and sets the localized title. ButtonPressed, run on a tap, dispatches on the
 * stored type. Toggle rows write the new value to SoundEngine, ApplicationManager or
 * SettingsController and flip the switch visuals, while link rows queue popups or call
 * controllers. The row listens for language changes, chat-disable changes and referral activation,
 * and detaches all three handlers in OnDestroy.
 */
using UnityEngine;
using com.norvira.utility;

public class SettingsInfoComponent : MonoBehaviour
{

    public UILabel title;

    /// <summary>
    /// Switch used by toggle-type rows. Its ToggleButtonComponent holds the on/off visual state.
    /// </summary>
    public Transform button;
    public Transform arrow;
    public Transform facebookConnect;
    public Transform facebookInvite;
    public Transform emailConnect;
    public Transform emailConnected;
    public Transform referafriendButton;
    public Transform referfriendsButton;
    public Transform line;

    public UISprite icon;

    /// <summary>
    /// Cached in Awake. Toggle rows call it without a null check, so the button object must carry
    /// this component.
    /// </summary>
    ToggleButtonComponent toggleComponent;

    #region general settings
    /// <summary>
    /// Each row reads only the flag that matches its type, yet ButtonPressed inverts every one of
    /// them on each press.
    /// </summary>
    bool isMute, vibrate, chatSuggestions, disableChat, pushFriendsEnabled, faceBookLoggedIn;
    #endregion

    /// <summary>
    /// Reset at the start of every InitButton call. A type with no matching case leaves it empty.
    /// </summary>
    string mTitleLanguageKey;

    /// <summary>
    /// Chooses the behaviour in ButtonPressed and updateLanguage. It can change later from
    /// REFER_A_FRIEND to REFER_FRIENDS when a referral activates.
    /// </summary>
    SettingsController.SettingType mSettingType;

    /// <summary>
    /// Hides every optional part so that InitButton only has to switch on what its type uses.
    /// InitButton runs after this, so its choices are not undone.
    /// </summary>
    private void Awake()
    {
        toggleComponent = button.GetComponent<ToggleButtonComponent>();
        NGUITools.SetActive(button.gameObject, false);
        NGUITools.SetActive(arrow.gameObject, false);
        NGUITools.SetActive(facebookConnect.gameObject, false);
        NGUITools.SetActive(facebookInvite.gameObject, false);
        NGUITools.SetActive(emailConnect.gameObject, false);
        NGUITools.SetActive(emailConnected.gameObject, false);
        NGUITools.SetActive(referafriendButton.gameObject, false);
        NGUITools.SetActive(referfriendsButton.gameObject, false);
        NGUITools.SetActive(icon.gameObject, false);
    }

    /// <summary>
    /// Language changes are subscribed here for every row, whereas the chat and referral
    /// subscriptions are made in InitButton only for their types.
    /// </summary>
    void Start()
    {
        Singleton<UserGameInfo>.Instance.OnLanguageChanged += updateLanguage;
    }

    /// <summary>
    /// _alreadyActive is read only by the FACEBOOK case.
    /// </summary>
    public void InitButton(SettingsController.SettingType _settingType, bool _noLine = false, bool _alreadyActive = false)
    {
        mSettingType = _settingType;
        mTitleLanguageKey = string.Empty;
        switch (mSettingType)
        {
            case SettingsController.SettingType.COUPON:
                mTitleLanguageKey = "settings_claimcoupon";
                NGUITools.SetActive(arrow.gameObject, true);
                break;
            case SettingsController.SettingType.LANGUAGE:
                mTitleLanguageKey = "settings_language";
                NGUITools.SetActive(arrow.gameObject, true);
                NGUITools.SetActive(icon.gameObject, true);
                break;
            case SettingsController.SettingType.SOUND:
                mTitleLanguageKey = "settings_soundeffects";
                NGUITools.SetActive(button.gameObject, true);
                // The switch starts off after Awake, so one press turns it on exactly when sound
                // is not muted. On means unmuted: if MuteSFX is false, isMute is false and the
                // switch is flipped on.
                isMute = Singleton<SoundEngine>.Instance.MuteSFX;
                if (isMute == false)
                {
                    toggleComponent.ButtonPressed();
                }

                break;
            case SettingsController.SettingType.MUSIC:
                mTitleLanguageKey = "settings_music";
                NGUITools.SetActive(button.gameObject, true);
                // Uses the same on-means-unmuted rule as SOUND, but with MuteMusic.
                isMute = Singleton<SoundEngine>.Instance.MuteMusic;
                if (isMute == false)
                {
                    toggleComponent.ButtonPressed();
                }
                break;
            case SettingsController.SettingType.VIBRATE:
                mTitleLanguageKey = "settings_vibrate";
                NGUITools.SetActive(button.gameObject, true);
                // Here the switch is on when vibration is on, the reverse sense of the sound rows.
                vibrate = Singleton<SoundEngine>.Instance.Vibrate;
                if(vibrate == true){
				   toggleComponent.ButtonPressed();
				}
                break;
            case SettingsController.SettingType.FRIENDS_NOTIFICATIONS:
                mTitleLanguageKey = "settings_friendsnotification";
                NGUITools.SetActive(button.gameObject, true);
                // Only the stored value 1 counts as enabled. Any other integer leaves the switch
                // off.
                pushFriendsEnabled = Singleton<UserGameInfo>.Instance.pushFriendsEnabled == 1 ? true : false;
                if (pushFriendsEnabled == true)
                {
                    toggleComponent.ButtonPressed();
                }
			break;
            case SettingsController.SettingType.FACEBOOK:
                // Connected
                if (Singleton<ConnectProviderController>.Instance.IsProviderProviderConnected("facebook"))
                {
                    mTitleLanguageKey = "settings_facebook_title_connected";
                    NGUITools.SetActive(facebookInvite.gameObject, true);
                    faceBookLoggedIn = _alreadyActive;
                }
                // Not Connected
                else
                {
                    mTitleLanguageKey = "settings_facebook_title_not_connected";
                    NGUITools.SetActive(facebookConnect.gameObject, true);
                    faceBookLoggedIn = _alreadyActive;
                }
                break;
            case SettingsController.SettingType.EMAIL:
                // Connected
                if (Singleton<ConnectProviderController>.Instance.IsProviderProviderConnected("orange"))
                {
                    mTitleLanguageKey = "settings_email_title_connected";
                    NGUITools.SetActive(emailConnected.gameObject, true);
                }
                // Not Connected
                else
                {
                    mTitleLanguageKey = "settings_email_title_not_connected";
                    NGUITools.SetActive(emailConnect.gameObject, true);
                }
                break;
            case SettingsController.SettingType.USER_NAME:
                mTitleLanguageKey = "settings_changeyourname";
                NGUITools.SetActive(arrow.gameObject, true);
                break;
            case SettingsController.SettingType.CUSTOMER_SERVICE:
                mTitleLanguageKey = "settings_faq";
                NGUITools.SetActive(arrow.gameObject, true);
                break;
            case SettingsController.SettingType.CONTACT_US:
                mTitleLanguageKey = "settings_contactus";
                NGUITools.SetActive(arrow.gameObject, true);
                break;
            case SettingsController.SettingType.LEGAL:
                mTitleLanguageKey = "settings_legal";
                NGUITools.SetActive(arrow.gameObject, true);
                break;
            case SettingsController.SettingType.FREE_CHIPS:
                mTitleLanguageKey = "settings_freechips";
                NGUITools.SetActive(button.gameObject, true);
                break;
            case SettingsController.SettingType.FRIENDS_ACTIVITY:
                mTitleLanguageKey = "settings_friendsactivity";
                NGUITools.SetActive(button.gameObject, true);
                break;
            case SettingsController.SettingType.GAME_ALERTS:
                mTitleLanguageKey = "settings_gamealerts";
                NGUITools.SetActive(button.gameObject, true);
                break;
            case SettingsController.SettingType.HAND_RANKINGS:
                mTitleLanguageKey = "settings_handrankings";
                NGUITools.SetActive(arrow.gameObject, true);
                break;
            case SettingsController.SettingType.GAME_CENTER:
                mTitleLanguageKey = "settings_gamecenter";
                NGUITools.SetActive(arrow.gameObject, true);
                break;
            case SettingsController.SettingType.CHAT_SUGGESTIONS:
                mTitleLanguageKey = "settings_chatsuggestions";
                NGUITools.SetActive(button.gameObject, true);
                // The switch mirrors ApplicationManager's current chat-suggestions flag.
                chatSuggestions = Singleton<ApplicationManager>.Instance.chatSuggestions;
                if (chatSuggestions == true)
                {
                    toggleComponent.ButtonPressed();
                }
                break;
            case SettingsController.SettingType.DISABLE_CHAT:
                mTitleLanguageKey = "settings_disablechat";
                NGUITools.SetActive(button.gameObject, true);
                disableChat = Singleton<ApplicationManager>.Instance.disableChat;
                // Subscribed so that changes made elsewhere set this switch's state directly.
                // OnDestroy removes the handler.
                Singleton<ApplicationManager>.Instance.OnChatDisabledOption+= OnChatDisabledOptionChanged;
                if (disableChat == true)
                {
                    toggleComponent.ButtonPressed();
                }
                break;
            case SettingsController.SettingType.RESTORE:
                mTitleLanguageKey = "settings_restore";
                NGUITools.SetActive(arrow.gameObject, true);
                break;
            case SettingsController.SettingType.FULLSCREEN:
			mTitleLanguageKey = "settings_fullscreen";
                NGUITools.SetActive(button.gameObject, true);
                // The switch mirrors Screen.fullScreen at the time of setup.
                if(Screen.fullScreen)
                {
                    toggleComponent.ButtonPressed();
                }

                break;
            case SettingsController.SettingType.REFER_A_FRIEND:
                mTitleLanguageKey = "settings_referafriend_title";
                NGUITools.SetActive(referafriendButton.gameObject, true);
                // Listens for activation so the row can turn itself into the REFER_FRIENDS row.
                // The handler is removed on activation or in OnDestroy.
                Singleton<ReferralController>.Instance.OnReferralActivated += OnReferralActivated;
                break;
            case SettingsController.SettingType.REFER_FRIENDS:
                mTitleLanguageKey = "settings_referfriends_title";
                NGUITools.SetActive(referfriendsButton.gameObject, true);
                break;

        }
        // Localizes whatever key the switch chose, empty if no case matched.
        title.text = Singleton<LocalizationController>.Instance.Localize(title, mTitleLanguageKey);

        // Called here so the LANGUAGE row gets its flag icon as soon as it is set up, not only
        // after a language change.
        updateLanguage();
    }

    /// <summary>
    /// Only the result "ACTIVATED" changes anything. It hides the refer-a-friend button, switches
    /// the type so later presses open FriendsMenu, shows the refer-friends button and relabels the
    /// row. It then unsubscribes, so the change happens once. Any other result leaves the row as it
    /// was.
    /// </summary>
    private void OnReferralActivated(ReferralActivateResponse _reponse)
    {
        string result = _reponse.Result;

        switch(result)
        {
            case "ACTIVATED":               
                {
                    NGUITools.SetActive(referafriendButton.gameObject, false);
                    mSettingType = SettingsController.SettingType.REFER_FRIENDS;
                    mTitleLanguageKey = "settings_referfriends_title";
                    NGUITools.SetActive(referfriendsButton.gameObject, true);
                    title.text = Singleton<LocalizationController>.Instance.Localize(title, mTitleLanguageKey);
                    Singleton<ReferralController>.Instance.OnReferralActivated -= OnReferralActivated;
                }
                break;

            default:
                break;

        }
    }

    /// <summary>
    /// Sets the state outright instead of flipping it, so repeated notifications with the same
    /// value leave the switch unchanged.
    /// </summary>
    public void OnChatDisabledOptionChanged(bool enabled)
    {
        toggleComponent.SetStateButton(enabled); 
    }
    #region language
    /// <summary>
    /// Returns early for inactive rows and acts only for the LANGUAGE type, so other rows ignore
    /// language events.
    /// </summary>
    void updateLanguage()
    {
        if (!NGUITools.GetActive(gameObject))
        {
            return;
        }

        switch (mSettingType)
        {
            case SettingsController.SettingType.LANGUAGE:
                // A language with its own entry gets that sprite drawn in white. Otherwise the
                // "EN" sprite is drawn in black. Indexing with ["EN"] throws KeyNotFoundException
                // if that entry is absent.
                if (UITools.LangKeySpriteList.ContainsKey(Localization.language))
                {
                    icon.color = new Color32(255, 255, 255, 255);
                    icon.spriteName = UITools.LangKeySpriteList[Localization.language];
                }
                else
                {
                    icon.spriteName = UITools.LangKeySpriteList["EN"];//sets default
                    icon.color = new Color32(0, 0, 0, 255);
                }
                break;
        }
    }
	#endregion
    /// <summary>
    /// All flags are inverted before the switch, which then reads the one that matches the type.
    /// For example, a SOUND row with isMute false becomes true, so MuteSFX is set to true and the
    /// switch flips off.
    /// </summary>
    public void ButtonPressed()
    {
        isMute = !isMute;
        vibrate = !vibrate;
        disableChat = !disableChat;
        chatSuggestions = !chatSuggestions;
        pushFriendsEnabled = !pushFriendsEnabled;

        switch (mSettingType)
        {
            case SettingsController.SettingType.COUPON:
                Singleton<PopupManager>.Instance.AddToQueue("ClaimCouponPopup");
                break;
            case SettingsController.SettingType.LANGUAGE:
                Singleton<PopupManager>.Instance.AddToQueue("SelectLanguagePopup");
                break;
            case SettingsController.SettingType.CHAT_SUGGESTIONS:
                // The local flag is not passed on. ApplicationManager flips its own stored value.
                toggleComponent.ButtonPressed();
                Singleton<ApplicationManager>.Instance.SetChatSuggestionToggle();
                break;
            case SettingsController.SettingType.DISABLE_CHAT:
                toggleComponent.ButtonPressed();
                Singleton<ApplicationManager>.Instance.SetDisableChatToggle();
                break;
            case SettingsController.SettingType.SOUND:
                // The mute value is set first, so the analytics event reports both music and
                // effects as "ON" or "OFF" after the change.
                Singleton<SoundEngine>.Instance.MuteSFX = isMute;
                toggleComponent.ButtonPressed();
                Singleton<AnalyticsHandler>.Instance.DeltaOptionsEvent(Singleton<SoundEngine>.Instance.MuteMusic == false ? "ON" : "OFF",
                Singleton<SoundEngine>.Instance.MuteSFX == false ? "ON" : "OFF");
                break;
            case SettingsController.SettingType.MUSIC:
                // MUSIC also sets the value before reporting analytics, but it flips the switch
                // last.
                Singleton<SoundEngine>.Instance.MuteMusic = isMute;
                Singleton<AnalyticsHandler>.Instance.DeltaOptionsEvent(Singleton<SoundEngine>.Instance.MuteMusic == false ? "ON" : "OFF",
                Singleton<SoundEngine>.Instance.MuteSFX == false ? "ON" : "OFF");
                toggleComponent.ButtonPressed();
                break;
             case SettingsController.SettingType.VIBRATE:
			    // The inverted vibrate flag is written to SoundEngine, then the switch is flipped
			    // to match.
			    Singleton<SoundEngine>.Instance.Vibrate = vibrate;
                toggleComponent.ButtonPressed();
			break;
            case SettingsController.SettingType.USER_NAME:
                Singleton<TopBarController>.Instance.OpenNamePopup(true);
                break;
            case SettingsController.SettingType.FACEBOOK:
                // Fixed at InitButton. It chooses between connecting to Facebook and inviting
                // friends.
                if (!faceBookLoggedIn)
                {
                    Singleton<SettingsController>.Instance.ConnectFacebook();
                }
                else
                {
                    Singleton<SettingsController>.Instance.FacebookInviteFriends();
                }
                break;
            case SettingsController.SettingType.EMAIL:
                Singleton<SettingsController>.Instance.EmailConnect();
                break;
            case SettingsController.SettingType.LEGAL:
                Singleton<SettingsController>.Instance.OnLegalToggle(true);
                break;
            case SettingsController.SettingType.CUSTOMER_SERVICE:
                Singleton<SettingsController>.Instance.OnCustomerServiceToggle(true);
                break;
            case SettingsController.SettingType.FRIENDS_NOTIFICATIONS:
                // Passes the flag after inversion, so the controller receives the new state.
                Singleton<SettingsController>.Instance.OnFriendNotificationsToggle(pushFriendsEnabled);
                toggleComponent.ButtonPressed();
                break;
            case SettingsController.SettingType.CONTACT_US:
                Singleton<SettingsController>.Instance.OnContactUsToggle(true);
                break;
            case SettingsController.SettingType.FREE_CHIPS:
                toggleComponent.ButtonPressed();
                break;
            case SettingsController.SettingType.FRIENDS_ACTIVITY:
                toggleComponent.ButtonPressed();
                break;
            case SettingsController.SettingType.GAME_ALERTS:
                toggleComponent.ButtonPressed();
                break;
            case SettingsController.SettingType.HAND_RANKINGS:
                Singleton<TopBarController>.Instance.OpenHandRanksMenu();
                break;
            // This type has no action.
            case SettingsController.SettingType.GAME_CENTER:
                break;
            case SettingsController.SettingType.RESTORE:
                Singleton<PopupManager>.Instance.AddToQueue("ChooseAccountPopup");
                break;
            case SettingsController.SettingType.FULLSCREEN:
                Singleton<ResolutionManagement>.Instance.ToggleFullscreen();
                toggleComponent.ButtonPressed();
			    break;
            case SettingsController.SettingType.REFER_A_FRIEND:
                // Queued with null data and a third argument of true.
                Singleton<PopupManager>.Instance.AddToQueue("ReferFriendMenu",null,true);
                break;
            case SettingsController.SettingType.REFER_FRIENDS:
                // Passed to FriendsMenu as its popup data, together with the same third argument
                // used for the referral popup.
                object[] refData ={ "open_referral", false };
                Singleton<PopupManager>.Instance.AddToQueue("FriendsMenu", refData,true);
                break;
        }
    }

    /// <summary>
    /// All three handlers are removed whatever the type. Removing a handler that was never added to
    /// a C# event has no effect.
    /// </summary>
    private void OnDestroy()
    {
        if (Singleton<UserGameInfo>.HasInstance())
        {
            Singleton<UserGameInfo>.Instance.OnLanguageChanged -= updateLanguage;
        }
        if (Singleton<ApplicationManager>.HasInstance())
        {
            Singleton<ApplicationManager>.Instance.OnChatDisabledOption -= OnChatDisabledOptionChanged;
        }
        if (Singleton<ReferralController>.HasInstance())
        {
            Singleton<ReferralController>.Instance.OnReferralActivated -= OnReferralActivated;
        }
    }
}
