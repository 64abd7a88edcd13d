using System.Collections.Generic;
using com.norvira.chancecalculator;

/// <summary>
/// Names the local player's best hand for the table's hand indicator, as a localisation key.
/// </summary>
public class ChanceCalculatorProxy : Singleton<ChanceCalculatorProxy>
{
    private PokerHandData handData = new PokerHandData();

    public string GetBestHand(List<PokerCard> _handCards, List<PokerCard> _tableCards)
    {
        PokerHandInfo hand = handData.GetHandValue(ToCardInfo(_tableCards), ToCardInfo(_handCards));
        return HandNames.GetHandNameByNumber(hand.HandValue);
    }

    private List<CardInfo> ToCardInfo(List<PokerCard> _cards)
    {
        return _cards.ConvertAll(c => new CardInfo(c.suitNumber, c.valueNumber));
    }
}
