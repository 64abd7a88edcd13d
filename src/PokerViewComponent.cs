/*
 * Draws one poker table and keeps it in step with the game events raised by a PokerController.
 * Awake builds an empty table hierarchy and finds the camera. Init then subscribes to the
 * controller, spawns the backdrop, the GUI and the character, card, chip and button managers, and
 * sizes them for the camera aspect. Each handler turns server data into animations and GUI calls,
 * and every server seat number goes through convertSeatIndex so the local player lands on one
 * fixed screen seat. Most handlers call pokerController.actionFinished once the event is shown,
 * either at once or at the end of a coroutine, and DestroyView stops tweens and coroutines and
 * unsubscribes.
 */
using com.norvira.unity.assets;
using UnityEngine;
using com.norvira.gop_tt.client.poker;
using Holoville.HOTween;
using com.norvira.utility;
using System.Collections;
using System.Collections.Generic;
using com.norvira.gop_tt.client.worldnav.model;
using System.Linq;

/// <summary>
/// Its state falls into three groups: scene objects built in Awake and Init, the seat mapping
/// (totalSeats, convertedSeatIndex, playerSeatIndex), and per-hand state (pot, preselects, cards,
/// wait flags) that the handlers set and clear as hands start and end.
/// </summary>
public class PokerViewComponent : MonoBehaviour
{
	/// <summary>
	/// Compared against PublicNotificationData.messageType in OnPublicNotificationReceived.
	/// Winning-hand notices are localized and coloured red, and free-chat lines are coloured by
	/// seat.
	/// </summary>
	public const string MESSAGE_TYPE_FREE_CHAT = "mtFreeChat";
	public const string MESSAGE_TYPE_WINNING_HAND = "mtWinningHand";

	/// <summary>
	/// Set in Init from the camera aspect: 1, then 0.85 below 1.6, then 0.75 below 1.5. It is
	/// passed to GUIManager.Init.
	/// </summary>
	public float UiScale;
	/// <summary>
	/// Prefix of the backdrop asset name that Init loads ("&lt;uid&gt;_backdrop") outside teaser
	/// builds, so it has to be assigned before Init.
	/// </summary>
	public string uid;

	private Transform mBackdrop;
	private Transform mGUI;

	private CharactersManager mCharsManager;
	private CardsManager mCardsManager;
	private ChipsManager mChipsManager;
	private ButtonsManager mButtonsManager;
	private GameObject pokerTable;
	private GameObject pokerButtons;
	private GameObject pokerPlayers;
	private GameObject pokerChips;
	private GameObject pokerCards;
	private Transform charsManager;
	private Transform cardsManager;
	private Transform chipsManager;
	private Transform buttonsManager;

	private PokerParticles mPokerParticles;

	/// <summary>
	/// Seat count from the location template. It is the modulus in convertSeatIndex, so it has to
	/// be set (nonzero) before any handler maps a seat.
	/// </summary>
	private int totalSeats;
	/// <summary>
	/// Screen seat where the local player is drawn: 1 for 2 seats, 2 for 5 and 3 for 8; any other
	/// seat count leaves it at 0.
	/// </summary>
	private int convertedSeatIndex;
	/// <summary>
	/// Server seat of the local player, copied from the room snapshot. Until then it is -1, which
	/// matches no seat, so every isThisPlayer test is false.
	/// </summary>
	public int playerSeatIndex = -1;

	/// <summary>
	/// Copied from the controller in Init. -1 hides the leaderboard, and any other value shows it
	/// with that id.
	/// </summary>
	private int bigWinId;

	/// <summary>
	/// Raised once per player in the room snapshot and once per join, and lowered once per leave.
	/// It is compared with minPlayersRequired to close or reopen the waiting dialogue.
	/// </summary>
	private int activePlayers;
	private int playersInHand;

	public PokerController pokerController;

	public bool silentRestart;

	/// <summary>
	/// Running total of money bet by moves in the current hand; DoDivideWin sets it back to 0.
	/// </summary>
	private long potAmount;

	/// <summary>
	/// Preselect flags, set through the per-table event handlers. Turning one on clears the other,
	/// and HandleOnNewHandStarted clears both.
	/// </summary>
	private bool preSelectCall;
	private bool preSelectFold;

	/// <summary>
	/// waitForPlayers is true while a waiting dialogue is open. waitForRound is true while the
	/// "waiting_finishround" status shows, until the local player gets cards, a turn or a new hand.
	/// </summary>
	private bool waitForPlayers;
	private bool waitForRound;

	private int delayMax = 500;

	private Camera mCamera;

	/// <summary>
	/// Set at the end of HandleOnInitRoom. The status, chat and notification handlers ignore their
	/// events until it is true.
	/// </summary>
	private bool inited;
	private bool isAway;
	/// <summary>
	/// True once a seat has put in more than the big blind in the snapshot, or has raised. It is
	/// passed to ShowTurnUI and cleared at each new betting round.
	/// </summary>
	private bool _betPlaced;

	/// <summary>
	/// The local player's hole cards. DoDealCards replaces the list at every deal, so it stays
	/// empty when this seat is not dealt in, and ShowHandRanking then does nothing.
	/// </summary>
	private List<PokerCard> myCards = new List<PokerCard>();
	/// <summary>
	/// Community cards so far: cleared on round 1 and extended with each round's new cards.
	/// </summary>
	private List<PokerCard> tableCards = new List<PokerCard>();

	/// <summary>
	/// True while the local player holds cards. It is set when cards are dealt or restored and
	/// cleared on the local fold and at the end of the hand; HandleOnTurnStart checks it.
	/// </summary>
	private bool mHasCards;

    public PokerGUIManager GUIManager { get; private set; }

	private bool firstRound;

	private bool instantPlay;

	public Location location;

	/// <summary>
	/// Hex colours for chat lines, indexed by the raw server seat index. There are eight entries,
	/// so seats 0 to 7.
	/// </summary>
	private string[] seatcolors ={ "94ceff", "ad9fff", "ffb2fc", "ffb7b2", "ffe673", "ccff84", "7effd9", "bbbbbb" };

	private int currentCount;

	/// <summary>
	/// From the room snapshot. "v1" selects the slow deal timing and a pause after every move; any
	/// other value uses fast timing and no pause after calls and folds.
	/// </summary>
	private string dealVersion;

	public bool betPlaced
	{
		get { return _betPlaced; }
		set { _betPlaced = value; }
	}

	/// <summary>
	/// Compared with the active view id from PokerGamesController, so sounds and some animations
	/// play only for the table currently on screen.
	/// </summary>
	private int viewId;

	/// <summary>
	/// Builds "Poker Table" with four child containers. Init parents each manager under one of them
	/// and scales "Poker Table", so all four scale together. The camera found for this object's
	/// layer is read in Init for its aspect and in HandleOnGainedXp for screen positions, so Awake
	/// has to run before either.
	/// </summary>
	private void Awake()
	{
        pokerTable = new GameObject("Poker Table");
        pokerTable.transform.parent = transform;
        pokerTable.transform.localPosition = Vector3.zero;

        pokerButtons = new GameObject("Buttons");
        pokerButtons.transform.parent = pokerTable.transform;
        pokerButtons.transform.localPosition = Vector3.zero;

        pokerPlayers = new GameObject("Players");
        pokerPlayers.transform.parent = pokerTable.transform;
        pokerPlayers.transform.localPosition = Vector3.zero;

        pokerChips = new GameObject("Chips");
        pokerChips.transform.parent = pokerTable.transform;
        pokerChips.transform.localPosition = Vector3.zero;

        pokerCards = new GameObject("Cards");
        pokerCards.transform.parent = pokerTable.transform;
        pokerCards.transform.localPosition = Vector3.zero;

		mPokerParticles = Instantiate(Resources.Load<PokerParticles>("particles/PokerParticles")) as PokerParticles;
		mPokerParticles.transform.parent = transform;
		mPokerParticles.transform.localEulerAngles = Vector3.zero;

		mCamera = NGUITools.FindCameraForLayer(gameObject.layer);
	}

	public void OpenSaloonInfoPopup(Location location)
	{
        GUIManager.generalUIManager.OpenSaloonInfoPopup(location);
	}

	public void OpenSitNGoPopup(SitNGoResultData result, Location location)
	{
        GUIManager.generalUIManager.OpenSitNGoPopup(result, location);
		GUIManager.HideChatSuggestionUI();
	}

	public void OpenSpinAndPlayPopup(Location location, double prize = -1, int place = -1)
	{
        GUIManager.generalUIManager.OpenSpinAndPlayPopup(location, prize, place);
		GUIManager.HideChatSuggestionUI();
	}

	public void ShowSpinningWheel(SpinAndPlaySpinData prize)
	{
        GUIManager.generalUIManager.ShowSpinningWheel(prize);
	}

    public void ShowWinnerPrize(SpinAndPlaySpinData prize, float _uiScale)
    {
        GUIManager.generalUIManager.ShowWinnerPrize(prize, _uiScale);
    }

    /// <summary>
    /// Forwards every argument and adds this view's viewId as the last one.
    /// </summary>
    public void OpenSelectBuyinPopup(float _minBuyin, float _maxBuyin, float _bigBlind, string _uid, bool _isRebuy = false, int _rebuyCost = 0, int privateGameOption = 0, bool settingsEnabled = false)
	{
		GUIManager.generalUIManager.OpenSelectBuyinPopup(_minBuyin, _maxBuyin, _bigBlind, _uid, _isRebuy, _rebuyCost, privateGameOption, settingsEnabled, viewId);
	}

	/// <summary>
	/// Setup order matters here. GUIManager is taken from the instantiated UI before any GUIManager
	/// call, totalSeats is read before convertedSeatIndex is chosen, and PokerPositionManager is
	/// set up before the four managers run their Init calls.
	/// </summary>
	public void Init(Location _location, int _viewId, Transform _ui)
	{
		viewId = _viewId;
		PokerEventHandler.Instance.AddPokerEvents(transform.GetInstanceID(), _viewId);

		location = _location;

		// Each of these subscriptions is removed again in RemoveEventListeners.
		pokerController.OnInitRoom += HandleOnInitRoom;
		pokerController.OnUserJoined += HandleOnUserJoined;
		pokerController.OnUserLeft += HandleOnUserLeft;
		pokerController.OnMove += HandleOnMove;
		pokerController.OnTurnStart += HandleOnTurnStart;
		pokerController.OnDealerIndex += HandleOnDealerIndex;
		pokerController.OnDealCards += HandleOnDealCards;
		pokerController.OnDealOver += HandleOnDealOver;
		pokerController.OnDevideWin += HandleOnDevideWin;
		pokerController.OnShowOrHideCards += HandleOnShowOrHideCards;
		pokerController.OnPlayerCardsRevealed += HandleOnPlayerCardsRevealed;
		pokerController.OnNewRound += HandleOnNewRound;
		pokerController.OnPlayerStatus += HandleOnPlayerStatus;
		pokerController.OnPlayerChatRecieved += HandleOnPlayerChatRecieved;
		pokerController.OnPublicNotificationReceived += OnPublicNotificationReceived;
		pokerController.OnPlayerIsAway += HandleOnPlayerIsAway;
		pokerController.OnPlayerIsBack += HandleOnPlayerIsBack;
		pokerController.OnRebuyActivated += HandleOnRebuyActivated;
		pokerController.OnGainedXp += HandleOnGainedXp;
		pokerController.OnNewHandStarted += HandleOnNewHandStarted;
		pokerController.OnBigWinEventFinished += HandleOnBigWinEventFinished;
		pokerController.OnMaintenanceMode += HandleOnMaintenanceMode;
		pokerController.OnConsumableUpdate += HandleOnConsumableUpdate;
		pokerController.OnProcessAppearanceChanged += HandleProcessAppearanceChanged;
		pokerController.OnConnectionFailed += OnConnectionFailed;

		// These four come from the table's PokerEventHandler event set, looked up by the root
		// transform's instance id: the call-any and check/fold preselects and the show and hide
		// card requests.
		PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnCallAnyPreSelect += HandleOnCallAnyPreSelect;
		PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnCheckFoldPreselect += HandleOnCheckFoldPreselect;

		PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnShowPlayerCards += HandleOnShowPlayerCards;
		PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnHidePlayerCards += HandleOnHidePlayerCards;

		GameObject backgroundAsset = null;
		// Teaser builds load the backdrop from a Resources path; others load it from the saloon
		// backdrop asset bundle, keyed by uid.
		if (Singleton<YConfig>.Instance.Config.isTeaser)
		{
			backgroundAsset = Instantiate(Resources.Load(TeaserDataConfig.backgroundResourcePath, typeof(GameObject))) as GameObject;
			mBackdrop = backgroundAsset.transform;
		}
		else
		{
			mBackdrop = Instantiate(AssetBundleController.GetAsset<Transform>(uid + "_backdrop", "ex_assets/SaloonBackdrops/")) as Transform;
		}

		mBackdrop.parent = transform;
		mBackdrop.transform.localPosition = Vector3.zero;

		mGUI = Instantiate(_ui) as Transform;
		mGUI.parent = transform;
		mGUI.transform.localPosition = Vector3.zero;

		GUIManager = mGUI.GetComponent<PokerGUIManager>();

		charsManager = Instantiate(Resources.Load<Transform>("pokerroom/managers/Manager - Characters")) as Transform;
        charsManager.parent = pokerPlayers.transform;
        charsManager.transform.localPosition = Vector3.zero;
        mCharsManager = charsManager.GetComponent<CharactersManager>();

		cardsManager = Instantiate(Resources.Load<Transform>("pokerroom/managers/Manager - Cards")) as Transform;
        cardsManager.parent = pokerCards.transform;
        cardsManager.transform.localPosition = Vector3.zero;
        mCardsManager = cardsManager.GetComponent<CardsManager>();

		chipsManager = Instantiate(Resources.Load<Transform>("pokerroom/managers/Manager - Chips")) as Transform;
        chipsManager.parent = pokerChips.transform;
        chipsManager.transform.localPosition = Vector3.zero;
        mChipsManager = chipsManager.GetComponent<ChipsManager>();

		buttonsManager = Instantiate(Resources.Load<Transform>("pokerroom/managers/Manager - Buttons")) as Transform;
        buttonsManager.parent = pokerButtons.transform;
        buttonsManager.transform.localPosition = Vector3.zero;
        mButtonsManager = buttonsManager.GetComponent<ButtonsManager>();

		totalSeats = location.pokerTemplate.seatCount;

		// Worked values: a 4:3 screen (aspect 1.33) is below both limits, giving UiScale 0.75 and,
		// with 8 seats, roomUiScale 0.9. An aspect of 1.55 gives UiScale 0.85 and roomUiScale 1.
		// 16:9 (1.78) keeps both at 1.
		float roomUiScale = 1;
		UiScale = 1f;

		if (mCamera.aspect < 1.6f) UiScale = 0.85f;

		if (mCamera.aspect < 1.5f)
		{
            if (totalSeats > 5) roomUiScale = 0.9f;
			UiScale = 0.75f;
		}

        PokerPositionManager.Instance.init(totalSeats, transform, roomUiScale, _viewId);

		mCharsManager.InitCharacters(totalSeats, charsManager);
		mCardsManager.InitCards(cardsManager);
		mChipsManager.InitChips(chipsManager);
		mButtonsManager.InitButtons(buttonsManager);

		// Chooses which screen seat the local player takes; convertSeatIndex rotates every other
		// seat around it.
		if (totalSeats == 2) convertedSeatIndex = 1;
		else if (totalSeats == 5) convertedSeatIndex = 2;
		else if (totalSeats == 8) convertedSeatIndex = 3;

		// The backdrop and the table hierarchy are both scaled by the same roomUiScale.
		mBackdrop.GetComponent<PokerBackgroundComponent>().ScaleBackground(roomUiScale);
        pokerTable.transform.localScale *= roomUiScale;

		GUIManager.Init(UiScale, convertedSeatIndex, roomUiScale);

		mCharsManager.ShowDealer();
		if (Singleton<YConfig>.Instance.Config.isTeaser)
		{
			mGUI.FindChild("Layer - Top GUI").gameObject.SetActive(false);
		}

		// The leaderboard is shown only when the controller gives a bigWinId other than -1.
		bigWinId = pokerController.bigWinId;
		if (bigWinId == -1)
		{
			GUIManager.ToggleLeaderBoard(false,bigWinId);
		}
		else
		{
			GUIManager.ToggleLeaderBoard(true, bigWinId);
		}
	}

	/// <summary>
	/// Opens a localized error dialogue whose button calls RetrySmartfoxConnection on this table's
	/// event set. It does not call actionFinished.
	/// </summary>
	private void OnConnectionFailed()
	{
		ErrorMessageDialogueSettings settings = new ErrorMessageDialogueSettings();
		settings.callback = PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).RetrySmartfoxConnection;
		settings.buttonText = Localization.Get("poker_connectionlost_button");
		settings.titleText = Localization.Get("poker_connectionlost_title");
		settings.messageText = Localization.Get("poker_connectionlost_msg1");
		settings.messageText2 = Localization.Get("poker_connectionlost_msg2");
		GUIManager.generalUIManager.OpenErrorMessageDialogue(settings);
	}

	/// <summary>
	/// Rebuilds the whole table from a room snapshot, which can arrive in the middle of a hand: the
	/// dealer button, pot, each seat's character, info, current bet, cards, away state and turn
	/// timer, and then the community cards. If there are too few players and no tournament has
	/// started, a waiting dialogue opens; otherwise the "finish round" status shows until the local
	/// player is dealt in.
	/// </summary>
	private void HandleOnInitRoom(PokerRoomData data)
	{
		dealVersion = data.dealVersion;

		Singleton<HintsController>.Instance.ResetHintConditionInt("CheckHandsPlayed");
		Singleton<HintsController>.Instance.IncrementHintConditionInt("CheckEnterSaloon");

		playerSeatIndex = data.seatIndex;

		if (data.spinAndPlayPrize > 0)
		{
			GUIManager.generalUIManager.ShowSpinningWheelDisplay(data.spinAndPlayPrize);
		}

		if (data.dealer != -1)
		{
			mButtonsManager.MoveButton(convertSeatIndex(data.dealer), true);
		}

		// The three tournament-style types get the sit-n-go waiting dialogue, whose last argument
		// is false only for three-strike challenges. Tutorial games get no dialogue but still set
		// waitForPlayers.
		if (data.playerData.Count < location.pokerTemplate.minPlayersRequired && !data.tourneyStarted)
		{
			if (location.type == Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON ||
				location.type == Location.LocationType.SPIN_AND_PLAY_SALOON ||
				location.type == Location.LocationType.THREE_STRIKE_CHALLENGE_SALOON)
			{
				GUIManager.generalUIManager.ToggleSitNGoWaitingDialogue(true, location.pokerTemplate.averageWaitTime, location.pokerTemplate.seatCount, location.type != Location.LocationType.THREE_STRIKE_CHALLENGE_SALOON);
			}
			else if (!pokerController.isTutorialGame())
			{
				GUIManager.generalUIManager.ToggleWaitingDialogue(true);
			}

			waitForPlayers = true;
		}
		else
		{
			GUIManager.ShowPokerSessionStatus("waiting_finishround");
			waitForRound = true;
		}

		// The pot is shown only when it is nonzero, but it is always reset and refilled, so its
		// value matches the snapshot even at 0.
		if (data.potSize > 0)
		{
			GUIManager.TogglePot(true);
		}

		GUIManager.ResetPot();
		GUIManager.AddToPot(data.potSize);

		// Runs before seats are drawn, so the ShowTurnUI call below sees the final value. With a
		// big blind of 20, a seat at 60 sets betPlaced and seats at 20 do not.
		for (int i = 0; i < data.playerData.Count; i++)
		{
			PokerPlayer player = data.playerData[i];

			if (player.handBetAmount > data.bigBlind)
			{
				betPlaced = true;
			}
		}

		for (int i = 0; i < data.playerData.Count; i++)
		{
			PokerPlayer player = data.playerData[i];

			bool isThisPlayer = playerSeatIndex == player.seatIndex;
				

			// Every listed player counts, whether or not they hold cards.
			activePlayers++;

			mCharsManager.ShowCharacter(convertSeatIndex(player.seatIndex), player.playerGender, player.playerHatId, player.playerShirtId, player.playerPinId);

			GUIManager.ShowPlayerInfo(convertSeatIndex(player.seatIndex), player, isThisPlayer);

			if (player.handBetAmount > 0)
			{
				mChipsManager.PlaceBet(convertSeatIndex(player.seatIndex), player.handBetAmount, false, true, isThisPlayer);
			}

			// The local seat gets its two real cards face up, recorded in myCards and announced
			// through PlayerReceivedCards. Other seats get two face-down placeholder cards.
			if (player.hasCards)
			{
				playersInHand++;

				if (isThisPlayer)
				{
					mHasCards = true;
					mCardsManager.CardToPlayer(convertSeatIndex(player.seatIndex), player.playerCards[0], true, true, isThisPlayer, .1f, .1f);
					mCardsManager.CardToPlayer(convertSeatIndex(player.seatIndex), player.playerCards[1], true, true, isThisPlayer, .1f, .1f);

					PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).PlayerReceivedCards(player.playerCards);

					myCards.Add(new PokerCard(player.playerCards[0].suitNumber, player.playerCards[0].valueNumber));
					myCards.Add(new PokerCard(player.playerCards[1].suitNumber, player.playerCards[1].valueNumber));

					// Getting the local cards ends the "waiting to finish round" status.
					if (waitForRound)
					{
						GUIManager.HidePokerSessionStatus();
						waitForRound = false;
					}
				}
				else
				{
					mCardsManager.CardToPlayer(convertSeatIndex(player.seatIndex), new PokerCard(), false, true, isThisPlayer, .1f, .1f);
					mCardsManager.CardToPlayer(convertSeatIndex(player.seatIndex), new PokerCard(), false, true, isThisPlayer, .1f, .1f);
				}
			}

			// An away local player gets the sit-out UI, and the round status is hidden without
			// clearing waitForRound.
			if (player.isAway)
			{
				if (isThisPlayer)
				{
					isAway = true;
					GUIManager.ShowSitOut();
					if (waitForRound)
					{
						GUIManager.HidePokerSessionStatus();
					}
				}
				if (location.type == Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON || location.type == Location.LocationType.SPIN_AND_PLAY_SALOON || location.type == Location.LocationType.THREE_STRIKE_CHALLENGE_SALOON)
				{
					//This is so that the userstatus does not dissapear when player actions are coming in that call ToggleActionUI
					if (isThisPlayer)
						GUIManager.ShowStatus(convertSeatIndex(player.seatIndex), "away", true, string.Empty);
				}
				else
				{
					GUIManager.ShowStatus(convertSeatIndex(player.seatIndex), "away", true, string.Empty);
				}
			}

			// If the snapshot names a seat in turn, its timer is restored, with
			// setPlayerInTurnTime divided by 1000 as the time left and userDecisionTime as the
			// full length. The turn UI opens only when it is the local seat.
			if (player.seatIndex == data.setPlayerInTurnIndex)
			{
				if (isThisPlayer)
				{
					GUIManager.ShowTurnUI(data.turnData.costCall, data.turnData.minRaise, data.turnData.chipAmount, data.setPlayerInTurnTime / 1000, data.turnData.betAmount,data.turnData.raiseSteps, betPlaced);
				}    
				GUIManager.StartTimer(convertSeatIndex(player.seatIndex), data.setPlayerInTurnTime / 1000, location.pokerTemplate.userDecisionTime);
			}

			// The chips brought to the table come off the local wallet, except when silentRestart
			// is set.
			if (isThisPlayer && !silentRestart)
			{
				Singleton<UserGameInfo>.Instance.chips -= player.chipsBroughtToTable;
			}

			if (location.type == Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON ||
				location.type == Location.LocationType.SPIN_AND_PLAY_SALOON ||
				location.type == Location.LocationType.THREE_STRIKE_CHALLENGE_SALOON)
			{
				// While players are still awaited, each seated player is listed in the sit-n-go
				// waiting dialogue.
				if (waitForPlayers)
				{
					GUIManager.generalUIManager.SitNgoWaitingDialogPlayerJoined(player.playerGopId,player.seatIndex,player.playerNickname, player.playerHatId, player.avatarUrl);
				}
			}

			// A local player who is in rebuy mode gets the rebuy popup again.
			if (isThisPlayer && player.isInRebuyMode)
			{
				pokerController.OpenRebuyPopup();
			}
		}

		// With local cards, the preflop ranking is computed at once against the snapshot's
		// community cards.
		if (mHasCards)
		{
			// checking possible hand for player
			StartCoroutine(ShowHandRanking(0, myCards, data.tableCards, "preflop"));
		}

		// tableCards now refers to the snapshot's own list; HandleOnNewRound later replaces it
		// with new lists.
		tableCards = data.tableCards;
		mCardsManager.CardsOnTable(data.tableCards, true, .1f);

		// Set before actionFinished, so status and chat events that follow are shown.
		inited = true;

		pokerController.actionFinished();
	}

	/// <summary>
	/// Shows a newly seated player. It does not call actionFinished. In teaser builds the player's
	/// name, looks and level are overwritten from fake data indexed by the screen seat.
	/// </summary>
	private void HandleOnUserJoined(PokerPlayer player)
	{
		activePlayers++;

		if (Singleton<YConfig>.Instance.Config.isTeaser)
		{
			FakePlayerData fakeData = TeaserDataConfig.fakeData[convertSeatIndex(player.seatIndex)];
			player.playerNickname = fakeData.name;
			player.playerGender = fakeData.gender;
			player.playerPinId = -1;
			player.playerShirtId = fakeData.shirtId;
			player.playerLevel = fakeData.level;
			player.level = fakeData.level;
		}

		bool isThisPlayer = false;

		if (player.seatIndex == playerSeatIndex)
		{
			isThisPlayer = true;
		}
		else
		{
			isThisPlayer = false;
		}

		if (isThisPlayer)
		{
			Singleton<HintsController>.Instance.ShowHint("HintAvatar");
		}

        bool isElite = player.isElite;
		// The dealer message shows the newcomer's nickname and a status derived from their bank
		// chips and elite flag.
		GUIManager.showDealerMessage(player.playerNickname, Singleton<PlayerStatusController>.Instance.GetPlayerStatus(player.chipsBank, isElite));

		mCharsManager.ShowCharacter(convertSeatIndex(player.seatIndex), player.playerGender, player.playerHatId, player.playerShirtId, player.playerPinId);

		GUIManager.ShowPlayerInfo(convertSeatIndex(player.seatIndex), player, isThisPlayer);

		// Both waiting dialogues close once enough players are present. The flag is cleared first,
		// so the player who completes the table is not added to the sit-n-go list below.
		if (activePlayers >= location.pokerTemplate.minPlayersRequired && waitForPlayers)
		{
			GUIManager.generalUIManager.ToggleWaitingDialogue(false);
			GUIManager.generalUIManager.ToggleSitNGoWaitingDialogue(false,0,0,false);
			waitForPlayers = false;
		}

		if (location.type == Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON ||
			location.type == Location.LocationType.SPIN_AND_PLAY_SALOON ||
			location.type == Location.LocationType.THREE_STRIKE_CHALLENGE_SALOON)
		{
			if (waitForPlayers)
			{
				GUIManager.generalUIManager.SitNgoWaitingDialogPlayerJoined(player.playerGopId,player.seatIndex,player.playerNickname,player.playerHatId, player.avatarUrl);
			}
		}

		//only for tutorial, add some chat messages
		if (pokerController.isTutorialGame() && player.userId < 0)
		{
			// Tutorial bots (negative userId) greet three seconds after they bring the count to 2
			// or to 4.
			if (activePlayers == 2 || activePlayers == 4)
			{
				
				ChatMessageData chatMsg = ChatDataConfig.getChatMessageDataFor(ChatMessageData.ChatType.SHORT_TEXT, "howdy");
				StartCoroutine(showChatOnDelay(convertSeatIndex(player.seatIndex), chatMsg, 3));
			}
		}
	}

	/// <summary>
	/// Waits the given number of seconds and then shows the chat bubble; the index is already a
	/// screen seat.
	/// </summary>
	IEnumerator showChatOnDelay(int index, ChatMessageData msgData, int seccondsDelay )
	{
		yield return new WaitForSeconds(seccondsDelay);
		GUIManager.ShowChatMessage(index, msgData);
	}

	/// <summary>
	/// Removes a departed seat. It does not call actionFinished. In ring games (any type except
	/// heads-up and the three tournament types), dropping to one player hides the active UI and
	/// reopens the waiting dialogue.
	/// </summary>
	private void HandleOnUserLeft(PokerPlayerRemoveData player)
	{
		activePlayers--;

		if (activePlayers == 1 && 
			location.type != Location.LocationType.HEADS_UP_SALOON &&
			location.type != Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON &&
			location.type != Location.LocationType.SPIN_AND_PLAY_SALOON && 
			location.type != Location.LocationType.THREE_STRIKE_CHALLENGE_SALOON)
		{
			GUIManager.HideCurrentActiveUI();
			GUIManager.generalUIManager.ToggleWaitingDialogue(true);
			waitForPlayers = true;
		}

		// The sit-n-go dialogue is told with the raw server index; the seat UI, particles and
		// character use the converted one.
		GUIManager.generalUIManager.SitNgoWaitingDialogPlayerLeft(player.index);

		GUIManager.HidePlayerInfo(convertSeatIndex(player.index));
		mPokerParticles.HideAllAnimations(convertSeatIndex(player.index));
		mCharsManager.RemoveCharacter(convertSeatIndex(player.index), instantPlay);
	}

	/// <summary>
	/// Runs the move as a coroutine, with the instantPlay value captured when the event arrives.
	/// </summary>
	private void HandleOnMove(PokerMoveData data)
	{
		StartCoroutine(DoOnMove(data, instantPlay));
	}

	/// <summary>
	/// Shows one player's move: chips or fold animation, chip stack and pot, an action label for
	/// other players, then the timer reset and the local wait UI. After a pause that depends on
	/// dealVersion, it reports actionFinished.
	/// </summary>
	private IEnumerator DoOnMove(PokerMoveData data, bool instant)
	{
		bool allIn = false;
		bool showWaitUI = true;
		bool thisPlayer = playerSeatIndex == data.index;

		if (thisPlayer)
		{
			// The local player's own move ends the "action needed" state.
			PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).PlayerActionNeeded(false);
		}

		switch (data.type)
		{
			// Check for 0 money
			// Fold for 0 money
			// Call for 0 money

			case (int)GameConstants.PKR_MV_CALL:
			case (int)GameConstants.PKR_MV_FOLD:
			case (int)GameConstants.PKR_MV_CHECK:
				// Zero money means nothing was bet, so only the check animation plays, and the
				// "check" label appears only for another player's CHECK.
				if (data.money == 0)
				{
					if (instant == false)
					{
						mCharsManager.PlayCheck(convertSeatIndex(data.index));
					}

					// Shows Checked
					// Fold already handled elsewhere
					if (data.type == (int)GameConstants.PKR_MV_CHECK && playerSeatIndex != data.index)
					{
						GUIManager.ShowStatus(convertSeatIndex(data.index), "action", true, "check");
					}
				}
				else
				{
					// No chips left marks the bet as all-in for the chip stack.
					if (data.chipsLeft == 0)
					{
						allIn = true;
					}

					mChipsManager.PlaceBet(convertSeatIndex(data.index), data.money, allIn, instant, thisPlayer);

					if (instant == false)
					{
						mCharsManager.PlayPlaceChips(convertSeatIndex(data.index));

                        if (Singleton<PokerGamesController>.Instance.GetActiveViewId() == viewId)
                        {
                            Singleton<SoundEngine>.Instance.PlayAudioFromResource("bet");
                        }
					}

					GUIManager.UpdatePlayerChips(convertSeatIndex(data.index), data.chipsLeft);
					GUIManager.AddToPot(data.money);

					potAmount += data.money;

					// A CHECK move that carries money is labelled "call".
					if (data.type == (int)GameConstants.PKR_MV_CHECK && playerSeatIndex != data.index)
					{
						GUIManager.ShowStatus(convertSeatIndex(data.index), "action", true, "call");
					}
				}
				break;

			// Check for Raise or Bet or AllIn

			case (int)GameConstants.PKR_MV_RAISE:

				// A raise that empties the stack is shown as all-in; otherwise betPlaced is set
				// and the label depends on costCall.
				if (data.chipsLeft == 0)
				{
					allIn = true;
				}

				mChipsManager.PlaceBet(convertSeatIndex(data.index), data.money, allIn, instant, thisPlayer);

				if (instant == false)
				{
					mCharsManager.PlayPlaceChips(convertSeatIndex(data.index));

                    if (Singleton<PokerGamesController>.Instance.GetActiveViewId() == viewId)
                    {
                        Singleton<SoundEngine>.Instance.PlayAudioFromResource("bet");
                    }
				}

				GUIManager.UpdatePlayerChips(convertSeatIndex(data.index), data.chipsLeft);
				GUIManager.AddToPot(data.money);

				potAmount += data.money;

				betPlaced = true;

				if (allIn == true)
				{
					if (playerSeatIndex != data.index)
					{
						GUIManager.ShowStatus(convertSeatIndex(data.index), "action", true, "allin");
					}
				}
				else
				{
					if (playerSeatIndex != data.index)
					{
						// costCall 0 means nothing had to be matched, so the label is "bet";
						// otherwise it is "raise".
						if (data.costCall == 0)
						{
							GUIManager.ShowStatus(convertSeatIndex(data.index), "action", true, "bet");
						}
						else
						{
							GUIManager.ShowStatus(convertSeatIndex(data.index), "action", true, "raise");
						}
					}
				}
				break;

				

			case (int)GameConstants.PKR_MV_FOLD_PRESET:

				// Fold: one fewer player in the hand. The local player's cards go back to the
				// dealer and the fold chat suggestions show. Other seats' cards go back with the
				// extra false argument.
				playersInHand--;

				if (instant == false)
				{
					mCharsManager.PlayFold(convertSeatIndex(data.index));
				}

				if (data.index == playerSeatIndex)
				{
					mHasCards = false;
					mCardsManager.PlayerToDealer(convertSeatIndex(data.index), instant);

					GUIManager.ShowChatSuggestionUI(ChatUIManager.ChatSuggestionType.PLAYER_FOLDED);

					PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).PlayerFolded(true);
				}
				else
				{
					mCardsManager.PlayerToDealer(convertSeatIndex(data.index), instant, false);
				}

				if (playerSeatIndex != data.index)
				{
					GUIManager.ShowStatus(convertSeatIndex(data.index), "action", true, "fold");
				}

				PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).SetBetLabelColor(convertSeatIndex(data.index),"fold");

				// A folded local player gets no wait UI below.
				showWaitUI = false;

				break;
		}

		// Every move resets the mover's timer.
		GUIManager.ResetTimer(convertSeatIndex(data.index));

		if (playerSeatIndex == data.index)
		{
			if (isAway)
			{
				GUIManager.HideCurrentActiveUI();
			}
		}

		// After their own move the local player sees the wait UI with the current preselects,
		// unless they folded or are away.
		if (data.index == playerSeatIndex)
		{
			if (showWaitUI == true)
			{
				if (!isAway)
				{
					GUIManager.ShowWaitUI(preSelectFold, preSelectCall);
				}
				
			}
		}

		// Pacing: "v1" waits 0.75 s after every move; other versions wait 0.75 s after checks,
		// raises and preset folds but not after CALL or FOLD types.
		if(dealVersion == "v1")
		{
			yield return new WaitForSeconds(.75f);
		}
		else
		{
			if (data.type != (int)GameConstants.PKR_MV_CALL && data.type != (int)GameConstants.PKR_MV_FOLD)
			{
				yield return new WaitForSeconds(.75f);
			}
		}

		pokerController.actionFinished();
	}

	/// <summary>
	/// The null checks only log and report; execution goes on. For the local seat it plays sound
	/// and vibration and then acts on any preselect instead of opening the turn UI. Having no cards
	/// triggers a game restart but does not stop the handler.
	/// </summary>
	private void HandleOnTurnStart(PokerTurnStartData data)
	{
		if(pokerController == null)
		{
			Debug.LogError("HandleOnTurnStart pokerController = null");
			AnalyticsHandler.Instance.DeltaApplicationEvent("HandleOnTurnStart pokerController = null", "gameError");
		}                          

		if(data == null)
		{
			Debug.LogError("HandleOnTurnStart data = null");
			AnalyticsHandler.Instance.DeltaApplicationEvent("HandleOnTurnStart data = null", "gameError");
		}      

		if(GUIManager == null)
		{
			Debug.LogError("HandleOnTurnStart GUIManager = null");
			AnalyticsHandler.Instance.DeltaApplicationEvent("HandleOnTurnStart GUIManager = null", "gameError");
		}		

		if (instantPlay == false)
		{
			mCharsManager.PlayFingerTap(convertSeatIndex(data.index));
		}


		if (data.index == playerSeatIndex)
		{
			if (mHasCards == false)
			{
				Debug.LogError("Player with index "+data.index+" wants to do an action, but has nog cards.");
				AnalyticsHandler.Instance.DeltaApplicationEvent("Player with index " + data.index + " wants to do an action, but has nog cards.", "pokerError");
				pokerController.RestartPokerGame();
			}

			if (instantPlay == false)
			{
				Singleton<SoundEngine>.Instance.PlayAudioFromResource("turnstarts");
			}

			if (Singleton<SoundEngine>.Instance.Vibrate)
			{
				Handheld.Vibrate();
			}

			// The action-needed event is raised only when no preselect is set.
			if (preSelectCall == false && preSelectFold == false)
			{
				try
				{
					PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).PlayerActionNeeded(true, data.turnTime);
				}
				catch
				{
					Debug.LogError("PokerEventHandler.Instance.GetPokerEvents = null");
					AnalyticsHandler.Instance.DeltaApplicationEvent("PokerEventHandler.Instance.GetPokerEvents = null", "gameError");
				}
			}

			if (waitForRound)
			{
				GUIManager.HidePokerSessionStatus();
				waitForRound = false;
			}
			if (preSelectFold == true && data.costCall == 0)
			{
				//if I have preselect fold on and I can check this round, then just check and don't show actions
				try
				{
					PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).PlayerAction(GameConstants.PKR_MV_CHECK, 0);
				}
				catch
				{
					Debug.LogError("PokerEventHandler.Instance.GetPokerEvents = null");
					AnalyticsHandler.Instance.DeltaApplicationEvent("PokerEventHandler.Instance.GetPokerEvents = null", "gameError");
				}
				GUIManager.HideCurrentActiveUI();
			}
			else if (preSelectFold == true && data.costCall > 0)
			{
				//if I have preselect fold on and I cannot check this round, then just fold and don't show actions
				try
				{
					PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).PlayerAction(GameConstants.PKR_MV_FOLD_PRESET, 0);
				}
				catch
				{
					Debug.LogError("PokerEventHandler.Instance.GetPokerEvents = null"); 
					AnalyticsHandler.Instance.DeltaApplicationEvent("PokerEventHandler.Instance.GetPokerEvents = null", "gameError");
				}
				GUIManager.HideCurrentActiveUI();
			}
			else if (preSelectCall == true && data.costCall >= 0)
			{
				//if I have preselect call on, then just call and don't show actions
				try
				{
					PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).PlayerAction(GameConstants.PKR_MV_CHECK, 0);
				}
				catch
				{
					Debug.LogError("PokerEventHandler.Instance.GetPokerEvents = null");
					AnalyticsHandler.Instance.DeltaApplicationEvent("PokerEventHandler.Instance.GetPokerEvents = null", "gameError");
				} 
				GUIManager.HideCurrentActiveUI();
			}
			else
			{
				Singleton<HintsController>.Instance.ShowHint("HintYourTurn");
				GUIManager.ShowTurnUI(data.costCall, data.minRaise, data.chipAmount, data.turnTime, data.potAmount, data.raiseSteps, betPlaced);
			}
		}
		else
		{
			// Another seat's turn hides the local turn UI.
			GUIManager.HideTurnUI();
		}

		// turnTime is passed as both time left and full length, so the timer starts full.
		GUIManager.StartTimer(convertSeatIndex(data.index), data.turnTime, data.turnTime);
		pokerController.actionFinished();
	}

	/// <summary>
	/// Moves the dealer button to the converted seat and reports at once.
	/// </summary>
	private void HandleOnDealerIndex(PokerDealerIndexData data)
	{
		mButtonsManager.MoveButton(convertSeatIndex(data.dealerIndex), instantPlay);
		pokerController.actionFinished();
	}

	/// <summary>
	/// The first deal closes any waiting dialogues. Each deal counts a round and a hand played, and
	/// tutorial games send a start event for hands 1 to 4, since roundsCounted is checked after the
	/// increment.
	/// </summary>
	private void HandleOnDealCards(PokerCardsData data)
	{
		if (waitForPlayers)
		{
			GUIManager.generalUIManager.ToggleWaitingDialogue(false);
			GUIManager.generalUIManager.ToggleSitNGoWaitingDialogue(false,0,0,false);
			waitForPlayers = false;
		}

		Singleton<HintsController>.Instance.roundsCounted++;
		Singleton<UserGameInfo>.Instance.totalHandsPlayed++;

		if (Singleton<HintsController>.Instance.roundsCounted < 5 && pokerController.isTutorialGame())
		{
			Singleton<HintsController>.Instance.SendSFAnalyticEvent("starterFlow_StartHand" + Singleton<HintsController>.Instance.roundsCounted);
		}
		
		StartCoroutine(DoDealCards(data, instantPlay));
	}

	/// <summary>
	/// Animates the deal. Each dealSequence entry is one card to that server seat, and entries for
	/// the local seat take the next card from data.cards in order. Fast timing is 0.18 s per card,
	/// with each card starting 0.07 s after the previous one; "v1" uses 0.57 s and 0.25 s.
	/// </summary>
	private IEnumerator DoDealCards(PokerCardsData data, bool _instant)
	{
		bool instant = _instant;

		float slowAnimationTime = .57f;
		float slowDelayTime = .25f;
		float fastAnimationTime = .18f;
		float fastDelayTime = .07f;

		float cardAnimationTime = fastAnimationTime;
		float cardDelayTime = fastDelayTime;

		if(dealVersion == "v1")
		{
			cardAnimationTime = slowAnimationTime;
			cardDelayTime = slowDelayTime;
		}


		int cardNr = 0;
		float cardRankDelay = 0;
		myCards = new List<PokerCard>();
		for (int i = 0; i < data.dealSequence.Count; i++)
		{
			int cardRound = (i < data.dealSequence.Count * .5f) ? 1 : 2;

			if (data.dealSequence[i] == data.playerIndex)
			{
				mHasCards = true;
				Singleton<AchievementsController>.Instance.IncrementGPEvent("ACHIEVEMENT_ID_FIRST_HAND", 1);
				
				// Teaser builds deal the local cards face down.
				if (Singleton<YConfig>.Instance.Config.isTeaser)
				{
					mCardsManager.CardToPlayer(convertSeatIndex(data.dealSequence[i]), data.cards[cardNr], false, instant, true, cardAnimationTime, (i * cardDelayTime));
				}
				else
				{
					mCardsManager.CardToPlayer(convertSeatIndex(data.dealSequence[i]), data.cards[cardNr], true, instant, true, cardAnimationTime, (i * cardDelayTime));
				}

				myCards.Add(new PokerCard(data.cards[cardNr].suitNumber, data.cards[cardNr].valueNumber));

				// Starts the ranking once the second local card has landed. If it is entry 5 with
				// fast timing, 0.18 + 5 × 0.07 = 0.53 s, plus 0.2 below, gives 0.73 s.
				if (myCards.Count == 2)
				{
					cardRankDelay = cardAnimationTime + (i * cardDelayTime);
				}

				cardNr++;

				if (!isAway)
				{
					GUIManager.ShowWaitUI(preSelectFold, preSelectCall);
				}
			}
			else
			{
				mCardsManager.CardToPlayer(convertSeatIndex(data.dealSequence[i]), new PokerCard(), false, instant, false, cardAnimationTime, (i * cardDelayTime));
			}
		}

		playersInHand = cardNr / 2;

		// The preflop ranking uses no community cards; when this seat was not dealt in, myCards is
		// empty and nothing is shown.
		StartCoroutine(ShowHandRanking(cardRankDelay + .2f, myCards, new List<PokerCard>(), "preflop"));

		if(mHasCards)
		{
			// The saloon achievements count only hands this seat was dealt into.
			if(location.uid == "r1a2l0")
			{
				Singleton<AchievementsController>.Instance.IncrementGPEvent("ACHIEVEMENT_ID_SALOON", 1L);
			}
			if(location.pokerTemplate.saloonType == "ROYAL_POKER_SALOON")
			{
				Singleton<AchievementsController>.Instance.IncrementGPEvent("ACHIEVEMENT_ID_ROYAL_SALOON", 1L);
			}
		}

		PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).PlayerReceivedCards(myCards);

		// Waits until the last card has started, e.g. 12 entries × 0.07 = 0.84 s, or 3 s with "v1"
		// timing.
		yield return new WaitForSeconds(data.dealSequence.Count * cardDelayTime);

		pokerController.actionFinished();
	}

	/// <summary>
	/// The hand comes from the myCards field and the board from the tableCards argument. The
	/// best-hand key is localized, upper-cased and shown at the local screen seat. With no own
	/// cards it neither waits nor shows anything.
	/// </summary>
	private IEnumerator ShowHandRanking(float waitTime, List<PokerCard> myCard, List<PokerCard> tableCards, string state)
	{
		if(myCards.Count > 0)
		{
			yield return new WaitForSeconds(waitTime);
			string bestHand = Singleton<ChanceCalculatorProxy>.Instance.GetBestHand(myCards, tableCards);
			GUIManager.UpdateHandValueIndicator(convertedSeatIndex, Localization.Get(bestHand).ToUpper());
		}
	}

	/// <summary>
	/// Nothing to show; the event is only acknowledged.
	/// </summary>
	private void HandleOnDealOver()
	{
		pokerController.actionFinished();
	}

	/// <summary>
	/// Stores the last-hand results for the GUI, clears the hand-value indicator and extra info,
	/// raises action-needed, and then animates the payout.
	/// </summary>
	private void HandleOnDevideWin(PokerDevideWinningsData data)
	{
        Singleton<HintsController>.Instance.IncrementHintConditionInt("CheckHandsPlayed");

        GUIManager.SetLastHandResultsData(data);
        GUIManager.SetChatSuggestionOnLastHandResult(data);

        GUIManager.ToggleLastHandResultsButton(true);

		PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).PlayerActionNeeded(true);
         
		GUIManager.UpdateHandValueIndicator(convertedSeatIndex, string.Empty);

        Singleton<HintsController>.Instance.ShowHint("HintLastHandResults");

        if (Singleton<HintsController>.Instance.roundsCounted < 5 && pokerController.isTutorialGame())
		{
			Singleton<HintsController>.Instance.SendSFAnalyticEvent("starterFlow_FinishedHand" + Singleton<HintsController>.Instance.roundsCounted);
		}

		GUIManager.ResetExtraInfo();
		StartCoroutine(DoDivideWin(data, instantPlay));
	}

	/// <summary>
	/// Pays out the hand. It builds one WinningPlayer per server entry, plus a refund entry when
	/// there is one, then sweeps the pot, gives chips, highlights the winning cards and cleans the
	/// table. Unless instant, the waits add up to about 3.75 s before actionFinished.
	/// </summary>
	private IEnumerator DoDivideWin(PokerDevideWinningsData data, bool _instant)
	{
		List<WinningPlayer> winningPlayers = new List<WinningPlayer>();
		List<List<PokerCard>> winningCards = new List<List<PokerCard>>();
		WinningPlayer userWon = null;
		WinningPlayerData userWonData = null;
		for (int i = 0; i < data.players.Count; i++)
		{
			WinningPlayer wp = new WinningPlayer();

			WinningPlayerData wpd = data.players[i];
			wp.index = convertSeatIndex(wpd.index);
			wp.handType = wpd.handType;
			wp.betted = wpd.betted;

			long winAmount = 0;
			// A player's win is the sum of its parts: 300 from the main pot plus 50 from a side
			// pot gives 350.
			for (int j = 0; j < wpd.win.Count; j++)
			{
				winAmount += wpd.win[j].winAmount;
			}
			wp.amount = winAmount;

			winningPlayers.Add(wp);

			// A player counts as a winner only when the win is above the amount bet: bet 100 and
			// win 350 is a win, but getting 100 back is not.
			bool realWinner = wp.amount > wpd.betted;

			if (_instant == false)
			{
				if (realWinner)
				{
					mCharsManager.PlayGimme(wp.index);
				}
			}

			// userWon is kept only for the local screen seat.
			if(realWinner == true && wp.index == convertedSeatIndex){
				userWon = wp;
				userWonData = wpd;
			}

			GUIManager.UpdatePlayerInfo(wp.index, wp.amount);

			if (realWinner)
			{
				GUIManager.ShowWinner(wp.index,wpd.handType);

                if (Singleton<PokerGamesController>.Instance.GetActiveViewId() == viewId)
                {
                    mCharsManager.PlayHatWinAnimation(wp.index);
                }
			    winningCards.Add(wpd.cards);

			}

			if (wp.index == convertedSeatIndex)
			{
				if (realWinner)
				{
                    if (_instant == false && Singleton<PokerGamesController>.Instance.GetActiveViewId() == viewId)
                    {
					    Singleton<SoundEngine>.Instance.PlayAudioFromResource("winner");
                    }
				}
			}
		}

		// An index other than -1 adds a payout entry that returns money to the biggest bettor.
		if (data.MaxBettingPlayerGetsBackAtIndex != -1)
		{
			WinningPlayer wp = new WinningPlayer();
			wp.index = convertSeatIndex(data.MaxBettingPlayerGetsBackAtIndex);
			wp.amount = data.MaxBettingPlayerGetsBack;

			winningPlayers.Add(wp);

			GUIManager.UpdatePlayerInfo(wp.index, wp.amount);
		}

		mChipsManager.PotChips(_instant);

		if (_instant == false)
		{
			if(userWon != null)
			{
				Singleton<SocialManager>.Instance.PlayerWonHand(userWon);
			}

			yield return new WaitForSeconds(.5f);
		}

		// Achievements and stats count a local win even in instant play.
		if(userWon != null)
		{
			Singleton<SocialManager>.Instance.IncrementAchievement("ACHIEVEMENT_ID_1",1);
			Singleton<SocialManager>.Instance.IncrementAchievement("ACHIEVEMENT_ID_2",1);
			Singleton<SocialManager>.Instance.IncrementAchievement("ACHIEVEMENT_ID_3",1);

			if(location.uid == "r1a2l0")
			{
				Singleton<AchievementsController>.Instance.IncrementGPEvent("ACHIEVEMENT_ID_SALOON_WIN",1L);
			}

			Singleton<AchievementsController>.Instance.IncrementGPEvent("ACHIEVEMENT_ID_HANDS_WON",1L);

			if(userWonData != null)
				Singleton<SteamAchievementManager>.Instance.incrementStat("won_with_"+userWonData.handType,1);


			Singleton<SteamAchievementManager>.Instance.incrementStat("hands_won",1);
		}

		GUIManager.TogglePot(false);
		mChipsManager.GiveChips(winningPlayers, _instant);
		GUIManager.ResetPot();
		potAmount = 0;

		// Only winners' cards were collected, so only they are highlighted.
		mCardsManager.HighlightCards(winningCards);

		if (_instant == false)
		{
			yield return new WaitForSeconds(2.5f);
		}

		//Dealer clean's up the table in some cases cards smashed by players
		if (data.roundsStarted > 1 && _instant == false)
		{
			mCharsManager.PlayDealerGrab();
		}

		if (_instant == false)
		{
			yield return new WaitForSeconds(.25f);
		}

		mCardsManager.CleanTable(_instant);
		GUIManager.ResetPot();

		Singleton<HintsController>.Instance.ShowHint("HintChat");

		mHasCards = false;
		PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).PlayerRemoveCards();

		// This last 0.5 s wait runs even in instant play.
		yield return new WaitForSeconds(.5f);

        Singleton<HintsController>.Instance.ShowHint("UnlockedSaloon");
        Singleton<HintsController>.Instance.ShowHint("UnlockedSitandgo");

		pokerController.actionFinished();
	}

	/// <summary>
	/// Opens the show-or-hide choice for that seat for data.time, flagged when it is the local
	/// seat.
	/// </summary>
	private void HandleOnShowOrHideCards(PokerShowOrHideCardsData data)
	{
		bool player = false;
		if (data.index == playerSeatIndex)
		{
			player = true;
		}

		GUIManager.ToggleShowHideUI(convertSeatIndex(data.index), true, data.time, player);

		pokerController.actionFinished();
	}

	/// <summary>
	/// Reveals another seat's cards; teaser builds reveal the local seat too. The show/hide UI for
	/// that seat closes either way.
	/// </summary>
	private void HandleOnPlayerCardsRevealed(PokerCardsRevealedData data)
	{
		if (Singleton<YConfig>.Instance.Config.isTeaser)
		{
			mCardsManager.ShowCards(convertSeatIndex(data.index), data.cards);
		}
		else if (data.index != playerSeatIndex)
		{
			mCardsManager.ShowCards(convertSeatIndex(data.index), data.cards);
		}
		
		GUIManager.ToggleShowHideUI(convertSeatIndex(data.index), false);
		pokerController.actionFinished();
	}

	/// <summary>
	/// Each betting round clears betPlaced and updates the pot display for the round number before
	/// the cards animate.
	/// </summary>
	private void HandleOnNewRound(PokerNewRoundData data)
	{
		currentCount = data.round;

		betPlaced = false;
		GUIManager.ResetExtraInfo();
		GUIManager.UpdatePot(data.round);

		StartCoroutine(OnNewRound(data, instantPlay));        
	}

	/// <summary>
	/// Sweeps bets into the pot, waits 0.5 s unless instant, and lays out the new cards. Round 1
	/// clears the board. The names array maps rounds 0 to 3, so for example round 2 with one card
	/// shows "turn" after 0.1 s. actionFinished does not wait for the ranking.
	/// </summary>
	private IEnumerator OnNewRound(PokerNewRoundData data, bool _instant)
	{
		mChipsManager.PotChips(_instant);

		if (_instant == false)
		{
			yield return new WaitForSeconds(.5f);
		}

		bool instant = _instant;

		string[] roundNToString = { "preflop", "flop", "turn", "river" };

		if (data.round == 1)
		{
			tableCards.Clear();
		}

		tableCards = tableCards.Concat(data.cards).ToList();

		mCardsManager.CardsOnTable(data.cards, instant, .1f);

		// show hand ranking
		float delay = .8f;

		if (data.cards.Count == 1)
		{
			delay = .1f;
		}

		StartCoroutine(ShowHandRanking(delay, myCards, tableCards, roundNToString[data.round]));

		pokerController.actionFinished();
	}

	/// <summary>
	/// Clears the preselects, shows the pot, refreshes every listed seat's chips, and closes the
	/// waiting states once enough players are present.
	/// </summary>
	private void HandleOnNewHandStarted(PokerNewHandData data)
	{
		ResetPreselect();

		GUIManager.TogglePot(true);
		GUIManager.ResetExtraInfo();

		for (int i = 0; i < data.playerData.Count; i++)
		{
			GUIManager.UpdatePlayerChips(convertSeatIndex(data.playerData[i].index), data.playerData[i].chips);
		}

		if (activePlayers >= location.pokerTemplate.minPlayersRequired)
		{
			if (waitForPlayers)
			{
				GUIManager.generalUIManager.ToggleWaitingDialogue(false);
				waitForPlayers = false;
			}
			if (waitForRound)
			{
				GUIManager.HidePokerSessionStatus();
				waitForRound = false;
			}
		}

		pokerController.actionFinished();
	}

	private void HandleOnPlayerStatus(PokerPlayerStatusData data)
	{
		// Before the room is set up, the status is acknowledged but not shown.
		if(inited == false)
		{
			pokerController.actionFinished();
			return;
		}

		GUIManager.ShowStatus(convertSeatIndex(data.index), data.type, data.mode);

		switch (data.type)
		{
			// "onFire" also toggles the fire particles for that seat.
			case "onFire":
				if (data.mode == true)
				{
					mPokerParticles.ShowOnFire(convertSeatIndex(data.index));
				}
				else
				{
					mPokerParticles.HideOnFire(convertSeatIndex(data.index));
				}
				break;
		}

		pokerController.actionFinished();
	}

	/// <summary>
	/// Shows a chat message unless it has no nickname, arrives before setup or comes from a muted
	/// user. The bubble shows for every type. Types other than SHORT_TEXT also go to the
	/// notification feed, coloured by raw seat, with the local line in white and prefixed by
	/// "freechat_you".
	/// </summary>
	private void HandleOnPlayerChatRecieved(int _userId, ChatMessageData _message, int _playerIndex, string nickname)
	{
        if (nickname == string.Empty)
        {
            return;
        }

		if(inited == false)
		{
			return;
		}

		if (Singleton<UserGameInfo>.Instance.IsPlayerMuted(_userId))
		{
			return;
		}

		GUIManager.ShowChatMessage(convertSeatIndex(_playerIndex), _message);

		if (_message.type != ChatMessageData.ChatType.SHORT_TEXT)
		{
			string message = string.Empty;
			// A seat outside the eight colours is reported and left out of the feed, after its
			// bubble has shown.
			if (_playerIndex < 0 || _playerIndex > seatcolors.Length - 1)
			{
				AnalyticsHandler.Instance.DeltaApplicationEvent("Chat Error = _playerIndex:" + _playerIndex, "chatError");
				return;
			}

			string convertcolor = seatcolors[_playerIndex];

			if (_playerIndex == playerSeatIndex)
			{
				convertcolor = "ffffff";
				message = Localization.Get("freechat_you") + Localization.Get(_message.chatText);
			}
			else
			{
				message = nickname + ":" + Localization.Get(_message.chatText);
			}

			Singleton<PokerGamesController>.Instance.PublicNotificationReceived(UITools.CollorizeBccCode(convertcolor, message), pokerController.gameId, viewId);
		}
	}

	/// <summary>
	/// Routes a public notice to the feed, ignoring it before setup, when chat is disabled or when
	/// it is over 55 characters. Winning-hand notices put the nickname in place of "*". Free chat
	/// needs a seat other than -1 and a user who is not muted, and also shows at that seat.
	/// </summary>
	private void OnPublicNotificationReceived(PublicNotificationData pnd)
	{
		if(inited == false)
		{
			return;
		}

		if (Singleton<ApplicationManager>.Instance.disableChat)
		{
			return;
		}

		// Localized strings longer than this go out of text bounds, so they are ignored
		if (pnd.message.Length > 55)
		{
			return;
		}

		if (MESSAGE_TYPE_WINNING_HAND == pnd.messageType)
		{
			string localisedMessage = Localization.Get( pnd.message );
			localisedMessage = localisedMessage.Replace( "*", pnd.nickname );
			Singleton<PokerGamesController>.Instance.PublicNotificationReceived(UITools.CollorizeBccCode("ff3737", localisedMessage), pokerController.gameId, viewId);
		}
		else if (pnd.messageType == MESSAGE_TYPE_FREE_CHAT && pnd.seatIndex != -1)
		{
			if (Singleton<UserGameInfo>.Instance.IsPlayerMuted(pnd.userId))
			{
				return;
			}

			string convertcolor = seatcolors[pnd.seatIndex];
			string message = string.Empty;

			if (pnd.seatIndex == playerSeatIndex)
			{
				convertcolor = "ffffff";
				message = Localization.Get("freechat_you") + " " + pnd.message;
			}
			else
			{
				message = pnd.nickname + ": " + pnd.message;
			}

			Singleton<PokerGamesController>.Instance.PublicNotificationReceived(UITools.CollorizeBccCode(convertcolor, message), pokerController.gameId, viewId);

			GUIManager.ShowPublicNotification(convertSeatIndex(pnd.seatIndex), pnd.message);
		}
	}

	/// <summary>
	/// Marks a seat as away; for the local player it also sets isAway and shows the sit-out UI.
	/// </summary>
	private void HandleOnPlayerIsAway(PokerPlayerAwayData data)
	{
		if (data.seatIndex == playerSeatIndex)
		{
			isAway = true;
			GUIManager.ShowSitOut();
		}

		if (location.type == Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON ||
			location.type == Location.LocationType.SPIN_AND_PLAY_SALOON ||
			location.type == Location.LocationType.THREE_STRIKE_CHALLENGE_SALOON)
		{
			//This is so that the userstatus does not dissapear when player actions are coming in that call ToggleActionUI
			if (data.seatIndex == playerSeatIndex)
				GUIManager.ShowStatus(convertSeatIndex(data.seatIndex), "away", true, string.Empty);
		}
		else
		{
			GUIManager.ShowStatus(convertSeatIndex(data.seatIndex), "away", true, string.Empty);
		}

		pokerController.actionFinished();
	}

	/// <summary>
	/// Clears the away status and, for the local seat, the sit-out UI. It does not call
	/// actionFinished.
	/// </summary>
	private void HandleOnPlayerIsBack(PokerPlayerAwayData data)
	{
		Debug.Log("<color=orange> Poker: HandleOnPlayerIsBack > " + data.seatIndex + ", " + data.name + " </color>");

		if (data.seatIndex == playerSeatIndex)
		{
			isAway = false;
			GUIManager.HideSitOut();
		}

		GUIManager.ShowStatus(convertSeatIndex(data.seatIndex), "away", false, string.Empty);
	}

	private void HandleOnRebuyActivated(RebuyActivated data)
	{
		// For the local seat, the rebuy is reported with buy-in plus fee; in big-win saloons the
		// fee and buy-in are also logged as negative balance changes.
		if (data.seat == playerSeatIndex)
		{
			Singleton<AnalyticsHandler>.Instance.DeltaRebuyEvent(data.buyin + location.pokerTemplate.feeCostValue,
														location.type.ToString(),
														location.name,
														location.uid,
														location.pokerTemplate.worldTemplateId.ToString());
			if (location.type == Location.LocationType.BIG_WIN_SALOON)
			{
				Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("GRIND", "fee", -location.pokerTemplate.feeCostValue);
				Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("GRIND", "bigwin_buyin", -data.buyin);
			}
		}

		GUIManager.UpdatePlayerChips(convertSeatIndex(data.seat), data.buyin);
		
		Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).ConsumableActivated();

		pokerController.actionFinished();
	}

	/// <summary>
	/// Only "seen_the_river" XP is shown with sound and effects. On the active table the gain pops
	/// up at the player's character, converted to a viewport point; otherwise it is only added to
	/// the XP total.
	/// </summary>
	private void HandleOnGainedXp(XpData data)
	{
		bool silent = true;
		string effectType = data.doubler ? "effectTypeXpDoubler" : "effectTypeDefault";

		if (data.reason == "seen_the_river")
		{
			silent = false;
		}

		string extraMessageKey = data.doubler ? "XP Doubler" : string.Empty;

		if(Singleton<PokerGamesController>.Instance.GetActiveViewId() == viewId)
		{
			Vector3 screenPosition = mCamera.WorldToViewportPoint(PokerPositionManager.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetCharacterPosition(convertSeatIndex(data.playerIndex)));
			Singleton<UserGameInfo>.Instance.AddGolChipsXp(0, 0, data.xpAdded, null, screenPosition, extraMessageKey, string.Empty, effectType, silent);
		} 
		else 
		{
			Singleton<UserGameInfo>.Instance.xp += data.xpAdded;
		}
	}

	/// <summary>
	/// Both big-win states show a status text and report at once.
	/// </summary>
	private void HandleOnMaintenanceMode()
	{
		GUIManager.ShowBigWinStatus("waiting_maintenance");
		pokerController.actionFinished();
	}

	private void HandleOnBigWinEventFinished()
	{
		GUIManager.ShowBigWinStatus("waiting_bigwinending");
		pokerController.actionFinished();
	}

	private void HandleOnConsumableUpdate(ConsumablesData data)
	{
	}

	private void Update()
	{

	}

	private void HandleProcessAppearanceChanged(AppearanceUpdateData _data)
	{
		// Updates the character's hat, shirt and button and the seat picture for the new hat.
		mCharsManager.UpdateCharacter(convertSeatIndex(_data.index), _data.hatId, _data.shirtId, _data.buttonId);
		GUIManager.playerInfoManager.UpdatePicture(convertSeatIndex(_data.index), _data.hatId);
	}

	/// <summary>
	/// The two preselects exclude each other: turning one on clears the other, and turning one off
	/// leaves the other as it is.
	/// </summary>
	private void HandleOnCallAnyPreSelect(bool _on)
	{
		preSelectCall = _on;
		if(preSelectCall)
		{
			preSelectFold = false;
		}
	}

	private void HandleOnCheckFoldPreselect(bool _on)
	{
		preSelectFold = _on;
		if(preSelectFold)
		{
			preSelectCall = false;
		}
	}

	private void HandleOnShowPlayerCards()
	{
		StartCoroutine(ShowCards());
	}

	/// <summary>
	/// Hides the local cards, waits 0.25 s, plays the open-cards animation, waits 0.5 s and shows
	/// the current cards.
	/// </summary>
	private IEnumerator ShowCards()
	{
		mCardsManager.HideCards(convertedSeatIndex);

		yield return new WaitForSeconds(.25f);

		mCharsManager.PlayOpenCards(convertedSeatIndex);

		yield return new WaitForSeconds(.5f);

		mCardsManager.ShowCurrentCards(convertedSeatIndex);
	}

	private void HandleOnHidePlayerCards()
	{
		mCardsManager.HideCards(convertedSeatIndex);
	}

	/// <summary>
	/// Rotates server seats so that the local player lands on convertedSeatIndex. With 5 seats,
	/// convertedSeatIndex 2 and local seat 3, seat 3 maps to (3+5−3+2)%5 = 2 and seat 0 maps to 4.
	/// Inputs are server seats 0 to totalSeats−1.
	/// </summary>
	private int convertSeatIndex(int _index)
	{
		int newIndex = ((_index + totalSeats) - playerSeatIndex + convertedSeatIndex) % totalSeats;
		return newIndex;
	}

	private void ResetPreselect()
	{
		preSelectCall = false;
		preSelectFold = false;
	}

	/// <summary>
	/// Kills the tweens tagged with the root's instance id and stops all coroutines, so pending
	/// coroutine handlers never reach actionFinished, and then unsubscribes from the controller.
	/// </summary>
	public void DestroyView()
	{
		HOTween.Kill(transform.root.GetInstanceID());
		StopAllCoroutines();
		RemoveEventListeners();
	}

	public void RemoveEventListeners()
	{
        pokerController.OnInitRoom -= HandleOnInitRoom;
        pokerController.OnUserJoined -= HandleOnUserJoined;
        pokerController.OnUserLeft -= HandleOnUserLeft;
        pokerController.OnMove -= HandleOnMove;
        pokerController.OnTurnStart -= HandleOnTurnStart;
        pokerController.OnDealerIndex -= HandleOnDealerIndex;
        pokerController.OnDealCards -= HandleOnDealCards;
        pokerController.OnDealOver -= HandleOnDealOver;
        pokerController.OnDevideWin -= HandleOnDevideWin;
        pokerController.OnShowOrHideCards -= HandleOnShowOrHideCards;
        pokerController.OnPlayerCardsRevealed -= HandleOnPlayerCardsRevealed;
        pokerController.OnNewRound -= HandleOnNewRound;
        pokerController.OnPlayerStatus -= HandleOnPlayerStatus;
        pokerController.OnPlayerChatRecieved -= HandleOnPlayerChatRecieved;
        pokerController.OnPublicNotificationReceived -= OnPublicNotificationReceived;
        pokerController.OnPlayerIsAway -= HandleOnPlayerIsAway;
        pokerController.OnPlayerIsBack -= HandleOnPlayerIsBack;
        pokerController.OnRebuyActivated -= HandleOnRebuyActivated;
        pokerController.OnGainedXp -= HandleOnGainedXp;
        pokerController.OnNewHandStarted -= HandleOnNewHandStarted;
        pokerController.OnBigWinEventFinished -= HandleOnBigWinEventFinished;
        pokerController.OnMaintenanceMode -= HandleOnMaintenanceMode;
		pokerController.OnConsumableUpdate -= HandleOnConsumableUpdate;
		pokerController.OnProcessAppearanceChanged -= HandleProcessAppearanceChanged;
		pokerController.OnConnectionFailed -= OnConnectionFailed;
    }

	/// <summary>
	/// Shows the message at screen slots 0 to 7, without converting seats.
	/// </summary>
	internal void fakeChat(ChatMessageData data)
	{
		for (int i = 0; i < 8; i++)
		{
			GUIManager.chatInfoManager.ShowMessage(i, data);
		}
	}
}
