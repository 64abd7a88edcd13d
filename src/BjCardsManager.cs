/*
 * Pools blackjack card objects and moves them between the dealer's deck position, player hands and
 * the dealer's row. CardToPlayer and CardToDealer take a free card from the pool and set its hand,
 * depth, face and target pose. They then either throw it at once or add it to a queue that Update
 * drains one card every queueTime seconds. Each throw snaps the card to its target and tweens it
 * in from the dealer position; when the tween ends the card turns face up or down, and
 * DealerDealDone is raised once the queue is empty. ReturnHand and ReturnDealerHand gather a
 * hand's cards, fly them back to the dealer and free them by clearing isUsed.
 */
using UnityEngine;
using System.Collections.Generic;
using com.norvira.unity.assets;
using Holoville.HOTween;
using com.norvira.utility;

public class BjCardsManager : MonoBehaviour
{
	private Transform mCard;
	private Transform parent;

	/// <summary>
	/// Every card ever created; cards are recycled through isUsed rather than destroyed, and the
	/// pool grows past its initial size when all are in use.
	/// </summary>
	private List<BjCards> mCardsList = new List<BjCards>();
	private List<BjCards> mPlayerCardsList = new List<BjCards>();
	private List<BjCards> mDealerCardsList = new List<BjCards>();
	/// <summary>
	/// Cards waiting to be thrown, in deal order; the front card goes next.
	/// </summary>
	private List<BjCards> mCardThrowQueue = new List<BjCards>();
	/// <summary>
	/// Seconds since the last throw, counted only while the queue holds cards.
	/// </summary>
	private float time= 0.0f;
	private float queueTime = 0.2f;	// queue time between cards


	private int totalCardsInGame = 26;

	void Update()
	{
		// With an empty queue the timer does not advance, so it stays at zero after the last throw
		// and the first card of the next batch waits a full interval; later cards follow roughly
		// 0.2 s apart.
		if (mCardThrowQueue.Count < 1) { return; }

		if (time >= queueTime)
		{
			queueStep ();
			time = 0.0f;
		}
		else {
			time += Time.deltaTime;
		}
	}

	/// <summary>
	/// Must run before any deal: it loads the card prefab that GetCard also clones when the pool
	/// runs dry, and creates 26 hidden, unassigned cards with cardId 0 to 25.
	/// </summary>
	public void InitCards(Transform _parent = null)
	{
		mCard = Resources.Load<Transform>("pokerroom/objects/Card");
		parent = _parent;

		for (int i = 0; i < totalCardsInGame; i++)
		{
			BjCards _card = new BjCards ();
			_card.card = (Transform)GameObject.Instantiate (mCard);
			_card.playerIndex = -1;
			_card.handId = -1;
			_card.isUsed = false;
			_card.isOpen = false;
			_card.component = _card.card.GetComponent<CardComponent>();
			_card.component.handId = -1;
			_card.component.cardId = i;
			_card.component.suit = -1;
			_card.component.value = -1;
			_card.card.gameObject.SetActive(false);

			if (parent != null)
			{
				_card.card.parent = parent;
			}

			mCardsList.Add (_card);
		}
	}

	/// <summary>
	/// Reveals the dealer's second card (index 1) face up with the given suit and value, so at
	/// least two dealer cards must have been dealt.
	/// </summary>
	public void ShowDealerCard(PokerCard _pokerCard)
	{
		mDealerCardsList [1].component.suit = _pokerCard.suitNumber;
		mDealerCardsList [1].component.value = _pokerCard.valueNumber;
		mDealerCardsList [1].component.ShowCard (false);
	}

	public void CardToPlayer(int _handId, PokerCard _pokerCard, bool _openCard, bool _instant = false)
	{
		BjCards _card = GetCard ();
		_card.playerIndex = 0;
		_card.handId = _handId;
		// GetHandDepth runs while the chosen card is still unused, so it counts only earlier
		// cards: with two cards already in hand 2, the new one gets depth 2.
		_card.depth = GetHandDepth (_handId);
		_card.isUsed = true;
		_card.isOpen = _openCard;
		_card.component.handId = _handId;
		_card.component.suit = _pokerCard.suitNumber;
		_card.component.value = _pokerCard.valueNumber;
		// This count includes the new card because its handId is already set, so with two earlier
		// cards it is 3 and the layer is 6.
		_card.component.SetLayerDepth(GetCardsWithHandId(_handId).Count * 2);
		_card.component.isBjCard = true;
		_card.originPos = Singleton<BlackjackPositionManager>.Instance.GetDealerPosition ();
		_card.originRot = Singleton<BlackjackPositionManager>.Instance.GetDealerRotation ();
		_card.targetPos = Singleton<BlackjackPositionManager>.Instance.GetCardPosition(_handId, _card.depth);
		_card.targetRot = Singleton<BlackjackPositionManager>.Instance.GetCardRotation ();

		// Queued cards are already marked used, so later GetCard calls in the same deal pick
		// different cards even before these are thrown.
		if (!_instant) { mCardThrowQueue.Add (_card); }
		else {
			throwCard (_card, _instant);
		}
		mPlayerCardsList.Add (_card);
	}

	/// <summary>
	/// Same steps as CardToPlayer but with dealer positions; layer depth comes from the dealer list
	/// count before this card is added, so the first dealer card gets 0 and the second 2.
	/// </summary>
	public void CardToDealer(int _handId, PokerCard _pokerCard, bool _openCard, bool _instant = false)
	{
		BjCards _card = GetCard ();
		_card.playerIndex = 1;
		_card.handId = _handId;
		_card.depth = GetHandDepth (_handId);
		_card.isUsed = true;
		_card.isOpen = _openCard;
		_card.component.handId = _handId;
		_card.component.suit = _pokerCard.suitNumber;
		_card.component.value = _pokerCard.valueNumber;
		_card.component.SetLayerDepth(mDealerCardsList.Count * 2);
		_card.component.isBjCard = true;
		_card.originPos = Singleton<BlackjackPositionManager>.Instance.GetDealerPosition ();
		_card.originRot = Singleton<BlackjackPositionManager>.Instance.GetDealerRotation ();
		_card.targetPos = Singleton<BlackjackPositionManager>.Instance.GetDealerCardPosition(_card.depth);
		_card.targetRot = Singleton<BlackjackPositionManager>.Instance.GetDealerCardRotation ();

		if (!_instant) { mCardThrowQueue.Add (_card); }
		else {
			throwCard (_card, _instant);
		}
		mDealerCardsList.Add (_card);
	}

	/// <summary>
	/// Moves the card at _depth of hand _handId to the first slot of hand _toHandIndex and tweens
	/// it there over 0.15 s; that card must exist, as GetCardWithDepth returns null otherwise.
	/// </summary>
	public void DoSplit(int _handId, PokerCard _cards, int _depth, int _toHandIndex)
	{
		BjCards _card = GetCardWithDepth (_handId, _depth);
		_card.depth = 0;
		_card.handId = _toHandIndex;
		_card.targetPos = Singleton<BlackjackPositionManager>.Instance.GetCardPosition (_card.handId, _card.depth);
		_card.component.SetLayerDepth (0);
		HOTween.To(_card.card, 0.15f,
			new TweenParms().Prop("position", _card.targetPos)
			.Ease(EaseType.Linear));
	}

	public void ReturnHand(int _handId)
	{
		removeHand (_handId);
	}

	public void ReturnDealerHand()
	{
		removeDealerHand ();
	}

	public void CleanTable()
	{
		
	}

	public void HighlightCards(int _handId)
	{
		List<BjCards> _cards = new List<BjCards> ();
		_cards = GetCardsWithHandId (_handId);
		for (int i = 0; i < _cards.Count; i++)
		{
			_cards [i].component.HighlightCard (true);
		}
	}

	/// <summary>
	/// Clears the highlight on every pooled card, used or not.
	/// </summary>
	public void HighlightCardsOff()
	{
		for (int i = 0; i < mCardsList.Count; i++)
		{
			mCardsList [i].component.HighlightCard (false);
		}
	}

	public void ToggleOverlay(int _handId, bool _on)
	{
		List<BjCards> _cards = new List<BjCards> ();
		_cards = GetCardsWithHandId (_handId);
		for (int i = 0; i < _cards.Count; i++)
		{
			_cards [i].component.ToggleOverlay (_on);
		}
	}

	/// <summary>
	/// Throws before removing, so the card is already out of the queue when its tween completes and
	/// throwDone checks the queue count.
	/// </summary>
	private void queueStep()
	{
		if (mCardThrowQueue.Count < 1) { return; }

		throwCard (mCardThrowQueue [0]);
		mCardThrowQueue.RemoveAt (0);
	}

	/// <summary>
	/// Sets the final pose first because HOTween.From tweens from the given origin to the
	/// transform's current value; rotation is snapped and only position animates. A non-instant
	/// throw also plays the deal sound and raises DealerDealCard for this table root.
	/// </summary>
	private void throwCard(BjCards _card, bool _instant = false)
	{
		_card.isUsed = true;
		_card.card.gameObject.SetActive (true);
		_card.card.position = _card.targetPos;
		_card.card.rotation = _card.targetRot;

		if (!_instant)
		{
			Singleton<SoundEngine>.Instance.PlayAudioFromResource ("deal_card");
			int _instanceId = this.transform.root.GetInstanceID ();
			Singleton<PokerEventHandler>.Instance.GetPokerEvents(_instanceId).DealerDealCard(_card.card.position);

			// throwDone reads these OnComplete parameters back by index: [0] is the face-up flag,
			// [1] the card.
			HOTween.From(_card.card, 0.15f,
				new TweenParms().Prop("position", _card.originPos)
				.Ease(EaseType.Linear)
				.OnComplete(throwDone, _card.isOpen, _card));
		}
		else {
			// The instant path calls the object[] overload directly with the same layout, so
			// throwDone runs synchronously inside CardToPlayer or CardToDealer.
			throwDone (new object[] { _card.isOpen, _card });
		}
	}

	/// <summary>
	/// Turns the card face up or face down, then raises DealerDealDone only when nothing is left
	/// queued, so a queued batch signals once, after its last card lands.
	/// </summary>
	private void throwDone(TweenEvent _event)
	{
		BjCards _card = (BjCards)_event.parms [1];
		if ((bool)_event.parms [0])
		{
			_card.component.ShowCard (false);
		}
		else {
			_card.component.HideCard (true);
		}
		if (mCardThrowQueue.Count == 0) {
			int _instanceId = this.transform.root.GetInstanceID ();
			Singleton<PokerEventHandler>.Instance.GetPokerEvents(_instanceId).DealerDealDone();
		}
	}

	/// <summary>
	/// Same as the tween callback but for instant throws; an instant throw made while other cards
	/// are queued does not raise DealerDealDone.
	/// </summary>
	void throwDone(object[] _object = null)
	{
		BjCards _card = (BjCards)_object [1];
		if ((bool)_object [0])
		{
			_card.component.ShowCard (false);
		}
		else {
			_card.component.HideCard (true);
		}
		if (mCardThrowQueue.Count == 0) {
			int _instanceId = this.transform.root.GetInstanceID ();
			Singleton<PokerEventHandler>.Instance.GetPokerEvents (_instanceId).DealerDealDone ();
		} 
	}

	/// <summary>
	/// Collapses a hand: each card jumps to world origin and tweens there from its current
	/// position, and each tween ends in combineDone with the hand id and the shared handCards list.
	/// </summary>
	private void removeHand(int _handId)
	{
		handCards = GetCardsWithHandId (_handId);
		for (int i = 0; i < handCards.Count; i++)
		{
			handCards [i].originPos = handCards [i].card.position;
			handCards [i].card.position = new Vector3 (0f, 0f, 0f);
			HOTween.From (handCards [i].card, 0.15f,
			            new TweenParms ().Prop ("position", handCards [i].originPos)
			            .Ease(EaseType.Linear)
			            .OnComplete(combineDone, _handId, handCards));
		}
	}

	/// <summary>
	/// Collapses the cards with hand id 0 onto the first one's position; the dealer list is cleared
	/// at once, before the tweens finish.
	/// </summary>
	private void removeDealerHand()
	{
		handCards = GetCardsWithHandId (0);
		for (int i = 0; i < handCards.Count; i++)
		{
			handCards [i].originPos = handCards [i].card.position;
			handCards [i].card.position = handCards [0].card.position;
			HOTween.From (handCards [i].card, 0.15f,
				new TweenParms ().Prop ("position", handCards [i].originPos)
				.Ease(EaseType.Linear)
				.OnComplete(combineDone, 0, handCards));
		}
		mDealerCardsList.Clear ();
	}

	/// <summary>
	/// Shared by removeHand, removeDealerHand, combineDone and sendToDealer; the tween callbacks
	/// receive this same list object.
	/// </summary>
	List<BjCards> handCards = new List<BjCards>();
	/// <summary>
	/// Removes the first player-list entry with this hand id, then sends the hand's cards to the
	/// dealer.
	/// </summary>
	private void combineDone(TweenEvent _data)
	{
		if (_data.parms != null)
		{
			var _handIds = (int)_data.parms [0];
			for (int i = 0; i < mPlayerCardsList.Count; i++)
			{
				if (mPlayerCardsList [i].handId == _handIds) {
					mPlayerCardsList.RemoveAt (i);
					break;
				}
			}

			handCards = (List<BjCards>)_data.parms [1];
			sendToDealer(_handIds);
		}
	}

	/// <summary>
	/// Each listed card still carrying _handId flies from where it lies to the dealer position
	/// after a 0.25 s delay and is released to the pool on completion; the list is then emptied.
	/// </summary>
	private void sendToDealer(int _handId)
	{
		for (int i = 0; i < handCards.Count; i++)
		{
			if (handCards[i].handId == _handId)
			{
				handCards [i].originPos = handCards [i].card.position;
				handCards [i].card.position = Singleton<BlackjackPositionManager>.Instance.GetDealerPosition ();
				HOTween.From (handCards [i].card, 0.15f,
					new TweenParms ().Prop ("position", handCards [i].originPos)
					.Delay(0.25f)
					.Ease(EaseType.Linear)
					.OnComplete(disableCard, handCards [i]));
			}
		}
		handCards.Clear ();
	}

	/// <summary>
	/// Returns the first free card; when none is free it clones another hidden card with the next
	/// cardId, for example 26 after the initial 26, and adds it to the pool.
	/// </summary>
	private BjCards GetCard()
	{
		for (int i = 0; i < mCardsList.Count; i++)
		{
			if (mCardsList [i].isUsed == false) {
				return mCardsList [i];
			}
		}

		BjCards _card = new BjCards ();
		_card.card = (Transform)GameObject.Instantiate (mCard);
		if (parent != null) {
			_card.card.parent = parent;
		}
		_card.isUsed = false;
		_card.component = _card.card.GetComponent<CardComponent>();
		_card.component.cardId = mCardsList.Count;
		_card.component.suit = -1;
		_card.component.value = -1;
		_card.card.gameObject.SetActive(false);

		mCardsList.Add (_card);
		return _card;
	}

	/// <summary>
	/// Counts used cards in the hand, which is the zero-based slot for the next card.
	/// </summary>
	private int GetHandDepth(int _handId)
	{
		int _depth = 0;
		for (int i = 0; i < mCardsList.Count; i++)
		{
			if (mCardsList [i].isUsed && mCardsList [i].handId == _handId) { _depth++; }
		}

		return _depth;
	}

	private BjCards GetCardWithDepth(int _handIndex, int _depth)
	{
		for (int i = 0; i < mCardsList.Count; i++)
		{
			if (mCardsList [i].isUsed && mCardsList [i].handId == _handIndex
				&& mCardsList [i].depth == _depth) {
				return mCardsList [i];
			}
		}

		Debug.LogError ("No card found with handindex " + _handIndex + " and depth " + _depth);
		return null;
	}

	/// <summary>
	/// Matches on handId alone, whether or not the card is used; released cards carry -1 and so
	/// drop out.
	/// </summary>
	private List<BjCards> GetCardsWithHandId(int _handIndex)
	{
		List<BjCards> _cards = new List<BjCards> ();

		for (int i = 0; i < mCardsList.Count; i++)
		{
			if (mCardsList [i].handId == _handIndex)
			{
				_cards.Add (mCardsList [i]);
			}
		}

		return _cards;
	}

	/// <summary>
	/// Returns the card to the pool so GetCard can hand it out again and it matches no hand id; it
	/// is left face down.
	/// </summary>
	private void disableCard(BjCards _card)
	{
		_card.isUsed = false;
		_card.isOpen = false;
		_card.handId = -1;
		_card.component.HideCard (true);
	}

	/// <summary>
	/// Tween-callback form of disableCard; parms[0] is the card that sendToDealer passed to
	/// OnComplete.
	/// </summary>
	private void disableCard(TweenEvent _event)
	{
		BjCards _card = (BjCards)_event.parms [0];
		_card.isUsed = false;
		_card.isOpen = false;
		_card.handId = -1;
		_card.component.HideCard (true);
	}


}
