using System.Collections.Generic;
using System.Linq;
using com.norvira.chancecalculator;
using com.norvira.gop_tt.client.poker;
using com.norvira.gop_tt.client.worldnav.controller;
using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.gop_tt.communications.api;
using com.norvira.gop_tt.communications.api.services;
using com.norvira.gop_tt.communications.smartfox;
using com.norvira.gop_tt.communications.smartfox.services;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Poker tables (jobs 3 to 6 and 8) opened from the saloon door and played through the scene's bare table views: the
    /// buy-in and tournament popups, the action buttons, the seat's info box, bets, pot and cards.
    /// </summary>
    public class PokerTableTests : System.IDisposable
    {
        const string Rookie = "r0a1l1"; // cash game, buy-in 100..2000, blinds 5/10, five seats
        const string SitNGo = "r0a2l3", SpinAndPlay = "r0a2l4"; // tournaments: buy-in 1000 + fee 100; buy-ins 100..5000

        public PokerTableTests()
        {
            GameSession.Start();
            Singleton<PopupManager>.Instance.RemoveFromQByTag("unlockPopup"); // a level-up's popup, queued under its own tag
            GameSession.ClosePopups();
        }

        // A test that stops at a table leaves it as a forced leave does, so that the next one starts from the map.
        public void Dispose()
        {
            foreach (PokerController pc in Singleton<PokerGamesController>.Instance.pokerGames.Values.ToList()) pc.HandleForceLeave();
            Gone("tables closed");
        }

        static UserGameInfo User => Singleton<UserGameInfo>.Instance;

        static T Live<T>() where T : Object => Object.FindObjectOfType<T>();

        static T Shown<T>(string what, double seconds = 10) where T : Object
        {
            T found = null;
            Assert.True(GameSession.Until(() => (found = Live<T>()) != null, seconds), what);
            return found;
        }

        // Opens a saloon from its door, as the map's saloon label does: the table and its first popup.
        static PokerController Open(string uid)
        {
            var before = Object.FindObjectsOfType<PokerController>().ToList();
            PlayerNavigationController.Instance.OpenPokerSaloon(uid);
            Frames.Step();
            return Object.FindObjectsOfType<PokerController>().First(c => !before.Contains(c));
        }

        static void Seated(PokerController pc) =>
            Assert.True(GameSession.Until(() => pc.ActiveUsers.ContainsValue((int)User.userId), 10), "seated");

        // Takes a seat with the buy-in popup's Play.
        static PokerController Join(string uid)
        {
            PokerController pc = Open(uid);
            Shown<SelectBuyinDialogComponent>("buy-in popup").OnPlay();
            Seated(pc);
            return pc;
        }

        // Waits for the player's turn: the turn buttons show.
        static void MyTurn(double seconds = 30) => Shown<GUIButtonFold>("the player's turn", seconds);

        // Leaves through the table's leave button and the exit popup; returns the chips the server gives back beyond the buy-in.
        static double Leave(PokerController pc)
        {
            double? moneyDiff = null;
            pc.pokerClient.OnExitRoomRequest += d => moneyDiff = d["moneydiff"].n;
            Live<GUIButtonLeave>().ButtonPressed();
            Shown<ExitSaloonComponent>("exit popup").OnExitFunction();
            Gone("left the table");
            return moneyDiff.Value;
        }

        // The table is closed and its view gone.
        static void Gone(string what) =>
            Assert.True(GameSession.Until(() => !Singleton<PokerGamesController>.Instance.playingPoker && Live<PokerViewComponent>() == null, 10), what);

        static string Money(long amount) => UITools.StringFormatCurrency(amount);

        // The table shows the dealt cards, the blinds' bets and the pot; a raise, calls to the showdown and a fold in the
        // next hand are sent by the turn buttons; leaving gives the stack back.
        [Fact]
        public void TheTablePlaysThroughItsButtonsAndLeavingGivesTheStackBack()
        {
            long chips = User.chips;
            PokerController pc = Open(Rookie);
            PokerCardsData deal = null;
            var myMoves = new List<PokerMoveData>();
            var wins = new List<PokerDevideWinningsData>();
            PokerTurnStartData turn = null;
            pc.OnDealCards += d => deal = deal ?? d;
            pc.OnTurnStart += t => { if (t.index == pc.playerSeatIndex) turn = turn ?? t; };
            pc.OnMove += m => { if (m.index == pc.playerSeatIndex) myMoves.Add(m); };
            pc.OnDevideWin += w => wins.Add(w);
            SelectBuyinDialogComponent buyin = Shown<SelectBuyinDialogComponent>("buy-in popup");
            string offered = buyin.selectedBuyinLabel.text;
            buyin.OnPlay();
            Seated(pc);
            long bought = chips - User.chips;
            Assert.Equal(offered, Money(bought));

            MyTurn();
            Location rookie = PlayerNavigationController.Instance.GetLocationByUid(Rookie);
            long bb = rookie.getBlindByTypeAndLevel(Blind.TYPE_BIG_BLIND, 0).amount;
            Assert.True(GameSession.Until(() => deal.cards.Select(c => "card_suit" + c.suitNumber + "_value" + c.valueNumber).OrderBy(n => n).SequenceEqual(
                Object.FindObjectsOfType<CardComponent>().Where(c => c.isMe).Select(c => c.Card.sprite?.name).OrderBy(n => n))), "the dealt cards face up");
            Assert.Contains(Money(bb), Object.FindObjectsOfType<GUIElementBetInfo>().Select(b => b.amountLabel.text));
            Assert.Equal(Money(turn.potAmount), Live<GUIElementPotInfo>().amount.text);
            string odds = Localization.Get(Singleton<ChanceCalculatorProxy>.Instance.GetBestHand(deal.cards, new List<PokerCard>())).ToUpper();
            GUIElementPlayerInfo mine = null; // the player's own info box, the only one with the hand's odds
            Assert.True(GameSession.Until(() => (mine = Object.FindObjectsOfType<GUIElementPlayerInfo>().FirstOrDefault(b => b.handValueIndicator.text == odds)) != null), "hand odds shown");

            GUIButtonRaise raise = Live<GUIButtonRaise>();
            raise.ButtonPressed();
            raise.ChangeValue(); // the slider's change, as the prefab wires it
            raise.ButtonPressed();
            Assert.True(GameSession.Until(() => myMoves.Any(m => m.type == 4)), "raised");
            while (wins.Count == 0)
            {
                Assert.True(GameSession.Until(() => wins.Count > 0 || Live<GUIButtonCallCheck>() != null, 30), "a turn or the end of the round");
                if (wins.Count == 0) Live<GUIButtonCallCheck>().ButtonPressed();
            }
            long stack = wins[0].valueUpdatePlayer.First(v => v.index == pc.playerSeatIndex).chipsLeft;
            Assert.True(GameSession.Until(() => mine.chips.text == Money(stack)), "the stack shown");

            MyTurn();
            Live<GUIButtonFold>().ButtonPressed();
            Assert.True(GameSession.Until(() => myMoves.Any(m => m.type == 5)), "folded");
            double back = Leave(pc);
            Assert.Equal(chips + (long)back, User.chips);
        }

        // Switching tables after the start's tutorial, whose table was the first poker session: the own seat shows the
        // nickname and the top bar shows the switch buttons; a free one opens the area's saloon picker, whose saloon seats the
        // player at a second table in another game, and the first table's button shows that table again.
        [Fact]
        public void AfterTheTutorialASwitchButtonOpensASecondTableThroughTheSaloonPicker()
        {
            Assert.False(Singleton<HintsController>.Instance.FirstTimePoker);
            PokerController first = Join(Rookie);
            Assert.True(GameSession.Until(() => Object.FindObjectsOfType<GUIElementPlayerInfo>().Any(b => b.nickname.text == User.nickname)), "own nickname");
            TopBarComponent bar = Live<TopBarComponent>();
            Assert.True(bar.TableSwitchButtons.activeSelf, "switch buttons");
            TableSwitchButton free = bar.TableSwitchButtons.GetComponentsInChildren<TableSwitchButton>().Single(b => !b.IsActive);
            bar.TableSwitchButtons.GetComponent<TablesSwitchComponent>().ButtonSwitchPressed(free.ButtonId);
            string name = Localization.Get(PlayerNavigationController.Instance.GetLocationByUid(Rookie).languageKeyName);
            ListObjectSaloon saloon = null;
            Assert.True(GameSession.Until(() => (saloon = Object.FindObjectsOfType<ListObjectSaloon>().FirstOrDefault(o => o.NameLabel.text == name)) != null), "saloon picker");
            saloon.SaloonPressed();
            PokerController second = Object.FindObjectsOfType<PokerController>().Single(c => c != first);
            Shown<SelectBuyinDialogComponent>("buy-in popup").OnPlay();
            Seated(second);
            Assert.Equal(new[] { first, second }, Singleton<PokerGamesController>.Instance.pokerGames.Values.OrderBy(c => c.viewId));
            Assert.NotEqual(first.gameId, second.gameId);
            Assert.Equal(second.viewId, Singleton<PokerGamesController>.Instance.GetActiveViewId());
            bar.TableSwitchButtons.GetComponent<TablesSwitchComponent>().ButtonSwitchPressed(first.viewId);
            Assert.Equal(first.viewId, Singleton<PokerGamesController>.Instance.GetActiveViewId());
        }

        // The exit popup's switch button seats the player in another game of the same saloon.
        [Fact]
        public void TheExitPopupsSwitchSeatsThePlayerInAnotherGameOfTheSaloon()
        {
            PokerController pc = Join(Rookie);
            Live<GUIButtonLeave>().ButtonPressed();
            ExitSaloonComponent exit = Shown<ExitSaloonComponent>("exit popup");
            Assert.True(exit.switchBtn.gameObject.activeSelf, "switch offered");
            exit.OnSwitchFunction();
            PokerController next = null;
            Assert.True(GameSession.Until(() => (next = Object.FindObjectsOfType<PokerController>().FirstOrDefault(c => c != pc)) != null && pc == null), "the next table");
            Shown<SelectBuyinDialogComponent>("buy-in popup").OnPlay();
            Seated(next);
            Assert.Equal(Rookie, next.uid);
            Assert.NotEqual(pc.gameId, next.gameId);
            Assert.True(Singleton<PokerGamesController>.Instance.playingPoker, "playing on, so no popup opens over the table");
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
            // Hand odds at the table: the calculator names the same showdown hand as the table.
            string best = Singleton<ChanceCalculatorProxy>.Instance.GetBestHand(me0.pocketCards, first.TableCards);
            Assert.Equal(HandNames.GetHandNameByNumber(me0.handTypeInt), best);
            Singleton<SmartFoxClientServerCommunicator>.Instance.DestroySmartfoxService(svc);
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

        // A missed turn sits the player out, and the I'm back button brings the seat back.
        [Fact]
        public void AMissedTurnSitsOutAndImBackReturns()
        {
            PokerController pc = Join(Rookie);
            var back = new List<PokerPlayerAwayData>();
            pc.OnPlayerIsBack += d => back.Add(d);
            MyTurn();
            Shown<GUIButtonImBack>("sitting out", 25).ButtonPressedImBack();
            Assert.True(GameSession.Until(() => back.Count == 1 && Live<GUIButtonImBack>() == null, 10), "back");
            Assert.Equal(pc.playerSeatIndex, back[0].seatIndex);
            Leave(pc);
        }

        // A hand won without a showdown offers to show the cards: Show reveals them to the table, Hide keeps them hidden.
        [Fact]
        public void AHandWonWithoutAShowdownOffersToShowOrHideTheCards()
        {
            PokerController pc = Join(Rookie);
            var revealed = new List<PokerCardsRevealedData>();
            pc.OnPlayerCardsRevealed += d => revealed.Add(d);
            foreach (bool show in new[] { true, false })
            {
                MyTurn();
                Live<GUIButtonRaise>().ButtonAllInPressed();
                Live<GUIButtonRaise>().ButtonPressed(); // confirm: the plain seats fold to it
                if (show) Shown<GUIButtonShowCards>("show or hide offer").ButtonPressed();
                else Shown<GUIButtonHideCards>("show or hide offer").ButtonPressed();
                Assert.True(GameSession.Until(() => Live<GUIButtonShowCards>() == null), "offer closed");
            }
            Assert.True(GameSession.Until(() => revealed.Any(r => r.index == pc.playerSeatIndex), 10), "shown");
            Assert.False(GameSession.Until(() => revealed.Count(r => r.index == pc.playerSeatIndex) > 1, 2), "hidden");
            Leave(pc);
        }

        // Table chat: an emoticon chosen in the chat menu goes round the table to the seat's balloon; a chat type the
        // client doesn't know is dropped.
        [Fact]
        public void EmoticonFromTheChatMenuShowsAtTheSeat()
        {
            PokerController pc = Join(Rookie);
            var got = new List<(int seat, ChatMessageData msg)>();
            pc.OnPlayerChatRecieved += (sender, msg, seat, nick) => got.Add((seat, msg));
            Live<GUIButtonChat>().ButtonPressed();
            ChatScreen menu = Shown<ChatScreen>("chat menu");
            Frames.Step(); // a click comes a frame after the menu opens, once its Start has placed it
            menu.emoticonButtonPressed();
            menu.GetComponentsInChildren<ChatDialogComponent>().First(c => c.name == "emoticon_angel").MessagePressed();
            pc.pokerClient.SendEmotionMessage("howdy", "NO_SUCH_TYPE", pc.playerSeatIndex);
            Assert.True(GameSession.Until(() => Object.FindObjectsOfType<ChatDialogComponent>().Any(c => c.inPoker && c.isActive && c.name.EndsWith("emoticon_angel")), 10), "balloon");
            Assert.Equal(new[] { (pc.playerSeatIndex, "emoticon_angel") }, got.Select(g => (g.seat, g.msg.chatId)).ToArray());
            Leave(pc);
        }

        // Sharing: the table's camera button shows a screenshot in its preview, and its next press hands it to the share
        // popup, whose Share starts the Facebook connect (not connected here), which the stand-in refuses.
        [Fact]
        public void TheCameraButtonSharesAScreenshotAndShareStartsTheFacebookConnect()
        {
            Join(Rookie);
            GUIButtonCamera camera = Live<GUIButtonCamera>();
            camera.ButtonPressed();
            Assert.True(GameSession.Until(() => camera.imageShare.activeSelf && camera.uiTexture.mainTexture != null), "the screenshot in the preview");
            var share = GameSession.Popup<ShareImageComponent>("ShareImagePopup");
            camera.ButtonPressed();
            Assert.True(GameSession.Until(() => share.imageTextureHolder.mainTexture == camera.uiTexture.mainTexture), "the share popup with it");
            Assert.Equal("fbimageshare_message", share.messageLabel.text);
            int errors = 0;
            System.Action<string> count = e => errors++;
            Singleton<UserFacebookAuthentication>.Instance.OnFacebookError += count;
            share.ShareImage();
            Assert.True(GameSession.Until(() => errors == 1), "the Facebook connect, refused");
            Singleton<UserFacebookAuthentication>.Instance.OnFacebookError -= count;
            share.Close();
        }

        // Play now: the top bar's quick-seat button asks the server for a table that the chips allow, which opens with
        // its buy-in popup; too few chips for any table are refused in the message popup and no game starts. (A refusal leaves
        // the button locked, so it comes last.)
        [Fact]
        public void PlayNowOpensATableTheChipsAllow()
        {
            var before = Object.FindObjectsOfType<PokerController>().ToList();
            int named = -1;
            System.Action<JSONObject> reply = d => named = (int)d["locationId"].n;
            Singleton<ExternalCommunicator>.Instance.pokerService.OnPlayGameNow += reply;
            Singleton<TopBarController>.Instance.TopBarComponent.PlayNowButton.GetComponent<PlayNowButtonComponent>().PressedPlayNow();
            Shown<SelectBuyinDialogComponent>("the table's buy-in popup").OnPlay();
            Singleton<ExternalCommunicator>.Instance.pokerService.OnPlayGameNow -= reply;
            PokerController pc = Object.FindObjectsOfType<PokerController>().First(c => !before.Contains(c));
            Seated(pc);
            Assert.Equal(named, pc.saloonId);
            Assert.Equal(Location.LocationType.CASHGAME_SALOON, pc.location.type);
            Leave(pc);

            long chips = User.chips;
            var state = PlayerNavigationController.GetState();
            User.chips = 50;
            string refused = null;
            System.Action<ErrorMessageObject> error = e => refused = e.MessageKey;
            Singleton<ExternalCommunicator>.Instance.errorService.OnErrorReceived += error;
            Singleton<TopBarController>.Instance.TopBarComponent.PlayNowButton.GetComponent<PlayNowButtonComponent>().PressedPlayNow();
            bool ok = GameSession.Until(() => refused != null);
            Singleton<ExternalCommunicator>.Instance.errorService.OnErrorReceived -= error;
            User.chips = chips;
            Assert.True(ok);
            Assert.Equal("not_enough_chips", refused);
            DefaultDialogue shown = Object.FindObjectOfType<DefaultDialogue>(); // the scene's message popup tells it
            Assert.Equal(Localization.Get("not_enough_chips"), shown.MessageLabel.text);
            shown.gameObject.SetActive(false);
            Assert.Equal(state, PlayerNavigationController.GetState());
        }

        // The Big Win saloon, locked below its level: its info popup refuses the unlock with too little gold, offering
        // gold, and unlocks it with enough. Play checks the admission cooldown, asks for a hat of the event's dress code (bought
        // in its popup) and takes the fixed buy-in. The next admission waits out the cooldown, which its popup skips for gold.
        [Fact]
        public void BigWinAsksForTheDressCodeHatAndItsCooldownIsSkippedWithGold()
        {
            const string BigWin = "r0a2l2";
            User.hatId = 0; // no dress-code hat on
            long chips = User.chips;
            PokerController pc = Open(BigWin);
            SaloonInfoBigWinPopup info = Shown<SaloonInfoBigWinPopup>("saloon info");
            Assert.True(info.UnlockButton.activeSelf && !info.PlayButton.activeSelf);
            long gold = User.gold;
            User.gold = pc.location.unlockPrice - 1;
            info.UnlockPressed();
            Shown<NotEnoughVirtualCurrencyComponent>("the gold offer").ClosePressed();
            Assert.False(User.IsLocationInUnlockList(pc.saloonId));
            User.gold = gold;
            info.UnlockPressed();
            Assert.True(GameSession.Until(() => info.PlayButton.activeSelf), "unlocked"); // the map's building checked the access again
            Assert.Equal(gold - pc.location.unlockPrice, User.gold);
            info.PlayPressed();
            HatSelectionView hats = Shown<HatSelectionView>("hat popup");
            ShopInfoItem cowboy = hats.grid.GetComponentsInChildren<ShopInfoItem>().First(b => b.itemData.itemId == 101);
            cowboy.BuyWithChipsPressed();
            Shown<ConfirmationPopup>("confirmation").ButtonConfirmPressed();
            Assert.True(GameSession.Until(() => User.chips == chips - 1000), "hat bought");
            hats.DonePressed();
            Seated(pc);
            Assert.Equal(101, User.hatId);
            Assert.Equal(chips - 1000 - 2000, User.chips);
            Leave(pc);

            pc = Open(BigWin);
            Shown<SaloonInfoBigWinPopup>("saloon info").PlayPressed();
            BigWinCoolDownDialogue cooldown = Shown<BigWinCoolDownDialogue>("cooldown popup");
            long held = User.gold;
            cooldown.PlayPressed();
            Seated(pc);
            Assert.Equal(held - Singleton<BigWinEventController>.Instance.GetCooldownSkipPrice(pc.bigWinId), User.gold);
            Leave(pc);
        }

        // Big Win events: the event list and the leaderboard; an unknown event gets no leaderboard.
        [Fact]
        public void BigWinEventListAndLeaderboard()
        {
            BigWinEventController bw = Singleton<BigWinEventController>.Instance;
            var service = Singleton<ExternalCommunicator>.Instance.bigWinService;
            bool updated = false;
            bw.OnBigWinDataUpdated += () => updated = true;
            bw.UpdateBigWinData(0);
            Assert.True(GameSession.Until(() => updated, 10), "event list");
            int id = bw.GetBigWinId(202);
            Assert.NotEqual(-1, id);
            var boards = new Dictionary<int, JSONObject>();
            service.OnLeaderBoardReceived += (c, j) => { boards[c] = j; return c; };
            int unknown = service.GetLeaderBoard(id + 1000), known = service.GetLeaderBoard(id);
            Assert.True(GameSession.Until(() => boards.ContainsKey(known), 10), "leaderboard");
            Assert.False(boards.ContainsKey(unknown));
            Assert.True(boards[known]["leaderboard"].HasField("entries"));
        }

        // Choosing the buy-in in the table's popup: the last buy-in kept for the saloon is offered, stepped down to
        // what the player can afford, and Play sends the chosen amount; too few chips offer the shop.
        [Fact]
        public void TheBuyinPopupOffersTheLastBuyinWithinTheChipsAndSendsTheChosenOne()
        {
            long chips = User.chips;
            try
            {
                PokerController pc = Open(Rookie);
                SelectBuyinDialogComponent popup = Shown<SelectBuyinDialogComponent>("buy-in popup");
                popup.slider.value = 9f / 19; // the slider's step for 1000
                popup.UpdateValue();
                popup.OnPlay();
                Seated(pc);
                Assert.Equal(chips - 1000, User.chips);
                Leave(pc);
                foreach (long held in new long[] { User.chips, 750, 50 })
                {
                    User.chips = held;
                    Open(Rookie);
                    popup = Shown<SelectBuyinDialogComponent>("buy-in popup");
                    if (held >= 1000) Assert.Equal(Money(1000), popup.selectedBuyinLabel.text); // kept for the saloon
                    else if (held >= 100) Assert.Equal(Money(700), popup.selectedBuyinLabel.text);
                    Assert.Equal(held >= 100, popup.playBtn.gameObject.activeSelf);
                    Assert.Equal(held < 100, popup.getChipsBtn.gameObject.activeSelf);
                    popup.OnExitFunction(); // the empty table stays until its leave button
                    Live<GUIButtonLeave>().ButtonPressed();
                    Gone("closed");
                }
            }
            finally { User.chips = chips; }
        }

        // Plays the player's turns all-in through the raise button until the tournament's result comes.
        static void AllInToTheResult(System.Func<bool> over)
        {
            while (!over())
            {
                Assert.True(GameSession.Until(() => over() || Live<GUIButtonRaise>() != null, 60), "a turn or the result");
                if (over()) break;
                GUIButtonRaise raise = Live<GUIButtonRaise>();
                raise.ButtonAllInPressed();
                if (Live<GUIButtonRaise>() != null) raise.ButtonPressed();
            }
        }

        // Sit & Go from its popup: the buy-in and the fee are taken, the tournament is played to its result popup,
        // which pays the first two places their share of the prize pool.
        [Fact]
        public void SitAndGoFromItsPopupToTheResultPaysThePlace()
        {
            Location sng = PlayerNavigationController.Instance.GetLocationByUid(SitNGo);
            Assert.Equal(new long[] { 1800, 900 }, new[] { sng.getPrize(0), sng.getPrize(1) });
            long chips = User.chips;
            PokerController pc = Open(SitNGo);
            Shown<SitNGoPopupComponent>("sit & go popup").OnPlay();
            Seated(pc);
            Assert.Equal(chips - 1100, User.chips);
            SitNGoResultData result = null;
            pc.pokerClient.OnSitNGoResult += d => result = new SitNGoResultData(d);
            AllInToTheResult(() => result != null);
            SitNGoPopupComponent popup = Shown<SitNGoPopupComponent>("result popup", 20);
            long[] paid = { 1800, 900, 0 };
            Assert.Equal(paid[result.place], result.prize);
            Assert.True(GameSession.Until(() => User.chips == chips - 1100 + paid[result.place]), "prize paid");
            // A language chosen in the settings' language popup while the result shows redraws it, but pays nothing again.
            string language = Localization.language;
            var languages = GameSession.Popup<SelectLanguageDialogueComponent>("SelectLanguagePopup");
            Singleton<PopupManager>.Instance.AddToQueue("SelectLanguagePopup", null, true);
            languages.Grid.GetComponentsInChildren<SelectLanguageInfoComponent>().First(l => l.LanguageKey != language).ButtonPressedLanguage();
            languages.ButtonPressedOke();
            Localization.language = language;
            PlayerPrefs.SetString("Language", language);
            Assert.Equal(chips - 1100 + paid[result.place], User.chips);
            popup.OnExit();
            Gone("left");
            Assert.Equal(PlayerNavigationController.STATE.WORLD_MAP, PlayerNavigationController.GetState());
        }

        // Spin & Play: the popup's buy-in is taken, the wheel draws the prize before the first hand, and the result
        // popup pays the winner that prize.
        [Fact]
        public void SpinAndPlaySpinsTheWheelAndPaysItsPrizeToTheWinner()
        {
            long chips = User.chips;
            PokerController pc = Open(SpinAndPlay);
            Shown<SpinAndPlayPopupComponent>("spin & play popup").Play();
            long buyin = User.lastSelectedSpinAndPlayBuyin;
            Seated(pc);
            Assert.Equal(chips - buyin, User.chips);
            SpinAndPlaySpinData drawn = null, won = null;
            pc.pokerClient.OnSpinAndPlaySpin += d => drawn = new SpinAndPlaySpinData(d);
            pc.pokerClient.OnSpinAndPlayResult += d => won = new SpinAndPlaySpinData(d);
            Assert.True(GameSession.Until(() => drawn != null && Live<SpinningWheel>().txtPrizeDisplay.gameObject.activeInHierarchy), "the wheel");
            Assert.Contains(drawn.prizes, p => p.prize == drawn.prize && p.prize == buyin * p.multi);
            AllInToTheResult(() => won != null);
            SpinAndPlayPopupComponent popup = Shown<SpinAndPlayPopupComponent>("result popup", 20);
            Assert.Equal(won.place == 0 ? drawn.prize : 0, won.prize);
            Assert.True(GameSession.Until(() => User.chips == chips - buyin + (long)won.prize), "prize paid");
            popup.Exit();
            Gone("left");
        }

        // The table's raise button: the whole stack at once when the least raise already takes it, else the least raise on a
        // first confirm. (The all-in comes first: SetRaise ends with the slider's value, which a confirmed slider leaves at
        // its start, the least raise.)
        [Fact]
        public void RaiseButtonSendsTheLeastRaiseOrAllIn()
        {
            PokerController pc = Join(Rookie);
            MyTurn();
            GUIButtonRaise button = Live<GUIButtonRaise>();
            var actions = new List<(int action, long value)>();
            PokerEventHandler.Instance.GetPokerEvents(button.transform.root.GetInstanceID()).OnPlayerAction += (a, v) => actions.Add((a, v));
            foreach ((long minRaise, long chips) in new[] { (600L, 500L), (20L, 500L) })
            {
                button.SetRaise(10, minRaise, chips, 15, 4, true);
                button.ButtonPressed(); // opens the slider at its start, or goes all-in
                button.ChangeValue(); // the slider's change, as the prefab wires it
                if (actions.Count == 1 && minRaise < chips) button.ButtonPressed(); // confirm
            }
            Assert.Equal(new[] { (4, 500L), (4, 20L) }, actions.ToArray());
            Leave(pc);
        }
    }
}
