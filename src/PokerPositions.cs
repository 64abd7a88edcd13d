/*
 * Turns a prefab of named marker transforms into seat, dealer and table positions for a poker
 * table. init parents and scales the prefab, then picks the layout child named after the player
 * count, or "5_teaser" when the isTeaser config flag is set. It snapshots each seat's markers into
 * a per-seat PokerPositions record and keeps the dealer, bet-gather, pot-info and table-card
 * markers. The same class serves as the scene component and as those data-only seat records.
 * Public Get methods forward to private lookups that search seats by their index field and often
 * clear z; a miss logs and returns zero or identity.
 */
using UnityEngine;
using System.Collections.Generic;

public class PokerPositions : MonoBehaviour
{
    public Vector3 _emoticonPos;
    public Vector3 _shortTextPos;
    public Vector3 _longTextPos;

    /// <summary>
    /// Seat records store these marker transforms themselves. The emoticonPos, shortTextPos and
    /// longTextPos properties read their current world position on each call, unlike the snapshot
    /// fields below.
    /// </summary>
    public Transform _emoticonPost;
    public Transform _shortTextPost;
    public Transform _longTextPost;

    /// <summary>
    /// Seat records take 0 to numPlayers-1 and the dealer record takes 10. The default -1 stays on
    /// any object that initCharacterPositions did not fill as a record.
    /// </summary>
    public int index = -1;
    /// <summary>
    /// World-space values copied once in initCharacterPositions. Moving the prefab or its parent
    /// later does not change them.
    /// </summary>
    public Vector3 position = Vector3.zero;
    public Quaternion rotation = Quaternion.identity;
    public Vector3 betPos = Vector3.zero;
    public Quaternion betRot = Quaternion.identity;
    public Vector3 buttonPos = Vector3.zero;
    public Vector3 infoBoxPos = Vector3.zero;
    /// <summary>
    /// For a seat, the entries are Card1 then Card2. For the dealer record, they are CardStack then
    /// Card2.
    /// </summary>
    public List<CardPosition> cardPos = new List<CardPosition>();

    private Transform mGeneralPokerPositions = null;
    /// <summary>
    /// The chosen layout child. Every marker lookup in init goes through it.
    /// </summary>
    private Transform mPokerPositions = null;
    /// <summary>
    /// Seat records in creation order. Lookups still match on each record's index field, not on
    /// list position.
    /// </summary>
    private List<PokerPositions> mCharPositions = new List<PokerPositions>();
    private PokerPositions mDealer = null;
    private Transform mBetGatherPosition = null;
    private Transform mPotInfoPosition = null;
    private List<Transform> mTableCardsPositions = new List<Transform>();

    /// <summary>
    /// A reused scratch vector for results whose z is cleared. Vector3 is a struct, so each return
    /// gives the caller its own copy.
    /// </summary>
    private Vector3 scaledVector = new Vector3();
    private float scale;
    private bool eightPlayers = false;

    public Vector3 emoticonPos
    {
        get { return _emoticonPost.position; }
    }
    public Vector3 shortTextPos
    {
        get { return _shortTextPost.position; }
    }
    public Vector3 longTextPos
    {
        get { return _longTextPost.position; }
    }

    /// <summary>
    /// Set by init. It decides both the layout child name and how many SeatN markers are read.
    /// </summary>
    public int numPlayers { get; private set; }

    /// <summary>
    /// Each public Get method calls the private get method of the same name with the same
    /// arguments.
    /// </summary>
    public Vector3 GetCharacterPosition(int _index)
    {
        return getCharacterPosition(_index);
    }

    public Quaternion GetCharacterRotation(int _index)
    {
        return getCharacterRotation(_index);
    }

    public Vector3 GetCardPosition(int _index, int _cardNr)
    {
        return getCardPosition(_index, _cardNr);
    }

    public Quaternion GetCardRotation(int _index, int _cardNr)
    {
        return getCardRotation(_index, _cardNr);
    }

    public Vector3 GetEmoticonPosition(int _index)
    {
        return getEmoticonPosition(_index);
    }

    public Vector3 GetShortTextPosition(int _index)
    {
        return getShortTextPosition(_index);
    }

    public Vector3 GetLongTextPosition(int _index)
    {
        return getLongTextPosition(_index);
    }

    public Vector3 GetDealerPosition()
    {
        return getDealerPosition();
    }

    public Quaternion GetDealerRotation()
    {
        return getDealerRotation();
    }

    public Vector3 GetDealerCardStackPosition()
    {
        return getDealerCardStackPosition();
    }

    public Quaternion GetDealerCardStackRotation()
    {
        return getDealerCardStackRotation();
    }

    public Vector3 GetHandRankingsPosition()
    {
        return getHandRankingsPosition();
    }

    public Vector3 GetCardTablePosition(int _placeNr)
    {
        return getCardTablePosition(_placeNr);
    }

    public Quaternion GetCardTableRotation(int _placeNr)
    {
        return getCardTableRotation(_placeNr);
    }

    public Vector3 GetBetPosition(int _index)
    {
        return getBetPosition(_index);
    }

    public Quaternion GetBetRotation(int _index)
    {
        return getBetRotation(_index);
    }

    public Vector3 GetBetGatherPosition()
    {
        return getBetGatherPosition();
    }

    public Quaternion GetBetGatherRotation()
    {
        return getBetGatherRotation();
    }

    public Vector3 GetDealerButtonPosition(int _index)
    {
        return getDealerButtonPosition(_index);
    }

    public Vector3 GetDealerButtonStartPosition()
    {
        return getDealerButtonStartPosition();
    }

    public Vector3 GetInfoBoxPosition(int _index)
    {
        return getInfoBoxPosition(_index);
    }

    public Vector3 GetPotInfoPosition()
    {
        return getPotInfoPosition();
    }
    public Vector3 GetAwayPosition(int _index)
    {
        return getAwayPosition(_index);
    }

    /// <summary>
    /// Must run before any Get call, because the lookups depend on the lists and the dealer record
    /// filled here.
    /// </summary>
    public void init(int _numPlayers, Transform _parent, float _scale, int _viewId, Transform _mGeneralPokerPositions)
    {
        scale = _scale;
        numPlayers = _numPlayers;

        mGeneralPokerPositions = _mGeneralPokerPositions;

        // The prefab is reparented and scaled before any marker is read, so the captured world
        // positions include this object's placement and the scale.
        mGeneralPokerPositions.parent = transform;
        mGeneralPokerPositions.localPosition = Vector3.zero;
        // The scale is multiplied, not set. A prefab scale of 1 with _scale 0.5 gives 0.5; a
        // prefab already at 2 gives 1.
        mGeneralPokerPositions.localScale = mGeneralPokerPositions.localScale * scale;

        if (Singleton<YConfig>.Instance.Config.isTeaser)
        {
            mPokerPositions = mGeneralPokerPositions.FindChild("5_teaser");
        }
        else
        {
            // Six players look up the child "6". If no child has that name, mPokerPositions is
            // null and the first marker read in initCharacterPositions throws.
            mPokerPositions = mGeneralPokerPositions.FindChild(numPlayers.ToString());
        }

        initCharacterPositions();
        initTableCardPositions();
    }

    /// <summary>
    /// Destroys the holder GameObject the manager created, and the reparented layout prefab with
    /// it. PokerPositionManager.RemovePokerPositions removes the cache entry before calling this.
    /// </summary>
    public void Destroy()
    {
        Destroy(gameObject);
    }

    private void initCharacterPositions()
    {
        for (int i = 0; i < numPlayers; i++)
        {
            // Marker names are one-based: seat index 0 reads children under "Seat1", and index 3
            // reads children under "Seat4".
            int dealerIndex = i+1;
            PokerPositions playerPos = new PokerPositions();

            playerPos.index = i;

            playerPos.position = mPokerPositions.FindChild("Seat" + dealerIndex).position;
            playerPos.rotation = mPokerPositions.FindChild("Seat" + dealerIndex).rotation;
            playerPos.betPos = mPokerPositions.FindChild("Seat" + dealerIndex + "/Bet").position;
            playerPos.betRot = mPokerPositions.FindChild("Seat" + dealerIndex + "/Bet").rotation;
            playerPos.buttonPos = mPokerPositions.FindChild("Seat" + dealerIndex + "/Button").position;
            playerPos.infoBoxPos = mPokerPositions.FindChild("Seat" + dealerIndex + "/InfoBox").position;

            // Only the transforms are stored here, so these three positions follow the markers
            // live.
            playerPos._emoticonPost = mPokerPositions.FindChild("Seat" + dealerIndex + "/EmoticonPosition");
            playerPos._shortTextPost = mPokerPositions.FindChild("Seat" + dealerIndex + "/ShortTextPosition");
            playerPos._longTextPost = mPokerPositions.FindChild("Seat" + dealerIndex + "/LongTextPosition");

            // Each seat gets exactly two hole-card slots, so card indices 0 and 1 are the only
            // valid ones.
            CardPosition tmpPost1 = new CardPosition();
            tmpPost1.position = mPokerPositions.FindChild("Seat" + dealerIndex + "/Card1").position;
            tmpPost1.rotation = mPokerPositions.FindChild("Seat" + dealerIndex + "/Card1").rotation;
            playerPos.cardPos.Add(tmpPost1);

            CardPosition tmpPost2 = new CardPosition();
            tmpPost2.position = mPokerPositions.FindChild("Seat" + dealerIndex + "/Card2").position;
            tmpPost2.rotation = mPokerPositions.FindChild("Seat" + dealerIndex + "/Card2").rotation;
            playerPos.cardPos.Add(tmpPost2);

            mCharPositions.Add(playerPos);
        }
        // The dealer record is kept out of mCharPositions, so seat lookups never return it.
        mDealer = new PokerPositions();

        mDealer.index = 10;

        mDealer.position            = mPokerPositions.FindChild("Dealer").position;
        mDealer.rotation            = mPokerPositions.FindChild("Dealer").rotation;
        mDealer.buttonPos           = mPokerPositions.FindChild("Dealer/Button").position;

        // cardPos[0] is the card stack read by the dealer card-stack getters.
        CardPosition tmpPost3 = new CardPosition();
        tmpPost3.position = mPokerPositions.FindChild("Dealer/CardStack").position;
        tmpPost3.rotation = mPokerPositions.FindChild("Dealer/CardStack").rotation;
        mDealer.cardPos.Add(tmpPost3);

        CardPosition tmpPost4 = new CardPosition();
        tmpPost4.position = mPokerPositions.FindChild("Dealer/Card2").position;
        tmpPost4.rotation = mPokerPositions.FindChild("Dealer/Card2").rotation;
        mDealer.cardPos.Add(tmpPost4);

        mBetGatherPosition          = mPokerPositions.FindChild("BetGather");
        mPotInfoPosition            = mPokerPositions.FindChild("PotInfo");
    }

    private void initTableCardPositions()
    {
        // Reads five community-card markers, TableCard1 to TableCard5, into list entries 0 to 4. A
        // missing marker is stored as null.
        for (int i = 0; i < 5; i++)
        {
            mTableCardsPositions.Add(mPokerPositions.FindChild("TableCard" + (i + 1)));
        }
    }

    /// <summary>
    /// Searches the seats one by one by their index field. On a miss it sends an analytics event,
    /// logs, and returns Vector3.zero, which the caller cannot tell apart from a real position at
    /// the origin.
    /// </summary>
    private Vector3 getCharacterPosition(int _index)
    {
        for (int i = 0; i < mCharPositions.Count; i++)
        {
            if (mCharPositions[i].index == _index)
            {
                return mCharPositions[i].position;
            }
        }

        Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("getCharacterPosition - Index: " + _index + " not found in list.", "pokerError");

        Debug.LogError("Index: " + _index + " not found in list.");
        return Vector3.zero;
    }

    private Vector3 getEmoticonPosition(int _index)
    {
        for (int i = 0; i < mCharPositions.Count; i++)
        {
            if (mCharPositions[i].index == _index)
            {
                // Reads the live marker position, then sets z to zero. For example, (2, 1, 5)
                // becomes (2, 1, 0).
                scaledVector = mCharPositions[i].emoticonPos;
                scaledVector.z = 0.0f;
                return scaledVector;
            }
        }


        Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("getEmoticonPosition - Index: " + _index + " not found in list.", "pokerError");
        Debug.LogError("Index: " + _index + " not found in list.");
        return Vector3.zero;
    }

    private Vector3 getShortTextPosition(int _index)
    {
        for (int i = 0; i < mCharPositions.Count; i++)
        {
            if (mCharPositions[i].index == _index)
            {
                scaledVector = mCharPositions[i].shortTextPos;
                scaledVector.z = 0.0f;
                return scaledVector;
            }
        }

        // Unlike the emoticon lookup, a miss here and in getLongTextPosition is only logged, with
        // no analytics event.
        Debug.LogError("Index: " + _index + " not found in list.");
        return Vector3.zero;
    }

    private Vector3 getLongTextPosition(int _index)
    {
        for (int i = 0; i < mCharPositions.Count; i++)
        {
            if (mCharPositions[i].index == _index)
            {
                scaledVector = mCharPositions[i].longTextPos;
                scaledVector.z = 0.0f;
                return scaledVector;
            }
        }

        Debug.LogError("Index: " + _index + " not found in list.");
        return Vector3.zero;
    }

    private Quaternion getCharacterRotation(int _index)
    {
        for (int i = 0; i < mCharPositions.Count; i++)
        {
            if (mCharPositions[i].index == _index)
            {
                return mCharPositions[i].rotation;
            }
        }

        Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("getCharacterRotation - Index: " + _index + " not found in list.", "pokerError");

        Debug.LogError("Index: " + _index + " not found in lisgetInfoBoxPositiont.");
        return Quaternion.identity;
    }

    /// <summary>
    /// Seats are checked in list order, and the card index is tested before the seat match. A card
    /// index of 2 or more therefore fails on the first seat and returns zero whatever _index is. A
    /// valid card index with an unknown seat only logs.
    /// </summary>
    private Vector3 getCardPosition(int _index, int _cardIndex)
    {
        for (int i = 0; i < mCharPositions.Count; i++)
        {
            if (_cardIndex < mCharPositions[i].cardPos.Count)
            {
                if (mCharPositions[i].index == _index)
                {
                    return mCharPositions[i].cardPos[_cardIndex].position;
                }
            }
            else
            {
                Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("getCardPosition - A position for a card with card index "
                                                                + _cardIndex
                                                                + "for player with index "
                                                                + _index
                                                                + " is not available.", "pokerError");
                Debug.LogError("A position for a card with card index "
                               + _cardIndex
                               + " for player with index "
                               + _index
                               + " is not available.");
                return Vector3.zero;
            }
        }

        Debug.LogError("Index: " + _index + " not found in list.");
        return Vector3.zero;
    }

    /// <summary>
    /// Uses the same search order and failure handling as getCardPosition, but returns identity
    /// instead of zero.
    /// </summary>
    private Quaternion getCardRotation(int _index, int _cardIndex)
    {
        for (int i = 0; i < mCharPositions.Count; i++)
        {
            if (_cardIndex < mCharPositions[i].cardPos.Count)
            {
                if (mCharPositions[i].index == _index)
                {
                    return mCharPositions[i].cardPos[_cardIndex].rotation;
                }
            }
            else
            {
                Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("getCardRotation - A rotation for a card with card index "
                                                                + _cardIndex
                                                                + "for player with index "
                                                                + _index
                                                                + " is not available.", "pokerError");
                Debug.LogError("A rotation for a card with card index "
                               + _cardIndex
                               + "for player with index "
                               + _index
                               + " is not available.");
                return Quaternion.identity;
            }
        }

        Debug.LogError("Index: " + _index + " not found in list.");
        return Quaternion.identity;
    }

    private Vector3 getDealerPosition()
    {
        return mDealer.position;
    }

    private Quaternion getDealerRotation()
    {
        return mDealer.rotation;
    }

    private Vector3 getDealerCardStackPosition()
    {
        // Index 0 is the CardStack marker captured in initCharacterPositions.
        return mDealer.cardPos[0].position;
    }

    private Quaternion getDealerCardStackRotation()
    {
        return mDealer.cardPos[0].rotation;
    }

    /// <summary>
    /// Starts from the dealer snapshot, moves 0.85 down and 0.80 right, then clears z. A dealer at
    /// (0, 3, 2) gives (0.80, 2.15, 0).
    /// </summary>
    private Vector3 getHandRankingsPosition()
    {
        scaledVector = mDealer.position;
        scaledVector += -Vector3.up * 0.85f;
        scaledVector += Vector3.right * 0.80f;
        scaledVector.z = 0.0f;
        return scaledVector;
    }

    /// <summary>
    /// _placeNr is one-based: 1 maps to list entry 0 and 5 to entry 4. Zero, negative values or
    /// values above 5 are reported as not found and return Vector3.zero.
    /// </summary>
    private Vector3 getCardTablePosition(int _placeNr)
    {
        for (int i = 0; i < mTableCardsPositions.Count; i++)
        {
            if (i == _placeNr - 1)
            {
                return (mTableCardsPositions[i].position);
            }
        }

        Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("getCardTablePosition - PlaceNr: " + _placeNr + " not found in list.", "pokerError");
        Debug.LogError("PlaceNr: " + _placeNr + " not found in list.");
        return Vector3.zero;
    }

    private Quaternion getCardTableRotation(int _placeNr)
    {
        for (int i = 0; i < mTableCardsPositions.Count; i++)
        {
            if (i == _placeNr - 1)
            {
                return mTableCardsPositions[i].rotation;
            }
        }

        Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("getCardTableRotation - PlaceNr: " + _placeNr + " not found in list.", "pokerError");

        Debug.LogError("PlaceNr: " + _placeNr + " not found in list.");
        return Quaternion.identity;
    }

    private Vector3 getBetPosition(int _index)
    {
        for (int i = 0; i < mCharPositions.Count; i++)
        {
            if (mCharPositions[i].index == _index)
            {
                scaledVector = mCharPositions[i].betPos;
                scaledVector.z = 0.0f;
                return scaledVector;
            }
        }

        Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("getBetPosition - Index: " + _index + " not found in list.", "pokerError");

        Debug.LogError("Index: " + _index + " not found in list.");
        return Vector3.zero;
    }

    /// <summary>
    /// Returns identity for every index without a seat lookup, so no miss is ever reported.
    /// </summary>
    private Quaternion getBetRotation(int _index)
    {
        return Quaternion.identity;
    }

    private Vector3 getBetGatherPosition()
    {
        // Reads the live BetGather marker on each call, unlike the seat bet positions, which were
        // copied at init.
        scaledVector = mBetGatherPosition.position;
        scaledVector.z = 0.0f;
        return scaledVector;
    }

    private Quaternion getBetGatherRotation()
    {
        // The rotation is returned unchanged; only the positions get z cleared.
        return mBetGatherPosition.rotation;
    }

    private Vector3 getDealerButtonPosition(int _index)
    {
        for (int i = 0; i < mCharPositions.Count; i++)
        {
            if (mCharPositions[i].index == _index)
            {
                scaledVector = mCharPositions[i].buttonPos;
                scaledVector.z = 0.0f;
                return scaledVector;
            }
        }

        Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("getDealerButtonPosition - Index: " + _index + " not found in list.", "pokerError");

        Debug.LogError("Index: " + _index + " not found in list.");
        return Vector3.zero;
    }

    /// <summary>
    /// The start spot is the Dealer/Button marker copied at init. Per-seat button spots come from
    /// getDealerButtonPosition.
    /// </summary>
    private Vector3 getDealerButtonStartPosition()
    {
        return mDealer.buttonPos;
    }

    private Vector3 getInfoBoxPosition(int _index)
    {
        for (int i = 0; i < mCharPositions.Count; i++)
        {
            if (mCharPositions[i].index == _index)
            {
                scaledVector = mCharPositions[i].infoBoxPos;
                scaledVector.z = 0.0f;
                return scaledVector;
            }
        }

        Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("getInfoBoxPosition - Index: " + _index + " not found in list.", "pokerError");

        Debug.LogError("Index: " + _index + " not found in list.");
        return Vector3.zero;
    }

    private Vector3 getPotInfoPosition()
    {
        // Live PotInfo marker position with z cleared.
        scaledVector = mPotInfoPosition.position;
        scaledVector.z = 0.0f;
        return scaledVector;
    }

    /// <summary>
    /// Places the point 0.65 above the seat's info box and clears z. An info box at (1, 2, 3) gives
    /// (1, 2.65, 0).
    /// </summary>
    private Vector3 getAwayPosition(int _index)
    {
        for (int i = 0; i < mCharPositions.Count; i++)
        {
            if (mCharPositions[i].index == _index)
            {
                scaledVector = (mCharPositions[i].infoBoxPos + Vector3.up * 0.65f);
                scaledVector.z = 0.0f;
                return scaledVector;
            }
        }

        Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("getAwayPosition - Index: " + _index + " not found in list.", "pokerError");

        Debug.LogError("Index: " + _index + " not found in list.");
        return Vector3.zero;
    }
}
