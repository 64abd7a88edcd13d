/*
 * Plain data classes for poker server events, each built from a JSONObject payload: the
 * constructor that takes a JSONObject hands it to a private ParseDict, which copies the keys it
 * knows into public fields. Four of the five parsers check HasField first. When a key is absent
 * they leave that field at its default and call ParseError, which logs a Unity warning naming the
 * key in three classes. Card arrays become PokerCard instances built from integer suit and value
 * pairs, and PokerCard maps those integers onto its CardSuit and CardValue enums. WinData,
 * ValueUpdatePlayer and WinningPlayerData have no parsing code of their own.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Holds four integer ids read from an appearance payload; index is stored as sent, with no range
/// check.
/// </summary>
public class AppearanceUpdateData
{
    public int hatId;
    public int shirtId;
    public int buttonId;
    public int index;

    public AppearanceUpdateData() { }
    public AppearanceUpdateData(JSONObject _data)
    {
        ParseDict(_data);
    }

    private void ParseDict(JSONObject _data)
    {
        // Reads the four keys directly with no HasField check, unlike the other parsers here, and
        // each cast to int truncates the number, so 3.9 becomes 3.
        hatId = (int)_data["hatId"].n;
        shirtId = (int)_data["shirtId"].n;
        buttonId = (int)_data["buttonId"].n;
        index = (int)_data["index"].n;
    }

    private void ParseError(string _item)
    {
    }
}

public class PokerAddXpData
{
    public bool result;
    public string type = "UNKNOWN";

    public PokerAddXpData() { }
    public PokerAddXpData(JSONObject _data)
    {
        ParseDict(_data);
    }

    private void ParseDict(JSONObject _data)
    {

        // Only result is read from the payload; when the key is absent, result keeps its default
        // of false.
        if (_data.HasField("result"))
            result = _data["result"].b;
        else
            ParseError("result");
    }

    private void ParseError(string _item)
    {
    }

}

/// <summary>
/// Describes a dealt hand: blind amounts and their seat indices, the dealer seat, bets, the deal
/// order and a list of cards. Every field has a default (-1 for seat indices, 0 for amounts, an
/// empty name, null lists) that stays in place when its key is missing.
/// </summary>
public class PokerCardsData
{
    public List<JSONObject> openCards;
    public int bigBlindIndex = -1;
    public long sideBet;
    public int dealerIndex = -1;
    public long bigBlind;
    public long minBet;
    public string name = string.Empty;
    public List<int> dealSequence;
    public int playerIndex = -1;
    public long smallBlind;
    public int smallBlindIndex = -1;
    public float animationTime;
    public List<PokerCard> cards;

    public PokerCardsData() { }
    /// <summary>
    /// _openCards receives the whole payload; ParseDict reads every key from it, the cards
    /// included.
    /// </summary>
    public PokerCardsData(JSONObject _openCards)
    {
        ParseDict(_openCards);
    }

    /// <summary>
    /// Keys must match exactly as written, and they mix styles: most use underscores, while
    /// "animationTime" and "playerindex" do not. Each missing key logs one warning and leaves its
    /// field unchanged, and parsing carries on through the remaining keys.
    /// </summary>
    private void ParseDict(JSONObject _data)
    {

        if (_data.HasField("big_blind_index"))
            bigBlindIndex = (int)_data["big_blind_index"].n;
        else
            ParseError("big_blind_index");


        // Casting the number to long truncates any fraction, so 2.9 becomes 2.
        if (_data.HasField("side_bet"))
            sideBet = (long)_data["side_bet"].n;
        else
            ParseError("side_bet");


        if (_data.HasField("dealer_index"))
            dealerIndex = (int)_data["dealer_index"].n;
        else
            ParseError("dealer_index");


        if (_data.HasField("big_blind"))
            bigBlind = (long)_data["big_blind"].n;
        else
            ParseError("big_blind");


        if (_data.HasField("min_bet"))
            minBet = (long)_data["min_bet"].n;
        else
            ParseError("min_bet");


        // The value is stored as sent, so fractional times such as 1.7 are kept.
        if (_data.HasField("animationTime"))
            animationTime = (float)_data["animationTime"].n;
        else
            ParseError("animationTime");

        if (_data.HasField("name"))
            name = _data["name"].str;
        else
            ParseError("name");


        // deal_sequence becomes a new list of ints in the order the server sent them; an empty
        // array gives an empty list rather than null.
        if (_data.HasField("deal_sequence"))
        {
            dealSequence = new List<int>();
            List<JSONObject> deal = _data["deal_sequence"].list;
            for (int i = 0; i < deal.Count; i++)
            {
                int dealIndex = (int)deal[i].n;
                dealSequence.Add(dealIndex);
            }
        }

        else
            ParseError("deal_sequence");


        if (_data.HasField("playerindex"))
            playerIndex = (int)_data["playerindex"].n;
        else
            ParseError("playerindex");


        if (_data.HasField("small_blind"))
            smallBlind = (long)_data["small_blind"].n;
        else
            ParseError("small_blind");


        if (_data.HasField("small_blind_index"))
            smallBlindIndex = (int)_data["small_blind_index"].n;
        else
            ParseError("small_blind_index");


        // Each entry must carry suit and value. They are read without HasField checks and passed
        // as ints to PokerCard, which does no range check.
        if (_data.HasField("cards"))
        {
            cards = new List<PokerCard>();
            List<JSONObject> openCards = _data["cards"].list;

            for (int i = 0; i < openCards.Count; i++)
            {
                JSONObject openCard = openCards[i];
                PokerCard card = new PokerCard((int)openCard["suit"].n, (int)openCard["value"].n);
                cards.Add(card);
            }
        }
        else
            ParseError("cards");
    }

    private void ParseError(string _item)
    {
        // Logs a Unity warning such as "Parse Error: Missing cards." and does not throw.
        Debug.LogWarning("Parse Error: Missing " + _item + ".");
    }
}

/// <summary>
/// Has no setters, so a card cannot change after construction. The constructor keeps both the raw
/// ints and their enum casts, and the default constructor leaves all four at UNKNOWN or -1.
/// </summary>
public class PokerCard
{
    public enum CardSuit
    {
        UNKNOWN = -1,
        CLUBS = 0,
        DIAMONDS = 1,
        HEARTS = 2,
        SPADES = 3
    }

    /// <summary>
    /// Ranks start at TWO = 0, so for pip cards the number is the rank minus two, and ACE is
    /// highest at 12; value 8 is TEN.
    /// </summary>
    public enum CardValue
    {
        UNKNOWN = -1,
        TWO = 0,
        THREE = 1,
        FOUR = 2,
        FIVE = 3,
        SIX = 4,
        SEVEN = 5,
        EIGHT = 6,
        NINE = 7,
        TEN = 8,
        JACK = 9,
        QUEEN = 10,
        KING = 11,
        ACE = 12
    }

    private CardSuit mSuit = CardSuit.UNKNOWN;
    private CardValue mValue = CardValue.UNKNOWN;
    private int mSuitNumber = -1;
    private int mValueNumber = -1;

    public PokerCard() { }


    public PokerCard(int suit, int value)
    {
        // The cast accepts any int, so suit 7 yields an undefined CardSuit rather than an error,
        // while suitNumber still returns 7.
        mSuit = (CardSuit)suit;
        mValue = (CardValue)value;

        mSuitNumber = suit;
        mValueNumber = value;
    }

    public override string ToString()
    {
        // For suit 2 and value 12 this gives "[suit=H, value=ACE]"; a value outside the enum
        // prints as its number, as in value=13.
        return string.Format("[suit={0}, value={1}]", GetSuitChar(), value);
    }

    public CardSuit suit
    {
        get { return mSuit; }
    }

    public CardValue value
    {
        get { return mValue; }
    }

    public int suitNumber
    {
        get { return mSuitNumber; }
    }

    public int valueNumber
    {
        get { return mValueNumber; }
    }

    /// <summary>
    /// Maps the four defined suits to their initials; UNKNOWN and any out-of-range cast fall
    /// through to 'X'.
    /// </summary>
    public char GetSuitChar()
    {
        switch (mSuit)
        {
            case CardSuit.CLUBS:
                return 'C';
            case CardSuit.DIAMONDS:
                return 'D';
            case CardSuit.HEARTS:
                return 'H';
            case CardSuit.SPADES:
                return 'S';
            default:
                return 'X';
        }
    }

}


/// <summary>
/// The cards shown by the seat at index, together with its name; index stays -1 and name stays
/// "UNKNOWN" when those keys are missing.
/// </summary>
public class PokerCardsRevealedData
{
    public List<PokerCard> cards;
    public int index = -1;
    public string name = "UNKNOWN";

    public PokerCardsRevealedData() { }
    public PokerCardsRevealedData(JSONObject _data)
    {
        ParseDict(_data);
    }

    private void ParseDict(JSONObject _data)
    {

        if (_data.HasField("index"))
            index = (int)_data["index"].n;
        else
            ParseError("index");


        if (_data.HasField("name"))
            name = _data["name"].str;
        else
            ParseError("name");


        // Builds one PokerCard per entry, in array order, the same way PokerCardsData does.
        if (_data.HasField("cards"))
        {
            cards = new List<PokerCard>();
            List<JSONObject> openCards = _data["cards"].list;

            for (int i = 0; i < openCards.Count; i++)
            {
                JSONObject openCard = openCards[i];
                PokerCard card = new PokerCard((int)openCard["suit"].n, (int)openCard["value"].n);
                cards.Add(card);
            }
        }
        else
            ParseError("cards");
    }

    private void ParseError(string _item)
    {
        Debug.LogWarning("Parse Error: Missing " + _item + ".");
    }
}


/// <summary>
/// Carries only the dealer seat, which stays -1 if dealer_index is missing.
/// </summary>
public class PokerDealerIndexData
{
    public int dealerIndex = -1;

    public PokerDealerIndexData() { }

    public PokerDealerIndexData(JSONObject data)
    {
        ParseDict(data);
    }

    private void ParseDict(JSONObject _data)
    {
        if (_data.HasField("dealer_index"))
            dealerIndex = (int)_data["dealer_index"].n;
        else
            ParseError("dealer_index");
    }

    private void ParseError(string _item)
    {
        Debug.LogWarning("Parse Error: Missing " + _item + ".");
    }
}



/// <summary>
/// Has no parsing code; potIndex defaults to -1.
/// </summary>
public class WinData
{
    public long winAmount;
    public int potIndex = -1;
}

public class ValueUpdatePlayer
{
    public int index;
    public long chipsLeft;
}

/// <summary>
/// Has no parsing code of its own. The -1, "UNKNOWN" and empty defaults mark fields that were never
/// set, and the three lists stay null until they are assigned.
/// </summary>
public class WinningPlayerData
{
    public string handType = string.Empty;
    public int handRank;
    public int handTypeInt;
    public int handHi;
    public long betted;
    public int index = -1;
    public int userId = -1;
    public string name = "UNKNOWN";
    public string facebookId = string.Empty;
    public string avatarUrl = string.Empty;
    public int hatId = -1;
    public string handCards = "UNKNOWN";
    public List<PokerCard> pocketCards;
    public List<WinData> win;
    public List<PokerCard> cards;
    public long totalWon;   
}
