/*
 * Tests for poker hand ranking and win odds, building cards from short text such as "Ah Td" with
 * Cards. PokerHandData ranks one hand against the board, or picks the winners among several
 * players, and ChanceCalculator writes each player's win chance into that player's HandValue. Each
 * case lists the board first and then the hole cards.
 */
using System.Collections.Generic;
using System.Linq;
using com.norvira.chancecalculator;
using Xunit;

namespace Game.Tests
{
    // Hand ranking and odds, through PokerHandData and ChanceCalculator as the game calls them.
    public class ChanceCalculatorTests
    {
        // "Ah Td 2c" -> cards in the server's numbers: value 0-12 (two..ace), suit clubs, diamonds, hearts, spades.
        private static List<CardInfo> Cards(string _text)
        {
            // Each token gives its suit as the index of its second letter in "cdhs" and its value
            // as the index of its first letter in the rank string; "Td" gives suit 1, value 8. An
            // empty string gives no cards, which is the preflop board.
            return _text.Split(' ', System.StringSplitOptions.RemoveEmptyEntries)
                .Select(c => new CardInfo("cdhs".IndexOf(c[1]), "23456789TJQKA".IndexOf(c[0]))).ToList();
        }

        private static PokerPlayerInfo Player(string _name, string _hand)
        {
            return new PokerPlayerInfo { Name = _name, HandCards = Cards(_hand) };
        }

        [Theory]
        [InlineData("2c 7d 9h Js Kc", "4d 5h", HandPercentages.HandResult.HighCard)]
        [InlineData("2c 7d 9h Js Kc", "Kd 5h", HandPercentages.HandResult.OnePair)]
        [InlineData("2c 7d 9h Js Kc", "Kd 9c", HandPercentages.HandResult.TwoPairs)]
        [InlineData("2c 7d 9h Js Kc", "Kd Kh", HandPercentages.HandResult.ThreeOfKind)]
        [InlineData("Ah 2c 3d 4s 9h", "5c Kd", HandPercentages.HandResult.Straight)]
        [InlineData("2h 7h 9h Js Kc", "4h 5h", HandPercentages.HandResult.Flush)]
        [InlineData("2c 2d 9h Js Kc", "Kd Kh", HandPercentages.HandResult.FullHouse)]
        [InlineData("2c 2d 9h Js Kc", "2h 2s", HandPercentages.HandResult.FourOfKind)]
        [InlineData("Ah 2h 3h 4h 9c", "5h Kd", HandPercentages.HandResult.StraightFlush)]
        [InlineData("Ts Js Qs 2c 3d", "Ks As", HandPercentages.HandResult.RoyalFlush)]
        public void FindsEachHandClass(string _table, string _hand, HandPercentages.HandResult _expected)
        {
            PokerHandInfo hand = new PokerHandData().GetHandValue(Cards(_table), Cards(_hand));
            // The rank is compared through the enum's integer value.
            Assert.Equal((int)_expected, hand.HandValue);
            // The ranking cards and kickers always add up to five, for example a pair gives 2 + 3.
            Assert.Equal(5, hand.CardsForResult.Count + hand.SideCards.Count);
        }

        [Theory]
        [InlineData("2c 7d 9h Js Kc", "Kd Kh", "Ad Qh", "1")]          // trips beat ace high
        [InlineData("Ah 9c 7d 4s 2h", "Ad Kc", "As Qd", "1")]          // pair of aces, king kicker decides
        [InlineData("Kh Kc 7d 4s 2h", "7c 3d", "4c Ad", "1")]          // second pair decides before the kicker
        [InlineData("Kh Kc 7d 7s 2h", "Ac 3d", "Qc 3h", "1")]          // same two pairs, kicker decides
        [InlineData("Kh Kc 7d 7s 2h", "Kd 3c", "7h 2c", "1")]          // kings full beat sevens full
        [InlineData("2h 3c 4d 5s 9h", "Ac Kd", "6c Kh", "2")]          // six-high straight beats the wheel
        [InlineData("Ah Th 7h 4h 2c", "Kh 3s", "Qh Js", "1")]          // higher flush
        [InlineData("Ah Jc 8d 5s 3h", "Kc 2d", "Kd 4c", "12")]         // A-K-J-8-5 each: the sixth card does not count
        [InlineData("Th Jc Qd Ks Ah", "2c 3d", "4c 5d", "12")]         // the board plays: split
        public void GetWinnersComparesKickers(string _table, string _hand1, string _hand2, string _winners)
        {
            List<PokerPlayerInfo> players = new List<PokerPlayerInfo> { Player("1", _hand1), Player("2", _hand2) };
            List<PokerHandInfo> winners = new PokerHandData().GetWinners(players, Cards(_table), new List<PokerPotInfo>());
            // Winners' names are sorted and joined together, so "12" means both players split the
            // pot.
            Assert.Equal(_winners, string.Concat(winners.Select(w => w.PlayerInfo.Name).OrderBy(n => n)));
        }

        [Theory]
        [InlineData("Ah Th 7h 4c 2s", "Kh 3h", "As Kd", 100.0, 0.0, 0.001)]       // made flush against a pair on the river
        [InlineData("Th Jc Qd Ks Ah", "2c 3d", "4c 5d", 50.0, 50.0, 0.001)]       // board straight: split
        [InlineData("Kh 8h 7c Jd", "4h 2h", "Ks Qd", 100.0 * 9 / 44, 100.0 * 35 / 44, 0.001)] // turn: 9 hearts of 44 cards
        [InlineData("", "As Ah", "Ks Kh", 82.0, 18.0, 2.5)]                       // preflop, seeded sample
        public void WinChances(string _table, string _hand1, string _hand2, double _chance1, double _chance2, double _tolerance)
        {
            // 44 is the number of river cards left: 52 less the 4 board cards and the 4 hole
            // cards.
            List<PokerPlayerInfo> players = new List<PokerPlayerInfo> { Player("1", _hand1), Player("2", _hand2) };
            // The results are written into each player's HandValue rather than returned.
            ChanceCalculator.Instance.CalculateChances(players, Cards(_table));
            float first = players[0].HandValue.WinChance;
            Assert.InRange(players[0].HandValue.WinChance, _chance1 - _tolerance, _chance1 + _tolerance);
            Assert.InRange(players[1].HandValue.WinChance, _chance2 - _tolerance, _chance2 + _tolerance);

            // Running the calculation again must give exactly the same chance, which holds the
            // preflop case's sampling to a repeatable seed.
            ChanceCalculator.Instance.CalculateChances(players, Cards(_table));
            Assert.Equal(first, players[0].HandValue.WinChance);
        }

        [Fact]
        public void ProxyNamesTheBestHandForTheIndicator()
        {
            // Two cards that share the second argument, 12, are expected to read as a pair; a
            // third one on the board turns it into three of a kind.
            List<PokerCard> hand = new List<PokerCard> { new PokerCard(0, 12), new PokerCard(3, 12) };
            Assert.Equal("handranks_pair", Singleton<ChanceCalculatorProxy>.Instance.GetBestHand(hand, new List<PokerCard>()));
            Assert.Equal("handranks_threeofakind", Singleton<ChanceCalculatorProxy>.Instance.GetBestHand(hand, new List<PokerCard> { new PokerCard(2, 12), new PokerCard(1, 3), new PokerCard(2, 7) }));
        }
    }
}
