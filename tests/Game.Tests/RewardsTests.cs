using System.Collections.Generic;
using System.Linq;
using com.norvira.gop_tt.client.worldnav.controller;
using com.norvira.gop_tt.communications.api;
using com.norvira.gop_tt.communications.api.services;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Daily bonus and wheel, achievements, leaderboards and three-strike challenges (jobs 11, 13, 14, 20).</summary>
    public class RewardsTests
    {
        public RewardsTests()
        {
            GameSession.Start();
        }

        static UserGameInfo User => Singleton<UserGameInfo>.Instance;
        static ExternalCommunicator Api => ExternalCommunicator.Instance;
        static double Now => Singleton<TimeManager>.Instance.getUnixTimeSeconds();
        static void Frames(double seconds) => GameSession.Until(() => false, seconds);

        // The bonus button collects once its countdown is over, then waits 4 hours; the wheel spins once, then waits too.
        [Fact]
        public void BonusCollectsOnceAndTheWheelSpinsOnceThenBothWait()
        {
            var bonus = Object.FindObjectOfType<DailyBonusButtonComponent>(); // the world scene's
            Assert.True(GameSession.Until(() => bonus.ClaimButton.activeSelf), "bonus claimable");
            long chips = User.chips, gold = User.gold;
            bonus.OnClick();
            Assert.True(GameSession.Until(() => User.chips == chips + 1000), "collect-bonus reply");
            Assert.Equal(gold + 1, User.gold);
            Assert.InRange(User.bonusEndTime - Now, 4 * 3600 - 5, 4 * 3600 + 5);
            Assert.True(bonus.TimeButton.activeSelf && !bonus.ClaimButton.activeSelf);
            bonus.OnClick(); // again before its time: the button sends nothing
            Frames(1);
            Assert.Equal(chips + 1000, User.chips);

            GameSession.ClosePopups();
            var wheel = GameSession.Popup<SpinningWheelComponent>("SpinningWheel");
            Singleton<SpinningWheelController>.Instance.Init(); // as the top bar's spin button does when it shows, after the tutorial
            Assert.True(GameSession.Until(() => Singleton<SpinningWheelController>.Instance.IsAvailable()), "spin info");
            JSONObject spin = null;
            System.Action<JSONObject> onSpin = o => spin = o;
            Api.bonusSpinService.OnSpinStart += onSpin;
            Singleton<SpinningWheelController>.Instance.OpenWheel(SpinningWheelController.Type.FREE_SPIN); // as the spin button does
            Assert.True(GameSession.Until(() => spin != null), "do-spin reply");
            Assert.True(spin["spinPerformed"].b);
            Assert.Equal(UITools.StringFormatCurrencyWithoutSymbol((long)spin["reward"]["value"].n), wheel.RewardLabel.text);
            Assert.Equal(1, Singleton<SpinningWheelController>.Instance.GetBonusProgress());
            Assert.InRange(Singleton<SpinningWheelController>.Instance.GetSecondsTillNextSpin(), 4 * 3600 - 200, 4 * 3600 + 200); // times are read as floats
            long before = User.chips;
            wheel.SendMessage("onDragFinished"); // the player flicks the wheel
            Assert.True(GameSession.Until(() => !wheel.gameObject.activeSelf, 30), "the wheel stops on the prize and closes");
            Assert.Equal(before + (long)spin["reward"]["value"].n, User.chips);
            GameSession.ClosePopups();
            spin = null;
            Api.bonusSpinService.DoSpin(); // during the cooldown: the server spins nothing
            Assert.True(GameSession.Until(() => spin != null), "second do-spin reply");
            Api.bonusSpinService.OnSpinStart -= onSpin;
            Assert.False(spin["spinPerformed"].b);
            Assert.Equal(1, Singleton<SpinningWheelController>.Instance.GetBonusProgress());
            // The spin button during the cooldown: the refused spin closes the wheel and lets notification popups show again.
            bool? held = null;
            System.Action<bool> onHold = h => held = h;
            Singleton<NotificationsController>.Instance.OnHoldPopup += onHold;
            Singleton<SpinningWheelController>.Instance.OpenWheel(SpinningWheelController.Type.FREE_SPIN);
            Assert.True(held == true && GameSession.Until(() => !wheel.gameObject.activeSelf), "the wheel opens, holding notifications, and closes");
            Singleton<NotificationsController>.Instance.OnHoldPopup -= onHold;
            Assert.False(held, "notification popups released");
        }

        // The login's list, a claim refused while unfinished, progress from the server, then the claim and the next level.
        [Fact]
        public void AchievementProgressesAndIsClaimedOnlyWhenReached()
        {
            var ach = AchievementsController.Instance;
            Assert.Equal(3, ach.TotalAchievements());
            AchievementData invite() => ach.GetAchievementData().First(a => a.keyword == "inviteFriends");
            long before = invite().progress;
            string error = null;
            System.Action<ErrorMessageObject> onError = e => error = e.MessageKey;
            Api.errorService.OnErrorReceived += onError;
            ach.ClaimAchievements(2); // hands played: not reached
            Assert.True(GameSession.Until(() => error != null), "claim refused");
            Api.errorService.OnErrorReceived -= onError;
            Assert.Equal("achievement_not_completed", error);

            int claimed = -1;
            AchievementsController.AchievementClaimedDelegate onClaimed = id => claimed = id;
            ach.OnClaimedAchievement += onClaimed;
            Api.achievementService.SetSocialAchievement("inviteFriends", 1); // as SocialManager does after an invite
            Assert.True(GameSession.Until(() => invite().progress == before + 1), "progress reply");
            Assert.True(ach.GetAmountClaimAchievements() >= 1);
            long target = invite().levels[0].target;
            ach.ClaimAchievements(1);
            Assert.True(GameSession.Until(() => claimed == 1), "claim reply");
            ach.OnClaimedAchievement -= onClaimed;
            Assert.True(invite().levels[0].target > target, "the next level leads");
        }

        // The area leaderboard as the popup asks for it, and the Big Win board of an event and of an unknown one.
        [Fact]
        public void LeaderboardsListTheRichestWithThePlayerAndTheBigWinBoard()
        {
            var lb = Singleton<LeaderboardController>.Instance;
            lb.Init();
            int done = -2;
            System.Action<int> onData = id => done = id;
            lb.OnDataProcessed += onData;
            int call = lb.GetServerData();
            Assert.True(GameSession.Until(() => done == call), "get-leaderboards reply");
            lb.OnDataProcessed -= onData;
            List<LbPlayerData> players = lb.GetPlayerList(1, 0);
            Assert.Contains(players, p => p.userId == User.userId);
            Assert.Equal(Enumerable.Range(1, players.Count), players.Select(p => p.rank));
            Assert.True(players.Zip(players.Skip(1), (a, b) => a.score >= b.score).All(x => x));
            Assert.Contains(lb.GetFriendsList(1, 0), p => p.userId == User.userId);

            JSONObject board = null;
            Api.bigWinService.OnLeaderBoardReceived += OnBoard;
            int OnBoard(int id, JSONObject o) { board = o; return -1; }
            Api.bigWinService.GetLeaderBoard(1);
            Assert.True(GameSession.Until(() => board != null), "big win board");
            Assert.True(board.HasField("leaderboard") && board["leaderboard"].HasField("entries"));
            Api.bigWinService.OnLeaderBoardReceived -= OnBoard;
            string error = null;
            System.Action<ErrorMessageObject> onError = e => error = e.MessageKey;
            Api.errorService.OnErrorReceived += onError;
            Api.bigWinService.GetLeaderBoard(99);
            Assert.True(GameSession.Until(() => error != null), "unknown event refused");
            Api.errorService.OnErrorReceived -= onError;
            Assert.Equal("event_not_found", error);
        }

        // The challenge saloon's door opens the popup, which buys the admission with gold; each Play is a round at the
        // saloon's table, counted as a win or a strike, after which the popup is back; the reward is paid once the run is over.
        [Fact]
        public void ChallengeAdmissionIsBoughtPlayedAndClaimedButNotWithTooLittleGold()
        {
            var popup = Object.FindObjectOfType<ChallengePopup>();
            var challenges = Singleton<ChallengeController>.Instance;
            GameSession.ClosePopups();
            PlayerNavigationController.Instance.OpenPokerSaloon("r0a2l5");
            Assert.True(GameSession.Until(() => popup.challengeSelect.gameObject.activeSelf), "challenge info");
            popup.challengeSelect.challenge1.ChallengePressed();
            Assert.Equal("rookie", popup.selectedConfig.identifier);
            long gold = User.gold, chips = User.chips;
            popup.StartChallenge();
            Assert.True(GameSession.Until(() => challenges.activeChallenge != null), "admission reply");
            Assert.Equal(gold - popup.selectedConfig.admissionFee, User.gold);
            for (int round = 1; !popup.challengeState.claimButton.activeSelf; round++)
            {
                popup.PlayChallenge(); // the table takes no chips; all in until the round is over
                while (GameSession.Until(() => popup.content.activeSelf || Object.FindObjectOfType<GUIButtonRaise>() != null, 30) && !popup.content.activeSelf)
                {
                    Object.FindObjectOfType<GUIButtonRaise>().ButtonAllInPressed();
                    Object.FindObjectOfType<GUIButtonRaise>()?.ButtonPressed();
                }
                Assert.True(GameSession.Until(() => popup.challengeState.gameObject.activeSelf), "the round's result");
                Assert.Equal(round, challenges.activeChallenge.wins + challenges.activeChallenge.strikes);
                Assert.Equal(chips, User.chips);
            }
            Assert.True(challenges.activeChallenge.strikes == 3 || challenges.activeChallenge.wins == 12);
            popup.ClaimChallengeReward();
            Assert.True(GameSession.Until(() => challenges.activeChallenge == null), "claim reply");
            long reward = challenges.rewards.Single(r => r.type == "chips").value;
            var chest = GameSession.Popup<ChestRewardAnimation>("ChestAnimationReward"); // the reward's chest, tapped through
            for (int i = 0; i < 10 && chest.isOpen; i++) { Frames(1); chest.NextReward(); }
            Assert.True(GameSession.Until(() => popup.challengeSelect.gameObject.activeSelf), "the tiers again after the chest");
            Assert.True(reward > 0 && User.chips == chips + reward, "the reward paid");

            popup.selectedConfig = new ChallengeConfigData { challengeId = 2, identifier = "royal", admissionFee = (int)User.gold + 1 };
            int queued = Api.GetCmdQueue().Count;
            popup.StartChallenge(); // too little gold: no request
            Assert.Equal(queued, Api.GetCmdQueue().Count);
            Assert.Null(challenges.activeChallenge);
            popup.Close();
        }

        // The wheel's rules: a jackpot once progress reaches the required spins; seconds left are whole and never negative.
        [Theory]
        [InlineData(4, 5, 90.7, false, 90)]
        [InlineData(5, 5, 90.7, true, 90)]
        [InlineData(6, 5, -30, true, 0)]
        public void WheelJackpotAndCooldown(int progress, int required, double secondsLeft, bool jackpot, int shown)
        {
            var wheel = new GameObject("wheel rules").AddComponent<SpinningWheelController>();
            var info = new JSONObject();
            info.AddField("jackpotSpinProgress", progress); info.AddField("jackpotSpinsRequired", required);
            wheel.UpdateData(new BonusSpinData(info) { EndTime = Now + secondsLeft });
            Assert.Equal(jackpot, wheel.IsJackpotSpin());
            Assert.InRange(wheel.GetSecondsTillNextSpin(), System.Math.Max(0, shown - 1), shown);
            Object.Destroy(wheel.gameObject);
        }

        static JSONObject Achievement(long progress, params (long target, bool claimed)[] levels) => new JSONObject("{\"achievementId\":1,\"progress\":" + progress
            + ",\"levels\":[" + string.Join(",", levels.Select(l => "{\"level\":1,\"buyGoldValue\":5,\"title\":\"t\",\"image\":1,\"rewards\":[],\"target\":" + l.target + ",\"claimed\":" + (l.claimed ? "true" : "false") + "}")) + "]}");

        // Achievement levels: progress over the first level's target, and each reached level announced once.
        [Fact]
        public void AchievementLevelProgress()
        {
            Assert.Equal(0.25f, new AchievementData(Achievement(30, (120, false))).progressPercentage);
            Assert.Equal(0f, new AchievementData(Achievement(30, (0, false))).progressPercentage);
            var a = new AchievementData(Achievement(5, (1, false), (5, false), (20, false)));
            Assert.True(a.checkLevelMessageShown());
            Assert.True(a.checkLevelMessageShown());
            Assert.False(a.checkLevelMessageShown());
            Assert.False(new AchievementData(Achievement(5, (1, true))).checkLevelMessageShown());
        }

        // The leaderboard as the client orders it: categories and types by orderId, type ids by their place in the reply, "position" over "rank".
        [Fact]
        public void LeaderboardOrder()
        {
            var reply = new JSONObject(@"{""leaderBoard"":[{""areaId"":2,""orderId"":2},
                {""areaId"":1,""orderId"":1,""gameTypes"":[{""typeName"":""b"",""orderId"":2},
                  {""typeName"":""a"",""orderId"":1,""players"":[{""name"":""x"",""rank"":7,""position"":2},{""username"":""y"",""rank"":1}]}]}]}");
            var data = new LeaderboardData(reply);
            Assert.Equal(new[] { 1, 2 }, data.categoryList.Select(c => c.areaId));
            var types = data.categoryList[0].typeList;
            Assert.Equal(new[] { "a", "b" }, types.Select(t => t.typeName));
            Assert.Equal(new[] { 1, 0 }, types.Select(t => t.typeId));
            Assert.Equal(new[] { ("x", 2), ("y", 1) }, types[0].playerList.Select(p => (p.name, p.rank)));
        }
    }
}
