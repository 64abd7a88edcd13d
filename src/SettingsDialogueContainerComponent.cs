/*
 * Builds the settings popup's list of rows in Start. Each row is a copy of the SettingsInfo prefab
 * added under SettingsGrid, named with a zero-padded sequence number plus a label, set up through
 * SettingsInfoComponent.InitButton with a setting type, and kept in optionList. Which rows appear
 * depends on the YConfig build platform string, the Facebook-button flag and whether
 * ReferralController reports a referral as available. Start subscribes ClosePressed to
 * SettingsController's Facebook connect event, and OnDestroy removes that handler. Closing saves
 * sound data before handing off to PopupBase.Close.
 */
using System.Collections.Generic;
using UnityEngine;
using com.norvira.utility;

public class SettingsDialogueContainerComponent : PopupBase
{
    public delegate void DialogueEventDelegate();

    public DialogueEventDelegate OnCloseMenu;

    public UIScrollView SettingsScrollView;
    public UIGrid SettingsGrid;

    /// <summary>
    /// Prefab copied once per row. It must carry a SettingsInfoComponent, and for the Facebook row
    /// it must also have a child at the path "Button - FaceBook/Label".
    /// </summary>
    public GameObject SettingsInfo;
    public GameObject SettingsDivider;

    /// <summary>
    /// Assigned only when the Facebook row is built, so it stays null on builds that skip that row.
    /// </summary>
    UILabel mFacebookBtnLabel;
    /// <summary>
    /// Passed to the Facebook row as _alreadyActive, where it decides whether a press connects or
    /// invites.
    /// </summary>
    bool mFbLoggedIn;

    /// <summary>
    /// Every row created in Start, in creation order.
    /// </summary>
    List<GameObject> optionList = new List<GameObject>();
    /// <summary>
    /// Sequence counter advanced by GetNextOrderNumber, so the first row gets the prefix 001.
    /// </summary>
    int orderId = 0;
    
    /// <summary>
    /// Device id count, refreshed every time the component is enabled.
    /// </summary>
    int mDeviceIdCount;

    public UILabel userIdtxt;
    public UILabel gameVersiontxt;

    void OnEnable()
    {
        mDeviceIdCount = Singleton<UserGameInfo>.Instance.DeviceIds.Count;
    }

    void Start()
    {
        // A Facebook connect closes this popup. The handler is removed again in OnDestroy.
        Singleton<SettingsController>.Instance.OnFacebookConnectEvent += ClosePressed;
        // Read once here. The Facebook row keeps this value for as long as it exists.
        mFbLoggedIn = Singleton<ConnectProviderController>.Instance.IsProviderProviderConnected("facebook") ? true : false;

        GameObject go;
        // Facebook -- hid if Facebook buttons are disabled
        if (!Singleton<YConfig>.Instance.Config.disableFacebookButtons && Singleton<YConfig>.Instance.Config.buildPlatform != "facebook")
        {
            go = NGUITools.AddChild(SettingsGrid.gameObject, SettingsInfo);
            // The zero-padded prefix makes the alphabetical order of the names match the creation
            // order, so 009 sorts before 010.
            go.name = GetNextOrderNumber() + " - Facebook";
            // If the path is missing, FindChild returns null and GetComponent throws a
            // NullReferenceException.
            mFacebookBtnLabel = go.transform.FindChild("Button - FaceBook/Label").GetComponent<UILabel>();
            // _noLine is true for this row, and the login state found above is forwarded as
            // _alreadyActive.
            go.GetComponent<SettingsInfoComponent>().InitButton(SettingsController.SettingType.FACEBOOK, true, mFbLoggedIn);
            optionList.Add(go);
        }

        //Email Connect
        go = NGUITools.AddChild(SettingsGrid.gameObject, SettingsInfo);
        go.name = GetNextOrderNumber() + " - Email Connect";
        go.GetComponent<SettingsInfoComponent>().InitButton(SettingsController.SettingType.EMAIL);
        optionList.Add(go);


        // Exactly one of the two referral rows is always added, depending on whether a referral
        // can still be claimed.
        if (Singleton<ReferralController>.Instance.IsReferAvailable())
        {
            go = NGUITools.AddChild(SettingsGrid.gameObject, SettingsInfo);
            go.name = GetNextOrderNumber() + " - Refer A Friend";
            go.GetComponent<SettingsInfoComponent>().InitButton(SettingsController.SettingType.REFER_A_FRIEND);
            optionList.Add(go);
        }
        else
        {
            go = NGUITools.AddChild(SettingsGrid.gameObject, SettingsInfo);
            go.name = GetNextOrderNumber() + " - Refer Friends";
            go.GetComponent<SettingsInfoComponent>().InitButton(SettingsController.SettingType.REFER_FRIENDS);
            optionList.Add(go);

        }

        //Claim Coupon
        go = NGUITools.AddChild(SettingsGrid.gameObject, SettingsInfo);
        go.name = GetNextOrderNumber() + " - Claim Coupon";
        go.GetComponent<SettingsInfoComponent>().InitButton(SettingsController.SettingType.COUPON);
        optionList.Add(go);

        // The fullscreen toggle is offered only on the "steam" platform.
        if (Singleton<YConfig>.Instance.Config.buildPlatform == "steam")
        {
            go = NGUITools.AddChild(SettingsGrid.gameObject, SettingsInfo);
            go.name = GetNextOrderNumber() + " - Fullscreen";
            go.GetComponent<SettingsInfoComponent>().InitButton(SettingsController.SettingType.FULLSCREEN);
            optionList.Add(go);
        }

        //Language
        go = NGUITools.AddChild(SettingsGrid.gameObject, SettingsInfo);
        go.name = GetNextOrderNumber() + " - Language";
        go.GetComponent<SettingsInfoComponent>().InitButton(SettingsController.SettingType.LANGUAGE);
        optionList.Add(go);

        //Sound Effects
        go = NGUITools.AddChild(SettingsGrid.gameObject, SettingsInfo);
        go.name = GetNextOrderNumber() + " - Sound";
        go.GetComponent<SettingsInfoComponent>().InitButton(SettingsController.SettingType.SOUND);
        optionList.Add(go);

        //Music
        go = NGUITools.AddChild(SettingsGrid.gameObject, SettingsInfo);
        go.name = GetNextOrderNumber() + " - Music";
        go.GetComponent<SettingsInfoComponent>().InitButton(SettingsController.SettingType.MUSIC);
        optionList.Add(go);

        //Chat Suggestions
        go = NGUITools.AddChild(SettingsGrid.gameObject, SettingsInfo);
        go.name = GetNextOrderNumber() + " - Chat Suggestions";
        go.GetComponent<SettingsInfoComponent>().InitButton(SettingsController.SettingType.CHAT_SUGGESTIONS);
        optionList.Add(go);

        //Disable Chat
        go = NGUITools.AddChild(SettingsGrid.gameObject, SettingsInfo);
        go.name = GetNextOrderNumber() + " - Dsiable Chat";
        go.GetComponent<SettingsInfoComponent>().InitButton(SettingsController.SettingType.DISABLE_CHAT);
        optionList.Add(go);


        //Friends Notifications
        if (Singleton<YConfig>.Instance.Config.buildPlatform == "android" || Singleton<YConfig>.Instance.Config.buildPlatform == "ios")
        {
            go = NGUITools.AddChild(SettingsGrid.gameObject, SettingsInfo);
            go.name = GetNextOrderNumber() + " - Friends Notifications";
            go.GetComponent<SettingsInfoComponent>().InitButton(SettingsController.SettingType.FRIENDS_NOTIFICATIONS);
            optionList.Add(go);
        }
        //Vibration
        if (Singleton<YConfig>.Instance.Config.buildPlatform != "facebook" && Singleton<YConfig>.Instance.Config.buildPlatform != "standalone" && Singleton<YConfig>.Instance.Config.buildPlatform != "steam")
        {
            go = NGUITools.AddChild(SettingsGrid.gameObject, SettingsInfo);
            go.name = GetNextOrderNumber() + " - Vibration";
            go.GetComponent<SettingsInfoComponent>().InitButton(SettingsController.SettingType.VIBRATE);
            optionList.Add(go);
        }

        //Change your name
        go = NGUITools.AddChild(SettingsGrid.gameObject, SettingsInfo);
        go.name = GetNextOrderNumber() + " - User Name";
        go.GetComponent<SettingsInfoComponent>().InitButton(SettingsController.SettingType.USER_NAME);
        optionList.Add(go);

        //Hand Rankings
        go = NGUITools.AddChild(SettingsGrid.gameObject, SettingsInfo);
        go.name = GetNextOrderNumber() + " - Hand Rankings";
        go.GetComponent<SettingsInfoComponent>().InitButton(SettingsController.SettingType.HAND_RANKINGS);
        optionList.Add(go);

        // Footer labels are set after all rows are built. They show the user id and the version
        // string.
        userIdtxt.text = "id:" + Singleton<UserGameInfo>.Instance.userId;
        // The suffix follows the version with no separator. For example, "v" + "1.2" + "b" gives
        // "v1.2b".
        gameVersiontxt.text = "v" + Singleton<YConfig>.Instance.Config.appVersion + Singleton<YConfig>.Instance.Config.versionSuffix;       
    }

    #region events
    /// <summary>
    /// Opens customer service through ApplicationManager.
    /// </summary>
    public void ToggleFAQ()
    {
        Singleton<ApplicationManager>.Instance.OpenCustomerService();
    }

    /// <summary>
    /// Opening the contact form also resets SettingsController's notification count.
    /// </summary>
    public void ToggleContactForm()
    {
        Singleton<ApplicationManager>.Instance.OpenContactForm();
        Singleton<SettingsController>.Instance.ResetNotificationCount();
    }

    public void ToggleLegal()
    {
        Singleton<ApplicationManager>.Instance.OpenLegal();
    }

    /// <summary>
    /// Passes true so that PopupBase checks for a queued popup after closing.
    /// </summary>
    public void ClosePressed()
    {
        Close(true);
    }

    /// <summary>
    /// Sound settings changed in the rows are saved here, before the base close runs.
    /// </summary>
    public override void Close(bool _checkForNextPopup = false, bool _forceClosed = false)
    {
        Singleton<SoundEngine>.Instance.SaveSoundData();
        base.Close(_checkForNextPopup);
    }
    #endregion

    /// <summary>
    /// The HasInstance check keeps teardown from touching SettingsController when no instance
    /// exists.
    /// </summary>
    void OnDestroy()
    {
        if(Singleton<SettingsController>.HasInstance()){
            Singleton<SettingsController>.Instance.OnFacebookConnectEvent -= ClosePressed;
        }     
    }

    /// <summary>
    /// Increments first, then pads to three digits: 1 gives "001", 42 gives "042" and 100 gives
    /// "100". From 1000 upward none of the branches match, and the initial "000" is returned.
    /// </summary>
    string GetNextOrderNumber()
    {
        orderId += 1;
        string order = "000";
        if (orderId < 10)
        {

            order = "00" + orderId;
        }
        else if (orderId < 100)
        {
            order = "0" + orderId;
        }
        else if (orderId < 1000)
        {
            order = string.Empty + orderId;
        }
        return order;
    }

}
