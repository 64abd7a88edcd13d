/*
 * Drives the login screen and its loading bar. Awake hides the buttons, loader and age-lock popup,
 * and the button handlers raise the public LoaderEvent delegates. While the bar is shown, Update
 * moves a simulated progress value in steps tied to UserInfoDataProccessor.loadingState and holds
 * it at 90%. It then waits for IsProcessDataDone before firing OnLoadingDone once. An open
 * age-lock popup pauses this until it closes, and a Google Play Games sign-in started from a
 * native popup stores its outcome in the "general" user data.
 */
using System;
using UnityEngine;

public class LoadingAndLoginComponent : MonoBehaviour
{
    //handles the button which is used to intialize the loading
    public delegate void LoaderEvent();

    //buttons
    public GameObject HolderLoader;
       //Buttons for normal login are in here 
    public GameObject HolderButtons;
//NGUI buttons
    public Transform fbButton;
    public Transform fbBonus;
    public Transform playButton;
    public Transform emailButton;

    public UILabel OrLabel;
    public UILabel fbBonusAmountLabel;
    public UILabel VersionLabel;
    public UISprite LanguageButtonSprite;

    //progressbar
    public UISprite LoadingBarSprite;

    public UILabel LoadingBarLabel;

    //events

    public LoaderEvent OnPlaySelected;

    public LoaderEvent OnEmailSelected;

    public LoaderEvent OnFbSelected;

    private string lastLogin = string.Empty;

    public Action<string> directLogin;

    public GameObject LoadingGameWithChip;

    public GameObject LoadingBar;

    public Action OnLoadingDone;

    //Keep track of loading to initialize game:
    public AgeLockComponent ageLockPopup;

    public bool IsProcessDataDone;

    public bool IsFakeLoadingDone;

    /// <summary>
    /// Set once OnLoadingDone has been invoked, and exposed read-only through LoadingDone.
    /// </summary>
    private bool mLoadingDone;

    /// <summary>
    /// Once true, Update skips all loading work from then on; nothing in this class resets it.
    /// </summary>
    private bool mIsDone;

    public bool LoadingDone
    {
        get { return mLoadingDone; }
        private set { mLoadingDone = value; }
    }

    private float progress;//stores the fakeprogress as a float. 1 = 100% and 0 % = 0

    /// <summary>
    /// Set by showLoadingGameWithChip and cleared by showLoginButtons; Update does nothing while it
    /// is false.
    /// </summary>
    private bool mShowingBar; // will be true when the loading should be active, false when not.

    public UISprite playButtonBackground;

    public Color32 playButtonBackgroundColor;

    /// <summary>
    /// While true, Update returns early and the bar freezes; ShowAgelock sets it and
    /// OnAgeLockPassed clears it.
    /// </summary>
    public bool ageLockActive;

    // Use this for initialization
    private void Awake()
    {
        // progress is still 0 here, so the bar starts empty.
        LoadingBarSprite.fillAmount = progress;
        NGUITools.SetActive(HolderButtons, false);
        NGUITools.SetActive(LoadingGameWithChip, false);
        NGUITools.SetActive(LoadingBar, false);

        NGUITools.SetActive(ageLockPopup.gameObject, false);
        NGUITools.SetActive(LanguageButtonSprite.gameObject, false);

        // "{0:n0}" adds group separators without decimals, so a bonus of 25000 shows as "$25,000"
        // under a culture that groups with commas.
        fbBonusAmountLabel.text = "$" + string.Format("{0:n0}", Singleton<UserGameInfo>.Instance.faceBookBonusChips);
        updateLanguage();
        // Unsubscribed in OnDestroy.
        Singleton<UserGameInfo>.Instance.OnLanguageChanged += updateLanguage;
    }

    /// <summary>
    /// Opens the popup only when the device provider is not "amazon_kindle", the "general" user
    /// data has no "ageLockedConfirmed" field and it does have a "showAgelock" field; any other
    /// combination leaves ageLockActive unchanged.
    /// </summary>
    public void ShowAgelock()
    {
        //do this for all other platforms but Kindle, because they have no age lock!
        if (Singleton<YConfig>.Instance.Config.deviceProvider != "amazon_kindle")
        {
            bool agelocked = Singleton<UserGameInfo>.Instance.getUserData("general", false).HasField("ageLockedConfirmed");

            bool show_agelock = Singleton<UserGameInfo>.Instance.getUserData("general", false).HasField("showAgelock");

            if (agelocked == false)
            {
                if (true == show_agelock)
                {
                    NGUITools.SetActive(ageLockPopup.gameObject, true);
                    ageLockPopup.OpenPopup();
                    // OnAgeLockPassed clears ageLockActive when the popup closes, which lets
                    // Update resume the bar.
                    ageLockPopup.OnClosed += OnAgeLockPassed;
                    ageLockActive = true;
                }
            }
        }
    }

    private void OnAgeLockPassed()
    {
        ageLockActive = false;
    }

    /// <summary>
    /// Acts only when the pressed button's text equals the localized positive label; any other
    /// button does nothing.
    /// </summary>
    public void OnNativePopupResponse(string btnName)
    {
        if (btnName == Localization.Get("googleplaypopup_positive_btn"))
        {
            Prime31.PlayGameServices.authenticate();
            // Both handlers are attached so whichever outcome arrives can record it and then
            // detach both.
            Prime31.GPGManager.authenticationSucceededEvent += GPGManager_authenticationSucceededEvent; ;
            Prime31.GPGManager.authenticationFailedEvent += GPGManager_authenticationFailedEvent; ;
           
        }
    }

    private void GPGManager_authenticationFailedEvent(string reason)
    {
        UnityEngine.Debug.LogError("reason:" + reason);
        //set Playergamecenter login false!
        Singleton<UserGameInfo>.Instance.getUserData("general", false).SetField("gameCenterLogin", false);
        Singleton<UserGameInfo>.Instance.savePlayerData("general");

        Prime31.GPGManager.authenticationSucceededEvent -= GPGManager_authenticationSucceededEvent; ;
        Prime31.GPGManager.authenticationFailedEvent -= GPGManager_authenticationFailedEvent; ;
    }

    private void GPGManager_authenticationSucceededEvent(string reason)
    {
        UnityEngine.Debug.LogError("succes:" + reason);
        Singleton<UserGameInfo>.Instance.getUserData("general", false).SetField("gameCenterLogin", true);
        Singleton<UserGameInfo>.Instance.savePlayerData("general");

        // Detaching both handlers means each sign-in attempt is handled once; another positive
        // press attaches them again.
        Prime31.GPGManager.authenticationSucceededEvent -= GPGManager_authenticationSucceededEvent; ;
        Prime31.GPGManager.authenticationFailedEvent -= GPGManager_authenticationFailedEvent; ;

    }

    private void Update()
    {
        if (ageLockActive)
        {
            return;
        }

        if (false == mShowingBar)
        {
            return;
        }

        if (false == mIsDone)
        {
            // Each loading state lets progress grow by the frame's unscaled time, about one unit
            // per second, only up to its own ceiling: 0.15 while authenticating, 0.45 for
            // LOADING_GG_Data, 0.75 for items and 0.9 for world data. The bar then waits at that
            // ceiling until the state moves on. Example: at 0.14 during AUTHENTICATING, a 0.05 s
            // frame gives 0.19, and progress then holds until the next state.
            if (progress < 0.9f)
            {
                switch (Singleton<UserInfoDataProccessor>.Instance.loadingState)
                {
                    case UserInfoDataProccessor.status.AUTHENTICATING:

                        if (progress < 0.15f)
                        {
                            progress += Time.unscaledDeltaTime;
                            LoadingBarLabel.text = Localization.Get("loader_connecting");
                        }
                        break;

                    case UserInfoDataProccessor.status.LOADING_GG_Data:

                        if (progress < 0.45f)
                        {
                            progress += Time.unscaledDeltaTime;
                            LoadingBarLabel.text = Localization.Get("loader_loadinggame");
                        }

                        break;

                    case UserInfoDataProccessor.status.LOADING_ITEMS:

                        if (progress < 0.75f)
                        {
                            progress += Time.unscaledDeltaTime;
                            LoadingBarLabel.text = Localization.Get("loader_loadinggame");
                        }
                        break;

                    case UserInfoDataProccessor.status.LOADING_WORLDDATA:

                        if (progress < 0.9f)
                        {
                            progress += Time.unscaledDeltaTime;
                            LoadingBarLabel.text = Localization.Get("loader_loadinggame");
                        }
                        break;
                }

                // A long frame can overshoot; clamping to exactly 0.9 makes the check above fail
                // next frame and hands control to the finishing branch.
                if (progress > 0.9f)
                {
                    progress = 0.9f;
                }

                LoadingBarSprite.fillAmount = progress;
            }
            else
            {
                // At 0.9 the bar stops and the label shows the logging-in text until data
                // processing reports done.
                if (false == IsProcessDataDone)
                {
                    LoadingBarLabel.text = Localization.Get("loader_loggingin");
                }
                else
                {
                    if (IsProcessDataDone && false == mLoadingDone)
                    {
                        // mLoadingDone is set only when a handler is attached, so with no
                        // subscriber this check repeats every frame until one appears; the handler
                        // runs at most once.
                        if (OnLoadingDone != null)
                        {
                            mLoadingDone = true;
                            OnLoadingDone();
                        }
                    }

                    // after animations are done, and we must return from the gameserver:
                    if (mLoadingDone && IsProcessDataDone && IsFakeLoadingDone)
                    {
                        mIsDone = true;
                    }
                }
            }
        }
    }

    private void updateLanguage()
    {
        // Returns while the GameObject is inactive, so labels only refresh while the screen is
        // shown.
        if (false == NGUITools.GetActive(gameObject))
        {
            return;
        }

        VersionLabel.text = Localization.Get("loader_support") + " v" + Singleton<YConfig>.Instance.Config.appVersion + Singleton<YConfig>.Instance.Config.versionSuffix;

        // Languages without an entry in LangKeySpriteList fall back to the "EN" sprite drawn in
        // black; known ones use their own sprite in full white.
        if (UITools.LangKeySpriteList.ContainsKey(Localization.language))
        {
            LanguageButtonSprite.color = new Color32(255, 255, 255, 255);
            LanguageButtonSprite.spriteName = UITools.LangKeySpriteList[Localization.language];
        }
        else
        {
            LanguageButtonSprite.spriteName = UITools.LangKeySpriteList["EN"];
            LanguageButtonSprite.color = new Color32(0, 0, 0, 255);
        }
    }

    /// <summary>
    /// Hides the login buttons and shows the bar, and mShowingBar lets Update start moving
    /// progress; LoadingGameWithChip itself stays as it was.
    /// </summary>
    public void showLoadingGameWithChip()
    {
        NGUITools.SetActive(HolderButtons, false);
        NGUITools.SetActive(LoadingBar, true);
        mShowingBar = true;
    }

    public void showLoginButtons()
    {
        // For this one fixed device id, the play button background takes
        // playButtonBackgroundColor; PlaySelected refuses that same id.
        if (Singleton<UserGameInfo>.Instance.deviceId == "cd9e459ea708a948d5c2f5a6ca8838cf")
        {
            playButtonBackground.color = playButtonBackgroundColor;
        }
        NGUITools.SetActive(HolderButtons, true);

        NGUITools.SetActive(LanguageButtonSprite.gameObject,true);
        

        LoadingGameWithChip.SetActive(false);
        NGUITools.SetActive(LoadingBar, false);

        // Stops Update from moving the bar; progress keeps its current value.
        mShowingBar = false;
    }

    public void FacebookLoginSelected()
    {
        NGUITools.SetActive(VersionLabel.gameObject, false);
        NGUITools.SetActive(LanguageButtonSprite.gameObject, false);

        // Each selection handler calls its delegate only when something is subscribed.
        if (OnFbSelected != null)
        {
            OnFbSelected();
        }
    }

    public void PlaySelected()
    {
        // For the same fixed device id checked in showLoginButtons, an error is shown through
        // ExceptionManager and OnPlaySelected is not raised.
        if (Singleton<UserGameInfo>.Instance.deviceId == "cd9e459ea708a948d5c2f5a6ca8838cf")
        {
            Singleton<ExceptionManager>.Instance.ShowMD5IsZeroError();
            return;
        }

        NGUITools.SetActive(VersionLabel.gameObject, false);

        NGUITools.SetActive(LanguageButtonSprite.gameObject, false);

        if (OnPlaySelected != null)
        {
            OnPlaySelected();
        }
    }

    /// <summary>
    /// Unlike the Facebook and play handlers, this leaves the version label and language button
    /// visible.
    /// </summary>
    public void EmailSelected()
    {
        if (OnEmailSelected != null)
        {
            OnEmailSelected();
        }
    }

    public void SupportSelected()
    {
        Singleton<ApplicationManager>.Instance.OpenContactForm();
    }

    public void LanguagePopupSelected()
    {
        // Queues the language popup with no data; a resulting language change reaches
        // updateLanguage through OnLanguageChanged.
        Singleton<PopupManager>.Instance.AddToQueue("SelectLanguagePopup", null, true);
    }

    private void OnDestroy()
    {
        // Checking HasInstance first means teardown does not go through Instance when no
        // UserGameInfo exists.
        if (Singleton<UserGameInfo>.HasInstance() == true)
            Singleton<UserGameInfo>.Instance.OnLanguageChanged -= updateLanguage;
    }
}
