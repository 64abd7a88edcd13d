/*
 * Runs the popup where the player picks a nickname. Init sets the layout from the saved Awake
 * positions: a compact layout when Facebook is connected or disabled, otherwise the full layout
 * with the Facebook bonus button. It also sets either a placeholder (first-time flow) or the
 * current nickname in the input. OnConfirmFunction sends a ChangeCharacter request and starts a
 * loading indicator keyed by the call id. A rejected name cancels loading through
 * OnChangeCharacter, while UserGameInfo's OnNameChanged event reaches OnNameCharacter, which
 * stores the nickname and closes the popup. OnDestroy removes both handlers.
 */
using com.norvira.gop_tt.communications.api;
using UnityEngine;

public class ChangeNameComponent : PopupBase
{
    public UISprite Overlay;
    public UIInput InputText;
    public GameObject InputField;
    public GameObject OrLabel;
    public GameObject FbButton;
    public GameObject FbBonus;
    public UILabel FbAmount;
    public UISprite PokerBabe;
    
    private Vector3 orgPosition;
    private Vector3 orgPosOverlay;
    private Vector3 orgPosInputField;

    /// <summary>
    /// Target layout for the compact case, used when the Facebook button, bonus and "or" label are
    /// hidden.
    /// </summary>
    private Vector3 posOverlay = new Vector3(-3, 159, 0);
    /// <summary>
    /// Holds two overlay heights rather than a width and height: y (524) for the compact layout and
    /// x (783) for the full layout.
    /// </summary>
    private Vector2 dimensionsOverlay = new Vector2(783, 524);
    private Vector3 posInputField = new Vector3(0, 86, 0);
    private Vector3 posTransform = new Vector3(0f, -155f, 0f);
    private string mDefaultInputText;

    private bool mInited;
    private bool mManualTriggered;
    private LoadingIndicator mLoadingIndicator;
    private bool mIsSelected;
    

    /// <summary>
    /// Captures the prefab's original positions so Init can restore the full layout after a compact
    /// one; Awake must run before Init for this to work.
    /// </summary>
    private void Awake()
    {
        mLoadingIndicator = GetComponent<LoadingIndicator>();
        orgPosition = transform.localPosition;
        orgPosOverlay = Overlay.transform.localPosition;
        orgPosInputField = InputField.transform.localPosition;
    }
    
    /// <summary>
    /// The cast requires _object to be a boxed bool; null or any other type makes the unboxing
    /// throw before Init runs.
    /// </summary>
    public override void CustomStart(object _object = null)
    {
        mManualTriggered = (bool)_object;
        Init();

        if (Singleton<HintsController>.Instance.FirstTimePoker)
        {
            Singleton<HintsController>.Instance.SendSFAnalyticEvent("starterFlow_ChangeNamePopupShow");
        }
    }

    private void Init()
    {
        mInited = true;

        bool isFbConnected = Singleton<ConnectProviderController>.Instance.IsProviderProviderConnected("facebook");

        // The compact layout moves the overlay, input field and whole popup to fixed positions and
        // shrinks the overlay to 524.
        if (isFbConnected || Singleton<YConfig>.Instance.Config.disableFacebookButtons)
        {
            // Disable UI
            NGUITools.SetActive(FbButton, false);
            NGUITools.SetActive(FbBonus, false);
            NGUITools.SetActive(OrLabel, false);

            Overlay.transform.localPosition = posOverlay;
            Overlay.height = (int)dimensionsOverlay.y;
            InputField.transform.localPosition = posInputField;
            transform.localPosition = posTransform;
        }
        else
        {
            // Enable UI
            NGUITools.SetActive(FbButton, true);
            NGUITools.SetActive(FbBonus, true);
            NGUITools.SetActive(OrLabel, true);

            // Restores the Awake positions, so reopening after a compact layout returns to the
            // full layout.
            Overlay.transform.localPosition = orgPosOverlay;
            Overlay.height = (int)dimensionsOverlay.x;
            InputField.transform.localPosition = orgPosInputField;
            transform.localPosition = orgPosition;
        }

        // Shows the bonus with a "$ " prefix, for example 5000 becomes "$ 5000".
        FbAmount.text = "$ " + Singleton<UserGameInfo>.Instance.faceBookBonusChips;

        mDefaultInputText = Localization.Get("changename_typename");
        // In the first-time flow, validation is turned off so the localized placeholder can sit in
        // the label. Otherwise input is limited to alphanumerics and prefilled with the current
        // nickname.
        if (Singleton<HintsController>.Instance.FirstTimePoker)
        {
            InputText.validation = UIInput.Validation.None;
            InputText.label.text = Singleton<LocalizationController>.Instance.Localize(InputText.label, "changename_typename");
        }
        else
        {
            InputText.validation = UIInput.Validation.Alphanumeric;        
            InputText.value = Singleton<UserGameInfo>.Instance.nickname;        
        }

        setPokerBabe();
    }

    /// <summary>
    /// Only the first-time flow is handled here. mIsSelected remembers the last focus state, so
    /// work is done only on the frame when focus changes.
    /// </summary>
    private void Update()
    {
        if (Singleton<HintsController>.Instance.FirstTimePoker)
        {
            if (InputText.isSelected == mIsSelected)
            {
                return;
            }

               mIsSelected = InputText.isSelected;
            // On gaining focus the placeholder is cleared and alphanumeric validation is switched
            // on. On losing focus with nothing typed, the placeholder comes back with validation
            // off.
            if (mIsSelected)
            {
                InputText.validation = UIInput.Validation.Alphanumeric;        
                InputText.value = string.Empty;
            }
            else if (InputText.value == string.Empty)
            {
                InputText.validation = UIInput.Validation.None;
                InputText.label.text = Singleton<LocalizationController>.Instance.Localize(InputText.label, "changename_typename");
            }
        }
    }
    public void OnConfirmFunction()
    {
        // Ignores presses while a request is pending, so one confirm sends at most one request.
        if (mLoadingIndicator.IsLoading)
        {
            return;
        }

        // An empty field or the untouched placeholder falls back to the current nickname, so the
        // request carries the existing name.
        if (InputText.value == string.Empty || InputText.value == Singleton<LocalizationController>.Instance.Localize(InputText.label, "changename_typename"))
        {
            InputText.value = Singleton<UserGameInfo>.Instance.nickname;        
        }

        // Removing before adding keeps exactly one subscription per event, however many times
        // confirm is pressed.
        Singleton<UserGameInfo>.Instance.OnNameChanged -= OnNameCharacter;
        Singleton<ExternalCommunicator>.Instance.userService.OnChangeCharacter -= OnChangeCharacter;
        Singleton<UserGameInfo>.Instance.OnNameChanged += OnNameCharacter;
        Singleton<ExternalCommunicator>.Instance.userService.OnChangeCharacter += OnChangeCharacter;

        Singleton<UserGameInfo>.Instance.NameToCheck = InputText.value;
        int callId = Singleton<ExternalCommunicator>.Instance.userService.ChangeCharacter(InputText.value, string.Empty);

        // The call id lets the loading indicator match this request when OnNameCharacter finishes
        // it.
        mLoadingIndicator.StartLoading(callId);
    }

    /// <summary>
    /// Acts only on an explicit nameAllowed false, which cancels loading so the player can try
    /// another name. A missing field or true leaves loading running until OnNameCharacter is
    /// called.
    /// </summary>
    private void OnChangeCharacter(int _callId, JSONObject _obj)
    {
        if (_obj.HasField("nameAllowed"))
        {
            bool nameAllowed = _obj["nameAllowed"].b;
            if (!nameAllowed)
            {
                mLoadingIndicator.CancelLoading();
            }
        }
    }

    private void OnNameCharacter(int _callId)
    {
        mLoadingIndicator.FinishLoading(_callId);
        // The nickname is read from the input label's text, not from InputText.value.
        Singleton<UserGameInfo>.Instance.nickname = InputText.label.text;

        if (Singleton<HintsController>.Instance.FirstTimePoker)
        {
            Singleton<HintsController>.Instance.SendSFAnalyticEvent("starterFlow_ChangeNamePopupChangeName");
            Singleton<HintsController>.Instance.TrackNextSaloonJoined = true;
        }

        Singleton<HintsController>.Instance.NameHasBeenChanged = true;
        Close(true);
    }

    private void setPokerBabe()
    {
        // The character sprite appears only in the first-time flow when the popup was not opened
        // manually.
        if (Singleton<HintsController>.Instance.FirstTimePoker && !mManualTriggered)
        {
            NGUITools.SetActive(PokerBabe.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(PokerBabe.gameObject, false);
        }
    }

    public void ConnectFacebook()
    {
        if (Singleton<HintsController>.Instance.FirstTimePoker)
        {
            Singleton<HintsController>.Instance.SendSFAnalyticEvent("starterFlow_ChangeNameLoginFacebook");
        }

        Singleton<ConnectAccountController>.Instance.ConnectFacebook();
        Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("ConnectToFacebook", "ConnectToFacebook", "SocialEngagement", "ChangeNamePopup");
    }

    public void ClosePressed()
    {
        if (Singleton<HintsController>.Instance.FirstTimePoker)
        {
            Singleton<HintsController>.Instance.SendSFAnalyticEvent("starterFlow_ChangeNamePopupClose");
            Singleton<HintsController>.Instance.TrackNextSaloonJoined = true;
        }

        // Closes with the default check-for-next-popup, then asks PopupManager to check for a
        // popup as well.
        Close(); 
        Singleton<PopupManager>.Instance.CheckForPopup();
    }

    public override void Close(bool _checkForNextPopup = true, bool _forceClosed = false)
    {        
        base.Close(_checkForNextPopup, _forceClosed);
    }

    private void OnDestroy()
    {
        // Each singleton is unsubscribed only if HasInstance reports it still exists.
        if (Singleton<UserGameInfo>.HasInstance())
        {
            Singleton<UserGameInfo>.Instance.OnNameChanged -= OnNameCharacter;    
        }
        if (Singleton<ExternalCommunicator>.HasInstance())
        {
            Singleton<ExternalCommunicator>.Instance.userService.OnChangeCharacter -= OnChangeCharacter;
        }
    }
}
