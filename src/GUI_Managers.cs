/*
 * Holds three UI pieces of a poker table. A queue pairs player names with status info, and
 * DealerStatusMessage shows each one as a dealer welcome banner, one at a time, driven by timers
 * in Update. GeneralUIManager toggles and places table buttons, dialogs and popups. It projects
 * seat positions from the game camera into the UI camera, and it forwards popup requests to their
 * components.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System.Collections.Generic;
using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.utility;

/// <summary>
/// One pending welcome: the player's name and the status that picks the badge sprite.
/// </summary>
public class MessageQueObject{
	public PlayerStatusInfo psi;
	public string name;

	public MessageQueObject(PlayerStatusInfo _psi, string _name){
		psi = _psi;
		name = _name;
	}
}

public class DealerStatusMessage : MonoBehaviour{
	public const float SHOW_MESSAGE_TIME = 3.5F;

	public UISprite statusSprite;
	public UILabel welcomeLabel;
	public UILabel nameLabel;
	public UISprite background;
	public List<MessageQueObject> messageQueList = new List<MessageQueObject>();

	public float showTime;
	/// <summary>
	/// Gap after a banner hides; while positive, Update neither counts down showTime nor starts the
	/// next message.
	/// </summary>
	public float pauzeTimer;
	public GameObject content;

	void Awake(){
		MakeMessageInvisible();
	}

	void MakeMessageInvisible(){
		// Hides by moving the banner far left, to x = -3000, instead of deactivating it, so Update
		// keeps running.
		transform.localPosition = new Vector3(-3000, transform.localPosition.y, 0);
	}

	void MakeMessageVisible(){
		transform.localPosition = new Vector3(-background.width*0.5F, transform.localPosition.y, 0);
	}

	void Update(){
		pauzeTimer -= Time.deltaTime;
		if(pauzeTimer > 0)
			return;

		// showTime at or below zero means idle, so the oldest queued entry is shown; messages come
		// out in the order they were added.
		if(showTime <= 0){
			if(messageQueList.Count > 0){
				MessageQueObject mqo = messageQueList[0];
				messageQueList.RemoveAt(0);
				ShowMessage(mqo.name, mqo.psi);
				// Each banner stays up for 3.5 + 0.5 = 4 s, then hides for 0.5 s before the next
				// one can start.
				showTime = SHOW_MESSAGE_TIME + 0.5F;
			}
		}
		else{
			showTime -= Time.deltaTime;
			if(showTime <= 0){
				MakeMessageInvisible();
				pauzeTimer = 0.5F;
			}
		}
	}

	public void AddMessageToQue(string name, PlayerStatusInfo psi){
		messageQueList.Add(new MessageQueObject(psi, name));
	}

	void ShowMessage(string name, PlayerStatusInfo psi){
		// set info
		welcomeLabel.text = Singleton<LocalizationController>.Instance.Localize(welcomeLabel, "dealermsg_welcome");
		nameLabel.text = name;

        // Set status
        switch (psi.statusName) {
			case "shark":
                    statusSprite.spriteName = "status_shark01";
                    statusSprite.width = 118;
                    statusSprite.height = 45;
                    break;

                case "highroler":
                    statusSprite.spriteName = "status_highroller01";
                    statusSprite.width = 207;
                    statusSprite.height = 44;
                    break;

                case "vip":
                    statusSprite.spriteName = "status_vip01";
                    statusSprite.width = 74;
                    statusSprite.height = 52;
                    break;

                case "vip_plus":
                    statusSprite.spriteName = "status_vipplus";
                    statusSprite.width = 101;
                    statusSprite.height = 48;
                    break;

                case "elite":
                    statusSprite.spriteName = "status_elite";
                    statusSprite.width = 101;
                    statusSprite.height = 48;
                    break;
        }
        // Places the badge 22 units right of the welcome label's current width.
        statusSprite.transform.localPosition = new Vector3(
            welcomeLabel.width + 22,
            statusSprite.transform.localPosition.y,
            0);

		// Anchors are reset after the texts and badge change so the background can take its new
		// size before the coroutine reads background.width.
		welcomeLabel.ResetAndUpdateAnchors();
		nameLabel.ResetAndUpdateAnchors();
        background.ResetAndUpdateAnchors();
        statusSprite.Update();
		StartCoroutine( ShowMessage() );
	}

	IEnumerator ShowMessage(){
		yield return new WaitForSeconds(0.1F);
		// Centres the banner horizontally by moving it left by half the background width, about
		// 0.1 s after anchors were refreshed.
		transform.localPosition = new Vector3(-background.width*0.5F, transform.localPosition.y, 0);
	}
}

public class GeneralUIManager : MonoBehaviour {

	public GameObject ButtonRebuy;
    public GameObject ButtonLastHandResults;
    public GameObject ButtonLeaderboard;
    public GameObject DialogueAway;
	public GameObject DialogueWaiting;
    public SitNGoWaitingDialogueComponent DialogueWaitingSitnGo;
	public SelectBuyinDialogComponent selectBuyinDialog;
	public SitNGoPopupComponent  SitNGoPopup;
	public SpinAndPlayPopupComponent spinAndPlayPopup;
	public SaloonInfoDialogueComponent  SaloonInfo;
	public SpinningWheel          Spinningwheel;
	public ErrorMessageDialogue errorMessageDialog;
    public SaloonInfoRoyalPokerPopup  SaloonInfoRoyalPoker;
	public SaloonInfoPushAndFoldPopup SaloonInfoPushFold;
	public SaloonInfoBigWinPopup      SaloonInfoBigWin;

    public GameObject InfoShowHideCards;

	public GameObject BlackJackHelpPopup;

    public GameObject ShareImageHolder;

    float uiScale;

    private Camera mGameCamera;
    private Camera mUICamera;

    private int bigWinId;

	private bool showHideTimerActive = false;

    /// <summary>
    /// Starts with the rebuy and last-hand buttons, the optional blackjack help and all waiting
    /// dialogs hidden.
    /// </summary>
    void Awake()
	{
        NGUITools.SetActive(ButtonRebuy, false);
        NGUITools.SetActive(ButtonLastHandResults, false);
        if(BlackJackHelpPopup != null) {
            NGUITools.SetActive(BlackJackHelpPopup, false);
        }
        ToggleAwayDialogue(false);
        ToggleWaitingDialogue(false);
        ToggleSitNGoWaitingDialogue(false, 0, 0, false);
	}
    
    void Start()
    {
        // The game camera is taken from layer 12 and the UI camera from this object's layer; both
        // are needed to map table positions onto UI buttons.
        mGameCamera = NGUITools.FindCameraForLayer(12);
        mUICamera = NGUITools.FindCameraForLayer(gameObject.layer);
    }
    
    public void SetScaling(float _scale)
    {
        uiScale = _scale;
		HandleScaling();
    }
		
	/// <summary>
	/// Royal poker, push-or-fold and big-win saloons get their own popup; every other location type
	/// uses the generic SaloonInfo.
	/// </summary>
	public void OpenSaloonInfoPopup(Location location)
	{
        switch(location.type)
        {
            case Location.LocationType.ROYAL_POKER_SALOON:
                SaloonInfoRoyalPoker.Init(location);
				break;

			case Location.LocationType.PUSH_OR_FOLD_SALOON:
				SaloonInfoPushFold.Init(location);
				break;

			case Location.LocationType.BIG_WIN_SALOON:
				SaloonInfoBigWin.Init(location);
				break;

            default:
				SaloonInfo.Init(location);
				break;
        }
	}

	public void OpenSitNGoPopup(SitNGoResultData result, Location location) {
		SitNGoPopup.Init(result, location);
	}

	public void OpenSpinAndPlayPopup(Location location, double prize = -1, int place = -1) {
		spinAndPlayPopup.Init(location, prize, place);
	}
		
	public void ShowSpinningWheel(SpinAndPlaySpinData prize)
	{
		Spinningwheel.Init(prize);
	}

    public void ShowSpinningWheelDisplay(long prize)
    {
        Spinningwheel.InitDisplayOnly(prize);
    }

    public void ShowWinnerPrize(SpinAndPlaySpinData prize, float _uiScale)
    {
        Spinningwheel.ShowWinnerPrize(prize, _uiScale);
    }

	public void OpenErrorMessageDialogue(ErrorMessageDialogueSettings settings)
	{
		Singleton<SoundEngine> .Instance.PlayAudioFromResource ("plop", 1, 0);
		NGUITools.SetActive(errorMessageDialog.gameObject, true);
		errorMessageDialog.GetComponent<ErrorMessageDialogue>().Init(settings);
	}
		
	public void OpenSelectBuyinPopup(float _minBuyin, float _maxBuyin, float _bigBlind, string _uid, bool _isRebuy = false, int _rebuyCost = 0, int privateGameOption = 0, bool settingsEnabled = false, int viewId = 1)
	{
		selectBuyinDialog.init(_minBuyin, _maxBuyin, _bigBlind, _uid, _isRebuy, _rebuyCost, privateGameOption, settingsEnabled, viewId);
	}

	public void ToggleLastHandResultsButton(bool _toggle) {
        Vector3 displayPos;

        // Repositions only when the button is currently inactive. Once shown it keeps its place,
        // and a false call on an inactive button just keeps it hidden.
        if (!NGUITools.GetActive(ButtonLastHandResults)) {
            NGUITools.SetActive(ButtonLastHandResults, _toggle);
            displayPos = mGameCamera.WorldToViewportPoint(Singleton<PokerPositionManager>.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetHandRankingsPosition());
            displayPos = mUICamera.ViewportToWorldPoint(displayPos);
            // Adds the root's local x to the projected position.
            displayPos.x += ButtonLastHandResults.transform.root.localPosition.x;
            displayPos.z = 0;
            ButtonLastHandResults.transform.position = displayPos;
        }

        if (_toggle) {
            // Pulses the button to 1.5x scale and back, 0.25 s each way, under this table's tween
            // id.
            Sequence alertSequence = new Sequence();
            alertSequence.Append(HOTween.To(ButtonLastHandResults.transform, 0.25f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("localScale", new Vector3(1.5f, 1.5f, 1.5f))));
            alertSequence.Append(HOTween.To(ButtonLastHandResults.transform, 0.25f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("localScale", Vector3.one)));
            alertSequence.Play();
        }
	}
	
	public void ShowRebuy(int _playerIndex, bool _toggle, int _rematchCost)
	{
        NGUITools.SetActive(ButtonRebuy, _toggle);
        // Same camera chain as the last-hand button: world to viewport via the game camera, then
        // viewport to world via the UI camera, with z forced to 0.
        Vector3 displayPos = mGameCamera.WorldToViewportPoint(Singleton<PokerPositionManager>.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetCharacterPosition(_playerIndex));
		displayPos = mUICamera.ViewportToWorldPoint(displayPos);
		displayPos.z = 0;
		ButtonRebuy.transform.position = displayPos;
		ButtonRebuy.GetComponent<GUIButtonPerkRebuy>().ToggleState(_toggle, _rematchCost);
	}

    public void ToggleLeaderboardButton(bool _on, int _bigWinId = -1) {
		// Stored for ToggleLeaderboard, which opens the leaderboard with this id; -1 is the
		// default when none is given.
		bigWinId = _bigWinId;
		NGUITools.SetActive(ButtonLeaderboard, _on);
    }

    public void ToggleAwayDialogue(bool _on) {
        NGUITools.SetActive(DialogueAway, _on);
    }

	public void ToggleWaitingDialogue(bool _on)
	{
		NGUITools.SetActive(DialogueWaiting, _on);
	}

    public void SitNgoWaitingDialogPlayerLeft(int index)
    {
        DialogueWaitingSitnGo.PlayerLeft(index);
    }

    public void SitNgoWaitingDialogPlayerJoined(int userId, int index, string playerName, int hatId, string avatarUrl)
    {
        DialogueWaitingSitnGo.PlayerJoined(userId, index, playerName, hatId, avatarUrl);
    }

    public void ToggleSitNGoWaitingDialogue(bool _on, int averageWaitTime, int numPlayers, bool showButton)
    {
        // Showing is refused while a tutorial is active; hiding still goes through.
        if (_on && Singleton <HintsController>.Instance.IsTutorialActive())
        {
            return;
        }

        if (DialogueWaitingSitnGo != null)
        {
            // Init runs only when the dialog goes from hidden to shown, so repeated show calls do
            // not reset a dialog already on screen.
            if (_on && !DialogueWaitingSitnGo.gameObject.activeInHierarchy)
            {
                DialogueWaitingSitnGo.Init(averageWaitTime, numPlayers, showButton);
            }

            NGUITools.SetActive(DialogueWaitingSitnGo.gameObject, _on);
        }
    }

    public void ToggleLeaderboard() {
        Singleton<TopBarController>.Instance.OnOpenLeaderBoardPopup(bigWinId, true, true, true, true);
    }

    public void ToggleShowHideTimer(int _seatIndex, bool _on, int _time)
    {
        if (_on)
        {
            // When the timer runs out it calls Hide, the same path as turning it off by hand.
            InfoShowHideCards.GetComponent<TimerComponent>().StartTimer(_time, delegate (){ Hide(); });
            Vector3 characterPos = Singleton<PokerPositionManager>.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetCharacterPosition(_seatIndex);
            Vector3 betPos = Singleton<PokerPositionManager>.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetBetPosition(_seatIndex);

            // Puts the info one world unit from the character toward that seat's bet spot.
            Vector3 dir = (betPos - characterPos).normalized;

            InfoShowHideCards.transform.position = characterPos + (dir * 1.0f);
            NGUITools.SetActive(InfoShowHideCards.gameObject, true);
			showHideTimerActive = true;
        }
        else
        {
            Hide();
        }
    }

    public void OpenBlackJackHelp() {
        if(BlackJackHelpPopup != null) {
            NGUITools.SetActive(BlackJackHelpPopup, true);
        }
    }

    /// <summary>
    /// Clears the flag, deactivates the display and stops its timer.
    /// </summary>
    public void Hide()
    {
		showHideTimerActive = false;
		hideDone();
        InfoShowHideCards.GetComponent<TimerComponent>().StopTimer();
    }

	void hideDone(){
		NGUITools.SetActive(InfoShowHideCards.gameObject, false);
	}

    void HandleScaling()
    {
		// Divides the current scale, so each SetScaling call compounds: starting at 1 with uiScale
		// 2 gives 0.5, and a second call gives 0.25.
		DialogueAway.transform.localScale /= uiScale;
		DialogueWaiting.transform.localScale /= uiScale;
    }
}
