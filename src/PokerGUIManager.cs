/// <summary>
/// Serves as the single front for a poker table's on-screen interface. Awake caches the manager
/// component of each UI child object and sets which objects start visible; Init must then run once
/// to hook this table's poker events, apply the UI and table scales and size the panel. After that,
/// most public methods just forward to one of the cached managers, so callers do not reach into the
/// child objects. The turn, wait, show/hide and chat suggestion panels are kept apart: ShowTurnUI,
/// ShowWaitUI and the player's own show/hide panel first call HideCurrentActiveUI, which closes all
/// four.
/// </summary>
public class PokerGUIManager : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Set by Init from its argument; HideInInspector keeps this public field out of the Inspector.
    /// </summary>
    [UnityEngine.HideInInspector]
    public int convertedSeatIndex;
    private int cameraSize;
    /// <summary>
    /// Factor applied to TopLayer in Init, used there to shrink the panel rect, and passed on to
    /// the general UI manager.
    /// </summary>
    private float uiScale;
    private UIPanel mThisPanel;
    private float mBaseWidth = 1920f;
    /// <summary>
    /// Reference layout height: Init fits the panel to this height and derives the width from the
    /// screen's aspect ratio.
    /// </summary>
    private float mBaseHeight = 1080f;

    /// <summary>
    /// TopLayer is scaled by uiScale in Init; each object listed after it carries a manager
    /// component that Awake fetches.
    /// </summary>
    public UnityEngine.GameObject TopLayer;
    public UnityEngine.GameObject TurnUI;
    public UnityEngine.GameObject WaitUI;
    public UnityEngine.GameObject ChatUI;
    public UnityEngine.GameObject ShowHideUI;
    public UnityEngine.GameObject GeneralUI;
    public UnityEngine.GameObject SitOutUI;
    public DealerStatusMessage dealerStatusMessage;

    /// <summary>
    /// TableLayer is scaled by the table scale in Init, separately from TopLayer; the three objects
    /// after it carry the player, bet and chat managers that take a player index.
    /// </summary>
    public UnityEngine.GameObject TableLayer;
    public UnityEngine.GameObject PlayerInfoUI;
    public UnityEngine.GameObject BetInfoUI;
    public UnityEngine.GameObject ChatInfoUI;

    public UILabel BigWinStatus;
    public UILabel PokerSessionStatus;
    public UILabel DebugStatus;

    public LastHandResultsComponent lasthandResultsComponent;

	/// <summary>
	/// Read from this same GameObject in Awake, while the other managers come from the referenced
	/// child objects.
	/// </summary>
	public LoadingIndicator LoadingIndicator { get; private set; }

	public TurnUIManager turnUIManager { get; private set; }
	public WaitUIManager waitUIManager { get; private set; }
	public ChatUIManager chatUIManager { get; private set; }
	public ShowHideUIManager showHideUIManager { get; private set; }
	public GeneralUIManager generalUIManager { get; private set; }
	public SitOutManager sitOutManager { get; private set; }

	public PlayerInfoManager playerInfoManager { get; private set; }
	public BetInfoManager betInfoManager { get; private set; }
	public ChatInfoManager chatInfoManager { get; private set; }

	/// <summary>
	/// Runs before Init, so the panel and every manager property are cached before Init or any
	/// forwarding method uses them.
	/// </summary>
	private void Awake()
	{
		mThisPanel = GetComponent<UIPanel>();

		LoadingIndicator = GetComponent<LoadingIndicator>();

		turnUIManager = TurnUI.GetComponent<TurnUIManager>();
		waitUIManager = WaitUI.GetComponent<WaitUIManager>();
		chatUIManager = ChatUI.GetComponent<ChatUIManager>();
        showHideUIManager = ShowHideUI.GetComponent<ShowHideUIManager>();
        generalUIManager = GeneralUI.GetComponent<GeneralUIManager>();
        sitOutManager = SitOutUI.GetComponent<SitOutManager>();
        playerInfoManager = PlayerInfoUI.GetComponent<PlayerInfoManager>();
        betInfoManager = BetInfoUI.GetComponent<BetInfoManager>();
        chatInfoManager = ChatInfoUI.GetComponent<ChatInfoManager>();
        // The turn, wait, show/hide and sit-out objects start active, while the two status labels
        // and the last hand results panel start hidden until their Show methods activate them.
        NGUITools.SetActive(TurnUI, true);
        NGUITools.SetActive(WaitUI, true);
        NGUITools.SetActive(ShowHideUI, true);
        NGUITools.SetActive(SitOutUI, true);
        NGUITools.SetActive(BigWinStatus.gameObject, false);
        NGUITools.SetActive(PokerSessionStatus.gameObject, false);
        NGUITools.SetActive(lasthandResultsComponent.gameObject, false);
	}

    /// <summary>
    /// Needs Awake to have run first. The six handlers go on the event set that PokerEventHandler
    /// returns for this object's root instance ID, so only events raised under that same ID reach
    /// this manager. _tableScale defaults to 1, which leaves TableLayer's scale unchanged.
    /// </summary>
    public void Init(float _scale, int _convertedSeatIndex, float _tableScale = 1)
    {
        Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnShowBetLabel += ShowBetLabel;
        Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnUpdateBetLabel += UpdateBetLabel;
        Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnHideBetLabel += HideBetLabel;
        Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnAddToPotLabel += AddToPot;
        Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnHideCurrentGui += HideCurrentActiveUI;
        Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnShowContextMenu += HandleShowContextMenu;

        convertedSeatIndex = _convertedSeatIndex;
        uiScale = _scale;
        float tableScale = _tableScale;
        
        // Scales are multiplied onto the current localScale, so a second Init would scale both
        // layers again and add every handler a second time.
        TopLayer.transform.localScale *= uiScale;
        TableLayer.transform.localScale *= tableScale;

		// Width the screen would have at the base height of 1080 with the same aspect ratio; a
		// 1280x720 screen gives 1080 / 720 * 1280 = 1920, and a 2560x1080 screen gives 2560.
		int screenWidth = UnityEngine.Mathf.RoundToInt(mBaseHeight / UnityEngine.Screen.height * UnityEngine.Screen.width);
		// The panel shrinks by the same factor that TopLayer was enlarged by; with a width of 1920
		// and uiScale 1.5 the rect is 1280 by 720.
		mThisPanel.SetRect(0, 0, screenWidth / uiScale, mBaseHeight / uiScale);

        betInfoManager.Init();
        generalUIManager.SetScaling(uiScale);
    }

    public PlayerContextMenu playerContextMenu;
    /// <summary>
    /// Also bound to OnShowContextMenu in Init. The local user's own seat opens the profile popup
    /// instead of the context menu, so the nickname and position go unused in that case.
    /// </summary>
    public void HandleShowContextMenu(int userId, string _nickName, UnityEngine.Vector2 position)
    {
        if (userId == Singleton<UserGameInfo>.Instance.userId) // Our own profile
			Singleton<TopBarController>.Instance.OpenProfilePopup(userId);
        else
			playerContextMenu.OpenMenu(userId, _nickName, position);
    }

    public void HideTurnUI()
    {
        turnUIManager.Hide();
    }

    /// <summary>
    /// Closes the four exclusive panels before showing the turn controls, so they never appear
    /// together with the wait, show/hide or chat suggestion panel.
    /// </summary>
    public void ShowTurnUI(long _costCall, long _minRaise, long _chipAmount, int _turnTime, long _potAmount, int _raiseSteps, bool _betPlaced = false)
    {
        HideCurrentActiveUI();
        turnUIManager.Show(_costCall, _minRaise, _chipAmount, _turnTime, _potAmount, _raiseSteps, _betPlaced);
    }

    /// <summary>
    /// A status named "none" is dropped here and never reaches the dealer message queue.
    /// </summary>
    public void showDealerMessage(string name, PlayerStatusInfo psi)
    {
        if (psi.statusName == "none")
            return;
        dealerStatusMessage.AddMessageToQue(name, psi);
    }

    /// <summary>
    /// Shows nothing when chat suggestions are switched off in ApplicationManager;
    /// HideChatSuggestionUI has no such check.
    /// </summary>
    public void ShowChatSuggestionUI(ChatUIManager.ChatSuggestionType type)
    {
        if (Singleton<ApplicationManager>.Instance.chatSuggestions)
            chatUIManager.Show(type);
    }

    public void HideChatSuggestionUI()
    {
        chatUIManager.Hide();
    }

    /// <summary>
    /// Same exclusivity as ShowTurnUI; the two flags are passed on unchanged as the pre-selected
    /// fold and call choices.
    /// </summary>
    public void ShowWaitUI(bool _preSelectFold, bool _preSelectCall)
    {
        HideCurrentActiveUI();
        waitUIManager.Show(_preSelectFold, _preSelectCall);
    }

    public void ShowSitOut()
    {
        sitOutManager.Show();
    }

    public void HideSitOut()
    {
        sitOutManager.Hide();
    }

    /// <summary>
    /// With _on and _mine the local player gets the full show/hide panel after the other exclusive
    /// panels close; with _on for another seat only that seat's timer starts. When _on is false the
    /// seat timer is switched off whatever _mine is, and _time is passed through unchanged.
    /// </summary>
    public void ToggleShowHideUI(int _seatIndex, bool _on, int _time = 0, bool _mine = false)
    {
        if (_on)
        {
            if (_mine)
            {
                HideCurrentActiveUI();
                showHideUIManager.Show(_time);
            }
            else
            {
                generalUIManager.ToggleShowHideTimer(_seatIndex, true, _time);
            }
        }
        else
        {
            generalUIManager.ToggleShowHideTimer(_seatIndex, false, _time);
        }
    }

    /// <summary>
    /// Closes only the turn, wait, show/hide and chat suggestion panels; sit-out, rebuy and seat
    /// info are left alone. Also bound to OnHideCurrentGui in Init.
    /// </summary>
    public void HideCurrentActiveUI()
    {
        turnUIManager.Hide();
        waitUIManager.Hide();
        showHideUIManager.Hide();
        chatUIManager.Hide();
    }

    /// <summary>
    /// Changing the rebuy state also closes chat suggestions, but not the other exclusive panels.
    /// </summary>
    public void ToggleRebuy(int _playerIndex, bool _toggle, int _rematchCost)
    {
        generalUIManager.ShowRebuy(_playerIndex, _toggle, _rematchCost);
        chatUIManager.Hide();
    }

    public void ToggleLastHandResultsButton(bool _toggle)
    {
        generalUIManager.ToggleLastHandResultsButton(_toggle);
    }

    public void ToggleLeaderBoard(bool _on, int _bigWinId = -1)
    {
        generalUIManager.ToggleLeaderboardButton(_on, _bigWinId);
    }

    public void UpdateHandValueIndicator(int _playerIndex, string _handType, int _value = 0)
    {
        playerInfoManager.UpdateHandValueIndicator(_playerIndex, _handType, _value);
    }

    public void ShowPlayerInfo(int _playerIndex, PokerPlayer playerData, bool _thisPlayer = false)
    {
        playerInfoManager.ShowInfo(_playerIndex, playerData, _thisPlayer);
    }

    public void HidePlayerInfo(int _playerIndex)
    {
        playerInfoManager.HideInfo(_playerIndex);
    }

    public void UpdatePlayerInfo(int _playerIndex, long _chipsToAdd = 0, long _chipsToSubtract = 0)
    {
        playerInfoManager.UpdateInfo(_playerIndex, _chipsToAdd, _chipsToSubtract);
    }

    public void UpdatePlayerChips(int _playerIndex, long _chips)
    {
        playerInfoManager.UpdateChips(_playerIndex, _chips);
    }

    public void StartTimer(int _playerIndex, int _timeLeft, int _turnTime)
    {
        playerInfoManager.StartTimer(_playerIndex, _timeLeft, _turnTime);
    }

    public void ResetTimer(int _playerIndex)
    {
        playerInfoManager.ResetTimer(_playerIndex);
    }

    /// <summary>
    /// Bound to OnShowBetLabel in Init; the bet manager call always receives false as its last
    /// argument.
    /// </summary>
    public void ShowBetLabel(int _playerIndex, long _amount, UnityEngine.Transform _followObject)
    {
        betInfoManager.ShowBetLabel(_playerIndex, _amount, _followObject, false);
    }

    public void UpdateBetLabel(int _playerIndex, long _amount)
    {
        betInfoManager.UpdateBetLabel(_playerIndex, _amount);
    }

    public void HideBetLabel(int _playerIndex)
    {
        betInfoManager.HideBetLabel(_playerIndex);
    }

    public void SetBetColor(int _playerIndex, string _type)
    {
        betInfoManager.SetColor(_playerIndex, _type);
    }

    public void ShowStatus(int _playerIndex, string _type, bool _on, string _extraInfo = "")
    {
        playerInfoManager.ShowStatus(_playerIndex, _type, _on, _extraInfo);
    }

    public void ShowWinner(int _playerIndex, string _handType = "")
    {
        playerInfoManager.ShowWinner(_playerIndex, _handType);
    }

    public void ResetExtraInfo()
    {
        playerInfoManager.ResetExtraInfo();
    }

    public void UpdatePot(int _round)
    {
        betInfoManager.UpdatePot(_round);
    }

    /// <summary>
    /// Bound to OnAddToPotLabel in Init, so pot additions can arrive through events as well as
    /// through direct calls.
    /// </summary>
    public void AddToPot(long _amount)
    {
        betInfoManager.AddToPot(_amount);
    }

    public void ResetPot()
    {
        betInfoManager.ResetPot();
    }

    public void TogglePot(bool _on)
    {
        betInfoManager.TogglePot(_on);
    }

    public void ShowChatMessage(int _playerIndex, ChatMessageData _message)
    {
        chatInfoManager.ShowMessage(_playerIndex, _message);
    }

    /// <summary>
    /// Wraps plain text as a FREE_TXT chat message with the other text fields empty, so
    /// notifications take the same display path as ShowChatMessage.
    /// </summary>
    public void ShowPublicNotification(int _playerIndex, string _message)
    {
        ChatMessageData message = new ChatMessageData(ChatMessageData.ChatType.FREE_TXT, string.Empty, _message, string.Empty);
        chatInfoManager.ShowMessage(_playerIndex, message);
    }

    /// <summary>
    /// The label is activated before its text is set, and the message goes through the localizer
    /// together with the label, unlike the raw text in ShowDebugStatus.
    /// </summary>
    public void ShowBigWinStatus(string _message)
    {
        NGUITools.SetActive(BigWinStatus.gameObject, true);
        BigWinStatus.text = Singleton<LocalizationController>.Instance.Localize(BigWinStatus, _message, null);
    }

    public void ShowPokerSessionStatus(string _message)
    {
        NGUITools.SetActive(PokerSessionStatus.gameObject, true);
        PokerSessionStatus.text = Singleton<LocalizationController>.Instance.Localize(PokerSessionStatus, _message, null);
    }

    /// <summary>
    /// Sets the raw text only; the debug label is neither localized nor activated here.
    /// </summary>
    public void ShowDebugStatus(string _message)
    {
        DebugStatus.text = _message;
    }

    public void HideBigWinStatus()
    {
        NGUITools.SetActive(BigWinStatus.gameObject, false);
    }

    public void HidePokerSessionStatus()
    {
        NGUITools.SetActive(PokerSessionStatus.gameObject, false);
    }

    /// <summary>
    /// Only hands the data on; the popup stays hidden until ShowLastHandResultsPopup runs.
    /// </summary>
    public void SetLastHandResultsData(PokerDevideWinningsData _data)
    {
        lasthandResultsComponent.GetComponent<LastHandResultsComponent>().SetData(_data);
    }

    /// <summary>
    /// For each result entry the win amounts are summed, and only the entry whose userId matches
    /// the local user triggers a suggestion. For example, wins of 200 and 50 sum to 250, which is
    /// above zero, so PLAYER_WON is shown; an empty win list sums to 0 and gives PLAYER_LOST. If
    /// the local user is not in the list, nothing is shown, and the ApplicationManager setting
    /// still gates the suggestion.
    /// </summary>
    public void SetChatSuggestionOnLastHandResult(PokerDevideWinningsData _data)
    {
        for (int i = 0; i < _data.lastHandResult.Count; ++i)
        {
            WinningPlayer winningPlayer = new WinningPlayer();

            WinningPlayerData _player = _data.lastHandResult[i];
            long amount = 0;
            for (int j = 0; j < _player.win.Count; ++j)
            {
                amount += _player.win[j].winAmount;
            }

            winningPlayer.amount = amount;

            bool won = winningPlayer.amount > 0;

            if (_player.userId == Singleton<UserGameInfo>.Instance.userId)
            {
                if(won)
                    ShowChatSuggestionUI(ChatUIManager.ChatSuggestionType.PLAYER_WON);
                else
                    ShowChatSuggestionUI(ChatUIManager.ChatSuggestionType.PLAYER_LOST);
            }
        }
    }

    /// <summary>
    /// Awake deactivated the results object, so it has to be activated before OpenPopup is called
    /// on it.
    /// </summary>
    public void ShowLastHandResultsPopup()
    {
        NGUITools.SetActive(lasthandResultsComponent.gameObject, true);
        lasthandResultsComponent.GetComponent<LastHandResultsComponent>().OpenPopup();
    }

    private void OnDestroy()
    {
    }
}
