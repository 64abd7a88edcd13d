/*
 * Central UI facade for one blackjack table. Awake resolves each sub-panel's manager component and
 * hides the bet bar, option bar and status message. Most public methods forward directly to those
 * managers, keyed by player or hand index. The bet and option bars are mutually exclusive: each
 * Show method first hides whichever one is active. Bet-label events and the hide-current-GUI event
 * reach this object through the poker event channel for its root transform, subscribed in Start
 * and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlackjackGUIManager : MonoBehaviour {

	public GameObject TopLayer;
	public GameObject OptionsUI;
	public GameObject BetUI;
	public GameObject GeneralUI;
	public GameObject TableLayer;
	public GameObject PlayerInfoUI;
	public GameObject BetInfoUI;
	public GameObject CardsInfoUI;
	public GameObject CardsStatusInfoUI;
	public UILabel MessageStatus;

	private GeneralUIManager generalUIManager;
	private BetBarManager betUIManager;
	private OptionBarManager optionsUIManager;
	private PlayerInfoManager playerInfoManager;
	private BetInfoManager betInfoManager;
	private CardsInfoManager cardsInfoManager;
	private CardsStatusManager cardsStatusManager;

	private Camera uiCamera;
	private int cameraSize;

	/// <summary>
	/// Components are fetched here rather than in Start so the other managers' Show or Hide calls
	/// work even if they arrive before Start.
	/// </summary>
	void Awake() {
		uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		generalUIManager = GeneralUI.GetComponent<GeneralUIManager>();
		betUIManager = BetUI.GetComponent<BetBarManager>();
		optionsUIManager = OptionsUI.GetComponent<OptionBarManager>();
		playerInfoManager = PlayerInfoUI.GetComponent<PlayerInfoManager>();
		betInfoManager = BetInfoUI.GetComponent<BetInfoManager>();
		cardsInfoManager = CardsInfoUI.GetComponent<CardsInfoManager>();
		cardsStatusManager = CardsStatusInfoUI.GetComponent<CardsStatusManager>();

		betUIManager.Hide();
		optionsUIManager.Hide();
		NGUITools.SetActive(MessageStatus.gameObject, false);
	}

	void Start() {
		// All four subscriptions use the root transform's instance id, so this manager only hears
		// events raised for its own table hierarchy.
		PokerEventHandler.Instance.GetPokerEvents(gameObject.transform.root.GetInstanceID()).OnShowBetLabel += ShowBetLabel;
		PokerEventHandler.Instance.GetPokerEvents(gameObject.transform.root.GetInstanceID()).OnUpdateBetLabel += UpdateBetLabel;
		PokerEventHandler.Instance.GetPokerEvents(gameObject.transform.root.GetInstanceID()).OnHideBetLabel += HideBetLabel;
		PokerEventHandler.Instance.GetPokerEvents(gameObject.transform.root.GetInstanceID()).OnHideCurrentGui += HideCurrentActiveUI;
	}

	/// <summary>
	/// Scales are multiplied, not assigned, so calling this twice compounds the scale, for example
	/// 0.8 twice gives 0.64.
	/// </summary>
	public void Init(float _scale) {
		TopLayer.transform.localScale *= _scale;
		TableLayer.transform.localScale *= _scale;
		betInfoManager.Init();
	}

	public void ShowMessageStatus(string _message) {
		NGUITools.SetActive(MessageStatus.gameObject, true);
		MessageStatus.text = _message;
	}

	/// <summary>
	/// Returns early while the bet bar is already open, so a repeated request does not rebuild it
	/// with a new bet list.
	/// </summary>
	public void ShowBetUI(List<BlackjackBet> _bets) {
		if(betUIManager.isActive) {
			return;
		}
		HideCurrentActiveUI();
		betUIManager.Show(_bets);
	}

	public void ShowOptionsUI(int _handIndex, List<string> _options, double _handValue) {
		if(optionsUIManager.isActive) {
			return;
		}
		HideCurrentActiveUI();
		optionsUIManager.Show(_handIndex, _options, _handValue);
	}

	/// <summary>
	/// At most one bar is hidden per call; if both report active, only the bet bar is hidden.
	/// </summary>
	public void HideCurrentActiveUI() {
		if(betUIManager.isActive) {
			betUIManager.Hide();
		} else if(optionsUIManager.isActive) {
			optionsUIManager.Hide();
		}
	}

	public void DoSplit() {
	}
		
	public void ShowPlayerInfo(int _playerIndex, PokerPlayer _playerData, bool _thisPlayer = false) {
		playerInfoManager.ShowInfo(_playerIndex, _playerData, _thisPlayer);
	}

	public void HidePlayerInfo(int _playerIndex) {
		playerInfoManager.HideInfo(_playerIndex);
	}

	public void StartTimer(int _playerIndex, int _timeLeft, int _turnTime) {
		playerInfoManager.StartTimer(_playerIndex, _timeLeft, _turnTime);
	}

	public void ResetTimer(int _playerIndex) {
		playerInfoManager.ResetTimer(_playerIndex);
	}

	public void ShowBetLabel(int _playerIndex, long _amount, Transform _followObject) {
		betInfoManager.ShowBetLabel(_playerIndex, _amount, _followObject, true);
	}

	public void UpdateBetLabel(int _playerIndex, long _amount) {
		betInfoManager.UpdateBetLabel(_playerIndex, _amount);
	}

	public void HideBetLabel(int _playerIndex) {
		betInfoManager.HideBetLabel(_playerIndex);
	}

	public void ShowStatus(int _playerIndex, string _type, bool _on) {
		playerInfoManager.ShowStatus(_playerIndex, _type, _on, string.Empty);
	}

	public void ShowWinner(int _playerIndex) {
		playerInfoManager.ShowWinner(_playerIndex, string.Empty);
	}

	/// <summary>
	/// Status and value labels are separate pools keyed by hand index, so one hand can show both at
	/// once.
	/// </summary>
	public void ShowCardsStatus(int _handIndex, string _message) {
		cardsStatusManager.ShowStatus(_handIndex, _message);
	}

	public void HideCardsStatus(int _handIndex) {
		cardsStatusManager.HideStatus(_handIndex);
	}

	public void AddToPot(int _amount) {
		betInfoManager.AddToPot(_amount);
	}

	public void ResetPot() {
		betInfoManager.ResetPot();
	}

	public void ShowCardsInfo(int _handIndex, string _value) {
		cardsInfoManager.ShowInfo(_handIndex, _value);
	}

	public void HideCardsInfo(int _handIndex) {
		cardsInfoManager.HideInfo(_handIndex);
	}

	/// <summary>
	/// HasInstance is checked so the handler singleton is not touched during teardown once it is
	/// gone.
	/// </summary>
	void OnDestroy() {
		if(PokerEventHandler.HasInstance()) {
			PokerEventHandler.Instance.GetPokerEvents(gameObject.transform.root.GetInstanceID()).OnShowBetLabel -= ShowBetLabel;
			PokerEventHandler.Instance.GetPokerEvents(gameObject.transform.root.GetInstanceID()).OnUpdateBetLabel -= UpdateBetLabel;
			PokerEventHandler.Instance.GetPokerEvents(gameObject.transform.root.GetInstanceID()).OnHideBetLabel -= HideBetLabel;
			PokerEventHandler.Instance.GetPokerEvents(gameObject.transform.root.GetInstanceID()).OnHideCurrentGui -= HideCurrentActiveUI;
		}
	}
}
