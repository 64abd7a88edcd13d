// A plain blackjack table for one client against the dealer: six shuffled decks, bet, deal, hit, stand, double,
// one split, the dealer draws to 17 (stands on soft 17); wins pay 2x the bet, blackjack 2.5x, a push returns it.
// Hand ids: 0 the dealer, 1 the player's hand, 2 the second hand after a split.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    sealed class BlackjackTable : TableBase
    {
        const int Hidden = 13;

        sealed class Hand
        {
            public int id;
            public double bet, won;
            public bool done;
            public List<int> cards = new List<int>();
        }

        List<int> shoe = new List<int>();
        readonly List<Hand> hands = new List<Hand>();
        Hand dealer;
        int current;
        bool seated, playing;
        double net;

        public override void Handle(string cmd, SfsParams p)
        {
            switch (cmd)
            {
                case "readyToPlay":
                    if (seated) break;
                    seated = true;
                    int userId = p.Int("userId"), config = p.Int("chosenBetsConfig");
                    Send("UserJoined", new JsonObject
                    {
                        ["index"] = 0, ["userId"] = userId, ["chosenBetConfig"] = config >= 1 && config <= 3 ? config : -1,
                        ["playerData"] = new JsonObject
                        {
                            ["level"] = 1, ["gender"] = "MALE", ["nickname"] = World.Api?.Nickname(userId) ?? "Player " + userId,
                            ["looks"] = new JsonObject { ["shirtId"] = -1, ["hatId"] = -1, ["pinId"] = -1 },
                        },
                    });
                    Send("ask_bet", new JsonObject { ["bets"] = new JsonArray() });
                    break;
                case "processAction": Action(p.Str("action"), p.Dbl("betAmount")); break;
                case "requestExitBlackjack": Send("ExitRoomRequest", new JsonObject { ["moneydiff"] = net }); break;
                case "handleExitGame": Send("LeaveGame", new JsonObject()); seated = false; break;
            }
        }

        void Action(string action, double amount)
        {
            if (!seated) return;
            if (action == "bet") { if (!playing && amount > 0) Deal(amount); return; }
            if (!playing || current >= hands.Count) return;
            Hand h = hands[current];
            switch (action)
            {
                case "hit":
                    h.cards.Add(Draw());
                    Send("hit", new JsonObject { ["newHand"] = HandJson(h) });
                    if (High(h) >= 21) { h.done = true; NextHand(); }
                    else Ask(h);
                    break;
                case "stand": h.done = true; NextHand(); break;
                case "double":
                    if (h.cards.Count != 2) break;
                    net -= h.bet; h.bet *= 2; h.cards.Add(Draw()); h.done = true;
                    Send("double", new JsonObject { ["newHand"] = HandJson(h) });
                    NextHand();
                    break;
                case "split":
                    if (!CanSplit(h)) break;
                    Hand second = new Hand { id = 2, bet = h.bet };
                    net -= h.bet;
                    second.cards.Add(h.cards[1]);
                    h.cards.RemoveAt(1);
                    h.cards.Add(Draw()); second.cards.Add(Draw());
                    hands.Add(second);
                    Send("split", new JsonObject { ["hand1"] = HandJson(h), ["hand2"] = HandJson(second) });
                    Ask(h);
                    break;
            }
        }

        int Draw()
        {
            if (shoe.Count < 20) shoe = Shuffled(6);
            return TableBase.Draw(shoe);
        }

        void Deal(double amount)
        {
            playing = true;
            net -= amount;
            hands.Clear();
            Hand h = new Hand { id = 1, bet = amount };
            dealer = new Hand { id = 0 };
            h.cards.Add(Draw()); dealer.cards.Add(Draw()); h.cards.Add(Draw()); dealer.cards.Add(Draw());
            hands.Add(h);
            current = 0;
            JsonObject shown = HandJson(new Hand { id = 0, cards = { dealer.cards[0] } });
            shown["cards"].AsArray().Add(new JsonObject { ["suit"] = 0, ["value"] = Hidden });
            Send("init_round", new JsonObject { ["playerHand"] = HandJson(h), ["dealerHand"] = shown });
            if (High(h) == 21 || High(dealer) == 21) { h.done = true; Finish(); }
            else Ask(h);
        }

        bool CanSplit(Hand h) { return hands.Count == 1 && h.cards.Count == 2 && Points(h.cards[0]) == Points(h.cards[1]); }

        void Ask(Hand h)
        {
            Send("next_action", new JsonObject
            {
                ["handId"] = h.id, ["handValue"] = h.bet, ["hit"] = true, ["stand"] = true, ["double"] = h.cards.Count == 2, ["split"] = CanSplit(h),
            });
        }

        void NextHand()
        {
            while (current < hands.Count && hands[current].done) current++;
            if (current < hands.Count) Ask(hands[current]);
            else Finish();
        }

        // The dealer shows the hidden card and draws to 17 unless every hand is bust, then the hands are paid.
        void Finish()
        {
            if (hands.Any(h => Low(h) <= 21)) while (High(dealer) < 17) dealer.cards.Add(Draw());
            Send("dealer_cards", new JsonObject { ["newHand"] = HandJson(dealer, true) });
            int d = High(dealer);
            bool dealerBj = IsBlackjack(dealer);
            JsonArray result = new JsonArray();
            foreach (Hand h in hands)
            {
                int v = High(h);
                if (v > 21) h.won = 0;
                else if (IsBlackjack(h) && !dealerBj) h.won = h.bet * 2.5;
                else if (dealerBj && !IsBlackjack(h)) h.won = 0;
                else if (d > 21 || v > d) h.won = h.bet * 2;
                else h.won = v == d ? h.bet : 0;
                net += h.won;
                result.Add(HandJson(h));
            }
            Send("end_round", new JsonObject { ["hands"] = result });
            playing = false;
            Send("ask_bet", new JsonObject { ["bets"] = new JsonArray() });
        }

        bool IsBlackjack(Hand h) { return h.cards.Count == 2 && High(h) == 21 && hands.Count == 1; }

        static int Points(int c) { int v = c % 13; return v == 12 ? 1 : Math.Min(v + 2, 10); }
        static int Low(Hand h) { return h.cards.Sum(Points); }
        static int High(Hand h) { return h.cards.Any(c => c % 13 == 12) && Low(h) + 10 <= 21 ? Low(h) + 10 : Low(h); }

        // handValues is [ace as 11, ace as 1]: the client shows the first while it is 21 or less.
        static JsonArray Values(List<int> cards)
        {
            int low = cards.Sum(Points);
            return new JsonArray(cards.Any(c => c % 13 == 12) ? low + 10 : low, low);
        }

        JsonObject HandJson(Hand h, bool perCard = false)
        {
            JsonObject o = new JsonObject
            {
                ["id"] = h.id, ["blackjack"] = IsBlackjack(h), ["amountWon"] = h.won, ["amountBet"] = h.bet, ["busted"] = Low(h) > 21,
                ["xpWon"] = 0, ["handValues"] = Values(h.cards), ["cards"] = Cards(h.cards),
            };
            if (perCard)
            {
                JsonArray per = new JsonArray();
                for (int i = 1; i <= h.cards.Count; i++) per.Add(Values(h.cards.Take(i).ToList()));
                o["handValuesPerCard"] = per;
            }
            return o;
        }
    }
}
