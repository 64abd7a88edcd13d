/*
 * Evaluates poker hands through ChanceCalculator and picks the winners among players. GetHandValue
 * merges table and hole cards and takes the calculator's found hand. It splits the found cards
 * into those that form the rank and the side cards, using a per-rank card count. GetWinners
 * evaluates every player and records each result on the player. It keeps the hands of the top
 * rank, then narrows ties by comparing result cards and then side cards, one position at a time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.norvira.chancecalculator
{
    public class PokerHandData
    {
        /// <summary>
        /// Maps each hand rank to how many leading found cards make up that rank; the cards after
        /// those are side cards. For example, TwoPairs uses 4 cards, leaving one side card in a
        /// five-card hand.
        /// </summary>
        private Dictionary<int, int> CardsNeededForResult;

        public PokerHandData()
        {
            Dictionary<int, int> valueToCards = new Dictionary<int, int>();
            valueToCards.Add((int)HandPercentages.HandResult.HighCard, 1);
            valueToCards.Add((int)HandPercentages.HandResult.OnePair, 2);
            valueToCards.Add((int)HandPercentages.HandResult.TwoPairs, 4);
            valueToCards.Add((int)HandPercentages.HandResult.ThreeOfKind, 3);
            valueToCards.Add((int)HandPercentages.HandResult.Straight, 5);
            valueToCards.Add((int)HandPercentages.HandResult.Flush, 5);
            valueToCards.Add((int)HandPercentages.HandResult.FullHouse, 5);
            valueToCards.Add((int)HandPercentages.HandResult.FourOfKind, 4);
            valueToCards.Add((int)HandPercentages.HandResult.StraightFlush, 5);
            valueToCards.Add((int)HandPercentages.HandResult.RoyalFlush, 5);
            CardsNeededForResult = valueToCards;
        }

        public PokerHandInfo GetHandValue(List<CardInfo> _tableCards, List<CardInfo> _playerCards)
        {
            PokerHandInfo bestHand = new PokerHandInfo();
            var allCards = new List<CardInfo>(_tableCards);
            allCards.AddRange(_playerCards);

            HandPercentagesRO hpPercentagesRO = ChanceCalculator.Instance.getBestHand(allCards, _playerCards, 0, 0, string.Empty);
            // Every non-null result that has a found hand overwrites bestHand, so the last such
            // result in enumeration order is returned.
            foreach (HandFunctionRO temp in hpPercentagesRO)
            {
                if (temp == null)
                {
                    continue;
                }
                if (temp.foundHand == null)
                {
                    continue;
                }

                bestHand.HandValue = temp.foundHand[0];
                bestHand.CardsForResult.Clear();
                bestHand.SideCards.Clear();

                // The rank must be one of the ten keys set in the constructor, or this lookup
                // throws.
                int cardsToAdd = CardsNeededForResult[bestHand.HandValue];
                // Example: for ThreeOfKind with five found cards, the first three go to
                // CardsForResult and the last two go to SideCards.
                for (int i = 0; i < temp.foundHandCards.Count; i++)
                {
                    if (i < cardsToAdd)
                    {
                        bestHand.CardsForResult.Add(temp.foundHandCards[i]);
                    }
                    else
                    {
                        bestHand.SideCards.Add(temp.foundHandCards[i]);
                    }
                }
            }

            return bestHand;
        }

        /// <summary>
        /// Requires at least one player, since hands[0] is read, and each player needs two hole
        /// cards, since the log line reads HandCards[0] and [1].
        /// </summary>
        public List<PokerHandInfo> GetWinners(List<PokerPlayerInfo> _players, List<CardInfo> _tableCards, List<PokerPotInfo> _pots)
        {
            List<PokerHandInfo> hands = new List<PokerHandInfo>();
            List<PokerHandInfo> winners = new List<PokerHandInfo>();
            for (int i = 0; i < _players.Count; i++)
            {
                Debug.Log(">> Hand cards: (" + _players[i].HandCards[0].Value + " of " + _players[i].HandCards[0].Suit + "), (" + _players[i].HandCards[1].Value + " of " + _players[i].HandCards[1].Suit + ")");

                PokerHandInfo hand = GetHandValue(_tableCards, _players[i].HandCards);
                hand.PlayerInfo = _players[i];
                // The evaluated hand is stored back on the player as LastHandResult.
                hand.PlayerInfo.LastHandResult = hand;
                hands.Add(hand);
            }

            // Sorts by rank number from highest to lowest, so hands[0] holds the top rank.
            hands = hands.OrderByDescending(x => x.HandValue).ToList();

            int highest = hands[0].HandValue;

            foreach (PokerHandInfo phi in hands)
            {
                if (phi.HandValue == highest)
                {
                    winners.Add(phi); //first add the highest hands
                }
            }

            // This list is never cleared. Removing a hand that is already gone from winners does
            // nothing, so later passes are unaffected.
            List<PokerHandInfo> removeList = new List<PokerHandInfo>();

            int cardsToCheck = CardsNeededForResult[highest];
            //compare the cards that make up for the result
            for (int i = 0; i < cardsToCheck; i++)
            {
                // Example: two OnePair hands, with a pair of 9s against a pair of 7s. At i = 0 the
                // top value is 9, so the 7s hand is dropped.
                winners = winners.OrderByDescending(x => x.CardsForResult[i].Value).ToList();
                var cardValue = winners[0].CardsForResult[i].Value;
                foreach (PokerHandInfo phi in winners)
                {
                    if (phi.CardsForResult[i].Value < cardValue)
                    {
                        removeList.Add(phi);
                    }
                }

                foreach (PokerHandInfo phi in removeList)
                {
                    winners.Remove(phi);
                }
            }

            //now compare if there are sidecards, if there are multiple the highest side card wins
            if (winners.Count > 1)
            {
                // The number of side-card positions compared is taken from the first remaining
                // winner.
                for (int i = 0; i < winners[0].SideCards.Count; i++)
                {
                    winners = winners.OrderByDescending(x => x.SideCards[i].Value).ToList();
                    var cardValue = winners[0].SideCards[i].Value;
                    foreach (PokerHandInfo phi in winners)
                    {
                        if (phi.SideCards[i].Value < cardValue)
                        {
                            removeList.Add(phi);
                        }
                    }

                    foreach (PokerHandInfo phi in removeList)
                    {
                        winners.Remove(phi);
                    }
                }
            }

            // More than one entry means the hands tie on every compared card.
            return winners;
        }

        public void LogValues(PokerHandInfo _phi)
        {
            Debug.Log(_phi.PlayerInfo.Name + ": " + HandNames.GetHandNameByNumber(_phi.HandValue));
            string s = string.Empty;
            foreach (CardInfo card in _phi.CardsForResult)
            {
                s += "Value: " + card.Value + ", Suit: " + card.Suit + " | ";
            }

            s += " ------------- ( ";

            foreach (CardInfo card in _phi.SideCards)
            {
                s += "Value: " + card.Value + ", Suit: " + card.Suit + " | ";
            }

            s += " )";

            Debug.Log(s);

            Debug.Log("------------------------------");
        }
    }

    /// <summary>
    /// One player's evaluated hand. HandValue is the rank number compared in GetWinners,
    /// CardsForResult holds the cards forming the rank, and SideCards holds the rest.
    /// </summary>
    public class PokerHandInfo
    {
        public PokerPlayerInfo PlayerInfo;
        public int AmountPlayerGets;
        public int HandValue;

        public List<CardInfo> CardsForResult = new List<CardInfo>();

        public List<CardInfo> SideCards = new List<CardInfo>();
    }
}
