/*
 * Keeps a pool of chip-stack objects and animates them as blackjack bets: placed from the player's
 * seat, moved when a hand is split, and sent to the dealer or back to the player when the hand
 * ends. InitChips fills the pool once, and the bet calls use it after that. getChips hands out
 * free stacks and grows the pool when all are busy. disableChips returns a stack to the pool.
 * mCurrentBetList holds the stacks shown on the table. A second bet on a hand is folded into that
 * hand's existing stack, and the bet label is raised to the new total.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class BjChipsManager : MonoBehaviour
{
	/// <summary>
	/// Prefab loaded in InitChips; getChips also clones it when the pool runs out, so InitChips
	/// must run before any bet is placed.
	/// </summary>
	private Transform mChips;
	private Transform mParent;

	public List<Chips> availableChips = new List<Chips>();

	/// <summary>
	/// Starting pool size only; getChips adds more stacks beyond this when every one is in use.
	/// </summary>
	private int totalChipsInGame = 16;
	/// <summary>
	/// Every stack ever created; isUsed marks those currently handed out.
	/// </summary>
	private List<BjChipStack> mChipsList = new List<BjChipStack>();

	/// <summary>
	/// Stacks shown as bets right now; disableChips removes them by chipsId.
	/// </summary>
	private List<BjChipStack> mCurrentBetList = new List<BjChipStack>();
	private List<WinningPlayer> mWinningPlayersList = new List<WinningPlayer>();

	/// <summary>
	/// Creates totalChipsInGame inactive clones with chipsId 0..15, so each id equals its index in
	/// mChipsList.
	/// </summary>
	public void InitChips(Transform _parent = null)		//to be called once when receive gamedata from server
	{
		mChips = Resources.Load<Transform>("blackjack/objects/BjChips");

		mParent = _parent;

		for (int i = 0; i < totalChipsInGame; i++)
		{
			BjChipStack chips = new BjChipStack();

			chips.chipsId = i;
			chips.isUsed = false;
			chips.chips = Instantiate(mChips);
			chips.chips.gameObject.SetActive(false);

			if (mParent != null)
			{
				chips.chips.parent = mParent;
			}

			chips.component = chips.chips.GetComponent<BjChipsComponent>();

			mChipsList.Add(chips);
		}
	}

	public void PlaceBet(int _handId, int _amount, string _imageId, bool _instant = false)
	{
        // Checked before the new stack is added to mCurrentBetList below; checked afterwards, it
        // would always find this new stack and report a second bet.
        bool alreadyPlacedBet = playerAlreadyPlacedBet(_handId);

		BjChipStack chips = getChips();
		chips.playerIndex = _handId;
		chips.isUsed = true;
		chips.amount = _amount;

		chips.originPos = Singleton<BlackjackPositionManager>.Instance.GetCharacterPosition();
		chips.originRot = Singleton<BlackjackPositionManager>.Instance.GetBetRotation();
		// The stack is put at the bet spot first; HOTween.From then plays it from originPos (the
		// seat) to here.
		chips.chips.position = Singleton<BlackjackPositionManager>.Instance.GetBetPosition(_handId);
		chips.chips.rotation = Singleton<BlackjackPositionManager>.Instance.GetBetRotation();
		chips.component.ShowChips(_amount, _imageId);

        chips.chips.gameObject.SetActive(true);
        mCurrentBetList.Add(chips);

		if (!_instant)
		{
			// The tween is tagged with the table root's instance id. When it completes, it passes
			// chips and alreadyPlacedBet as parms[0] and parms[1] to the TweenEvent overload of
			// placeDone.
			HOTween.From(chips.chips, 0.15f,
				new TweenParms()
				.IntId(transform.root.GetInstanceID())
				.Prop("position", chips.originPos)
				.Ease(EaseType.Linear)
				.OnComplete(placeDone, chips, alreadyPlacedBet)
			);
		}
		else
		{
			// The instant path builds the same two-item array, so both placeDone overloads read
			// the same slots.
			placeDone(new object[] { chips, alreadyPlacedBet });
		}
	}

    /// <summary>
    /// Moves the hand's stack to GetBetPosition(_handId) and animates it from where it was.
    /// GetBetPosition gives the split bet spots only after
    /// BlackjackPositionManager.SplitCards(true).
    /// </summary>
    public void DoSplit(int _handId)
	{
		BjChipStack chips = getChips(_handId);

		chips.originPos = chips.chips.position;

		chips.chips.position = Singleton<BlackjackPositionManager>.Instance.GetBetPosition(_handId);

		HOTween.From(chips.chips, 0.15f,
				new TweenParms()
				.Prop("position", chips.originPos)
				.Ease(EaseType.Linear)
			);
	}

	public void LostChips(int _handId)
	{
		// First used stack whose playerIndex matches this hand.
		BjChipStack chips = getChips(_handId);

        Sequence lostSequence = new Sequence();

        // Three steps: move to world origin in 0.25s, wait 0.5s, then move to the dealer in 0.25s.
        // The whole run takes 1s before returnDone frees the stack.
        lostSequence.Append(HOTween.To(chips.chips, 0.25f,
        new TweenParms()
            .Prop("position", Vector3.zero)
            .Ease(EaseType.Linear)
        ));

        lostSequence.AppendInterval(0.5f);

        lostSequence.Append(HOTween.To(chips.chips, 0.25f,
        new TweenParms()
            .Prop("position", Singleton<BlackjackPositionManager>.Instance.GetDealerPosition())
            .Ease(EaseType.Linear)
            .OnComplete(returnDone, chips)
        ));

        lostSequence.Play();
    }

	public void WonChips(int _handId)
	{
		BjChipStack chips = getChips(_handId);

		Sequence wonSequence = new Sequence();
		wonSequence.Append(HOTween.To(chips.chips, 0.25f,
        new TweenParms()
            .Prop("position", Vector3.zero)
            .Ease(EaseType.Linear)
        ));

        wonSequence.AppendInterval(0.5f);

        // Same timing as LostChips, but the last step goes to the player's seat instead of the
        // dealer.
        wonSequence.Append(HOTween.To(chips.chips, 0.25f,
        new TweenParms()
            .Prop("position", Singleton<BlackjackPositionManager>.Instance.GetCharacterPosition())
            .Ease(EaseType.Linear)
            .OnComplete(returnDone, chips)
        ));

        wonSequence.Play();
	}

	/// <summary>
	/// Hides the hand's bet label and returns the stack to the pool.
	/// </summary>
	void returnDone(TweenEvent _event)
	{
		BjChipStack chips = (BjChipStack)_event.parms[0];

        Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).HideBetLabel(chips.playerIndex);

		disableChips(chips);
	}

	/// <summary>
	/// For a repeat bet, the new stack is freed and its amount is added to the hand's first stack.
	/// For example, a 100 bet and then a 50 leave one stack showing 150, and the label is updated
	/// to 150. A first bet just shows a label with its own amount.
	/// </summary>
	private void placeDone(TweenEvent _event)
	{
		BjChipStack chips = (BjChipStack)_event.parms[0];
        bool alreadyPlacedBet = (bool)_event.parms[1];

		int playerId = chips.playerIndex;
		long amount = chips.amount;

		if (alreadyPlacedBet)
		{
			// Freed first, so mCurrentBetList keeps only the earlier stack for this hand for
			// updateChipstack to add to.
			disableChips(chips);

			long totalAmount = updateChipstack(playerId, amount);

            Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).UpdateBetLabel(playerId, totalAmount);
        }
		else
		{
            
			Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).ShowBetLabel(playerId, amount, chips.component.label);
		}
	}
	
	/// <summary>
	/// Does the same as the TweenEvent overload, for bets placed with _instant set.
	/// </summary>
	private void placeDone(object[] _object = null)
	{
		BjChipStack chips = (BjChipStack)_object[0];

		int playerId = chips.playerIndex;
		long amount = chips.amount;

        if ((bool)_object[1])
        {
			disableChips(chips);

			long totalAmount = updateChipstack(playerId, amount);

			Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).UpdateBetLabel(playerId, totalAmount);
        }
		else
		{
            
			Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).ShowBetLabel(playerId, amount, chips.component.label);
		}
	}

	private void combineDone(TweenEvent _event)
	{
        BjChipStack chips = (BjChipStack)_event.parms[0];

		bool toWinner = false;
		for (int i = 0; i < mWinningPlayersList.Count; i++)
		{
			if (mWinningPlayersList[i].index == chips.playerIndex)
			{
				//for winners we need to display their bet, therefore we will reuse chips to display their bet.
				
				chips.originPos = chips.chips.position;
				chips.originRot = chips.chips.rotation;
				chips.amount = mWinningPlayersList[i].amount;
                chips.chips.position = Singleton<PokerPositionManager>.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetBetPosition(chips.playerIndex);
                chips.chips.rotation = Singleton<PokerPositionManager>.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetBetRotation(chips.playerIndex);

				HOTween.From(chips.chips, 0.15f,
						new TweenParms()
						.Prop("position", chips.originPos)
						.Prop("rotation", chips.originRot)
						.Ease(EaseType.Linear)
						.OnComplete(showWinners)
					);

				toWinner = true;
				break;
			}
		}

		if (!toWinner)
		{
			disableChips(chips);
		}
	}

	private void showWinners()
	{
		for (int i = 0; i < mCurrentBetList.Count; i++)
		{
			mCurrentBetList[i].originPos = mCurrentBetList[i].chips.position;
			mCurrentBetList[i].originRot = mCurrentBetList[i].chips.rotation;
            mCurrentBetList[i].chips.position = Singleton<PokerPositionManager>.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetCharacterPosition(mCurrentBetList[i].playerIndex);
            mCurrentBetList[i].chips.rotation = Singleton<PokerPositionManager>.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetBetRotation(mCurrentBetList[i].playerIndex);

			HOTween.From(mCurrentBetList[i].chips, 0.15f,
					new TweenParms()
					.Prop("position", mCurrentBetList[i].originPos)
					.Prop("rotation", mCurrentBetList[i].originRot)
					.Delay(0.5f + (i * 0.5f))
					.Ease(EaseType.Linear)
					.OnComplete(divideDone, mCurrentBetList[i])
				);

            Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).ShowBetLabel(mCurrentBetList[i].playerIndex, mCurrentBetList[i].amount, mCurrentBetList[i].component.label);
        }
	}

	private void divideDone(TweenEvent _event)
	{
        BjChipStack chips = (BjChipStack)_event.parms[0];

        Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).HideBetLabel(chips.playerIndex);
        disableChips(chips);
	}

	/// <summary>
	/// Adds to the first bet stack with this playerIndex, redraws it with image id "current" and
	/// returns the new total. If there is none, it logs an error and returns 0.
	/// </summary>
	private long updateChipstack(int _playerIndex, long _addAmount)
	{
		for (int i = 0; i < mCurrentBetList.Count; i++)
		{
			if (mCurrentBetList[i].playerIndex == _playerIndex)
			{
				mCurrentBetList[i].amount += _addAmount;
                mCurrentBetList[i].component.ShowChips(mCurrentBetList[i].amount, "current");
                return mCurrentBetList[i].amount;
			}
		}

        Debug.LogError("ChipsManager: a player with index " + _playerIndex + " can not be found!");
        return 0;
	}

	/// <summary>
	/// Returns the first free stack. If all are used, it clones one more with chipsId equal to the
	/// old Count, so ids stay unique and match list positions.
	/// </summary>
	private BjChipStack getChips()
	{
		for (int i = 0; i < mChipsList.Count; i++)
		{
			if (!mChipsList[i].isUsed)
				return mChipsList[i];
		}

        //additional chips are required when all pooled chips are in use
		BjChipStack chips = new BjChipStack();

		chips.chipsId = mChipsList.Count;
		chips.isUsed = false;
		chips.chips = Instantiate(mChips);
		chips.chips.gameObject.SetActive(false);

		if (mParent != null)
		{
			chips.chips.parent = mParent;
		}

		chips.component = chips.chips.GetComponent<BjChipsComponent>();

		mChipsList.Add(chips);

		return chips;
	}

    /// <summary>
    /// Returns null when no used stack belongs to the hand.
    /// </summary>
    private BjChipStack getChips(int _handId)
    {
        for (int i = 0; i < mChipsList.Count; i++)
        {
            if (mChipsList[i].isUsed && mChipsList[i].playerIndex == _handId)
                return mChipsList[i];
        }

        return null;
    }

    private bool playerAlreadyPlacedBet(int _playerIndex)
    {
        for (int i = 0; i < mCurrentBetList.Count; i++)
		{
			if (mCurrentBetList[i].playerIndex == _playerIndex)
                return true;
		}

        return false;
    }

    private int getChipstackId(int _amount)
    {
        return 1;
    }

	/// <summary>
	/// Resets the stack to the free state (playerIndex -1, amount 0, hidden) and drops its first
	/// entry from mCurrentBetList.
	/// </summary>
	private void disableChips(BjChipStack _chips)
	{
		_chips.playerIndex = -1;
		_chips.isUsed = false;
		_chips.amount = 0;
        _chips.chips.gameObject.SetActive(false);

        for (int i = 0; i < mCurrentBetList.Count; i++)
        {
            if (mCurrentBetList[i].chipsId == _chips.chipsId)
            {
                mCurrentBetList.RemoveAt(i);
                break;
            }
        }
	}
}
