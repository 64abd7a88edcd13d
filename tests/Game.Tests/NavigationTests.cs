using System;
using System.Linq;
using com.norvira.gop_tt.client.game.state;
using com.norvira.gop_tt.client.worldnav.controller;
using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.gop_tt.client.worldnav.view;
using com.norvira.gop_tt.communications.api;
using com.norvira.gop_tt.communications.api.services;
using Holoville.HOTween;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Start and log in, world map and unlocks, play now, the tutorial, and the top bar's rewards.</summary>
    public class NavigationTests
    {
        static UserGameInfo User => Singleton<UserGameInfo>.Instance;
        static ExternalCommunicator Api => Singleton<ExternalCommunicator>.Instance;
        static PlayerNavigationController Nav => Singleton<PlayerNavigationController>.Instance;

        public NavigationTests()
        {
            GameSession.Start();
        }

        static WorldMapAreaLabelComponent AreaLabel(string uid) => UnityEngine.Object.FindObjectsOfType<WorldMapAreaLabelComponent>().Single(l => l.area.uid == uid);
        static AreaMapLocationComponent Building(string uid) => UnityEngine.Object.FindObjectsOfType<AreaMapLocationComponent>().Single(b => b.uid == uid);

        // A saloon's building tapped on its area map: the table opens with the saloon's popup.
        static SaloonInfoDialogueComponent SaloonInfo(string uid)
        {
            Building(uid).AreaPressed();
            SaloonInfoDialogueComponent popup = null;
            Assert.True(GameSession.Until(() => (popup = UnityEngine.Object.FindObjectOfType<SaloonInfoDialogueComponent>()) != null), "the saloon's popup");
            Assert.Equal(uid, popup.location.uid);
            return popup;
        }

        // Its close button leaves the table.
        static void Close(SaloonInfoDialogueComponent popup)
        {
            popup.ClosePressed();
            Assert.True(GameSession.Until(() => PlayerNavigationController.GetState() != PlayerNavigationController.STATE.POKER), "the table left");
        }

        // Once the login token is older than 75 s the client checks it with a heartbeat, which renews its age.
        [Fact]
        public void AnAgedTokenIsCheckedWithAHeartbeat()
        {
            bool beat = false;
            Action<JSONObject> seen = d => beat = d["result"].b;
            Api.userService.OnHeartbeatComplete += seen;
            TimeManager clock = Singleton<TimeManager>.Instance;
            clock.serverTime -= 100000;
            ConnectionManager.Instance.ResetTokenExpiringTime(); // a token set 100 s ago
            clock.serverTime += 100000;
            bool ok = GameSession.Until(() => beat, 8);
            Api.userService.OnHeartbeatComplete -= seen;
            Assert.True(ok);
            Assert.True(ConnectionManager.Instance.GetTokenExpireTime() < 5); // checked afresh, not again on the next frame
        }

        // An area label of the world map opens its area, where a locked saloon's building shows its lock and no label;
        // tapped, its popup at the table buys the unlock with gold, which opens the building; back on the world map the labels
        // take a click again, and the locked area shows its locked saloons.
        [Fact]
        public void AnAreaOpensAndALockedSaloonIsUnlockedWithGold()
        {
            var back = UnityEngine.Object.FindObjectOfType<TopBarComponent>();
            AreaLabel("r0a1").OnClick();
            Assert.Equal(PlayerNavigationController.STATE.AREA_MAP, PlayerNavigationController.GetState());
            Assert.Equal("r0a1", User.lastAreaJoined);
            Assert.True(Building("r0a1l3").label.gameObject.activeSelf);

            var popup = SaloonInfo("r0a1l2");
            Assert.True(HOTween.IsTweening(Building("r0a1l2").label.OutlineSprite)); // the chosen saloon's label pulses
            Assert.True(popup.unlockButton.activeSelf);
            long gold = User.gold;
            popup.UnlockPressed();
            Assert.True(GameSession.Until(() => popup.playButton.activeSelf));
            Assert.Equal(gold - popup.location.unlockPrice, User.gold);
            Assert.True(User.IsLocationInUnlockList(popup.location.saloonId));
            Assert.False(Building("r0a1l2").locationLockedComponent.gameObject.activeSelf);
            Assert.True(Building("r0a1l2").label.gameObject.activeSelf);
            Assert.Empty(Building("r0a1l3").nonAccessibleSprite.GetComponents<TweenAlpha>()); // an open building is not faded in again
            Close(popup);
            Assert.Equal(PlayerNavigationController.STATE.AREA_MAP, PlayerNavigationController.GetState());
            Assert.False(HOTween.IsTweening(Building("r0a1l2").label.OutlineSprite)); // its focus went off with the table

            WorldMapAreaLabelComponent second = AreaLabel("r0a2");
            Assert.True(GameSession.Until(() => !second.GetComponent<SpriteRenderer>().isVisible, 3), "the world map hidden");
            back.HandleBackPressed();
            Assert.Equal(PlayerNavigationController.STATE.WORLD_MAP, PlayerNavigationController.GetState());
            Assert.True(GameSession.Until(() => second.GetComponent<SpriteRenderer>().isVisible, 3), "the world map shown again");
            second.OnClick();
            Assert.Equal("r0a2", User.lastAreaJoined);
            Assert.True(Building("r0a2l1").locationLockedComponent.gameObject.activeSelf);
            Assert.False(Building("r0a2l1").label.gameObject.activeSelf);
            back.HandleBackPressed();
        }

        // Too little gold for an unlock sends none and spends nothing.
        [Fact]
        public void UnlockingWithTooLittleGoldSendsNothing()
        {
            var popup = SaloonInfo("r0a2l1");
            long held = User.gold;
            User.gold = popup.location.unlockPrice - 1;
            try
            {
                bool sent = false;
                Action<int, JSONObject> bought = (id, d) => sent = true;
                Api.userService.OnBuyUnlock += bought;
                popup.UnlockPressed();
                GameSession.Until(() => sent, 0.5);
                Api.userService.OnBuyUnlock -= bought;
                Assert.False(sent);
                Assert.Equal(popup.location.unlockPrice - 1, User.gold);
                Assert.False(User.IsLocationInUnlockList(popup.location.saloonId));
                Assert.False(popup.playButton.activeSelf);
            }
            finally
            {
                User.gold = held;
                Close(popup);
            }
        }

        // A first launch ran the starter tutorial (GameSession.Start): two presses of the gender hint sent one request,
        // the free chips gave back what was held back, the hints led to a tutorial table, the server was told of the end, and
        // back on the map the top bar's general buttons are live.
        [Fact]
        public void TheStarterTutorialRanFromTheStartAndTheTopBarsButtonsCameBack()
        {
            Assert.Equal(1, GameSession.GenderReplies);
            Assert.True(GameSession.HeldBack > 0);
            Assert.Equal(GameSession.HeldBack, GameSession.GivenBack);
            Assert.True(GameSession.TutorialRoom.isTutorialGame);
            Assert.True(GameSession.TutorialEnded);
            Assert.False(Singleton<HintsController>.Instance.IsTutorialActive());
            var bar = UnityEngine.Object.FindObjectOfType<TopBarComponent>();
            Assert.All(new[] { bar.ShopButton.gameObject, bar.SpinButton, bar.FreeCurrencyButton, bar.LeaderboardButton, bar.PlayNowButton }, b => Assert.True(b.activeSelf));
        }

        // Xp past the level's need raises the level, carries the rest over and pays the level's reward through the top bar.
        [Fact]
        public void XpPastTheLevelsNeedLevelsUpAndPaysTheReward()
        {
            int level = User.level;
            long chips = User.chips, xp = User.xp;
            long reserved = 0, shown = 0;
            TopBarController.ReserveValueEvent reserve = (type, v) => { if (type == "chips") reserved += v; };
            UserGameInfo.GoldChipsXpDelegate effect = (g, c, x, i, p, t, m, icon, s, skip) => { if (icon == "effectTypeLevelUp") shown += c; };
            Singleton<TopBarController>.Instance.OnReserveValueEvent += reserve;
            User.OnGoldChipsXpChanged += effect;
            ChipsButtonComponent bar = UnityEngine.Object.FindObjectOfType<ChipsButtonComponent>(); // the top bar started at world entry
            try
            {
                User.xp = User.xpNeeded + 7;
                Assert.NotEqual(UITools.StringFormatCurrency(User.chips), bar.amountLabel.text); // held back until the reward's coins land
                Assert.True(GameSession.Until(() => bar.amountLabel.text == UITools.StringFormatCurrency(User.chips), 10), "reward shown on the bar");
                Assert.Equal(level + 1, User.level);
                Assert.Equal(7, User.xp);
                Assert.True(shown > 0);
                Assert.Equal(shown, reserved);
                Assert.Equal(chips + shown, User.chips);
            }
            finally
            {
                Singleton<TopBarController>.Instance.OnReserveValueEvent -= reserve;
                User.OnGoldChipsXpChanged -= effect;
                User.level = level; User.chips = chips; User.xp = xp;
            }
        }

        static Location Saloon(string extra = "") => new Location(new JSONObject("{\"uid\":\"t1\",\"saloonId\":777,\"type\":\"CASHGAME_SALOON\",\"reqLevel\":50" + extra + "}"));

        [Theory]
        [InlineData("", false, Location.ACCESS_FLAG.NO_ACCESS)]
        [InlineData("", true, Location.ACCESS_FLAG.FULL_ACCESS)]
        [InlineData(",\"reqLevel\":1", false, Location.ACCESS_FLAG.FULL_ACCESS)]
        [InlineData(",\"comingSoon\":true,\"reqLevel\":1", false, Location.ACCESS_FLAG.NO_ACCES_COMINGSOON)]
        [InlineData(",\"type\":\"NEW_GAME\",\"reqLevel\":1", false, Location.ACCESS_FLAG.NO_ACCES_COMINGSOON)]
        public void AccessComesFromLevelPurchaseOrTheSaloonsState(string extra, bool bought, Location.ACCESS_FLAG expected)
        {
            Location saloon = Saloon(extra);
            if (bought) User.unlockedLocations.Add(777);
            bool open = saloon.checkLocationAccess();
            User.unlockedLocations.Remove(777);
            Assert.Equal(expected, saloon.accessFlag);
            Assert.Equal(expected == Location.ACCESS_FLAG.FULL_ACCESS, open);
        }

        [Fact]
        public void MaintenanceClosesEvenAnOpenSaloon()
        {
            Location saloon = Saloon(",\"reqLevel\":1");
            saloon.locationState = new LocationState(new JSONObject("{\"uid\":\"t1\",\"state\":\"MAINTENANCE\"}"));
            Assert.False(saloon.checkLocationAccess());
            Assert.Equal(Location.ACCESS_FLAG.NO_ACCES_MAINTENANCE, saloon.accessFlag);
        }

        [Theory]
        [InlineData(999, "999")]
        [InlineData(12500, "12.5K")]
        [InlineData(999999, "999.9K")]
        [InlineData(2500000, "2.5M")]
        [InlineData(3000000000, "3B")]
        public void ShortNumbersCutToOneDecimalOfTheirUnit(long value, string text)
        {
            Assert.Equal(text, UITools.ShortFormatNumber(value, 1000));
        }

        [Fact]
        public void TopBarAmountsAndTimesAreFormatted()
        {
            Assert.Equal("$1,234,567", UITools.StringFormatCurrency(1234567));
            Assert.Equal("27:04:05", UITools.FormatTimeSeconds(27 * 3600 + 245));
            Assert.Equal("00:00:00", UITools.FormatTimeSeconds(-5));
            Assert.Equal("2d 03:04:05", UITools.FormatTimeDays(2 * 86400 + 3 * 3600 + 245));
        }

        [Fact]
        public void TheConfigIsPickedByServerTypeAndAnUnknownOneIsRefused()
        {
            var config = new GameObject("YConfigTest").AddComponent<YConfig>();
            config.InitWithServerType(GameRunner.ServerType.LocalServerConfig.ToString());
            Assert.IsType<LocalServerConfig>(config.Config);
            Assert.StartsWith("http://127.0.0.1:", config.Config.apiUrl);
            config.InitWithServerType(GameRunner.ServerType.LiveServerConfig.ToString());
            Assert.IsType<WebPlayerStandaloneLiveServerConfig>(config.Config);
            Assert.Throws<ArgumentException>(() => config.InitWithServerType(GameRunner.ServerType.AcceptServerConfig.ToString()));
            UnityEngine.Object.Destroy(config.gameObject);
        }

        class StateA : RunState { public static int begun, ended; protected override void Begin() { begun++; } protected override void End() { ended++; } }
        class StateB : RunState { }

        [Fact]
        public void DoneEndsTheCurrentStateAndStartsTheNextOnce()
        {
            RunState.nextState = typeof(StateA);
            RunState.Done();
            Assert.IsType<StateA>(RunState.current);
            RunState.nextState = typeof(StateB);
            RunState.Done();
            Assert.IsType<StateB>(RunState.current);
            Assert.Equal((1, 1), (StateA.begun, StateA.ended));
            RunState.Done();
            Assert.Null(RunState.current);
        }
    }
}
