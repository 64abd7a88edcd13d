using System.Collections.Generic;

namespace com.norvira.chancecalculator
{
    /// <summary>
    /// A card in the numbers the server sends and PokerCard keeps: Suit 0-3 for clubs, diamonds,
    /// hearts, spades and Value 0-12 for two up to ace.
    /// </summary>
    [System.Serializable]
    public class CardInfo
    {
        public int Suit;
        public int Value;

        public CardInfo() { }

        public CardInfo(int _suit, int _value)
        {
            Suit = _suit;
            Value = _value;
        }
    }

    /// <summary>
    /// The 52 cards of a deck, less the ones taken out with Remove.
    /// </summary>
    [System.Serializable]
    public class PokerCardData
    {
        public List<CardInfo> Cards = new List<CardInfo>();

        public PokerCardData()
        {
            for (int suit = 0; suit < 4; suit++)
            {
                for (int value = 0; value < 13; value++)
                {
                    Cards.Add(new CardInfo(suit, value));
                }
            }
        }

        public void Remove(List<CardInfo> _cards)
        {
            Cards.RemoveAll(c => _cards.Exists(k => k.Suit == c.Suit && k.Value == c.Value));
        }
    }
}
