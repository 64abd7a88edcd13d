/*
 * Blackjack tests driven through the live scene of the shared game session. Join seats the player
 * and hooks the table controller's four events into the events list, which the tests poll through
 * GameSession.Until. Bets and moves are made by pressing the scene's own bar buttons, and Server
 * fakes SmartFox extension replies by handing SFSObject events straight to the table service.
 * Dispose calls Leave after each test, so the next one starts again from the world map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.norvira.gop_tt.client.blackjack;
using com.norvira.gop_tt.client.worldnav.controller;
using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.gop_tt.communications.smartfox.services;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Blackjack: the saloon is chosen (PlayerNavigationController), the info popup picks the stakes, and BlackjackController
    /// plays the table server stand-in's events through BlackjackViewComponent and the scene's bare Blackjack UI.
    /// </summary>
    public class BlackjackTests : IDisposable
    {
        const int SaloonId = 103;
        BlackjackController table;
        /// <summary>
        /// Event names in the order the controller raised them; tests count entries, for example
        /// how many next_action prompts have come.
        /// </summary>
        readonly List<string> events = new List<string>();
        /// <summary>
        /// The data of the latest end_round event, which the chip checks sum over.
        /// </summary>
        EndRoundData lastRound;

        static UserGameInfo User => Singleton<UserGameInfo>.Instance;
        static BlackjackGamesController Games => Singleton<BlackjackGamesController>.Instance;
        static Location Saloon => PlayerNavigationController.Instance.GetLocationByUid("r0a1l3");

        public BlackjackTests()
        {
            GameSession.Start();
        }

        /// <summary>
        /// Gives null while no object of that type is live, which is what the Until conditions poll
        /// for.
        /// </summary>
        static T Live<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        /// <summary>Chooses the blackjack saloon and the stakes in its info popup (0 rookie, 1 novice, 2 expert), presses Play
        /// and waits for the bet bar.</summary>
        void Join(int stakes, int betsConfig = -1)
        {
            Singleton<PopupManager>.Instance.RemoveFromQByTag("unlockPopup"); // a level-up's popup, queued under its own tag
            GameSession.ClosePopups(); // a refusal left open would keep the saloon's popup queued
            PlayerNavigationController.Instance.PreSelectGameAndLoadPoker(SaloonId);
            Assert.Equal(PlayerNavigationController.STATE.BLACKJACK, PlayerNavigationController.GetState());
            // A new controller exists for each seat, so the handlers below are added afresh on
            // each Join.
            table = Live<BlackjackController>();
            table.OnAskBetAction += d => events.Add("ask_bet");
            table.OnInitRoundAction += d => events.Add("init_round");
            table.OnNextActionAction += d => events.Add("next_action");
            table.OnEndRoundAction += d => { events.Add("end_round"); lastRound = d; };
            PopupBlackjackInfo popup = null;
            Assert.True(GameSession.Until(() => (popup = Live<PopupBlackjackInfo>()) != null), "the saloon's info popup");
            // The stakes index picks one of the popup's buttons (0 to 2), as listed in the
            // summary.
            popup.Buttons[stakes].GetComponent<PopupBlackjackButton>().ButtonPressed();
            // Set after the stakes and before Play; -1 leaves the popup's stakes in force.
            Games.chosenBetsConfig = betsConfig;
            popup.ButtonPlayPressed();
            Assert.True(GameSession.Until(() => events.Contains("ask_bet")), "seated and asked to bet");
        }

        /// <summary>Leaves through the table's leave button and the exit popup; returns the server's money difference.</summary>
        double? Leave()
        {
            // Returns null when no table was joined or it was already left, so Dispose after a
            // test that left on its own does nothing.
            if (table == null || !Games.playingBlackjack) return null;
            double? moneyDiff = null;
            // Hooked before pressing leave, so that the reply's moneydiff is captured when it
            // comes.
            Live<BlackjackClientServerServiceComponent>().OnExitRoomRequest += d => moneyDiff = d["moneydiff"].d;
            Live<GUIButtonBjLeave>().ButtonPressed();
            ExitSaloonComponent exit = null;
            Assert.True(GameSession.Until(() => moneyDiff != null && (exit = Live<ExitSaloonComponent>()) != null), "exit popup");
            exit.OnExitFunction();
            Assert.True(GameSession.Until(() => !Games.playingBlackjack && Live<BlackjackController>() == null), "left the table");
            return moneyDiff;
        }

        public void Dispose() { Leave(); }

        [Fact]
        public void PlaysAHandFromTheBetToTheResultAndLeaves()
        {
            Join(0);
            // Rookie stakes, so the four bet buttons are worth 10, 20, 50 and 100.
            Assert.Equal(new[] { 10, 20, 50, 100 }, Games.ChosenBets.Select(b => b.value));
            long before = User.chips;
            // The second button bets 20, which the sum of lastRound's bets is checked against
            // below.
            Live<BetBarManager>().ButtonPressedBet2();
            // Each pass waits for one more next_action than there are answers so far; the first
            // prompt is answered with hit and every later one with stand, until end_round comes.
            for (int decisions = 0; ; decisions++)
            {
                Assert.True(GameSession.Until(() => events.Contains("end_round") || events.Count(e => e == "next_action") > decisions, 20), "a decision or the result");
                if (events.Contains("end_round")) break;
                if (decisions == 0) Live<OptionBarManager>().ButtonPressedHit();
                else Live<OptionBarManager>().ButtonPressedStand();
            }
            Assert.True(GameSession.Until(() => events.Count(e => e == "ask_bet") == 2, 20), "next bet asked after the result");
            // Chips after = before − staked + won; for example, 20 staked and 40 won leaves the
            // player 20 up.
            Assert.Equal(before - (long)lastRound.hands.Sum(h => h.amountBet) + (long)lastRound.hands.Sum(h => h.amountWon), User.chips);
            Assert.Equal(20, lastRound.hands.Sum(h => h.amountBet));
            // The server's moneydiff on exit must equal the change seen in the local chip count.
            Assert.Equal(User.chips - before, Leave());
            Assert.Equal(PlayerNavigationController.STATE.WORLD_MAP, PlayerNavigationController.GetState());
            // A later chips gain reaches no controller of the left table.
            Assert.DoesNotContain(User.OnChipsChangedWithDifference.GetInvocationList(), d => d.Target is BlackjackController);
        }

        // The popup's own stakes stay unless the seat reply names a bets config n, which takes template bets (n-1)*4 .. (n-1)*4+3.
        [Theory]
        [InlineData(1, -1, new[] { 100, 200, 500, 1000 })]
        [InlineData(0, 2, new[] { 200, 500, 1000, 2000 })]
        [InlineData(2, 3, new[] { 5000, 10000, 20000, 50000 })]
        public void StakesComeFromThePopupUnlessTheSeatNamesABetsConfig(int stakes, int betsConfig, int[] bets)
        {
            Join(stakes, betsConfig);
            // Config 2 takes template bets 4 to 7 and config 3 takes 8 to 11, whatever stakes the
            // popup chose.
            Assert.Equal(bets, Games.ChosenBets.Select(b => b.value));
            var bar = Live<BetBarManager>();
            // The bar's four labels show the same values after ShortFormatNumber.
            Assert.Equal(bets.Select(b => UITools.ShortFormatNumber(b)), new[] { bar.bet1.text, bar.bet2.text, bar.bet3.text, bar.bet4.text });
        }

        [Fact]
        public void ABetAboveTheChipsIsNotSentAndTheBetBarStays()
        {
            Join(0);
            long chips = User.chips;
            // 60 chips is below the 100 of the rookie fourth bet.
            User.chips = 60;
            Live<BetBarManager>().ButtonPressedBet4();
            // The bar's parent object is still active, so the bar stays on screen.
            Assert.True(Live<BetBarManager>().bet4.transform.parent.gameObject.activeSelf);
            // Until returns false when nothing comes within 1.5 seconds, so no round was started.
            Assert.False(GameSession.Until(() => events.Contains("init_round"), 1.5));
            User.chips = chips;
            // The refused bet opens this popup, and closing it keeps it from lingering into later
            // tests.
            NotEnoughVirtualCurrencyComponent refused = Live<NotEnoughVirtualCurrencyComponent>(); // the shop's offer of chips
            Assert.NotNull(refused);
            refused.ClosePressed();
        }

        // Server events handed to the table service as its SmartFox client delivers them.
        void Server(string cmd, string json)
        {
            // sourceRoom is set to the service's own roomId, so that the service takes the event
            // as coming from its room.
            var svc = Live<BlackjackClientServerServiceComponent>();
            var p = new SFSObject();
            p.PutUtfString("sourceRoom", svc.roomId);
            // Single quotes in the test's JSON are turned into double quotes here.
            p.PutUtfString("jsonformat", json.Replace('\'', '"'));
            svc.OnExtensionResponse(new BaseEvent(SFSEvent.EXTENSION_RESPONSE, new Hashtable { ["cmd"] = cmd, ["params"] = p }));
        }

        /// <summary>
        /// Builds one hand's JSON: high and low go into handValues, and each value becomes a card
        /// of suit 0.
        /// </summary>
        static string Hand(int id, double bet, double won, bool busted, int high, int low, params int[] values) =>
            "{'id':" + id + ",'blackjack':false,'amountWon':" + won + ",'amountBet':" + bet + ",'busted':" + busted.ToString().ToLower() + ",'xpWon':0,'handValues':[" + high + "," + low
            + "],'cards':[" + string.Join(",", values.Select(v => "{'suit':0,'value':" + v + "}")) + "]}";

        // A double takes half of the doubled stake, a split the second hand's stake; each hand is paid what it won
        // (a push gives the stake back), and the hand's total shows the ace as 11 unless that is over 21.
        [Theory]
        [InlineData("double", 40, "15")]
        [InlineData("split", -20, "19")]
        public void DoubleAndSplitAreChargedAndPaidPerHand(string move, long difference, string shownTotal)
        {
            Join(0);
            long before = User.chips;
            table.setActionTimeOut(0);
            // Both cases open with a 20 stake; the double case then raises it to 40 and wins 80
            // (+40), and the split case stakes 20 on each of two hands and wins 20 back (−20).
            Server("init_round", "{'playerHand':" + (move == "double" ? Hand(1, 20, 0, false, 16, 6, 12, 3) : Hand(1, 20, 0, false, 16, 16, 6, 6))
                + ",'dealerHand':" + Hand(0, 0, 0, false, 10, 10, 8, 13) + "}");
            if (move == "double")
            {
                Server("double", "{'newHand':" + Hand(1, 40, 0, false, 25, 15, 12, 3, 7) + "}");
                Server("end_round", "{'hands':[" + Hand(1, 40, 80, false, 25, 15, 12, 3, 7) + "]}");
            }
            else
            {
                Server("split", "{'hand1':" + Hand(1, 20, 0, false, 11, 11, 6, 1) + ",'hand2':" + Hand(2, 20, 0, false, 19, 9, 6, 12) + "}");
                Server("end_round", "{'hands':[" + Hand(1, 20, 20, false, 18, 18, 6, 1, 8) + "," + Hand(2, 20, 0, false, 19, 9, 6, 12) + "]}");
            }
            // Shown totals traced: the doubled hand's values are 25 and 15, and 25 is over 21, so
            // 15 shows; the split's second hand shows 19.
            Assert.True(GameSession.Until(() => UnityEngine.Object.FindObjectsOfType<GUIElementCardsInfo>().Any(c => c.value.text == shownTotal), 10), "hand total shown");
            // currentAction becomes null once the controller has no action left playing, which
            // here means the result has been played out.
            Assert.True(GameSession.Until(() => events.Contains("end_round") && table.currentAction == null, 30), "result played");
            Assert.Equal(difference, User.chips - before);
            // Puts the chip count back so later tests start from the same chips.
            User.chips = before;
        }

        [Fact]
        public void ALostTableConnectionReachesTheGamesController()
        {
            Join(0);
            bool lost = false;
            Action onLost = () => lost = true;
            Games.OnConnectionSmartfoxLost += onLost;
            Live<BlackjackClientServerServiceComponent>().KillConnection();
            Assert.True(GameSession.Until(() => lost), "connection lost reported");
            // The handler is removed before StopGames so that it does not outlive this test.
            Games.OnConnectionSmartfoxLost -= onLost;
            Games.StopGames();
            // StopGames is what takes the table down here; the test then checks navigation is back
            // on the world map.
            Assert.True(GameSession.Until(() => Live<BlackjackController>() == null), "session ended");
            Assert.Equal(PlayerNavigationController.STATE.WORLD_MAP, PlayerNavigationController.GetState());
        }
    }
}
