/*
 * Deals and collects the cards of one poker table from a pool of card objects. The root object's
 * instance ID keys the table's positions, events and tween IDs. Dealing (CardToPlayer,
 * CardsOnTable) takes a pooled card, snaps it to its seat and tweens it in from the dealer; when
 * the last in-flight card lands, DealerDealDone is raised. Collecting (PlayerToDealer, CleanTable)
 * tweens cards back to the dealer and releases them to the pool. Each animated step also has an
 * instant path, which runs the same completion logic synchronously with the parameter layout the
 * tween callbacks receive.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using com.norvira.utility;
using Holoville.HOTween;

public class CardsManager:MonoBehaviour {

	private Transform mCard;

	private Transform parent;
    private float time;

    /// <summary>
    /// This pool holds every card object ever created; isUsed marks the ones currently dealt.
    /// </summary>
    private List<Cards> mCardsList = new List<Cards>();
	/// <summary>
	/// Cards dealt to seats, in deal order. disableCard removes entries, and makeCardAnonymous sets
	/// playerIndex to -1 while a card is still animating.
	/// </summary>
	private List<Cards> mPlayerCardsList = new List<Cards>();
	private List<Cards> mTableCardsList = new List<Cards>();
	/// <summary>
	/// Cards whose deal animation hasn't finished. throwDone removes them and raises DealerDealDone
	/// when the list becomes empty.
	/// </summary>
	private List<Cards> mCardThrowQueue = new List<Cards>();
	private float queueTime = 0.2f;

	private int completeCounter;
    private int totalCardsInGame = 26;

    private List<Cards> players;

	void Update() {
	}

	/// <summary>
	/// Builds totalCardsInGame inactive cards with suit and value -1 and no player. This must run
	/// before any deal, because GetCard creates extra cards from mCard.
	/// </summary>
	public void InitCards(Transform _parent = null) {
		mCard = Resources.Load<Transform> ("pokerroom/objects/Card");
		parent = _parent;
		for (int i = 0; i < totalCardsInGame; i++) {
            Cards card = new Cards ();
			card.cardId = i;
			card.card = Instantiate (mCard) as Transform;
			card.playerIndex = -1;
			card.isUsed = false;
			card.isOpen = false;
			card.component = card.card.GetComponent<CardComponent> ();
			card.component.cardId = i;
			card.component.suit = -1;
			card.component.value = -1;
			card.card.gameObject.SetActive (false);
			if (parent != null) {
				card.card.parent = parent;
			}
			card.card.localPosition = Vector3.zero;
			mCardsList.Add (card);
		}
	}

	public void DataOutOfSync() {
        
	}

	public void CardsOnTable(List<PokerCard> _pokerCards, bool _instant = false, float animationDelay = 0.1f) {

		// A full board is treated as the client being out of step with the game data: the error is
		// logged and reported, and nothing is dealt.
		if (mTableCardsList.Count == 5) {
			Debug.LogError ("There are already 5 cards on the table.");
			AnalyticsHandler.Instance.DeltaApplicationEvent ("CardsOnTable - CardsManager: There are already 5 cards on the table.", "pokerError");
			DataOutOfSync ();
			return;
		}

		for (int i = 0; i < _pokerCards.Count; i++) {
			Cards card = GetCard ();
			card.isUsed = true;
			card.isOpen = true;
			card.component.isTable = true;
			card.component.suit = _pokerCards [i].suitNumber;
			card.component.value = _pokerCards [i].valueNumber;

			card.originPos = PokerPositionManager.Instance.GetPokerPosition (transform.root.GetInstanceID ()).GetDealerPosition ();
			card.originRot = PokerPositionManager.Instance.GetPokerPosition (transform.root.GetInstanceID ()).GetDealerRotation ();

			// Table slots start at 1. On an empty table a flop of three cards gets slots 1, 2 and
			// 3, and a later single card gets slot 4, because the count grows as each card is
			// added below.
			card.targetPos = PokerPositionManager.Instance.GetPokerPosition (transform.root.GetInstanceID ()).GetCardTablePosition (mTableCardsList.Count + 1);
			card.targetRot = PokerPositionManager.Instance.GetPokerPosition (transform.root.GetInstanceID ()).GetCardTableRotation (mTableCardsList.Count + 1);

			// Animate.
			mCardThrowQueue.Add (card);
			throwCard (card, _instant, 0.3f, i * 0.2f);

			mTableCardsList.Add (card);
		}
	}

	public void CardToPlayer(int _playerIndex, PokerCard _pokerCard, bool _openCard, bool _instant = false, bool _isMe = false, float _animationTime = 0.1f, float _animationDelay = 0.1f) {
		
		Cards card = GetCard ();
		card.playerIndex = _playerIndex;
		card.isUsed = true;
		card.isOpen = _openCard;
		card.component.suit = _pokerCard.suitNumber;
		card.component.value = _pokerCard.valueNumber;
		card.component.isMe = _isMe;
			
		// Set handId.
		card.component.handId = GetEmptyCardSlot(_playerIndex);

		// Steps of two leave room for the highlight and shadow orders set around each card. For
		// example, the third dealt card gets order 4.
		card.component.SetLayerDepth (mPlayerCardsList.Count * 2);

		card.originPos = PokerPositionManager.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetDealerPosition();
		card.originRot = PokerPositionManager.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetDealerRotation();

		card.targetPos = PokerPositionManager.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetCardPosition(_playerIndex, card.component.handId);
		card.targetRot = PokerPositionManager.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetCardRotation(_playerIndex, card.component.handId);

		mCardThrowQueue.Add (card);
		throwCard (card, _instant, _animationTime, _animationDelay);
		mPlayerCardsList.Add (card);
	}

	/// <summary>
	/// Pairs the given cards with the player's held cards in deal order. Extra entries in _cards
	/// are ignored.
	/// </summary>
	public void ShowCards(int _playerIndex, List<PokerCard> _cards) {
		List<Cards> newCards = GetCardsInPlay (_playerIndex);
		for (int i = 0; i < _cards.Count; i++) {
			if(i < newCards.Count) {
				newCards [i].component.suit = _cards [i].suitNumber;
				newCards [i].component.value = _cards [i].valueNumber;
				newCards [i].component.ShowCard ();
			}
		}
	}

	public void ShowCurrentCards(int _playerIndex) {
		List<Cards> newCards = GetCardsInPlay (_playerIndex);
		for (int i = 0; i < newCards.Count; i++) {
			newCards [i].component.ShowCard ();
		}
	}

	public void HideCards(int _playerIndex) {
		List<Cards> newCards = GetCardsInPlay (_playerIndex);
		for (int i = 0; i < newCards.Count; i++) {
			newCards [i].component.HideCard ();
		}
	}

	/// <summary>
	/// Highlights every pooled card whose suit and value appear in any of the lists.
	/// </summary>
	public void HighlightCards(List<List<PokerCard>> _cards) {
		for (int i = 0; i < mCardsList.Count; i++) {
			for (int j = 0; j < _cards.Count; j++) {
				for (int k = 0; k < _cards [j].Count; k++) {
					if (mCardsList [i].component.suit == _cards [j] [k].suitNumber && mCardsList [i].component.value == _cards [j] [k].valueNumber) {
						mCardsList [i].component.HighlightCard (true);
					}
				}
			}
		}
	}

	public void HighlightCardsOff() {
		for (int i = 0; i < mCardsList.Count; i++) {
			mCardsList [i].component.HighlightCard (false);
		}
	}

	public void PlayerToDealer(int _playerIndex, bool _instant, bool _youFolded = false) {
		// Works on a copy because the instant path reaches disableCard, which removes entries from
		// mPlayerCardsList during this loop.
		List<Cards> newCards = new List<Cards> (mPlayerCardsList);
		for (int i = 0; i < newCards.Count; i++) {
			if (newCards [i].playerIndex == _playerIndex) {
				newCards [i].originPos = newCards [i].card.position;
				newCards [i].originRot = newCards [i].card.rotation;

				newCards [i].targetPos = PokerPositionManager.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetDealerPosition();
				newCards [i].targetRot = PokerPositionManager.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetDealerRotation();
				newCards [i].component.HideCard();

				returnCard (newCards [i], _instant, _youFolded);
			}
		}
		newCards.Clear ();
	}

	public void CleanTable(bool _instant = false) {

		// Copy List.
		players = new List<Cards>(mPlayerCardsList);
      
		for (int i = players.Count - 1; i >= 0; i--) {
			PlayerToDealer (players[i].playerIndex, _instant);
		}
		stackTableCards (_instant);
        
		players.Clear ();
	}

	private void returnCard(Cards _card, bool _instant = false, bool _youFolded = false) {
		_card.isUsed = true;
		_card.card.gameObject.SetActive (true);
		// The card is snapped to its destination, and HOTween.From animates it from originPos to
		// there. makeCardAnonymous detaches it from its player right away, so slot counts and
		// lookups ignore it while it moves.
		_card.card.position = _card.targetPos;
		_card.card.rotation = _card.targetRot;
		makeCardAnonymous (_card);
		if (!_instant) { 
			HOTween.From (_card.card, 0.25f, new TweenParms ().IntId (transform.root.GetInstanceID ()).Prop ("position", _card.originPos).Ease (EaseType.Linear).OnComplete (returnDone, _card, _youFolded));
		} else {
			object[] parms = new object[2];
			parms[0] = _card;
			parms[1] = _youFolded;
			returnDone (parms);
		}
	}

	/// <summary>
	/// Tween callback for returnCard; parms is [card, youFolded] as passed to OnComplete.
	/// </summary>
	private void returnDone(TweenEvent _event) {
		
		Cards newCard = (Cards)((object[])_event.parms) [0];
		bool youFolded = (bool)((object[])_event.parms) [1];

		// When youFolded is set the card isn't released. It goes back to its seat and is shown at
		// half opacity, still used and still in mPlayerCardsList, with no player index.
		if(youFolded) {
			newCard.card.position = newCard.originPos;
			newCard.card.rotation = newCard.originRot;
			newCard.component.ShowCard(true);
		} else {
			disableCard(newCard);
		}
	}

	private void returnDone(object[] _object) {

		Cards newCard = (Cards)_object [0];
		bool youFolded = (bool)_object [1];

		if(youFolded) {
			newCard.card.position = newCard.originPos;
			newCard.card.rotation = newCard.originRot;
			newCard.component.ShowCard(true);
		} else {
			disableCard(newCard);
		}
	}

	/// <summary>
	/// The card is placed at its seat first. The tween then runs from the dealer position and a
	/// scale of 0.2 up to its current position and scale, after _animationDelay, and the deal sound
	/// is delayed by the same amount.
	/// </summary>
	private void throwCard(Cards _card, bool _instant = false, float _animationTime = 0.35f, float _animationDelay = 0.1f) {
		_card.isUsed = true;
		_card.card.gameObject.SetActive (true);
		_card.card.position = _card.targetPos;
		_card.card.rotation = _card.targetRot;
		if (!_instant) {
			if(Singleton<PokerGamesController>.Instance.GetActiveViewInstanceId() == transform.root.GetInstanceID ()) {
				Singleton<SoundEngine>.Instance.PlayAudioFromResource ("deal_card", 1, _animationDelay);
			}
			// OnStart reports the seat position captured here through DealerDealCard. OnComplete
			// passes [isOpen, card], which is the reverse of the returnDone order.
			HOTween.From (_card.card, _animationTime, new TweenParms ().IntId (transform.root.GetInstanceID ()).Prop ("position", _card.originPos).Prop("localScale", new Vector3(0.2f, 0.2f, 0.2f)).Ease (EaseType.Linear).Delay (_animationDelay).OnComplete (throwDone, _card.isOpen, _card).OnStart(thowStarted, _card.card.position));
		} else {

			object[] parms = new object[2];
			parms[0] = _card.isOpen;
			parms[1] = _card;
			throwDone (parms);
		}
    }

    /// <summary>
    /// Tween callback: shows or hides the landed card according to isOpen, and raises
    /// DealerDealDone once no dealt card is still in flight.
    /// </summary>
    private void throwDone(TweenEvent _event)
    {
        Cards newCard = (Cards)((object[])_event.parms) [1];
		mCardThrowQueue.Remove (newCard);
		if ((bool)((object[])_event.parms) [0]) { 
			newCard.component.ShowCard (false);
		} else {
			newCard.component.HideCard (false);
		}
		if (mCardThrowQueue.Count == 0) {
			PokerEventHandler.Instance.GetPokerEvents (transform.root.GetInstanceID ()).DealerDealDone ();
		}
    }

	private void thowStarted(TweenEvent _event) {
		PokerEventHandler.Instance.GetPokerEvents (transform.root.GetInstanceID ()).DealerDealCard((Vector3)((object[])_event.parms)[0]);
	}

	/// <summary>
	/// Instant counterpart of the throwDone callback, with the same [isOpen, card] layout.
	/// </summary>
	private void throwDone(object[] _object = null) {

		Cards newCard = (Cards)_object [1];
		mCardThrowQueue.Remove (newCard);
		if ((bool)_object [0]) { 
			newCard.component.ShowCard (false);
		} else {
			newCard.component.HideCard (false);
		}
		if (mCardThrowQueue.Count == 0) {
			PokerEventHandler.Instance.GetPokerEvents (transform.root.GetInstanceID ()).DealerDealDone ();
		}
	}

	/// <summary>
	/// Slides every table card onto the first table card's position. With five cards, stackDone
	/// runs five times, and only the fifth call turns them face down and sends them to the dealer.
	/// On the instant path stackDone runs inside this loop, so the last iteration triggers the
	/// return.
	/// </summary>
	private void stackTableCards(bool _instant = false) {
		completeCounter = 0;
		if (mTableCardsList.Count > 0) {
			for (int i = 0; i < mTableCardsList.Count; i++) {
				mTableCardsList [i].originPos = mTableCardsList [i].card.position;
				mTableCardsList [i].originRot = mTableCardsList [i].card.rotation;
				mTableCardsList [i].targetPos = mTableCardsList [0].card.position;
				mTableCardsList [i].targetRot = mTableCardsList [0].card.rotation;
				mTableCardsList [i].card.position = mTableCardsList [i].targetPos;
				mTableCardsList [i].card.rotation = mTableCardsList [i].targetRot;
				if(!_instant) {
					HOTween.From (mTableCardsList [i].card, 0.25f, new TweenParms ().IntId (transform.root.GetInstanceID ()).Prop ("position", mTableCardsList [i].originPos).Ease (EaseType.Linear).OnComplete(stackDone, _instant));
				} else {
					stackDone(_instant);
				}
			}
		}
	}

	private void stackDone(TweenEvent _event) {
		bool instant = (bool)((object[])_event.parms)[0];
		completeCounter += 1;
		if (completeCounter == mTableCardsList.Count) {
			for (int i = 0; i < completeCounter; i++) {
				mTableCardsList [i].component.HideCard (false);
			}
			stackReturnToDealer (instant);
		}
	}

	private void stackDone(bool _instant) {

		bool instant = _instant;
		completeCounter += 1;
        if (completeCounter == mTableCardsList.Count)
        {
			for (int i = 0; i < completeCounter; i++) {
				mTableCardsList [i].component.HideCard (false);
			}
			stackReturnToDealer (instant);
		}
	}

	/// <summary>
	/// Each card is released to the pool as soon as its return tween is set up, and the list is
	/// then cleared. This lets the table be dealt again without waiting for the animation.
	/// </summary>
	private void stackReturnToDealer(bool _instant = false) {
		for (int i = 0; i < mTableCardsList.Count; i++) {
			mTableCardsList [i].originPos = mTableCardsList [i].card.position;
			mTableCardsList [i].originRot = mTableCardsList [i].card.rotation;
			mTableCardsList [i].targetPos = PokerPositionManager.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetDealerPosition();
			mTableCardsList [i].targetRot = PokerPositionManager.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetDealerRotation();
			mTableCardsList [i].card.position = mTableCardsList [i].targetPos;
			mTableCardsList [i].card.rotation = mTableCardsList [i].targetRot;
			if(!_instant) {
				HOTween.From (mTableCardsList [i].card, 0.25f, new TweenParms ().IntId (transform.root.GetInstanceID ()).Prop ("position", mTableCardsList [i].originPos).Ease (EaseType.Linear));
			}
			disableCard (mTableCardsList [i]);
		}
		mTableCardsList.Clear ();
	}

	/// <summary>
	/// Returns the first unused pooled card after resetting its flags. If all cards are in use, a
	/// new one is created and added, so the pool grows and never shrinks. The caller marks the card
	/// used.
	/// </summary>
	private Cards GetCard() {

		for (int i = 0; i < mCardsList.Count; i++) {
			if (!mCardsList [i].isUsed) {
				mCardsList [i].component.ResetCard ();
				return mCardsList [i];
			}
		}
		
		// if all cards are currently being used, make an extra card available.
		Cards card = new Cards ();
		card.card = Instantiate (mCard) as Transform;
		card.cardId = mCardsList.Count;
		if (parent != null) {
			card.card.parent = parent;
		}
		card.card.localPosition = Vector3.zero;
		card.isUsed = false;
		card.component = card.card.GetComponent<CardComponent> ();
		card.component.cardId = mCardsList.Count;
		card.component.suit = -1;
		card.component.value = -1;
		card.card.gameObject.SetActive (false);
		mCardsList.Add (card);

		return card;
	}

	private List<Cards> GetCardsInPlay(int _playerIndex) {
		List<Cards> newCard = new List<Cards> ();
		for (int i = 0; i < mPlayerCardsList.Count; i++) {
			if (mPlayerCardsList [i].playerIndex == _playerIndex) {
				newCard.Add (mPlayerCardsList [i]);
			}
		}
        if(newCard.Count < 1)
        {
			AnalyticsHandler.Instance.DeltaApplicationEvent ("GetCardsInPlay - CardsManager: Player with index " + _playerIndex + " does not exist or does not have any cards.", "pokerError");
			Debug.LogError ("Player with index " + _playerIndex + " does not exist or does not have any cards.");
        }
		return newCard;
	}

	private int GetEmptyCardSlot(int _playerIndex) {
		int index = 0;
		for (int i = 0; i < mPlayerCardsList.Count; i++) {
			if (mPlayerCardsList [i].playerIndex == _playerIndex) {
				index += 1;
			}
		}
		return index;
	}
		
	private void makeCardAnonymous(Cards _card) {
		for (int i = 0; i < mPlayerCardsList.Count; i++) {
			if (mPlayerCardsList [i].cardId == _card.cardId) {
				mPlayerCardsList [i].playerIndex = -1;
				break;
			}
		}
	}

	/// <summary>
	/// Releases a card to the pool. If it is in mPlayerCardsList, it is also deactivated and
	/// dropped from that list, matched by cardId.
	/// </summary>
	private void disableCard(Cards _card) {
		_card.isUsed = false;
		_card.isOpen = false;
		_card.component.HideCard (false);

		for (int i = 0; i < mPlayerCardsList.Count; i++) {
			if (mPlayerCardsList [i].cardId == _card.cardId) {
				mPlayerCardsList [i].playerIndex = -1;
				mPlayerCardsList [i].card.gameObject.SetActive (false);
				mPlayerCardsList.RemoveAt (i);
				break;
			}
		}
	}
}
