/*
 * Pools chip-stack objects for one poker table and animates them through a hand. PlaceBet moves a
 * stack from a seat to its bet spot. PotChips sweeps every current bet to the gather point.
 * GiveChips moves winnings from the gather point to each winner's seat. Stacks come from the pool
 * through getChips and go back through disableChips, which also drops them from mCurrentBetList,
 * the stacks lying in front of players. InitChips must run first, because it loads the prefab that
 * pool growth clones. The root transform's instance id keys this table's positions, events and
 * tween ids.
 */
using System.Collections.Generic;

using UnityEngine;
using Holoville.HOTween;
using com.norvira.utility;

public class ChipsManager: MonoBehaviour {
    // holds the available chips.
    public List<Chips> availableChips = new List<Chips>();
    // private members.
    private Transform mChips;
    /// <summary>
    /// Prefab loaded in InitChips; getChips clones it when the pool runs dry, so it must be loaded
    /// before any bet or payout.
    /// </summary>
    private Transform mParent;
    /// <summary>
    /// Initial pool size only; the pool grows past it on demand.
    /// </summary>
    private long totalChipsInGame = 16;
    /// <summary>
    /// Every stack ever created, used or free; list positions match chipsId because ids are
    /// assigned as the list count at creation.
    /// </summary>
    private List<ChipStack> mChipsList = new List<ChipStack>();
    /// <summary>
    /// Stacks now in front of players; updateChipstack adds to the first stack found for a player,
    /// and placeDone keeps one per player by returning the extra stack before merging.
    /// </summary>
    private List<ChipStack> mCurrentBetList = new List<ChipStack>();
    /// <summary>
    /// Snapshot of mCurrentBetList taken by PotChips, so disableChips can remove entries from the
    /// live list while the loop runs.
    /// </summary>
    private List<ChipStack> potChips;
    private List<WinningPlayer> mWinningPlayersList = new List<WinningPlayer>();

	// init chips
	public void InitChips(Transform _parent = null)
    {
        // The prefab must carry a ChipsComponent, since each clone's component is fetched from it.
        mChips = Resources.Load<Transform>("pokerroom/objects/Chips");
        mParent = _parent;

        for (var i = 0; i < totalChipsInGame; i++)
        {
            ChipStack _c = new ChipStack();
            _c.chipsId = i;
            _c.isUsed = false;
            // Each clone starts hidden, unused and at the parent's origin; PlaceBet or GiveChips
            // positions and shows it later.
            _c.chips = Object.Instantiate(mChips) as Transform;
            _c.chips.gameObject.SetActive( false );
            if (mParent != null)
            {
                _c.chips.parent = mParent;
            }
            _c.chips.localPosition = Vector3.zero;
            _c.component = _c.chips.GetComponent<ChipsComponent>();
            mChipsList.Add(_c);
        }
    }
    
    // place bet
    public void PlaceBet(int _playerIndex, long _amount, bool _allIn = false, bool _instant = false, bool _isMe = false)
    {
        // check players already bets.
        bool _playerBet = playerAlreadyPlacedBet( _playerIndex );
        // The check above runs before this stack joins mCurrentBetList, so it reflects only
        // earlier bets by this player; getChips leaves isUsed false, so it is set here straight
        // away.
        ChipStack _c = getChips();
        _c.playerIndex = _playerIndex;        
        _c.isUsed = true;
        _c.amount = _amount;
        // The seat position becomes the start point of the tween below.
        _c.originPos = PokerPositionManager.Instance.GetPokerPosition(this.transform.root.GetInstanceID()).GetCharacterPosition(_playerIndex);
		_c.originRot = PokerPositionManager.Instance.GetPokerPosition(this.transform.root.GetInstanceID()).GetBetRotation(_playerIndex);
		_c.chips.position = PokerPositionManager.Instance.GetPokerPosition(this.transform.root.GetInstanceID()).GetBetPosition(_playerIndex);
        // The bet spot is nudged 0.15 units toward the seat, so the stack sits slightly in front
        // of the bet position.
        Vector3 _normalized = (PokerPositionManager.Instance.GetPokerPosition(this.transform.root.GetInstanceID()).GetCharacterPosition(_playerIndex) - _c.chips.position).normalized;
        _c.chips.position += _normalized * 0.15f;
		_c.chips.rotation = PokerPositionManager.Instance.GetPokerPosition(this.transform.root.GetInstanceID()).GetBetRotation(_playerIndex);
        _c.component.ShowChips(getChipstackId(_amount));        
        _c.chips.gameObject.SetActive(true);
        // The stack joins the bet list before placeDone runs, so in the repeat-bet case
        // disableChips can find and remove it again.
        mCurrentBetList.Add(_c);
        
        // HOTween.From jumps the stack to the seat and tweens it back to the bet spot over 0.15 s;
        // placeDone then receives the parameter array through the TweenEvent.
        if (!_instant)
        {
            object [] _parms = new object[3];
            _parms[0] = _c;
            _parms[1] = _playerBet;
            _parms[2] = _allIn;
            var _sequence = new Sequence();
            _sequence.intId = this.transform.root.GetInstanceID();
            _sequence.Append(HOTween.From(_c.chips,
                                         0.15f,
                                         new TweenParms().IntId(this.transform.root.GetInstanceID())
                                        .Prop("position", _c.originPos)
                                        .Ease(EaseType.Linear)
                                        ));
            _sequence.AppendCallback(placeDone, _parms);
            _sequence.Play();
        }
        else
        {
            // The instant path hands the same array to the object[] overload and skips the
            // animation.
            object[] _parms = new object[3];
            _parms[0] = _c;
            _parms[1] = _playerBet;
            _parms[2] = _allIn;
            placeDone( _parms );
        }
    }

    // give chips
    public void GiveChips(List<WinningPlayer> _wp,  bool _instant = false)
    {
        // Clears the previously stored list object, then keeps the caller's list by reference.
        mWinningPlayersList.Clear();
        mWinningPlayersList = _wp;
        // give winning chips stack
        for (var i = 0; i < mWinningPlayersList.Count; i++)
        {
            // Zero payouts get no stack and no label.
            if (mWinningPlayersList[i].amount == 0) continue;
            ChipStack _c = getChips();
            _c.playerIndex = mWinningPlayersList[i].index; // get the winning player
            _c.isUsed = true;
            _c.amount = mWinningPlayersList[i].amount;
            // Here originPos is the gather point and the stack sits at the winner's seat, so the
            // From tween below travels from the gather point to the seat.
            _c.originPos = PokerPositionManager.Instance.GetPokerPosition(this.transform.root.GetInstanceID()).GetBetGatherPosition();
            _c.chips.position = PokerPositionManager.Instance.GetPokerPosition(this.transform.root.GetInstanceID()).GetCharacterPosition(mWinningPlayersList[i].index);            
            _c.component.ShowChips(getChipstackId(mWinningPlayersList[i].amount));
            // The label shows at once, before the delayed animation starts.
            PokerEventHandler.Instance.GetPokerEvents(this.transform.root.GetInstanceID()).ShowBetLabel(mWinningPlayersList[i].index, mWinningPlayersList[i].amount, _c.component.label);
            PokerEventHandler.Instance.GetPokerEvents(this.transform.root.GetInstanceID()).SetBetLabelColor(mWinningPlayersList[i].index, "placedbet");
            if (!_instant)
            {
			    var _sequence = new Sequence();
			    _sequence.intId = this.transform.root.GetInstanceID();
                // The stack stays hidden for 0.5 s, appears, then takes 0.5 s to reach the seat,
                // so a payout lasts about 1 s before giveChipsDone hides the label and frees the
                // stack.
                _sequence.AppendInterval( 0.5f );
                _sequence.AppendCallback( () =>
                {
                    _c.chips.gameObject.SetActive( true );
                } );
                // OnComplete wraps _c in its params array, which is why giveChipsDone reads
                // element 0.
                _sequence.Append(HOTween.From(_c.chips,
                                         0.5f,
                                         new TweenParms().IntId(this.transform.root.GetInstanceID())
                                        .Prop("position", _c.originPos)
                                        .Ease(EaseType.Linear)
                                        .OnComplete(giveChipsDone, _c)
                                        ));
                _sequence.Play();
            }
            else
            {
                // An instant payout frees the stack at once without ever showing it.
                object[] _parms = new object[1];
                _parms[0] = _c;
                giveChipsDone( _parms );
            }
        }
    }

    // pot chips
    public void PotChips(bool _instant = false)
    {
        Vector3 _gatherPos = PokerPositionManager.Instance.GetPokerPosition(this.transform.root.GetInstanceID()).GetBetGatherPosition();
        // The copy is iterated because the instant path's potChipsDone removes each stack from
        // mCurrentBetList mid-loop.
        potChips = new List<ChipStack>(mCurrentBetList);
        for (var i = 0; i < potChips.Count; i++)
        {
            // originPos becomes the bet spot and the stack jumps to the gather point; the From
            // tween then plays from the bet spot to the gather point over 0.3 s.
            potChips[i].originPos = potChips[i].chips.position;
            potChips[i].chips.position = _gatherPos;
            PokerEventHandler.Instance.GetPokerEvents(this.transform.root.GetInstanceID()).HideBetLabel(potChips[i].playerIndex);

			if (!_instant)
	        {
	            // The sound plays only when this table is the active view, once per stack.
	            if (PokerGamesController.Instance.GetActiveViewInstanceId() == this.transform.root.GetInstanceID())
	            {
	                SoundEngine.Instance.PlayAudioFromResource("collect_pot", 1f, 0f);
	            }
	            HOTween.From(potChips[i].chips, 
	                         0.3f,
	                         new TweenParms().IntId(this.transform.root.GetInstanceID())
	                        .Prop("position", potChips[i].originPos)
	                        .Ease(EaseType.Linear)
	                        .OnComplete(potChipsDone, potChips[i])
	                        );
	        }
	        else
	        {
	            object[] _parms = new object[1];
	            _parms[0] = potChips[i];
	            potChipsDone( _parms );
	        }
        }
        // Clearing the copy does not affect pending tweens, which hold their own reference to each
        // stack.
        potChips.Clear();
    }
    #region Event Handlers

    // on place done.
    private void placeDone(TweenEvent _event)
    {
        // Unpacks the array built in PlaceBet: the stack, whether the player already had a bet,
        // and the all-in flag.
        ChipStack _c = (ChipStack)((object [])_event.parms)[0];
        bool _playerBet = (bool)((object [])_event.parms)[1];
        bool _allIn = (bool)((object [])_event.parms)[2];
        int _playerIndex = _c.playerIndex;
        long _retVal = _c.amount;   
        if (_playerBet)
        {
            // For a repeat bet the new stack is freed and its amount is added to the player's
            // remaining stack; an earlier 100 plus 50 leaves one stack, and one label, at 150.
            disableChips( _c );
            long _totalStack = updateChipstack(_playerIndex, _retVal);
            PokerEventHandler.Instance.GetPokerEvents(this.transform.root.GetInstanceID()).UpdateBetLabel(_playerIndex, _totalStack);
        }
        else
        {
            PokerEventHandler.Instance.GetPokerEvents(this.transform.root.GetInstanceID()).ShowBetLabel(_playerIndex, _retVal, _c.component.label);
        }
        if (_allIn)
        {
            PokerEventHandler.Instance.GetPokerEvents(this.transform.root.GetInstanceID()).SetBetLabelColor(_playerIndex, "allin");
        }
        else
        {
            PokerEventHandler.Instance.GetPokerEvents(this.transform.root.GetInstanceID()).SetBetLabelColor(_playerIndex, "placedbet");
        }
    }

    // on place done.
    private void placeDone(object [] _object = null )
    {
        // Same steps as the TweenEvent overload, for the instant path, which has no tween to carry
        // the parameters.
        ChipStack _c = (ChipStack)_object[0];
        bool _playerBet = (bool)_object[1];
        bool _allIn = (bool)_object[2];
        int _playerIndex = _c.playerIndex;
        long _retVal = _c.amount;   
        if (_playerBet)
        {
            disableChips( _c );
            long _totalStack = updateChipstack(_playerIndex, _retVal);
            PokerEventHandler.Instance.GetPokerEvents(this.transform.root.GetInstanceID()).UpdateBetLabel(_playerIndex, _totalStack);
        }
        else
        {
            PokerEventHandler.Instance.GetPokerEvents(this.transform.root.GetInstanceID()).ShowBetLabel(_playerIndex, _retVal, _c.component.label);
        }
        if (_allIn)
        {
            PokerEventHandler.Instance.GetPokerEvents(this.transform.root.GetInstanceID()).SetBetLabelColor(_playerIndex, "allin");
        }
        else
        {
            PokerEventHandler.Instance.GetPokerEvents(this.transform.root.GetInstanceID()).SetBetLabelColor(_playerIndex, "placedbet");
        }
    }

    // pot chips id done.
    private void potChipsDone(TweenEvent _event)
    {
        // The stack arrives at index 0 of the tween's params; freeing it hides it and makes it
        // reusable.
        ChipStack _c = (ChipStack)((object [])_event.parms)[0];        
        disableChips( _c );
    }

    // pot chips id done.
    private void potChipsDone(object [] _object)
    {
        ChipStack _c = (ChipStack)_object[0];        
        disableChips( _c );
    }

    // give chips done.
    private void giveChipsDone(TweenEvent _event)
    {
        // The winner's label is hidden only when the stack reaches the seat, then the stack is
        // freed.
        ChipStack _c = (ChipStack)((object [])_event.parms)[0];
        PokerEventHandler.Instance.GetPokerEvents(this.transform.root.GetInstanceID()).HideBetLabel(_c.playerIndex);
        disableChips( _c );
    }

    // give chip done.
    private void giveChipsDone(object [] _object)
    {
        ChipStack _c = (ChipStack)_object[0];
        PokerEventHandler.Instance.GetPokerEvents(this.transform.root.GetInstanceID()).HideBetLabel(_c.playerIndex);
        disableChips( _c );
    }

    #endregion

    // update chips
    private long updateChipstack(int _playerIndex, long _addAmount)
    {
        // check chipstacks amounts
        for (var i = 0; i < mCurrentBetList.Count; i++)
        {
            // The first stack for this player takes the amount, and its visual tier is recomputed
            // from the new total.
            if (mCurrentBetList[i].playerIndex == _playerIndex)
            {
                mCurrentBetList[i].amount += _addAmount;
                mCurrentBetList[i].component.ShowChips(getChipstackId(mCurrentBetList[i].amount));
                return mCurrentBetList[i].amount;
            }
        }
        // With no stack for the player, it reports to analytics, logs an error and returns 0,
        // which placeDone then shows as the label total.
        AnalyticsHandler.Instance.DeltaApplicationEvent("updateChipstack - ChipsManager: a player with index " + _playerIndex + " can not be found!", "pokerError");
        Debug.LogError("ChipsManager: a player with index " + _playerIndex + " can not be found!");
        return 0;
    }
    
    // returns the available chipstack.
    private ChipStack getChips()
    {
        // Linear search; the first free stack wins, so low ids are reused first.
        for (var i = 0; i < mChipsList.Count; i++)
        {
            if (!mChipsList[i].isUsed)
            {
                return mChipsList[i];
            }
        }
        // Pool exhausted: a new stack is cloned with chipsId equal to the current count, keeping
        // ids unique; the caller must still mark it used.
        ChipStack _c = new ChipStack();
        _c.chipsId = mChipsList.Count;
        _c.isUsed  = false;
        _c.chips   = Object.Instantiate(mChips) as Transform;
        _c.chips.gameObject.SetActive(false);
        if (mParent != null)
        {
            _c.chips.parent = mParent;
        }
        _c.chips.localPosition = Vector3.zero;
        _c.component = _c.chips.GetComponent<ChipsComponent>();
        mChipsList.Add(_c);
        return _c;
    }

    // returns whether the specified player placed a bet.
    private bool playerAlreadyPlacedBet(int _playerIndex)
    {
        // Looks only at stacks still on the table, so after PotChips frees them a new bet counts
        // as a first bet again.
        for (int i = 0; i < mCurrentBetList.Count; i++)
        {
            if (mCurrentBetList[i].playerIndex == _playerIndex)
            {
                return true;
            }
        }
        return false;
    }

    // get chipstack id
    private int getChipstackId(long _amount)
    {
        // The first entry in list order whose maxAmount is at least the amount gives the id; with
        // no match the result is the tier count, and an empty list gives 1. With tiers 100 (id 1),
        // 1000 (id 2) and 10000 (id 3), 500 gives 2 and 50000 gives 3.
        int _chipId = 1; // default is 1
        for (var i = 0; i < availableChips.Count; i++)
        {
            if (_amount <= availableChips[i].maxAmount)
            {
                _chipId = availableChips[i].chipId;
                break;
            }
            // Set on every miss, so it only survives when the loop ends without a match.
            _chipId = availableChips.Count;
        }
        return _chipId;
    }

    // disable chipstack
    private void disableChips( ChipStack _chips )
    {
        // Frees and empties the stack, hides it if its object still exists, then removes its first
        // entry by chipsId from the bet list; payout stacks are not in that list and are simply
        // freed.
        _chips.isUsed = false;
        _chips.amount = 0;
        if (_chips.chips != null) _chips.chips.gameObject.SetActive( false );
        for (var i = 0; i < mCurrentBetList.Count; i++)
        {
            if (mCurrentBetList[i].chipsId == _chips.chipsId)
            {
                mCurrentBetList.RemoveAt( i );
                break;
            }            
        }       
    }
}
