/*
 * Creates an instance of a table-layout prefab and copies the world positions and rotations of its
 * named children into snapshots for the player seat and the dealer. The public getters then read
 * those snapshots. Init must run before any getter, and later moves of the prefab do not change
 * the stored values. The split flag chooses, per lookup, between the four split-hand anchors,
 * indexed by handIndex - 1, and the single-hand anchors. Card lookups add an offset per stacking
 * depth.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Anchor values for one seat. cardRot is never set in init, so getCardRotation returns its
/// identity default.
/// </summary>
public class BlackjackPositions
{
    public Vector3 position = Vector3.zero;
    public Quaternion rotation = Quaternion.identity;
    public Vector3 betPos = Vector3.zero;
    public Quaternion betRot = Quaternion.identity;
    public Vector3 infoBoxPos = Vector3.zero;
    public Vector3 cardPos = Vector3.zero;
    public Vector3 cardsInfoPos = Vector3.zero;
    public Quaternion cardRot = Quaternion.identity;

    public SplitCards split = new SplitCards();
}

/// <summary>
/// Four entries per list, filled in init. Split hand 1 uses index 0, and so on up to hand 4.
/// </summary>
public class SplitCards {
    public List<Vector3> betList = new List<Vector3>();
    public List<Vector3> cardList = new List<Vector3>();
    public List<Vector3> cardsInfoList = new List<Vector3>();
}

public class BlackjackPositionManager : Singleton<BlackjackPositionManager>
{
    private Transform mBjPositions;
    private BlackjackPositions mPlayer;
    private BlackjackPositions mDealer;
    private List<BlackjackPositions> mCharPositions = new List<BlackjackPositions>();

    private Transform mBetGatherPosition;

    private float scale;
    /// <summary>
    /// Set by SplitCards. When false, bet, card and info lookups ignore the hand index and use the
    /// single-hand anchors.
    /// </summary>
    private bool split;
    
    /// <summary>
    /// Must be called before any getter, since all of them read the snapshots built here.
    /// </summary>
    public void Init(Transform _parent = null)
    {
        init(_parent);
    }

    public void SplitCards(bool _toggle){
        split = _toggle;
    }

    public Vector3 GetCharacterPosition()
    {
        return getCharacterPosition();
    }
    public Quaternion GetCharacterRotation()
    {
        return getCharacterRotation();
    }
    public Vector3 GetCardPosition(int _handIndex, int _depth)
    {
        return getCardPosition(_handIndex,_depth);
    }
    public Quaternion GetCardRotation()
    {
        return getCardRotation();
    }
    public Vector3 GetBetPosition(int _handIndex)
    {
        return getBetPosition(_handIndex);
    }
    public Quaternion GetBetRotation()
    {
        return getBetRotation();
    }

    public Vector3 GetDealerPosition()
    {
        return getDealerPosition();
    }
    public Quaternion GetDealerRotation()
    {
        return getDealerRotation();
    }
    public Vector3 GetDealerCardPosition(int _depth)
    {
        return getDealerCardPosition(_depth);
    }
    public Quaternion GetDealerCardRotation()
    {
        return getDealerCardRotation();
    }
    public Vector3 GetDealerCardStackPosition()
    {
        return getDealerCardStackPosition();
    }
    public Quaternion GetDealerCardStackRotation()
    {
        return getDealerCardStackRotation();
    }
    public Vector3 GetCardInfoPosition(int _handIndex)
    {
        return getCardsInfoPosition(_handIndex);
    }
    public Vector3 GetCardsStatusPosition(int _handIndex)
    {
        return getCardsStatusPosition(_handIndex);
    }
    /// <summary>
    /// Creates an instance of the layout prefab. When a parent is given, both the layout and this
    /// manager are moved under it before positions are read, so the snapshots reflect the parented
    /// placement.
    /// </summary>
    private void init(Transform _parent)
    {
        mBjPositions = Instantiate(Resources.Load<Transform>("blackjack/managers/BlackjackPositions"));

        if (_parent != null)
        {
            mBjPositions.parent = _parent;
            transform.parent = _parent;
        }
        
        initCharacterPositions();
    }

    /// <summary>
    /// FindChild paths address children under the "1" node of the layout. Each value is a copy
    /// taken now.
    /// </summary>
    private void initCharacterPositions()
    {
        mPlayer = new BlackjackPositions();

        mPlayer.position = mBjPositions.FindChild("1/Seat1").position;
        mPlayer.rotation = mBjPositions.FindChild("1/Seat1").rotation;

        mPlayer.betPos = mBjPositions.FindChild("1/Seat1/Bet").position;
        mPlayer.betRot = mBjPositions.FindChild("1/Seat1/Bet").rotation;

        mPlayer.infoBoxPos = mBjPositions.FindChild("1/Seat1/InfoBox").position;

        mPlayer.cardPos = mBjPositions.FindChild("1/Seat1/Card").position;

        mPlayer.cardsInfoPos = mBjPositions.FindChild("1/Seat1/CardsInfo").position;

        //split hands
        mPlayer.split.cardList.Add(mBjPositions.FindChild("1/Seat1/Split/Card1").position);
        mPlayer.split.cardList.Add(mBjPositions.FindChild("1/Seat1/Split/Card2").position);
        mPlayer.split.cardList.Add(mBjPositions.FindChild("1/Seat1/Split/Card3").position);
        mPlayer.split.cardList.Add(mBjPositions.FindChild("1/Seat1/Split/Card4").position);

        mPlayer.split.betList.Add(mBjPositions.FindChild("1/Seat1/Split/Bet1").position);
        mPlayer.split.betList.Add(mBjPositions.FindChild("1/Seat1/Split/Bet2").position);
        mPlayer.split.betList.Add(mBjPositions.FindChild("1/Seat1/Split/Bet3").position);
        mPlayer.split.betList.Add(mBjPositions.FindChild("1/Seat1/Split/Bet4").position);

        mPlayer.split.cardsInfoList.Add(mBjPositions.FindChild("1/Seat1/Split/CardsInfo1").position);
        mPlayer.split.cardsInfoList.Add(mBjPositions.FindChild("1/Seat1/Split/CardsInfo2").position);
        mPlayer.split.cardsInfoList.Add(mBjPositions.FindChild("1/Seat1/Split/CardsInfo3").position);
        mPlayer.split.cardsInfoList.Add(mBjPositions.FindChild("1/Seat1/Split/CardsInfo4").position);

        mDealer = new BlackjackPositions();

        mDealer.position = mBjPositions.FindChild("1/Dealer").position;
        mDealer.rotation = mBjPositions.FindChild("1/Dealer").rotation;

        mDealer.cardPos = mBjPositions.FindChild("1/Dealer/DealerCard").position;

        mDealer.cardsInfoPos = mBjPositions.FindChild("1/Dealer/DealerCardsInfo").position;

        mBetGatherPosition = mBjPositions.FindChild("1/BetGather");
    }

    private Vector3 getCharacterPosition()
    {
        return mPlayer.position;
    }
    private Quaternion getCharacterRotation()
    {
        return mPlayer.rotation;
    }

    /// <summary>
    /// Offsets each deeper card by 0.2 in x and 0.13 in y. For example, split hand 2 at depth 3
    /// gives Card2 + (0.6, 0.39, 0); without split, the same offset is added to cardPos.
    /// </summary>
    private Vector3 getCardPosition(int _handIndex,int _depth)
    {
        Vector3 position = mPlayer.split.cardList[_handIndex-1];

        if(!split)
            position = mPlayer.cardPos;
        
        position.x += (_depth * 0.2f);
        position.y += (_depth * 0.13f);

        return position;
    }

    private Quaternion getCardRotation()
    {
        return mPlayer.cardRot;
    }

     /// <summary>
     /// Hand index 0 means the dealer; 1 to 4 are player hands.
     /// </summary>
     private Vector3 getCardsInfoPosition(int _handIndex)
    {
        if(_handIndex == 0)
            return mDealer.cardsInfoPos;

        Vector3 position = mPlayer.split.cardsInfoList[_handIndex - 1];
        
        if(!split)
            position = mPlayer.cardsInfoPos;

        return position;
    }

    private Vector3 getDealerPosition()
    {
        return mDealer.position;
    }
    private Quaternion getDealerRotation()
    {
        return mDealer.rotation;
    }
    /// <summary>
    /// Dealer cards fan out only in x, 0.35 per depth; depth 2 lands 0.7 right of DealerCard.
    /// </summary>
    private Vector3 getDealerCardPosition(int _depth)
    {
        Vector3 position = mDealer.cardPos;
        position.x += (_depth * 0.35f);

        return position;
    }
    private Quaternion getDealerCardRotation()
    {
        return Quaternion.identity;
    }
    private Vector3 getDealerCardsInfoPosition()
    {
        return mDealer.cardsInfoPos;
    }
    private Vector3 getDealerCardStackPosition()
    {
        return mDealer.cardPos;
    }
    private Quaternion getDealerCardStackRotation()
    {
        return Quaternion.identity;
    }

    /// <summary>
    /// With split on, hand 1 maps to Bet1; otherwise every hand gets the single Bet anchor.
    /// </summary>
    private Vector3 getBetPosition(int _handIndex)
    {
        Vector3 position = mPlayer.split.betList[_handIndex - 1];

        if (!split)
            position = mPlayer.betPos;

        return position;
    }
    private Quaternion getBetRotation()
    {
        return Quaternion.identity;
    }
    private Vector3 getBetGatherPosition()
    {
        return mBetGatherPosition.position * scale;
    }
    private Vector3 getInfoBoxPosition()
    {
        return mPlayer.infoBoxPos;
    }
    /// <summary>
    /// Dealer status sits 0.5 right of the dealer seat. Player status sits 0.5 below the hand's
    /// card anchor, chosen by the split flag as in getCardPosition.
    /// </summary>
    private Vector3 getCardsStatusPosition(int _handIndex)
    {
        Vector3 position = Vector3.zero;
        if (_handIndex == 0)
        {
            position = mDealer.position;
            position.x += 0.5f;
        }
        else
        {
            position = mPlayer.split.cardList[_handIndex - 1];
            if (!split)
                position = mPlayer.cardPos;

            position.y -= 0.5f;
        }

        return position;
    }
}
