/*
 * Drives the 3D blackjack table scene from server game events. Awake builds the table hierarchy
 * and finds the camera. Start loads the backdrop, the GUI and the character, chip and card
 * managers, and subscribes to BlackjackController's events. Each event handler forwards to the
 * managers, usually through a coroutine that staggers animations with WaitForSeconds and ends with
 * OnActionTimeout: 0 after a seat restore or player action, 1 after an animation sequence.
 * splitCards and location are shared across handlers; Init must supply location before any bet
 * image or round result is processed, and RemoveEventListeners undoes Start's subscriptions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.norvira.unity.assets;
using com.norvira.utility;
using com.norvira.gop_tt.client.blackjack;
using com.norvira.gop_tt.client.worldnav.model;

public class BlackjackViewComponent : MonoBehaviour {

	public string uid;

	#region variables
	private Transform mBackdrop;
	private Transform mGUI;
	private BjCharactersManager mCharsManager;
	private BjCardsManager mCardsManager;
	private BjChipsManager mChipsManager;
	private Transform charsManager;
	private Transform cardsManager;
	private Transform chipsManager;
	
	private BlackjackGUIManager mGUIManager;
	
	private GameObject bjTable;
	private GameObject bjSession;
	private GameObject bjPlayers;
	private GameObject bjChips;
	private GameObject bjCards;
	
	private int totalSeats = 0;
	
	public int playerSeatIndex = -1;//the index at which we are seated - the one that we're playing at 
	private int convertedSeatIndex = 0;
	
	public BlackjackController blackjackController;
	
	private bool preSelectCall = false;
	private bool preSelectFold = false;
	
	private bool splitCards = false;

	private Camera mCamera;

	private Location location;

	/// <summary>
	/// Invoked without a null check by every handler that calls it, so it must be assigned before
	/// the controller raises any event.
	/// </summary>
	public System.Action<double> OnActionTimeout; 

	#endregion
	
	void Awake(){
		// The table's camera is looked up by this object's layer, so the layer has to be set
		// first; mCamera later converts the character position to viewport space for the chip
		// reward effect.
		gameObject.layer = 12;
		bjTable = new GameObject("Blackjack Table");
		bjTable.transform.parent = transform;
		bjPlayers = new GameObject("Players");
		bjPlayers.transform.parent = bjTable.transform;
		bjChips = new GameObject("Chips");
		bjChips.transform.parent = bjTable.transform;
		bjCards = new GameObject("Cards");
		bjCards.transform.parent = bjTable.transform;
		mCamera = NGUITools.FindCameraForLayer(gameObject.layer);
	}
	
	// Use this for initialization
	void Start () {
		
		Singleton<PokerEventHandler>.Instance.AddPokerEvents(transform.GetInstanceID(),  (int)ClientEvents.Blackjack);
		
		blackjackController.OnPlayerAddedToSeatAction += HandleOnPlayerAddedToSeatAction;
		blackjackController.OnHitAction += HandleOnHitAction;
		blackjackController.OnSplitAction += HandleOnSplitAction;
		blackjackController.OnDealerCardsAction += HandleOnDealerCardsAction;
		blackjackController.OnInitRoundAction += HandleOnInitRoundAction;
		blackjackController.OnDoubleAction += HandleOnDoubleAction;
		blackjackController.OnNextActionAction += HandleOnNextActionAction;
		blackjackController.OnEndRoundAction += HandleOnEndRoundAction;
		blackjackController.OnAskBetAction += HandleOnAskBetAction;
		blackjackController.OnMaintenance += HandleMaintenance;
		blackjackController.OnProcessAppearanceChanged += HandleProcessAppearanceChanged;
		// The backdrop asset name is uid plus "_backdrop", so uid must be set before Start runs.
		mBackdrop = (Transform) Instantiate(AssetBundleController.GetAsset<Transform>(uid+"_backdrop", "ex_assets/SaloonBackdrops/"));
		mBackdrop.parent = transform;

		// initialize chip and card position
		Singleton<BlackjackPositionManager>.Instance.Init(this.transform);
		
		//GUI
		mGUI = (Transform) Instantiate(Resources.Load<Transform>("blackjack/gui/Blackjack UI"));
		mGUI.parent = transform;
		mGUIManager = mGUI.GetComponent<BlackjackGUIManager>();
		
		//CHARACTERS MANAGER
		charsManager = (Transform) Instantiate(Resources.Load<Transform>("blackjack/managers/Manager - BjCharacters"));
		charsManager.parent = bjPlayers.transform;
		mCharsManager = charsManager.GetComponent<BjCharactersManager>();
		
		//CHIPS MANAGER
		chipsManager = (Transform) Instantiate(Resources.Load<Transform>("blackjack/managers/Manager - BjChips"));
		chipsManager.parent = bjChips.transform;
		mChipsManager = chipsManager.GetComponent<BjChipsManager>();
		// Each manager is initialised with its own instantiated transform after it has been
		// parented under its group object.
		mChipsManager.InitChips(chipsManager);
		
		//CARDS MANAGER
		cardsManager = (Transform) Instantiate(Resources.Load<Transform>("blackjack/managers/Manager - BjCards"));
		cardsManager.parent = bjCards.transform;
		mCardsManager = cardsManager.GetComponent<BjCardsManager>();
		mCardsManager.InitCards(cardsManager);

		mCharsManager.InitCharacters(1, charsManager);

		Singleton<BlackjackEventHandler>.Instance.OnProcessBjAction += HandleOnProcessBjAction;
	}

	public void InitRooomData() {
	}

	public void Init(Location _location) {
		this.location = _location;
	}
	
	void HandleProcessAppearanceChanged (int hatId, int shirtId, int buttonId)
	{
		// Appearance changes go to the seat stored in playerSeatIndex, which stays -1 until a seat
		// restore in HandleOnPlayerAddedToSeatAction sets it.
		mCharsManager.UpdateCharacter (playerSeatIndex, hatId, shirtId, buttonId);
	}
	
	void HandleOnPlayerAddedToSeatAction (BlackjackPlayerData player)
	{
		// Rebuilds an existing seat's table state. It shows the character and switches the
		// position manager to split layout when the player has more than two hands. It then
		// redraws each still-open hand's cards, value and bet.
		mCharsManager.ShowCharacter(player.index, player.playerGender, player.playerHatId, player.playerShirtId, player.playerPinId);

			if (player.bjHands.Count > 2) { // split actions per player per round
			Singleton<BlackjackPositionManager>.Instance.SplitCards(true);
		}

		for (int i = 0; i < player.bjHands.Count; i++) {
			BlackjackHandData hand = player.bjHands[i];
			if (hand.busted || hand.amountWon > 0) { // ignore hands in which the player already lost / won
				continue;
			}
			for (int j = 0; j < hand.cards.Count; j++) {
				if (hand.id == 0) { //dealer
					// For dealer cards the third argument is false only when valueNumber is 13;
					// InitRoundAction also passes false for the dealer's second card.
					mCardsManager.CardToDealer(hand.id, hand.cards[j], (hand.cards[j].valueNumber != 13) ? true : false, true);
				} else 
					mCardsManager.CardToPlayer(hand.id, hand.cards[j], true, true); 
			}
			
			// The first hand value is shown when it is below 22, otherwise the second: values [25,
			// 15] display 15, and [18, 8] display 18. The coroutines below use the same rule.
			string res = "-1";
			if(hand.handValues[0] < 22) {
				res = hand.handValues[0].ToString();
			} else
				res = hand.handValues[1].ToString();
			
			mGUIManager.ShowCardsInfo(hand.id, res);
			// Hand id 0 is the dealer, who has no bet chips.
			if (hand.id != 0) {
				mChipsManager.PlaceBet(hand.id, (int)hand.amountBet, getBetImageId((int)hand.amountBet), true);	
			}
		}
		
		playerSeatIndex = player.index;

		// OnActionTimeout(0) here reports the restore as done without waiting for any animation.
		OnActionTimeout (0);
	}
	
	void HandleOnAskBetAction (AskBetData data)
	{
         // The offered bets come from BlackjackGamesController, not from the AskBetData.
         mGUIManager.ShowBetUI(Singleton<BlackjackGamesController>.Instance.ChosenBets);
	}
	
	void HandleOnInitRoundAction(InitRoundData data) 
	{
		
		StartCoroutine(InitRoundAction(data));
	}
	
	IEnumerator InitRoundAction(InitRoundData data) 
	{
		splitCards = false;	
		
		// Chips are placed and subtracted from the local chip count before any card is dealt.
		mCharsManager.PlayPlaceChips(0);
		mChipsManager.PlaceBet(data.playerHand.id, (int)data.playerHand.amountBet, getBetImageId((int)data.playerHand.amountBet), false);
		Singleton<UserGameInfo>.Instance.chips -= (int)data.playerHand.amountBet;
		yield return new WaitForSeconds(0.5f);
		// Cards alternate player, dealer, player, dealer. Only the dealer's second card gets false
		// as the third argument, and DealerCardsAction later reveals it with ShowDealerCard.
		mCardsManager.CardToPlayer(data.playerHand.id, data.playerHand.cards[0], true, false);
		mCardsManager.CardToDealer(data.dealerHand.id, data.dealerHand.cards[0], true, false);
		mCardsManager.CardToPlayer(data.playerHand.id, data.playerHand.cards[1], true, false);
		mCardsManager.CardToDealer(data.dealerHand.id, data.dealerHand.cards[1], false, false);
		yield return new WaitForSeconds(1f);
		string playerValue = "-1";
		if(data.playerHand.handValues[0] < 22) {
			playerValue = data.playerHand.handValues[0].ToString();
		} else
			playerValue = data.playerHand.handValues[1].ToString();
		
		mGUIManager.ShowCardsInfo(data.playerHand.id, playerValue);
		
		string dealerValue = "-1";
		if(data.dealerHand.handValues[0] < 22) {
			dealerValue = data.dealerHand.handValues[0].ToString();
		} else
			dealerValue = data.dealerHand.handValues[1].ToString();
		
		mGUIManager.ShowCardsInfo(data.dealerHand.id, dealerValue);


		OnActionTimeout (1);
	}
	
	void HandleOnNextActionAction (NextDecisionData data)
	{
		Debug.Log("<color=orange> Blackjack: HandleOnNextActionAction</color>");
		mCardsManager.HighlightCardsOff();
		mCardsManager.HighlightCards(data.handId);
		if (splitCards) {
			int splittedHandId = data.handId - 1;
			if (splittedHandId < 1 || splittedHandId > 4) {
				splittedHandId = 1; // just in case, this should not happen
			}
			// With split hands, the overlay goes on for the hand one id below the acting hand and
			// off for the acting hand itself: for handId 3, hand 2 is covered and hand 3 is
			// uncovered.
			mCardsManager.ToggleOverlay(data.handId-1, true);
			mCardsManager.ToggleOverlay(data.handId, false);
		}
		
		mGUIManager.ShowOptionsUI(data.handId, data.options, data.betValue);
	}
	

	void HandleMaintenance ()
	{
		
		// The message text is a fixed English string rather than a Localization key.
		mGUIManager.ShowMessageStatus("Attention! Servers are shutting down for maintenance,\nsaloon is closing after this round");
	}

	void HandleOnHitAction (PlayerActionHitData data)
	{

		StartCoroutine(HitAction(data));
	}
	
	IEnumerator HitAction(PlayerActionHitData data) 
	{
		
		// Only the newest card, the last in newHand.cards, is dealt; earlier cards of the hand are
		// not redrawn.
		mCardsManager.CardToPlayer(data.newHand.id, 
		                           data.newHand.cards[data.newHand.cards.Count-1], 
		                           true, 
		                           false);
		
		yield return new WaitForSeconds(0.5f);
		string playerValue = "-1";
		if(data.newHand.handValues[0] < 22) {//avoid SOFT 17
			playerValue = data.newHand.handValues[0].ToString();
		} else
			playerValue = data.newHand.handValues[1].ToString();
		
		mGUIManager.ShowCardsInfo(data.newHand.id, playerValue);
		
		yield return new WaitForSeconds(0.5f);
		// A busted hand is resolved right away: status, lost chips, then after 1.5 seconds its
		// cards, value and status are cleared. EndRoundAction's loss branch excludes busted hands,
		// so this loss is shown only here.
		if(data.newHand.busted) {
			mGUIManager.ShowCardsStatus(data.newHand.id, Localization.Get("blackjack_statusbust"));
			mChipsManager.LostChips(data.newHand.id);
			yield return new WaitForSeconds(1.5f);
			mCardsManager.ReturnHand(data.newHand.id);
			mGUIManager.HideCardsInfo(data.newHand.id);
			mGUIManager.HideCardsStatus(data.newHand.id);
		} 
		
		mCardsManager.HighlightCardsOff();
		// With split hands the finished hand is covered by its overlay again.
		if (splitCards) {
			mCardsManager.ToggleOverlay(data.newHand.id, true);
		}
		OnActionTimeout (1);
	}
	
	void HandleOnDealerCardsAction (DealerCardsData data)
	{

		StartCoroutine(DealerCardsAction(data));
	}
	
	IEnumerator DealerCardsAction(DealerCardsData data) 
	{
		// Index 0 is skipped and index 1 is revealed with ShowDealerCard. Each later index is
		// dealt as a new card. Every step is followed by a one-second wait.
		for (int i = 0; i < data.newHand.cards.Count; i++) {
			
			if (i == 0) {
				continue; // dealer already has the first card shown
			}
			else if (i == 1) {
				mCharsManager.PlayDealerOpenCard();
				mCardsManager.ShowDealerCard(data.newHand.cards[1]);
				yield return new WaitForSeconds(1f);
			} else {
				mCardsManager.CardToDealer(data.newHand.id, data.newHand.cards[i], true, false);
				yield return new WaitForSeconds(1f);
			}
			string res = "-1";
			// Uses the running totals for card i when handValuesPerIndex has that index, so the
			// label counts up card by card; otherwise it falls back to the final handValues, with
			// the same under-22 choice in both.
			List<int> handValuePerCardIndex = (data.newHand.handValuesPerIndex.Count > 0 && i < data.newHand.handValuesPerIndex.Count) ? data.newHand.handValuesPerIndex[i] : null;
			if (handValuePerCardIndex != null) {
				if(handValuePerCardIndex[0] < 22) {//avoid SOFT 17
					res = handValuePerCardIndex[0].ToString();
				} else
					res = handValuePerCardIndex[1].ToString();
			} else if(data.newHand.handValues[0] < 22) {//avoid SOFT 17
				res = data.newHand.handValues[0].ToString();
			} else
				res = data.newHand.handValues[1].ToString();

			mGUIManager.ShowCardsInfo(data.newHand.id, res);
		} 
		yield return new WaitForSeconds(0.75f);
		mCardsManager.HighlightCardsOff();
		OnActionTimeout (1);
	}
	
	void HandleOnDoubleAction(PlayerActionDoubleData data) 
	{
		StartCoroutine(DoubleAction(data));
	}
	
	IEnumerator DoubleAction(PlayerActionDoubleData data) 
	{
		mCharsManager.PlayPlaceChips(0);
		// newHand.amountBet is already the doubled stake, so only half is placed and deducted: for
		// 200 it adds 100 in chips, while the chip image is chosen from the full 200. The cast
		// happens before division, so 201 becomes 100.
		mChipsManager.PlaceBet(data.newHand.id, (int)data.newHand.amountBet/2, getBetImageId((int)data.newHand.amountBet), false);
		Singleton<UserGameInfo>.Instance.chips -= (int)data.newHand.amountBet/2;
		yield return new WaitForSeconds(0.5f);
		mCardsManager.CardToPlayer(data.newHand.id, 
		                           data.newHand.cards[data.newHand.cards.Count-1], 
		                           true, 
		                           false);
		yield return new WaitForSeconds(0.5f);
		string playerValue = "-1";
		if(data.newHand.handValues[0] < 22) {//avoid SOFT 17
			playerValue = data.newHand.handValues[0].ToString();
		} else
			playerValue = data.newHand.handValues[1].ToString();
		
		mGUIManager.ShowCardsInfo(data.newHand.id, playerValue);
		yield return new WaitForSeconds(0.5f);
		// Same bust handling as HitAction.
		if(data.newHand.busted) {
			mGUIManager.ShowCardsStatus(data.newHand.id, Localization.Get("blackjack_statusbust"));
			mChipsManager.LostChips(data.newHand.id);
			yield return new WaitForSeconds(1.5f);
			mCardsManager.ReturnHand(data.newHand.id);
			mGUIManager.HideCardsInfo(data.newHand.id);
			mGUIManager.HideCardsStatus(data.newHand.id);
		} 
		
		mCardsManager.HighlightCardsOff();
		if (splitCards) {
			mCardsManager.ToggleOverlay(data.newHand.id, true);
		}
		OnActionTimeout (1);
	}
	
	void HandleOnSplitAction (PlayerActionSplitData data)
	{
		// The position manager is switched to split layout before the coroutine starts moving
		// cards.
		Singleton<BlackjackPositionManager>.Instance.SplitCards(true);
		StartCoroutine(SplitAction(data));
	}
	
	IEnumerator SplitAction(PlayerActionSplitData data)
	{
		splitCards = true;	
		
		// Each hand's first card is moved into slot 0 or 1, both calls passing hand1.id first;
		// then hand1's chips are split and its value label hidden.
		mCardsManager.DoSplit(data.hand1.id, data.hand1.cards[0], 0, data.hand1.id);
		mCardsManager.DoSplit(data.hand1.id, data.hand2.cards[0], 1, data.hand2.id);
		mChipsManager.DoSplit(data.hand1.id);
		mGUIManager.HideCardsInfo(data.hand1.id);
		yield return new WaitForSeconds(0.5f);
		mCharsManager.PlayPlaceChips(0);
		// Only hand2's stake is newly placed and deducted from local chips; hand1 keeps the
		// original bet.
		mChipsManager.PlaceBet(data.hand2.id, (int)data.hand2.amountBet, getBetImageId((int)data.hand2.amountBet), false);
		Singleton<UserGameInfo>.Instance.chips -= (int)data.hand2.amountBet;
		yield return new WaitForSeconds(0.5f);
		mCardsManager.CardToPlayer(data.hand1.id, data.hand1.cards[1], true, false);
		mCardsManager.CardToPlayer(data.hand2.id, data.hand2.cards[1], true, false);
		yield return new WaitForSeconds(1f);
		string playerValue = "-1";
		if(data.hand1.handValues[0] < 22) {
			playerValue = data.hand1.handValues[0].ToString();
		} else
			playerValue = data.hand1.handValues[1].ToString();
		
		mGUIManager.ShowCardsInfo(data.hand1.id, playerValue);
		
		playerValue = "-1";
		if(data.hand2.handValues[0] < 22) {
			playerValue = data.hand2.handValues[0].ToString();
		} else
			playerValue = data.hand2.handValues[1].ToString();
		
		mGUIManager.ShowCardsInfo(data.hand2.id, playerValue);
		
		mCardsManager.HighlightCardsOff();
		// splitCards was set at the start of this coroutine, so both hands end covered.
		if (splitCards) {
			mCardsManager.ToggleOverlay(data.hand1.id, true);
			mCardsManager.ToggleOverlay(data.hand2.id, true);
		}
		OnActionTimeout (1);
	}

	void HandleOnEndRoundAction (EndRoundData data)
	{
		// hide split placeholders if needed
		Singleton<BlackjackPositionManager>.Instance.SplitCards(false);

		StartCoroutine(EndRoundAction(data));
		
	}
	
	IEnumerator EndRoundAction(EndRoundData data) {

		// Counts every hand in the result, including busted ones, toward hands played.
		Singleton<AchievementsController>.Instance.IncrementGPEvent("YOUR_ACHIEVEMENT_ID_HANDS_PLAYED", data.hands.Count);
		
		for (int i = 0; i < data.hands.Count; i++) {
			if(!data.hands[i].busted && data.hands[i].amountWon == 0) { // loosing hand 
				mGUIManager.ShowCardsStatus(data.hands[i].id, Localization.Get("blackjack_statusdealerwins"));
				mChipsManager.LostChips(data.hands[i].id);
				mCardsManager.ToggleOverlay(data.hands[i].id, false);
				yield return new WaitForSeconds(1.5f);
				mCardsManager.ReturnHand(data.hands[i].id);
				mGUIManager.HideCardsInfo(data.hands[i].id);
				mGUIManager.HideCardsStatus(data.hands[i].id);
				Singleton<AnalyticsHandler>.Instance.DeltaBlackjackHandResult(location.type.ToString(), location.name, location.uid, location.blackjackTemplate.worldTemplateId.ToString(), "DEALER_WON");
			}
			
			if(data.hands[i].amountWon > 0) { // winning hand (might be a blackjack or a push)
				// A hand whose amountWon equals amountBet is a push: a 100 stake returning 100
				// shows push, while 150 or 200 shows a win and counts a won hand.
				if(data.hands[i].amountWon == data.hands[i].amountBet) {
					mGUIManager.ShowCardsStatus(data.hands[i].id, Localization.Get("blackjack_statuspush"));
					Singleton<AnalyticsHandler>.Instance.DeltaBlackjackHandResult(location.type.ToString(), location.name, location.uid, location.blackjackTemplate.worldTemplateId.ToString(), "PUSH");
				} else {

					Singleton<AchievementsController>.Instance.IncrementGPEvent("YOUR_ACHIEVEMENT_ID_HANDS_WON", 1);
					if (data.hands[i].blackjack) // BLACKJACK!!!!!
						Singleton<AchievementsController>.Instance.IncrementGPEvent("YOUR_ACHIEVEMENT_ID_BLACKJACKS", 1);

					mGUIManager.ShowCardsStatus(data.hands[i].id, Localization.Get("blackjack_statuswin"));
					Singleton<SoundEngine>.Instance.PlayAudioFromResource("winner", 1f, 0);
					mCharsManager.PlayHatWinAnimation(convertedSeatIndex);
					Singleton<AnalyticsHandler>.Instance.DeltaBlackjackHandResult(location.type.ToString(), location.name, location.uid, location.blackjackTemplate.worldTemplateId.ToString(), "PLAYER_WON");
				}

				mGUIManager.UpdateBetLabel(data.hands[i].id, (int) data.hands[i].amountWon);
				mChipsManager.WonChips(data.hands[i].id);
				// The reward effect starts at the character's position, converted to viewport
				// coordinates by the table camera found in Awake.
				Vector3 userScreenPos = mCamera.WorldToViewportPoint(Singleton<BlackjackPositionManager>.Instance.GetCharacterPosition());
				// updateLock is raised just around the AddGolChipsXp call that credits amountWon
				// and xpWon, and lowered right after.
				this.blackjackController.updateLock = true;
				Singleton<UserGameInfo>.Instance.AddGolChipsXp(0, (int)data.hands[i].amountWon, data.hands[i].xpWon, null, userScreenPos);
				this.blackjackController.updateLock = false;
				mCardsManager.ToggleOverlay(data.hands[i].id, false);

				yield return new WaitForSeconds(1.5f);
				mCardsManager.ReturnHand(data.hands[i].id);
				mGUIManager.HideCardsInfo(data.hands[i].id);
				mGUIManager.HideCardsStatus(data.hands[i].id);
			}
			// Every hand, including busted ones and pushes, is followed by a one-second pause.
			yield return new WaitForSeconds(1f);
		}
		
		
		// After all player hands, the dealer's cards and the value label for id 0 are cleared.
		mCharsManager.PlayDealerBjGrab();
		mCardsManager.ReturnDealerHand();
		mGUIManager.HideCardsInfo(0);
		yield return new WaitForSeconds(0.5f);

		OnActionTimeout (1);
	}
	
	/// <summary>
	/// Returns the tableChipsImage of the last bet in list order whose value is at most _amount, or
	/// "0" if none matches. With values 10, 50, 100 and an amount of 60, the 50 entry's image is
	/// returned.
	/// </summary>
	private string getBetImageId(int _amount) {
		string id = "0";
		for (int i = 0; i < location.blackjackTemplate.bets.Count; i++) {
			if(_amount >= location.blackjackTemplate.bets[i].value) {
				id = location.blackjackTemplate.bets[i].tableChipsImage;
			}
		}
		
		return id;
	}

	/// <summary>
	/// Runs for actions raised on BlackjackEventHandler and passes them to the controller before
	/// reporting completion.
	/// </summary>
	private void HandleOnProcessBjAction(string _action, int _handId, double _betAmount) {
		blackjackController.HandleOnProcessBjAction(_action, _handId, _betAmount);
		OnActionTimeout(0); // so that server knows we have completed an action within the time slot
    }

	void OnDestroy() {
		RemoveEventListeners();
	}

	void OnConnectionLost(string reason) {
		// Also removes listeners when the connection is lost, so later controller events no longer
		// reach this view.
		RemoveEventListeners();
	}

	void RemoveEventListeners() {
		blackjackController.OnPlayerAddedToSeatAction -= HandleOnPlayerAddedToSeatAction;
		blackjackController.OnHitAction -= HandleOnHitAction;
		blackjackController.OnSplitAction -= HandleOnSplitAction;
		blackjackController.OnDealerCardsAction -= HandleOnDealerCardsAction;
		blackjackController.OnInitRoundAction -= HandleOnInitRoundAction;
		blackjackController.OnDoubleAction -= HandleOnDoubleAction;
		blackjackController.OnNextActionAction -= HandleOnNextActionAction;
		blackjackController.OnEndRoundAction -= HandleOnEndRoundAction;
		blackjackController.OnAskBetAction -= HandleOnAskBetAction;
		blackjackController.OnMaintenance -= HandleMaintenance;
		blackjackController.OnProcessAppearanceChanged -= HandleProcessAppearanceChanged;

		// The BlackjackEventHandler listener is removed only if that singleton still has an
		// instance, so teardown does not go through Instance when none exists.
		if(Singleton<BlackjackEventHandler>.HasInstance()) {
			Singleton<BlackjackEventHandler>.Instance.OnProcessBjAction -= HandleOnProcessBjAction;
		}
		
	}
}
