using System.Collections.Generic;
using System.Linq;
using com.norvira.chancecalculator;
using com.norvira.gop_tt.client.poker;
using com.norvira.gop_tt.client.worldnav.controller;
using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.gop_tt.communications.api;
using com.norvira.gop_tt.communications.smartfox;
using com.norvira.gop_tt.communications.smartfox.services;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PokerTableTests
    {
        const string Rookie = "r0a1l1"; // cash game, buy-in 100..2000, blinds 5/10, five seats
        const string SitNGo = "r0a2l3", SpinAndPlay = "r0a2l4"; // tournaments: buy-in 1000 + fee 100; buy-ins 100..5000

        public PokerTableTests() { GameSession.Start(); }

        // Joins a saloon's table as StartPokerGame does, without a view (the table's prefabs are not written).
        static PokerController Join(string uid)
        {
            var before = Object.FindObjectsOfType<PokerController>().ToList();
            Singleton<PokerGamesController>.Instance.StartPokerGame(string.Empty, uid, false, 0, 1, 0, true);
            PokerController pc = Object.FindObjectsOfType<PokerController>().First(c => !before.Contains(c));
            Assert.True(GameSession.Until(() => pc.ActiveUsers.ContainsValue((int)Singleton<UserGameInfo>.Instance.userId), 10), "seated");
            return pc;
        }

        static void Leave(PokerController pc)
        {
            var left = new List<PokerPlayerRemoveData>();
            pc.OnUserLeft += d => left.Add(d);
            pc.HandleForceLeave();
            Assert.True(GameSession.Until(() => left.Count > 0, 10), "left the table");
            pc.DestroySession();
            Object.Destroy(pc.gameObject);
            Frames.Step();
        }

        [Fact]
        public void JoinTakesTheBuyinPlaysToTheEndOfTheRoundAndLeavingGivesTheChipsBack()
        {
            long chips = Singleton<UserGameInfo>.Instance.chips;
            PokerController pc = Join(Rookie);
            Assert.Equal(chips - 2000, Singleton<UserGameInfo>.Instance.chips); // no view: the saloon's max buy-in
            var moves = new List<PokerMoveData>();
            var wins = new List<PokerDevideWinningsData>();
            pc.OnMove += m => moves.Add(m);
            pc.OnDevideWin += w => wins.Add(w);
            Assert.True(GameSession.Until(() => wins.Count > 0, 30), "end of the round");
            Assert.Contains(moves, m => m.index == pc.playerSeatIndex); // the controller's own no-view decision
            long myStack = wins[0].valueUpdatePlayer.First(v => v.index == pc.playerSeatIndex).chipsLeft;
            Leave(pc);
            Assert.Equal(chips - 2000 + myStack, Singleton<UserGameInfo>.Instance.chips);
        }

        // The table's client service as PokerController wires it, seated with the buy-in at the saloon's table.
        static PokerClientServerServiceComponent Seat(string uid, long buyin, System.Action<int> seated)
        {
            PokerClientServerServiceComponent svc = Singleton<SmartFoxClientServerCommunicator>.Instance.CreatePokerService("test-" + System.Guid.NewGuid(), "127.0.0.1", Singleton<UserGameInfo>.Instance.userId);
            svc.OnSfResponseTime += v => { };
            svc.OnRoomJoined += () => svc.SendReadyToSit(buyin, "", uid, uid, "1");
            svc.OnInitGameStateData += d => { seated(new PokerRoomData(d).seatIndex); svc.RequestSeat(0); };
            return svc;
        }

        // The service with the decisions a player's buttons send:
        // raise, then call or check to the showdown; fold in the next hand.
        [Fact]
        public void ServicePlaysRaiseCallAndFoldAndTheShowdownHandMatchesTheOddsCalculator()
        {
            int me = -1;
            var myMoves = new List<PokerMoveData>();
            var wins = new List<PokerDevideWinningsData>();
            PokerCardsData deal = null;
            PokerClientServerServiceComponent svc = Seat(Rookie, 2000, seat => me = seat);
            svc.OnDealPlayerCards += d => deal = new PokerCardsData(d);
            svc.OnPlayerMove += d => { var m = new PokerMoveData(d); if (m.index == me) myMoves.Add(m); };
            svc.OnDevideWinnings += d => wins.Add(new PokerDevideWinningsData(d));
            svc.OnPlayersTurnStart += d =>
            {
                var t = new PokerTurnStartData(d);
                if (t.index != me) return;
                if (wins.Count == 1) svc.SubmitUserDecision(5, 0);
                else if (!myMoves.Any(m => m.type == 4)) svc.SubmitUserDecision(4, t.minRaise);
                else svc.SubmitUserDecision(3, t.costCall);
            };
            Assert.True(GameSession.Until(() => wins.Count == 2, 40), "two hands");
            svc.RequestToLeave();

            Assert.Equal(new[] { 4, 5 }, myMoves.Select(m => m.type).Where(t => t != 3).ToArray());
            Location rookie = PlayerNavigationController.Instance.GetLocationByUid(Rookie);
            Assert.Equal(rookie.getBlindByTypeAndLevel(Blind.TYPE_SMALL_BLIND, 0).amount, deal.smallBlind);
            Assert.Equal(rookie.getBlindByTypeAndLevel(Blind.TYPE_BIG_BLIND, 0).amount, deal.bigBlind);
            // Nobody folded in the first hand: what the winners take is what was bet, and my stack shows it.
            PokerDevideWinningsData first = wins[0];
            Assert.Equal(first.players.Sum(p => p.betted), first.players.Sum(p => p.totalWon));
            WinningPlayerData me0 = first.players.First(p => p.index == me);
            Assert.Equal(2000 - me0.betted + me0.totalWon, first.valueUpdatePlayer.First(v => v.index == me).chipsLeft);
            // Hand odds at the table (job 6): the calculator names the same showdown hand as the table.
            string best = Singleton<ChanceCalculatorProxy>.Instance.GetBestHand(me0.pocketCards, first.TableCards);
            Assert.Equal(HandNames.GetHandNameByNumber(me0.handTypeInt), best);
            Singleton<SmartFoxClientServerCommunicator>.Instance.DestroySmartfoxService(svc);
        }
        [Fact]
        public void SitOutAndImBackAtTheTable()
        {
            PokerController pc = Join(Rookie);
            var away = new List<PokerPlayerAwayData>();
            var back = new List<PokerPlayerAwayData>();
            pc.OnPlayerIsAway += d => away.Add(d);
            pc.OnPlayerIsBack += d => back.Add(d);
            pc.HandleOnPauzeGame(true);
            Assert.True(GameSession.Until(() => away.Count == 1, 10), "sitting out");
            pc.HandleOnPlayerAction(8, 0); // the I'm back button
            Assert.True(GameSession.Until(() => back.Count == 1, 10), "back");
            Assert.Equal(pc.playerSeatIndex, back[0].seatIndex);
            Leave(pc);
        }

        // Table chat (job 8): an emoticon goes round the table to the seat's chat; a chat type the client
        // doesn't know is dropped.
        [Fact]
        public void EmoticonSentAtTheTableComesBackToTheSeat()
        {
            PokerController pc = Join(Rookie);
            var got = new List<(int seat, ChatMessageData msg)>();
            pc.OnPlayerChatRecieved += (sender, msg, seat, nick) => got.Add((seat, msg));
            pc.pokerClient.SendEmotionMessage("emoticon_angel", "EMOTICON", pc.playerSeatIndex);
            pc.pokerClient.SendEmotionMessage("howdy", "NO_SUCH_TYPE", pc.playerSeatIndex);
            pc.pokerClient.SendEmotionMessage("emoticon_angry", "EMOTICON", pc.playerSeatIndex);
            Assert.True(GameSession.Until(() => got.Count == 2, 10), "emoticons");
            Assert.Equal(new[] { "emoticon_angel", "emoticon_angry" }, got.Select(g => g.msg.chatId).ToArray());
            Assert.All(got, g => Assert.Equal(pc.playerSeatIndex, g.seat));
            Leave(pc);
        }

        // Big Win events (job 5): the event list, the admission cooldown and the leaderboard; an unknown event
        // gets no leaderboard.
        [Fact]
        public void BigWinEventAdmissionAndLeaderboard()
        {
            BigWinEventController bw = Singleton<BigWinEventController>.Instance;
            var service = Singleton<ExternalCommunicator>.Instance.bigWinService;
            bool updated = false;
            bw.OnBigWinDataUpdated += () => updated = true;
            bw.UpdateBigWinData(0);
            Assert.True(GameSession.Until(() => updated, 10), "event list");
            int id = bw.GetBigWinId(202);
            Assert.NotEqual(-1, id);
            JSONObject admission = null;
            var boards = new Dictionary<int, JSONObject>();
            service.OnAdmissionChecked += j => admission = j;
            service.OnLeaderBoardReceived += (c, j) => { boards[c] = j; return c; };
            service.CheckAdmission(id);
            int unknown = service.GetLeaderBoard(id + 1000), known = service.GetLeaderBoard(id);
            Assert.True(GameSession.Until(() => admission != null && boards.ContainsKey(known), 10), "admission and leaderboard");
            Assert.Equal(0, (int)admission["status"]["cooldown"].n);
            Assert.False(boards.ContainsKey(unknown));
            Assert.True(boards[known]["leaderboard"].HasField("entries"));
        }

        // Choosing the buy-in (job 3), as the table view opens its popup: the last buy-in kept for the saloon is offered,
        // stepped down to what the player can afford, and Play sends the chosen amount; too few chips offer the shop.
        [Fact]
        public void TheBuyinPopupOffersTheLastBuyinWithinTheChipsAndSendsTheChosenOne()
        {
            var table = new GameObject("PokerView_8");
            PokerEventHandler.Instance.AddPokerEvents(table.transform.GetInstanceID(), 8);
            var sent = new List<long>();
            PokerEventHandler.Instance.GetPokerEvents(table.transform.GetInstanceID()).OnSelectBuyinPopupPlayEvent += (buyin, privacy) => sent.Add(buyin);
            SelectBuyinDialogComponent popup = Player.Scene.Create<SelectBuyinDialogComponent>("SelectBuyin", c => c.transform.SetParent(table.transform), false);
            long chips = Singleton<UserGameInfo>.Instance.chips;
            try
            {
                popup.init(100, 2000, 10, Rookie);
                popup.slider.value = 9f / 19; // the slider's step for 1000
                popup.UpdateValue();
                popup.OnPlay();
                popup.init(100, 2000, 10, Rookie);
                Assert.Equal(UITools.StringFormatCurrency(1000), popup.selectedBuyinLabel.text); // kept for the saloon
                Singleton<UserGameInfo>.Instance.chips = 750;
                popup.init(100, 2000, 10, Rookie);
                Assert.Equal(UITools.StringFormatCurrency(700), popup.selectedBuyinLabel.text);
                Assert.True(popup.playBtn.gameObject.activeSelf);
                Singleton<UserGameInfo>.Instance.chips = 50;
                popup.init(100, 2000, 10, Rookie);
                Assert.True(popup.getChipsBtn.gameObject.activeSelf);
                Assert.False(popup.playBtn.gameObject.activeSelf);
                Assert.Equal(new long[] { 1000 }, sent.ToArray());
            }
            finally { Singleton<UserGameInfo>.Instance.chips = chips; Object.Destroy(table); }
        }

        // Sit & Go (job 5) joined as StartPokerGame joins it: the buy-in and the fee are taken, the first hand starts the
        // tournament, and leaving it gives no chips back.
        [Fact]
        public void SitAndGoTakesTheBuyinAndFeeAndItsFirstHandStartsTheTournament()
        {
            long chips = Singleton<UserGameInfo>.Instance.chips;
            PokerController pc = Join(SitNGo);
            Assert.Equal(chips - 1100, Singleton<UserGameInfo>.Instance.chips);
            Assert.True(GameSession.Until(() => pc.isTournyStarted, 10), "tournament started");
            Leave(pc);
            Assert.Equal(chips - 1100, Singleton<UserGameInfo>.Instance.chips);
        }

        // Plays a tournament through the table's client service, all-in at every turn, to the player's result.
        static JSONObject PlayTournament(string uid, long buyin, out JSONObject spin)
        {
            JSONObject result = null, spun = null;
            int me = -1;
            PokerClientServerServiceComponent svc = Seat(uid, buyin, seat => me = seat);
            svc.OnPlayersTurnStart += d => { var t = new PokerTurnStartData(d); if (t.index == me) svc.SubmitUserDecision(4, t.maxRaise); };
            svc.OnSitNGoResult += d => result = d;
            svc.OnSpinAndPlayResult += d => result = d;
            svc.OnSpinAndPlaySpin += d => spun = d;
            Assert.True(GameSession.Until(() => result != null, 90), "tournament result");
            Singleton<SmartFoxClientServerCommunicator>.Instance.DestroySmartfoxService(svc);
            spin = spun;
            return result;
        }

        // The result popups as the table view opens them: a sit & go pays the first two places their share of the prize
        // pool, a spin & play pays its winner the prize drawn on the wheel before the first hand.
        [Fact]
        public void TournamentResultsPayThePlaceThePopupShows()
        {
            var table = new GameObject("PokerView_7");
            PokerEventHandler.Instance.AddPokerEvents(table.transform.GetInstanceID(), 7);
            Location sng = PlayerNavigationController.Instance.GetLocationByUid(SitNGo), spin = PlayerNavigationController.Instance.GetLocationByUid(SpinAndPlay);
            Assert.Equal(new long[] { 1800, 900 }, new[] { sng.getPrize(0), sng.getPrize(1) });

            SitNGoResultData result = new SitNGoResultData(PlayTournament(SitNGo, 1000, out _));
            long[] paid = { 1800, 900, 0 };
            Assert.Equal(paid[result.place], result.prize);
            long chips = Singleton<UserGameInfo>.Instance.chips;
            Player.Scene.Create<SitNGoPopupComponent>("SitNGo", c => c.transform.SetParent(table.transform)).Init(result, sng);
            Assert.Equal(chips + paid[result.place], Singleton<UserGameInfo>.Instance.chips);

            JSONObject wheel;
            SpinAndPlaySpinData won = new SpinAndPlaySpinData(PlayTournament(SpinAndPlay, 500, out wheel));
            SpinAndPlaySpinData drawn = new SpinAndPlaySpinData(wheel);
            Assert.Contains(drawn.prizes, p => p.prize == drawn.prize && p.prize == 500 * p.multi);
            Assert.Equal(won.place == 0 ? drawn.prize : 0, won.prize);
            chips = Singleton<UserGameInfo>.Instance.chips;
            Player.Scene.Create<SpinAndPlayPopupComponent>("SpinAndPlay", c => c.transform.SetParent(table.transform)).Init(spin, won.prize, won.place);
            Assert.Equal(chips + (long)won.prize, Singleton<UserGameInfo>.Instance.chips);
            Object.Destroy(table);
        }

        // The raise button's limits: the least raise on a first confirm, the whole stack at once when the least
        // raise already takes it.
        [Theory]
        [InlineData(20, 500, 20)]
        [InlineData(600, 500, 500)]
        public void RaiseButtonSendsTheLeastRaiseOrAllIn(long minRaise, long chips, long sent)
        {
            GUIButtonRaise button = Player.Scene.Create<GUIButtonRaise>("Raise");
            PokerEventHandler.Instance.AddPokerEvents(button.transform.root.GetInstanceID(), 99);
            var actions = new List<(int action, long value)>();
            PokerEventHandler.Instance.GetPokerEvents(button.transform.root.GetInstanceID()).OnPlayerAction += (a, v) => actions.Add((a, v));
            button.SetRaise(10, minRaise, chips, 15, 4, true);
            button.ButtonPressed(); // opens the slider at its start, or goes all-in
            button.ChangeValue(); // the slider's change, as the prefab wires it
            if (actions.Count == 0) button.ButtonPressed(); // confirm
            Assert.Equal(new[] { (4, sent) }, actions.ToArray());
            Object.Destroy(button.gameObject);
        }
    }
}
