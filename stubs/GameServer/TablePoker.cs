// A plain Texas hold'em cash table for one client and two seats played by the server (one at a heads-up saloon; they check
// or call, and at a cash table fold rather than put in more than half their chips):
// shuffled cards, blinds, turns, the client's moves, side pots and a showdown decided by hand rank.
// Move types: 3 check/call (also the blinds), 4 bet/raise, 5 fold - the action codes the client sends in requestMove.
// In a sit & go or spin & play saloon the table is a tournament: everyone starts with the same chips for the buy-in and
// fee, blinds rise, busted seats leave with their place, and the player's place and prize end it. A challenge saloon's
// round is such a tournament, heads-up and paid by the challenge's admission: its result is a win or a strike.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    sealed class PokerTable : TableBase
    {
        const int SeatCount = 5, Me = 0, TurnSeconds = 15;
        const int Call = 3, Raise = 4, Fold = 5;

        sealed class Seat
        {
            public int index, userId;
            public string name;
            public bool bot, inHand, folded, allIn, acted;
            public long chips, bet, total, start;
            public List<int> cards = new List<int>();
        }

        readonly Seat[] seats = new Seat[SeatCount];
        readonly List<int> board = new List<int>();
        List<int> deck;
        long buyin, boughtIn, sb, bb, lastRaise, spinPrize;
        int dealer = -1, turn = -1, turnToken, hands, lastActor = -1;
        bool ready, seated, running, away, showOffer, finished;
        Saloon saloon;
        DateTime started;
        static readonly List<Saloon> Saloons = new World().Saloons;

        public override void Handle(string cmd, SfsParams p)
        {
            switch (cmd)
            {
                case "readyToSit": ReadyToSit(p.Long("buyin"), p.Int("userId"), p.Str("locationUid")); break;
                case "requestSeat": TakeSeat(); break;
                case "requestMove":
                    int action = p.Int("action");
                    if (running && turn == Me && action >= Call && action <= Fold) Act(seats[Me], action, p.Long("value"));
                    break;
                case "requestLeaveCurrentGame": Leave(); break;
                case "requestPause": if (seated) Away(p.Bool("mode")); break;
                case "imBack": if (seated) Away(false); break;
                case "requestShowOrHide":
                    if (showOffer && p.Bool("show")) Send("player_cards_revealed", new JsonObject { ["index"] = Me, ["name"] = seats[Me].name, ["cards"] = Cards(seats[Me].cards) });
                    showOffer = false;
                    break;
                case "exitPopup": Send("ExitRoomRequest", new JsonObject { ["moneydiff"] = seated ? seats[Me].chips - boughtIn : 0 }); break;
                case "doRebuy":
                    if (!seated || seats[Me].chips > 0) break;
                    seats[Me].chips += Math.Max(p.Long("buyin"), bb); boughtIn += Math.Max(p.Long("buyin"), bb);
                    if (!running) Later(1000, StartHand);
                    break;
                case "sendEmotion":
                    Send("onEmotionSend", new JsonObject { ["userId"] = p.Int("userId"), ["chatId"] = p.Str("chatId"), ["chatType"] = p.Str("chatType"), ["seatIndex"] = p.Int("seatIndex"), ["nickname"] = seats[Me].name });
                    break;
                case "updateAppearance":
                    Send("updateAppearance", new JsonObject { ["hatId"] = p.Int("hatId"), ["shirtId"] = p.Int("shirtId"), ["buttonId"] = p.Int("buttonId"), ["index"] = p.Int("index") });
                    break;
                case "updateConsumables": Send("OnConsumableUpdate", new JsonObject { ["consumables"] = new JsonArray() }); break;
            }
        }

        void ReadyToSit(long amount, int userId, string uid)
        {
            if (ready) return;
            ready = true;
            buyin = amount > 0 ? amount : 1000;
            saloon = Saloons.FirstOrDefault(x => x.Uid == uid);
            bb = saloon != null ? saloon.Big : Math.Max(2, buyin / 50 / 2 * 2);
            sb = saloon != null ? saloon.Small : bb / 2;
            lastRaise = bb;
            long stack = Tourney ? World.TourneyChips : buyin;
            seats[Me] = new Seat { index = Me, userId = userId, name = World.Api?.Nickname(userId) ?? "Player " + userId };
            this.userId = userId;
            World.Api?.TableOpen(userId, room, true);
            // A heads-up saloon seats one plain seat beside the player, any other two.
            int[] bots = Seats == 2 ? new[] { 1 } : new[] { 2, 4 };
            for (int b = 0; b < bots.Length; b++)
                seats[bots[b]] = new Seat { index = bots[b], userId = -1 - b, name = b == 0 ? "Bill" : "Annie", bot = true, chips = stack };
            JsonArray players = new JsonArray(bots.Select(b => (JsonNode)PlayerJson(seats[b], 0)).ToArray());
            Send("initRoom", new JsonObject
            {
                ["name"] = room, ["seatIndex"] = Me,
                ["initRoomData"] = new JsonObject
                {
                    ["setPlayerInTurnIndex"] = -1, ["setPlayerInTurnTime"] = 0, ["rematchCost"] = 0, ["turnInfo"] = TurnJson(null),
                    ["dealVersion"] = "v2", ["playersToSetOnTable"] = new JsonArray(), ["seats"] = Seats, ["tableCards"] = new JsonArray(),
                    ["dealer"] = dealer, ["smallblind"] = sb, ["bigblind"] = bb, ["handbetamount"] = 0, ["potSize"] = 0, ["isTutorial"] = saloon != null && saloon.Tutorial,
                    ["roundsStarted"] = hands, ["tourneyStarted"] = Tourney && hands > 0, ["spinAndPlayPrize"] = spinPrize, ["playerData"] = players,
                },
            });
        }

        void TakeSeat()
        {
            if (!ready || seated) return;
            seated = true;
            seats[Me].chips = Tourney ? World.TourneyChips : buyin; boughtIn = seats[Me].chips;
            Send("UserJoined", PlayerJson(seats[Me], Challenge ? 0 : buyin + (Tourney ? saloon.Fee : 0)));
            if (Spin)
            {
                int draw = Random.Shared.Next(100), multi = World.SpinPrizes.First(x => (draw -= x.chance) < 0).multi;
                spinPrize = buyin * multi;
                Send("spin_and_play_spin", new JsonObject { ["prize"] = spinPrize, ["place"] = -1, ["prizeConfig"] = SpinConfig() });
            }
            started = DateTime.UtcNow;
            if (!running) Later(1000, StartHand);
        }

        JsonObject PlayerJson(Seat s, long deducted)
        {
            return new JsonObject
            {
                ["phpId"] = s.userId, ["index"] = s.index, ["seatId"] = s.index, ["user_id"] = s.userId, ["player_name"] = s.name,
                ["gametype"] = "cashgame", ["type"] = "connected", ["chips"] = s.chips, ["chipsDeducted"] = deducted, ["isBot"] = s.bot,
                ["hascards"] = s.inHand && !s.folded, ["isAway"] = false, ["isInRebuyMode"] = false, ["chipsBroughtToTable"] = deducted,
                ["handbetamount"] = s.bet,
                ["playerData"] = new JsonObject
                {
                    ["facebookId"] = "", ["gopId"] = s.userId, ["level"] = 1, ["chipsBank"] = s.chips, ["nickname"] = s.name, ["email"] = "",
                    ["gender"] = s.name == "Annie" ? "FEMALE" : "MALE", ["firstname"] = s.name, ["lastname"] = "", ["avatarUrl"] = "",
                    ["looks"] = new JsonObject { ["hatId"] = -1, ["shirtId"] = -1, ["pinId"] = -1 },
                },
            };
        }

        int Seats { get { return saloon != null ? saloon.Seats : SeatCount; } }
        bool Tourney { get { return saloon != null && (saloon.IsTourney || saloon.IsChallenge); } }
        bool Challenge { get { return saloon != null && saloon.IsChallenge; } }
        bool Spin { get { return saloon != null && saloon.Type == "SPIN_AND_PLAY_SALOON"; } }

        JsonArray SpinConfig()
        {
            return World.Arr(World.SpinPrizes, x => new JsonObject { ["multi"] = x.multi, ["prize"] = buyin * x.multi, ["chance"] = x.chance });
        }

        IEnumerable<Seat> Taken() { return seats.Where(s => s != null && (s.bot || seated)); }
        IEnumerable<Seat> Alive() { return seats.Where(s => s != null && s.inHand && !s.folded); }

        int Next(int from, Func<Seat, bool> ok)
        {
            for (int i = 1; i <= Seats; i++)
            {
                Seat s = seats[(from + i + Seats) % Seats];
                if (s != null && ok(s)) return s.index;
            }
            return -1;
        }

        void StartHand()
        {
            if (running || !seated || finished) return;
            if (Tourney)
            {
                int level = Math.Min(hands / 2, World.BlindLevels - 1);
                sb = saloon.Small << level; bb = saloon.Big << level;
            }
            else foreach (Seat s in Taken()) if (s.bot && s.chips == 0) s.chips = buyin;
            if (seats[Me].chips == 0) { Send("onRebuyStatus", new JsonObject { ["cooldownTime"] = 0 }); return; }
            running = true;
            showOffer = false;
            hands++;
            board.Clear();
            deck = Shuffled(1);
            foreach (Seat s in Taken()) { s.inHand = true; s.folded = s.allIn = s.acted = false; s.bet = s.total = 0; s.start = s.chips; s.cards.Clear(); }
            dealer = Next(dealer, s => s.inHand);
            bool headsUp = Alive().Count() == 2;
            int small = headsUp ? dealer : Next(dealer, s => s.inHand), big = Next(small, s => s.inHand);

            JsonArray chips = new JsonArray();
            for (int i = 0; i < Seats; i++) chips.Add(seats[i] != null && seats[i].inHand ? seats[i].chips : 0);
            Send("newHandStarted", new JsonObject { ["roundsStarted"] = hands, ["playerChips"] = chips });
            Send("dealer_index", new JsonObject { ["dealer_index"] = dealer });
            Put(seats[small], sb, Call, 0);
            Put(seats[big], bb, Call, 0);
            seats[small].acted = seats[big].acted = false;
            lastRaise = bb;

            JsonArray sequence = new JsonArray();
            for (int round = 0; round < 2; round++)
                for (int i = 1, at = dealer; i <= Alive().Count(); i++)
                {
                    at = Next(at, s => s.inHand);
                    seats[at].cards.Add(Draw(deck));
                    sequence.Add(at);
                }
            Send("deal_cards", new JsonObject
            {
                ["big_blind_index"] = big, ["side_bet"] = 0, ["dealer_index"] = dealer, ["big_blind"] = bb, ["min_bet"] = bb, ["animationTime"] = 0,
                ["name"] = room, ["deal_sequence"] = sequence, ["playerindex"] = Me, ["small_blind"] = sb, ["small_blind_index"] = small,
                ["cards"] = Cards(seats[Me].cards),
            });
            Advance(big);
        }

        long MaxBet() { return Alive().Select(s => s.bet).DefaultIfEmpty(0).Max(); }

        // Moves chips from the seat to the table and tells the client about it.
        void Put(Seat s, long amount, int type, long costCall)
        {
            amount = Math.Min(amount, s.chips);
            s.chips -= amount; s.bet += amount; s.total += amount;
            if (s.chips == 0) s.allIn = true;
            s.acted = true;
            lastActor = s.index;
            Send("Move", new JsonObject
            {
                ["index"] = s.index, ["name"] = s.name, ["can_check"] = costCall == 0, ["costCall"] = costCall, ["money"] = amount,
                ["type"] = type, ["chipsLeft"] = s.chips,
            });
        }

        // What the seat may do now; with no seat (the room snapshot between hands) everything is zero.
        JsonObject TurnJson(Seat s)
        {
            long cost = s == null ? 0 : Math.Min(MaxBet() - s.bet, s.chips);
            long minRaise = s == null ? 0 : Math.Min(s.chips, MaxBet() - s.bet + Math.Max(lastRaise, bb));
            return new JsonObject
            {
                ["index"] = s == null ? -1 : s.index, ["name"] = s == null ? "" : s.name, ["minRaise"] = minRaise, ["costCall"] = cost,
                ["chipAmount"] = s == null ? 0 : s.chips, ["potAmount"] = seats.Where(x => x != null).Sum(x => x.total), ["turntime"] = TurnSeconds,
                ["maxRaise"] = s == null ? 0 : s.chips, ["betAmount"] = s == null ? 0 : s.bet, ["raiseSteps"] = 4,
            };
        }

        void StartTurn(Seat s)
        {
            turn = s.index;
            long cost = Math.Min(MaxBet() - s.bet, s.chips);
            Send("TurnStart", TurnJson(s));
            if (s.bot) { Act(s, !Tourney && cost * 2 > s.chips ? Fold : Call, 0); return; }
            if (away) { Act(s, cost > 0 ? Fold : Call, 0); return; }
            int token = ++turnToken;
            Later(TurnSeconds * 1000 + 2000, () => { if (running && token == turnToken && turn == s.index) { Away(true); Act(s, cost > 0 ? Fold : Call, 0); } });
        }

        void Act(Seat s, int action, long value)
        {
            turn = -1;
            turnToken++;
            long max = MaxBet(), cost = Math.Min(max - s.bet, s.chips);
            if (action == Fold)
            {
                s.folded = true;
                s.acted = true;
                lastActor = s.index;
                Send("Move", new JsonObject { ["index"] = s.index, ["name"] = s.name, ["can_check"] = cost == 0, ["costCall"] = cost, ["money"] = 0, ["type"] = Fold, ["chipsLeft"] = s.chips });
            }
            else if (action == Raise && value > cost && s.chips > cost)
            {
                long put = Math.Clamp(value, Math.Min(s.chips, cost + Math.Max(lastRaise, bb)), s.chips);
                long raise = s.bet + put - max;
                if (raise >= lastRaise) lastRaise = raise;
                foreach (Seat o in Alive()) o.acted = false;
                Put(s, put, Raise, cost);
            }
            else Put(s, cost, Call, cost);
            Advance(s.index);
        }

        // Hands the turn on, or closes the betting round when everyone still able to act has matched the highest bet.
        void Advance(int from)
        {
            if (Alive().Count() == 1) { Payout(true); return; }
            long max = MaxBet();
            int canAct = Alive().Count(s => !s.allIn);
            int next = Next(from, s => s.inHand && !s.folded && !s.allIn && (!s.acted || s.bet < max));
            if (next != -1 && !(canAct == 1 && seats[next].bet >= max)) { StartTurn(seats[next]); return; }
            foreach (Seat s in Alive()) { s.bet = 0; s.acted = false; }
            lastRaise = bb;
            if (board.Count == 5) { Showdown(); return; }
            int count = board.Count == 0 ? 3 : 1;
            List<int> cards = new List<int>();
            for (int i = 0; i < count; i++) cards.Add(Draw(deck));
            board.AddRange(cards);
            Send("new_round", new JsonObject { ["name"] = room, ["round"] = board.Count - 2, ["cards"] = Cards(cards) });
            if (Alive().Count(s => !s.allIn) <= 1) { Advance(dealer); return; }
            StartTurn(seats[Next(dealer, s => s.inHand && !s.folded && !s.allIn)]);
        }

        void Showdown()
        {
            foreach (Seat s in Alive())
                Send("player_cards_revealed", new JsonObject { ["index"] = s.index, ["name"] = s.name, ["cards"] = Cards(s.cards) });
            Payout(false);
        }

        // Splits the pot in layers of contribution (main pot, side pots) among the best hands still in; an uncalled
        // top layer goes back to the one who bet it.
        void Payout(bool premature)
        {
            running = false;
            turn = -1;
            List<Seat> all = seats.Where(s => s != null && s.inHand).ToList();
            List<Seat> alive = Alive().ToList();
            Dictionary<Seat, HandValue> value = alive.ToDictionary(s => s, s => HandValue.Best(s.cards.Concat(board).ToList()));
            Dictionary<Seat, List<(long amount, int pot)>> wins = alive.ToDictionary(s => s, s => new List<(long, int)>());
            Dictionary<Seat, long> left = all.ToDictionary(s => s, s => s.total);
            long returned = 0;
            int returnedTo = -1, pot = 0;
            while (alive.Any(s => left[s] > 0))
            {
                List<Seat> eligible = alive.Where(s => left[s] > 0).ToList();
                long level = eligible.Min(s => left[s]), layer = 0;
                int contributors = 0;
                foreach (Seat s in all)
                {
                    long take = Math.Min(left[s], level);
                    if (take > 0) contributors++;
                    left[s] -= take; layer += take;
                }
                if (!alive.Any(s => left[s] > 0))
                    foreach (Seat f in all.Where(x => left[x] > 0)) { layer += left[f]; left[f] = 0; contributors++; }
                if (contributors == 1)
                {
                    returned = layer; returnedTo = eligible[0].index; eligible[0].chips += layer;
                    continue;
                }
                HandValue best = eligible.Select(s => value[s]).Max();
                List<Seat> winners = eligible.Where(s => value[s].CompareTo(best) == 0).ToList();
                for (int i = 0; i < winners.Count; i++)
                {
                    long share = layer / winners.Count + (i == 0 ? layer % winners.Count : 0);
                    winners[i].chips += share;
                    wins[winners[i]].Add((share, pot));
                }
                pot++;
            }

            JsonArray players = new JsonArray(), result = new JsonArray(), chipsValue = new JsonArray();
            foreach (Seat s in alive)
            {
                HandValue v = value[s];
                JsonArray win = new JsonArray();
                foreach ((long amount, int p) in wins[s]) win.Add(new JsonObject { ["win_amount"] = amount, ["pot_index"] = p });
                Func<JsonObject> entry = () => new JsonObject
                {
                    ["hand_type"] = premature ? "" : v.Name, ["hand_type_int"] = premature ? -1 : v.Category, ["hand_hi"] = v.High, ["index"] = s.index,
                    ["userId"] = s.userId, ["name"] = s.name, ["facebookId"] = "", ["hatId"] = -1,
                    ["betted"] = s.total - (s.index == returnedTo ? returned : 0), ["hand_cards"] = premature ? "" : v.Text, ["avatarUrl"] = "",
                    ["pocketcards"] = Cards(s.cards), ["win"] = win.DeepClone(), ["cards"] = Cards(premature ? new List<int>() : v.Cards),
                };
                players.Add(entry());
                result.Add(entry());
            }
            foreach (Seat s in Taken()) chipsValue.Add(new JsonObject { ["index"] = s.index, ["chipsLeft"] = s.chips });
            // A hand won without a showdown lets its winner choose to show the cards while they are still on the table.
            showOffer = premature && alive[0].index == Me;
            if (showOffer) Send("showorhidecards", new JsonObject { ["index"] = Me, ["name"] = seats[Me].name, ["time"] = 3 });
            Send("devide_win", new JsonObject
            {
                ["num_winners"] = wins.Count(w => w.Value.Count > 0), ["MaxBettingPlayerGetsBack"] = returned, ["name"] = room, ["timeToShowWin"] = 3,
                ["lastBettingPlayerIndex"] = lastActor, ["MaxBettingPlayerGetsBackAtIndex"] = returnedTo, ["premature"] = premature,
                ["playersChipsValue"] = chipsValue, ["players"] = players, ["handResult"] = result, ["tableCards"] = Cards(board), ["roundsStarted"] = hands,
            });
            foreach (Seat s in all) { s.inHand = false; s.total = s.bet = 0; }
            if (Tourney) Eliminate();
            Later(5000, StartHand);
        }

        // Seats left without chips are out; those busted in the same hand are placed by the chips they began it with.
        // The player's own place (or the last seat standing) ends the tournament with its result and prize.
        void Eliminate()
        {
            List<Seat> left = Taken().Where(s => s.chips > 0).ToList();
            List<Seat> busted = Taken().Where(s => s.chips == 0).OrderByDescending(s => s.start).ThenBy(s => s.bot).ToList();
            for (int i = 0; i < busted.Count; i++)
            {
                Seat s = busted[i];
                if (!s.bot) { Result(left.Count + i); continue; }
                seats[s.index] = null;
                Send("UserLeft", new JsonObject { ["index"] = s.index, ["reason"] = "busted", ["name"] = s.name, ["finalposition"] = left.Count + i, ["type"] = "tournament", ["chipsLeft"] = 0, ["chipsResult"] = 0 });
            }
            if (left.Count == 1 && left[0].index == Me) Result(0);
        }

        void Result(int place)
        {
            finished = true;
            if (Challenge)
            {
                // The round counts in the user's challenge; once its last hand has been shown (timeToShowWin) the player's seat is
                // freed, and the client goes back to the challenge popup.
                World.Api?.ChallengeRound(seats[Me].userId, place == 0);
                seated = false;
                Later(3000, () => Send("UserLeft", new JsonObject { ["index"] = Me, ["reason"] = "finished", ["name"] = seats[Me].name, ["finalposition"] = place, ["type"] = "tournament", ["chipsLeft"] = 0, ["chipsResult"] = 0 }));
                return;
            }
            long prize = Spin ? (place == 0 ? spinPrize : 0) : place < World.PrizeShares.Length ? buyin * 3 * World.PrizeShares[place] / 100 : 0;
            if (Spin) Send("spin_and_play_results", new JsonObject { ["prize"] = prize, ["place"] = place, ["prizeConfig"] = SpinConfig() });
            else Send("sit_n_go_results", new JsonObject { ["place"] = place, ["prize"] = prize, ["badgeProgressionMade"] = place == 0, ["tournamentDuration"] = (int)(DateTime.UtcNow - started).TotalSeconds });
        }

        // Sitting out: the seat's turns are played at once (check or fold) until the player is back.
        void Away(bool on)
        {
            if (away == on) return;
            away = on;
            Send(on ? "playerIsAway" : "playerIsBack", new JsonObject { ["playerGopId"] = seats[Me].userId, ["seatIndex"] = Me, ["name"] = seats[Me].name });
            if (on && running && turn == Me) Act(seats[Me], MaxBet() > seats[Me].bet ? Fold : Call, 0);
        }

        void Leave()
        {
            if (!seated) return;
            Seat me = seats[Me];
            if (running && turn == Me) Act(me, Fold, 0);
            seated = false;
            me.inHand = false;
            Send("UserLeft", new JsonObject
            {
                ["index"] = Me, ["reason"] = "leave", ["name"] = me.name, ["finalposition"] = Tourney ? Taken().Count() : 0, ["type"] = Tourney ? "tournament" : "cashgame",
                ["chipsLeft"] = Tourney ? 0 : me.chips, ["chipsResult"] = Tourney ? 0 : me.chips - boughtIn,
            });
            me.chips = 0;
        }
    }

    // A poker hand's value: category 0 (high card) .. 9 (royal flush), then the ranks that break ties.
    sealed class HandValue : IComparable<HandValue>
    {
        static readonly string[] Names = { "highcard", "pair", "twopairs", "trips", "straight", "flush", "fullhouse", "quads", "straightflush", "royalflush" };
        public int Category, High;
        public long Score;
        public List<int> Cards = new List<int>();
        public string Name { get { return Names[Category]; } }
        public string Text { get { return string.Join(" ", Cards.Select(c => "23456789TJQKA"[c % 13] + "" + "CDHS"[c / 13])); } }

        public int CompareTo(HandValue o) { return Score.CompareTo(o.Score); }

        // The best five of up to seven cards; fewer than five cards are valued as they are.
        public static HandValue Best(List<int> cards)
        {
            if (cards.Count <= 5) return Of(cards);
            HandValue best = null;
            int n = cards.Count;
            for (int a = 0; a < n; a++)
                for (int b = a + 1; b < n; b++)
                {
                    HandValue v = Of(cards.Where((c, i) => i != a && i != b).ToList());
                    if (best == null || v.Score > best.Score) best = v;
                }
            return best;
        }

        static HandValue Of(List<int> five)
        {
            List<IGrouping<int, int>> groups = five.GroupBy(c => c % 13).OrderByDescending(g => g.Count()).ThenByDescending(g => g.Key).ToList();
            List<int> ranks = groups.Select(g => g.Key).ToList();
            bool flush = five.Count == 5 && five.All(c => c / 13 == five[0] / 13);
            int straightHigh = -1;
            if (five.Count == 5 && ranks.Count == 5)
            {
                if (ranks[0] - ranks[4] == 4) straightHigh = ranks[0];
                else if (ranks.SequenceEqual(new[] { 12, 3, 2, 1, 0 })) { straightHigh = 3; ranks = new List<int> { 3, 2, 1, 0, -1 }; }
            }
            int top = groups[0].Count(), second = groups.Count > 1 ? groups[1].Count() : 0;
            int cat = straightHigh >= 0 && flush ? (straightHigh == 12 ? 9 : 8) : top == 4 ? 7 : top == 3 && second == 2 ? 6 : flush ? 5
                : straightHigh >= 0 ? 4 : top == 3 ? 3 : top == 2 && second == 2 ? 2 : top == 2 ? 1 : 0;
            long score = cat;
            for (int i = 0; i < 5; i++) score = score * 16 + (i < ranks.Count ? ranks[i] + 1 : 0);
            List<int> ordered = groups.SelectMany(g => five.Where(c => c % 13 == g.Key)).ToList();
            return new HandValue { Category = cat, High = straightHigh >= 0 ? straightHigh : ranks[0], Score = score, Cards = ordered };
        }
    }
}
