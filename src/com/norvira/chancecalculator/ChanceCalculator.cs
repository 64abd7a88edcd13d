using System;
using System.Collections.Generic;
using System.Linq;

namespace com.norvira.chancecalculator
{
    /// <summary>
    /// Ranks hold'em hands (the best five of up to seven cards) and works out each player's chance
    /// to win from the cards that are known.
    /// </summary>
    public class ChanceCalculator
    {
        // With more than two board cards missing the boards are sampled; the fixed seed gives the
        // same chances every time.
        private const int SAMPLED_BOARDS = 5000;
        private const int SAMPLE_SEED = 52;

        private static ChanceCalculator instance;

        public static ChanceCalculator Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ChanceCalculator();
                }
                return instance;
            }
        }

        /// <summary>
        /// _allCards already holds the player's cards, so the hand is found from it alone; the other
        /// arguments only label the request (PokerHandData passes 0, 0 and an empty string). The
        /// result holds one entry: the best hand.
        /// </summary>
        public HandPercentagesRO getBestHand(List<CardInfo> _allCards, List<CardInfo> _playerCards, int _playerId, int _round, string _state)
        {
            HandPercentagesRO result = new HandPercentagesRO();
            result.Add(FindBestHand(_allCards));
            return result;
        }

        /// <summary>
        /// Sets each player's HandValue: the hand made now and the chance, in percent, to win at the
        /// showdown. Every way to deal the missing board cards is tried when at most two are missing,
        /// otherwise a seeded sample of boards. Best hands that tie share the board equally. Folded
        /// players' cards are out of the deck and they get 0.
        /// </summary>
        public void CalculateChances(List<PokerPlayerInfo> _players, List<CardInfo> _tableCards)
        {
            PokerCardData deck = new PokerCardData();
            deck.Remove(_tableCards);
            foreach (PokerPlayerInfo player in _players)
            {
                deck.Remove(player.HandCards);
            }

            List<PokerPlayerInfo> inHand = _players.FindAll(p => !p.Folded);
            float[] wins = new float[inHand.Count];
            List<List<CardInfo>> boards = GetBoards(deck.Cards, 5 - _tableCards.Count);
            foreach (List<CardInfo> board in boards)
            {
                List<CardInfo> table = _tableCards.Concat(board).ToList();
                List<int[]> scores = inHand.Select(p => getBestHand(table.Concat(p.HandCards).ToList(), p.HandCards, 0, 0, string.Empty)[0].foundHand).ToList();
                int[] best = scores.Aggregate((a, b) => Compare(a, b) >= 0 ? a : b);
                int winners = scores.Count(s => Compare(s, best) == 0);
                for (int i = 0; i < scores.Count; i++)
                {
                    if (Compare(scores[i], best) == 0)
                    {
                        wins[i] += 1f / winners;
                    }
                }
            }

            foreach (PokerPlayerInfo player in _players)
            {
                HandValue value = new HandValue();
                value.Hand = getBestHand(_tableCards.Concat(player.HandCards).ToList(), player.HandCards, 0, 0, string.Empty)[0].foundHand[0];
                value.WinChance = player.Folded ? 0f : 100f * wins[inHand.IndexOf(player)] / boards.Count;
                player.HandValue = value;
            }
        }

        private List<List<CardInfo>> GetBoards(List<CardInfo> _deck, int _missing)
        {
            List<List<CardInfo>> boards = new List<List<CardInfo>>();
            if (_missing <= 2)
            {
                AddCombinations(_deck, 0, _missing, new List<CardInfo>(), boards);
                return boards;
            }

            Random random = new Random(SAMPLE_SEED);
            for (int n = 0; n < SAMPLED_BOARDS; n++)
            {
                List<CardInfo> cards = new List<CardInfo>(_deck);
                for (int i = 0; i < _missing; i++)
                {
                    int j = random.Next(i, cards.Count);
                    CardInfo card = cards[j];
                    cards[j] = cards[i];
                    cards[i] = card;
                }
                boards.Add(cards.GetRange(0, _missing));
            }
            return boards;
        }

        private void AddCombinations(List<CardInfo> _deck, int _from, int _missing, List<CardInfo> _board, List<List<CardInfo>> _boards)
        {
            if (_missing == 0)
            {
                _boards.Add(new List<CardInfo>(_board));
                return;
            }
            for (int i = _from; i <= _deck.Count - _missing; i++)
            {
                _board.Add(_deck[i]);
                AddCombinations(_deck, i + 1, _missing - 1, _board, _boards);
                _board.RemoveAt(_board.Count - 1);
            }
        }

        /// <summary>
        /// foundHandCards lists the deciding cards first (a wheel runs 5-4-3-2-A), then the kickers,
        /// highest first; foundHand is the hand number followed by those cards' values, so two
        /// hands compare position by position as PokerHandData.GetWinners does.
        /// </summary>
        private HandFunctionRO FindBestHand(List<CardInfo> _cards)
        {
            List<CardInfo> sorted = _cards.OrderByDescending(c => c.Value).ToList();
            List<List<CardInfo>> groups = sorted.GroupBy(c => c.Value).Select(g => g.ToList()).OrderByDescending(g => g.Count).ThenByDescending(g => g[0].Value).ToList();
            List<CardInfo> flush = sorted.GroupBy(c => c.Suit).Select(g => g.ToList()).FirstOrDefault(g => g.Count >= 5);
            List<CardInfo> straightFlush = flush == null ? null : FindStraight(flush);
            List<CardInfo> straight = FindStraight(sorted);
            int first = groups[0].Count;
            int second = groups.Count > 1 ? groups[1].Count : 0;

            if (straightFlush != null)
                return MakeResult(straightFlush[0].Value == 12 ? HandPercentages.HandResult.RoyalFlush : HandPercentages.HandResult.StraightFlush, straightFlush, sorted);
            if (first == 4)
                return MakeResult(HandPercentages.HandResult.FourOfKind, groups[0], sorted);
            if (first == 3 && second >= 2)
                return MakeResult(HandPercentages.HandResult.FullHouse, groups[0].Concat(groups[1].Take(2)), sorted);
            if (flush != null)
                return MakeResult(HandPercentages.HandResult.Flush, flush.Take(5), sorted);
            if (straight != null)
                return MakeResult(HandPercentages.HandResult.Straight, straight, sorted);
            if (first == 3)
                return MakeResult(HandPercentages.HandResult.ThreeOfKind, groups[0], sorted);
            if (first == 2 && second == 2)
                return MakeResult(HandPercentages.HandResult.TwoPairs, groups[0].Concat(groups[1]), sorted);
            if (first == 2)
                return MakeResult(HandPercentages.HandResult.OnePair, groups[0], sorted);
            return MakeResult(HandPercentages.HandResult.HighCard, new List<CardInfo>(), sorted);
        }

        // Five cards of running values, highest first; the ace also counts below the two.
        private List<CardInfo> FindStraight(List<CardInfo> _cards)
        {
            for (int top = 12; top >= 3; top--)
            {
                List<CardInfo> run = new List<CardInfo>();
                for (int v = top; v > top - 5; v--)
                {
                    CardInfo card = _cards.Find(c => c.Value == (v < 0 ? 12 : v));
                    if (card == null)
                    {
                        break;
                    }
                    run.Add(card);
                }
                if (run.Count == 5)
                {
                    return run;
                }
            }
            return null;
        }

        private HandFunctionRO MakeResult(HandPercentages.HandResult _hand, IEnumerable<CardInfo> _cards, List<CardInfo> _sorted)
        {
            HandFunctionRO result = new HandFunctionRO();
            result.foundHandCards = _cards.ToList();
            List<CardInfo> kickers = _sorted.Where(c => !result.foundHandCards.Contains(c)).Take(5 - result.foundHandCards.Count).ToList();
            result.foundHandCards.AddRange(kickers);
            result.foundHand = new[] { (int)_hand }.Concat(result.foundHandCards.Select(c => c.Value)).ToArray();
            return result;
        }

        private static int Compare(int[] _a, int[] _b)
        {
            for (int i = 0; i < Math.Min(_a.Length, _b.Length); i++)
            {
                if (_a[i] != _b[i])
                {
                    return _a[i].CompareTo(_b[i]);
                }
            }
            return 0;
        }
    }

    public class HandPercentages
    {
        // The same order and numbers as the server's hand ranks (highcard 0 ... royalflush 9).
        public enum HandResult
        {
            HighCard,
            OnePair,
            TwoPairs,
            ThreeOfKind,
            Straight,
            Flush,
            FullHouse,
            FourOfKind,
            StraightFlush,
            RoyalFlush
        }
    }

    /// <summary>
    /// What getBestHand answers: one HandFunctionRO, the best hand.
    /// </summary>
    public class HandPercentagesRO : List<HandFunctionRO>
    {
    }

    public class HandFunctionRO
    {
        public int[] foundHand;
        public List<CardInfo> foundHandCards;
    }

    /// <summary>
    /// The hand a player makes now and the chance, in percent, that it wins the showdown.
    /// </summary>
    [System.Serializable]
    public class HandValue
    {
        public int Hand;
        public float WinChance;
    }

    public static class HandNames
    {
        // The localisation keys of the hand names, by hand number.
        private static readonly string[] names = { "handranks_highcard", "handranks_pair", "handranks_twopair", "handranks_threeofakind", "handranks_straight", "handranks_flush", "handranks_fullhouse", "handranks_fourofkind", "handranks_straightflush", "handranks_royalflush" };

        public static string GetHandNameByNumber(int _hand)
        {
            return names[_hand];
        }
    }
}
