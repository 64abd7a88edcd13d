// Stand-in for the popup prefabs of the first scene's "Popup Loader" (no prefab files exist): one bare, inactive popup
// for each name that the game opens, closes or triggers, with the parts that its code reads,
// and the background blocker that PopupManager.Init loads.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
    public static partial class Scene
    {
        // Where a queued popup may show: the top bar's menus (and what they open) and the table's popups at a table, the shop's
        // in the shop; the popups a player opens during the tutorial too. The wheel, free chips and leaderboard buttons hide at a
        // table; the game's own offers (revenge, unlocked feature, rating) wait for the table and the tutorial to end.
        const int InPoker = 1, InShop = 2, InTutorial = 4;

        /// <summary>A popup prefab under the name its callers use, shown at a table, in the shop or during the tutorial as its
        /// use needs; inactive, so that it wakes when it first opens (after the config and the login data are in).</summary>
        static T Popup<T>(string name, int showIn, params string[] parts) where T : PopupBase
        {
            T popup = Create<T>(name, p =>
            {
                p.PopupName = name;
                p.ShowInPoker = (showIn & InPoker) != 0; p.ShowInShop = (showIn & InShop) != 0; p.ShowInTutorial = (showIn & InTutorial) != 0;
                Parts(p.gameObject, parts);
            }, false);
            // Unity's Resources class has no Ship method: here the popup's inactive object is
            // registered under "popups/" plus its name so that a later Resources.Load of that path
            // finds it, whereas Unity loads such a prefab from an asset in a Resources folder of
            // the build.
            Resources.Ship("popups/" + name, popup.gameObject); // a prefab, outside the scene
            return popup;
        }

        /// <summary>The share popup's Awake hides it where the config disables the Facebook buttons. A woken prefab's copy does
        /// that as the scene loads, not when it first opens, so the loader's copy is woken once the config is in.</summary>
        static void WakeSharePopup()
        {
            foreach (ShareImageComponent share in Resources.FindObjectsOfTypeAll<ShareImageComponent>().Where(s => s.transform.parent != null))
            {
                share.gameObject.SetActive(true);
                share.gameObject.SetActive(false);
            }
        }

        /// <summary>A shop tile (ShopInfoItem) behind a field: the named labels its badges and buttons write.</summary>
        static string[] ShopTile(string field)
        {
            return new[] { "^" + field + ":ShopInfoItem", field + ":LoadingIndicator", field + ".MostSold/Label - Deal:UILabel", field + ".Discount/Label - Discount:UILabel",
                field + ".ButtonBuyWithChipsSale/Label - New:UILabel", field + ".ButtonBuyWithChipsSale/Label - Old:UILabel", field + ".ButtonBuyWithGoldSale/Label - New:UILabel",
                field + ".ButtonBuyWithGoldSale/Label - Old:UILabel", field + ".ButtonBuyWithChips/Label:UILabel", field + ".ButtonBuyWithGold/Label:UILabel", field + ".Lock/Label - Level:UILabel" };
        }

        /// <summary>A promo message (PromoMessage) behind a field: its panel, and the sale button's price labels.</summary>
        static string[] Promo(string field)
        {
            return new[] { "^" + field + ":PromoMessage", field + ":UIPanel", field + ":LoadingIndicator", field + ".ButtonCurrencySale/Label - New:UILabel",
                field + ".ButtonCurrencySale/Label - Old:UILabel" };
        }

        /// <summary>The strips that a wheel's blur scrolls.</summary>
        static void Blur(SpinningWheelBlur blur)
        {
            Parts(blur.gameObject, "/Strip 1:UISprite", "/Strip 2:UISprite");
            blur.BlurSprites = blur.GetComponentsInChildren<UISprite>(true).ToList();
        }

        /// <summary>The popups of LoaderComponent.PopupList, and those that the game opens otherwise: the top bar's shop screen and
        /// the buttons that open popups, the promo message, the challenge popup; with the background blocker of PopupManager.</summary>
        static List<PopupBase> Popups()
        {
            Prefab<UIEventTrigger>("popupmanager/BackgroundBlocker").gameObject.AddComponent<UIPanel>();
            Resources.Ship("Localization", new TextAsset("KEY," + string.Join(",", UITools.LangKeySpriteList.Keys))); // the string table's languages (those with flags), no strings
            var topBar = Resources.Load<TopBarComponent>("topbar/Top Bar");
            Parts(topBar.gameObject, new[] { "BuddyButton:BuddyButtonComponent", "SpinButton:DailySpinButtonComponent", "FreeCurrencyButton:FreeCurrencyButtonComponent",
                "ShopScreen.ScrollViewItems:ScrollViewItem", "ShopScreen.ScrollViewItems.scrollView:UIPanel", "ShopScreen.ScrollViewCurrency:ScrollViewCurrency",
                "ShopScreen.ScrollViewCurrency.scrollView:UIPanel", "^ShopScreen.ScrollViewCurrency.CurrencyButton:ShopInfoCurrency", "ShopScreen.ScrollViewPromos:ScrollViewPromos",
                "ShopScreen.ScrollViewPromos.scrollView:UIPanel", "ShopScreen.ScrollViewPromos.grid:UICenterOnChild", "ShopScreen.ScrollBar:UISlider",
                "ShopScreen.DragCollider:UIWidget", "ShopScreen.DragCollider:UIDragScrollView", "^ShopScreen.bottomBarScript.BottomMenuButton:ShopBottomMenuButton",
                "ShopScreen.bottomBarScript.BottomMenuButton:UnityEngine.BoxCollider" }.Concat(ShopTile("ShopScreen.ScrollViewItems.ItemButton"))
                .Concat(Promo("ShopScreen.ScrollViewPromos.PromoButton")).ToArray());
            var shopScreen = topBar.ShopScreen.GetComponent<ShopDialogueContainerComponent>();
            shopScreen.ShowInPoker = shopScreen.ShowInShop = shopScreen.ShowInTutorial = true;
            var promo = Prefab<PromoMessage>("promos/PromoMessage");
            promo.gameObject.SetActive(false);
            Parts(promo.gameObject, Promo("").Skip(1).ToArray());
            var challenge = Create<ChallengePopup>("ChallengePopup", c => c.loader = c.gameObject.AddComponent<LoadingIndicator>());
            challenge.content.SetActive(false);
            foreach (string icon in new[] { "cur_icon_chips_p2_00", "cur_icon_chips_p2_01", "cur_icon_chips_p2_02", "cur_icon_chips_p2_03", "cur_icon_chips_p2_04",
                "cur_icon_chips_p2_05", "cur_icon_gold_p2_00", "cur_icon_gold_p2_01", "cur_icon_gold_p2_02", "prize_leaderboard_points_p2" })
                Resources.Ship("ex_assets/ChestIcons/" + icon, new Texture2D(64, 64)); // the chest rewards' icons, blank
            foreach (string art in new[] { "Hats/101", "Hats/102", "Hats/103", "Shirts/201", "Shirts/202", "Buttons/251", "ClientChests/301", "CurrencyShop/1", "CurrencyShop/2",
                "CurrencyShop/3", "CurrencyShop/4", "CurrencyShop/5", "Promos/1", "Promos/2" })
                Resources.Ship("ex_assets/" + art, new Texture2D(64, 64)); // the stand-in world's items, packages and promos as the game shows them, blank
            var blackjack = Popup<PopupBlackjackInfo>("BlackjackInfoPopup", InPoker | InTutorial, "/rookie:PopupBlackjackButton", "/novice:PopupBlackjackButton", "/expert:PopupBlackjackButton");
            blackjack.Buttons = blackjack.GetComponentsInChildren<PopupBlackjackButton>(true).Select(b => { b.ProfileName = b.name; return b.gameObject; }).ToArray();
            var friends = Popup<FriendsMenu>("FriendsMenu", InPoker | InTutorial, new[] { "/Tab - Friends", "/Tab - Referrals" }
                .SelectMany(t => new[] { t + ":FriendsMenuTab", t + "/Sprite - Edge:UISprite", t + "/Sprite - Background:UISprite", t + "/Sprite - Background/Sprite - Mask:UISprite" })
                .Concat(new[] { "/Content - Friends:FriendsMenuContentFriends", "/Content - Referrals:FriendsMenuContentReferrals" }).ToArray());
            friends.TabsList = friends.GetComponentsInChildren<FriendsMenuTab>(true).ToList();
            friends.ContentList = friends.GetComponentsInChildren<FriendsMenuContent>(true).ToList();
            for (int i = 0; i < 2; i++) { friends.TabsList[i].TabId = friends.ContentList[i].ContentId = i + 1; }
            Parts(friends.ContentList[0].gameObject, "^FriendListObject:BuddyInfoComponent", "FriendListObject:LoadingIndicator", "FriendListObject.GiftButton:UIWidget",
                "FriendListObject.GiftButton/Sprite - Background:UISprite");
            Parts(friends.ContentList[1].gameObject, "^ReferralListObject:ListObjectReferral");
            Blur(topBar.SpinButton.GetComponent<DailySpinButtonComponent>().WheelBlur);
            var wheel = Popup<SpinningWheelComponent>("SpinningWheel", InTutorial, "^ValueObject:SpinningWheelValue", "ValueObject:UIDragObject");
            Blur(wheel.WheelBlur);
            wheel.ValuesHolder.transform.localScale = Vector3.one * (8f / 4.5f / 240f); // cells 240 apart wrap past 8 world units, 4.5 cells up
            wheel.WheelChipsAnim.LeftChips = new List<SpinningWheelChip>(); wheel.WheelChipsAnim.RightChips = new List<SpinningWheelChip>();
            wheel.WheelChipsAnim.LeftChipsParticles = new List<SpinningWheelChipsParticles>(); wheel.WheelChipsAnim.RightChipsParticles = new List<SpinningWheelChipsParticles>();
            var results = Popup<LeaderboardResultPopup>("LeaderboardResultsPopup", InPoker | InTutorial, new[] { ":LoadingIndicator", "lbResultNormal.PlayerSelf:UIWidget", "lbResultBigWin.PlayerSelf:UIWidget" }
                .Concat(new[] { "1", "2", "3" }.SelectMany(i => new[] { "lbResultNormal/" + i + ":LbPlayerInfo", "lbResultNormal/" + i + ":UIWidget", "lbResultBigWin/" + i + ":LbPlayerInfoBW", "lbResultBigWin/" + i + ":UIWidget" })).ToArray());
            results.lbResultNormal.Players = Enumerable.Range(1, 3).Select(i => results.lbResultNormal.transform.Find(i.ToString()).GetComponent<LbPlayerInfo>()).ToList();
            results.lbResultBigWin.Players = Enumerable.Range(1, 3).Select(i => results.lbResultBigWin.transform.Find(i.ToString()).GetComponent<LbPlayerInfoBW>()).ToList();
            var name = Popup<ChangeNameComponent>("EnterNamePopup", InPoker | InTutorial, ":LoadingIndicator");
            Fill(name.InputText); // its label, which the first table's hint writes
            var shop = Popup<PopupCurrencyShop>("CurrencyShop", InPoker | InShop | InTutorial, "^CurrencyInfoObject:ItemCurrency", "CurrencyInfoObject:LoadingIndicator", "CurrencyInfoObject.BonusMessage.StrikeThrough:UILabel",
                "^SpecialOfferObject:SpecialOfferComponent", "SpecialOfferObject:LoadingIndicator", "^SpecialOfferObject.bigItemOffer:SpecialOfferItemDisplay",
                "^SpecialOfferObject.smallItemOffer:SpecialOfferItemDisplay");
            Fill(shop.ScrollView); // its scroll bar
            var achievements = Popup<AchievementDialogueContainerComponent>("AchievementMenu", InPoker | InTutorial, "^AchievementInfo:AchievementInfoComponent",
                "AchievementInfo.ProgressBar:AchievementProgressBarComponent");
            var bar = achievements.AchievementInfo.GetComponent<AchievementInfoComponent>().ProgressBar.GetComponent<AchievementProgressBarComponent>();
            bar.RewardLabels = new[] { "Reward 1", "Reward 2" }.Select(r =>
            {
                Parts(bar.gameObject, "/" + r + "/Label - Amount:UILabel", "/" + r + "/Sprite - Gold:UISprite", "/" + r + "/Sprite - Item:UITexture", "/" + r + "/Label - XP:UILabel");
                return bar.transform.Find(r);
            }).ToArray();
            var bonus = Popup<SpinningBonusComponent>("SpinningBonus", InTutorial, Enumerable.Range(1, 5).Select(i => "/Check " + i + ":SpinningBonusCheck").ToArray());
            bonus.CheckMarks = Enumerable.Range(1, 5).Select(i => bonus.transform.Find("Check " + i).GetComponent<SpinningBonusCheck>()).ToList(); // a spin each up to the jackpot
            var settings = Popup<SettingsDialogueContainerComponent>("SettingsMenu", InPoker | InTutorial, "^SettingsInfo:SettingsInfoComponent", "SettingsInfo.button:ToggleButtonComponent");
            settings.Animated = settings.UseBlocker = true;
            settings.SettingsGrid.arrangement = UIGrid.Arrangement.Vertical; // a row under another
            settings.SettingsGrid.cellHeight = 80;
            var free = Popup<FreeCurrencyDialogComponent>("FreeCurrencyMenu", InPoker | InShop | InTutorial, ":LoadingIndicator", "grid/LIKEUS_REWARD:FreeCurrencyOneTimeOffer",
                "grid/RATEUS_REWARD:FreeCurrencyOneTimeOffer", "grid/REFER_A_FRIEND:FreeCurrencyOneTimeOffer");
            foreach (FreeCurrencyOneTimeOffer o in free.grid.GetComponentsInChildren<FreeCurrencyOneTimeOffer>(true)) o.type = System.Enum.Parse<FreeCurrencyOneTimeOffer.FreeType>(o.name);
            var referral = Popup<ReferralMenu>("ReferralMenu", InPoker | InTutorial, "/Copy code:ReferralOption", "/Share:ReferralOption", "/Share on Facebook:ReferralOption");
            referral.Options = referral.GetComponentsInChildren<ReferralOption>(true).ToList();
            foreach (ReferralOption o in referral.Options) // the code on every build; the phone's share sheet on phones; Facebook in its canvas
            {
                o.ChosenOption = o.name == "Share" ? ReferralOption.Option.SHARE : o.name == "Copy code" ? ReferralOption.Option.COPY_CODE : ReferralOption.Option.SHARE_ON_FACEBOOK;
                o.Android = o.Amazon = o.iOS = o.name == "Share" || o.name == "Copy code";
                o.Steam = o.WebStandAlone = o.name == "Copy code";
                o.WebFacebook = o.name != "Share";
            }
            return new List<PopupBase>
            {
                // at a table
                blackjack,
                Popup<ExitSaloonComponent>("ExitSaloonPopup", InPoker | InTutorial),
                Popup<HatSelectionView>("HatSelectionPopup", InPoker | InTutorial, ShopTile("selectionBox").Append(":LoadingIndicator").ToArray()),
                Popup<BigWinCoolDownDialogue>("BigWinCoolDownPopup", InPoker | InTutorial, "timer:UILabel"),
                Popup<ChatScreen>("PokerChatMenu", InPoker | InTutorial, "^ChatComponent:ChatDialogComponent", "ChatComponent.suggestionHolder:UnityEngine.BoxCollider"),
                Popup<SaloonSelectPopup>("SaloonSelectPopup", InPoker | InTutorial, "/Sprite - Outline:UISprite", "^SaloonObject:ListObjectSaloon"),
                Popup<ConfirmJoinGameDialogue>("ConfirmJoinGame", InPoker | InTutorial),
                Popup<ReportPlayer>("ReportPlayer", InPoker | InTutorial),
                Popup<SaloonClosedDialogueComponent>("SaloonClosedPopup", InPoker | InTutorial),
                Popup<LeaderBoardView>("LeaderboardBwPopup", InPoker | InTutorial, new[] { ":LoadingIndicator", "tableComp/TableRecordYou:RowScript" }
                    .Concat(Enumerable.Range(1, 10).Select(i => "tableComp/TableRecord" + i + ":RowScript")).ToArray()),
                // shop, inventory and rewards
                shop,
                Popup<ConfirmationPopup>("ConfirmationPopup", InPoker | InShop | InTutorial, ":LoadingIndicator"),
                Popup<NotEnoughVirtualCurrencyComponent>("NotEnoughVirtualCurrencyPopup", InPoker | InShop | InTutorial),
                Popup<ItemBoughtComponent>("ItemBoughtPopup", InPoker | InShop | InTutorial),
                Popup<RevengePopupComponent>("RevengePopup", 0),
                Popup<TopScreenNotification>("TopScreenNotification", InShop),
                Popup<ItemBoughtComponent>("DebugOffer", InPoker | InShop | InTutorial),
                Popup<InventoryDialogueContainerComponent>("InventoryMenu", InPoker | InTutorial, ":LoadingIndicator", "PanelLooks:UIWidget", "CharacterMale:InventoryCharacterComponent",
                    "CharacterFemale:InventoryCharacterComponent", "^HatInfo:InventoryItemComponent", "HatInfo:UIDragScrollView", "^ShirtInfo:InventoryItemComponent", "ShirtInfo:UIDragScrollView",
                    "^PinInfo:InventoryItemComponent", "PinInfo:UIDragScrollView", "HatGrid:UICenterOnChild", "ShirtGrid:UICenterOnChild", "PinGrid:UICenterOnChild"),
                Popup<ChestRewardAnimation>("ChestAnimationReward", InPoker | InShop | InTutorial, ":LoadingIndicator"),
                free,
                bonus,
                wheel,
                achievements,
                Popup<ChallengeInfoPopup>("ChallengeInfo", InPoker | InTutorial),
                Popup<LeaderboardComponent>("LeaderboardMenu", InTutorial, ":LoadingIndicator", "TopBarComponent:UISprite", "TopBarComponent/Sprite - Stripes:UISprite",
                    "BottomBarComponent:UIWidget", "MainContentComponent.ScrollView:UIPanel", "^SideBarComponent.CatButton:LbSideButton", "^BottomBarComponent.TypeButton:LbBottomButton",
                    "BottomBarComponent.TypeButton:UnityEngine.BoxCollider", "^MainContentComponent.PlayerInfo:LbPlayerInfo", "MainContentComponent.PlayerInfo:UIWidget",
                    "MainContentComponent.PlayerInfo:UnityEngine.BoxCollider", "MainContentComponent.PlayerInfo:UIDragScrollView", "^MainContentComponent.PlayerInfoBW:LbPlayerInfoBW",
                    "MainContentComponent.PlayerInfoBW:UIWidget", "MainContentComponent.PlayerInfoBW:UnityEngine.BoxCollider", "MainContentComponent.PlayerInfoBW:UIDragScrollView",
                    "MainContentComponent.OwnRankInfo:UIWidget", "MainContentComponent.OwnRankInfoBW:UIWidget"),
                results,
                Popup<UnlockedFeatureView>("UnlockedFeaturePopup", 0),
                // social, profile and settings
                friends,
                Popup<AddFriendMenu>("AddFriendPopup", InPoker | InTutorial),
                Popup<InviteFriendsComponent>("InviteFriendsPopup", InPoker | InTutorial, ":LoadingIndicator", ":InfiniteListPopulator", "^itemPrefab"),
                Popup<RequestTableComponent>("RequestTablePopup", InPoker | InTutorial),
                referral,
                Popup<ReferFriendMenu>("ReferFriendMenu", InPoker | InTutorial),
                Popup<NotificationDialogueContainerComponent>("NotificationMenu", InPoker | InTutorial, "^MessageInfo:NotificationInfoComponent"),
                Popup<ProfileView>("ProfileMenu", InPoker | InTutorial, ":LoadingIndicator", "^achievementGameobject:ProfileAchievementComponent"),
                name,
                Popup<ItemBoughtComponent>("BadUserNamePopup", InPoker | InTutorial),
                Popup<ReportUsernameView>("ReportNamePopup", InPoker | InTutorial),
                Popup<ShareImageComponent>("ShareImagePopup", InPoker | InTutorial),
                Popup<RateGameComponent>("RateGamePopup", 0),
                settings,
                Popup<SelectLanguageDialogueComponent>("SelectLanguagePopup", InPoker | InTutorial, "^SelectLanguageInfo:SelectLanguageInfoComponent"),
                Popup<HandranksDialogueContainerComponent>("HandRankMenu", InPoker | InTutorial),
                Popup<ClaimCouponPopup>("ClaimCouponPopup", InPoker | InShop | InTutorial, ":LoadingIndicator"),
                Popup<QuitGameComponent>("QuitGamePopup", InPoker | InShop | InTutorial),
                // accounts
                Popup<LoginOrCreateAccountComponent>("LoginOrRegisterPopup", InPoker | InTutorial, "password:UIInput"),
                Popup<ChooseAccountPopup>("NewChooseAccountPopup", InPoker | InTutorial),
                Popup<ChooseAccountConfirm>("ChooseAccountConfirm", InPoker | InTutorial),
                Popup<ChooseAccountComponent>("ChooseAccountPopup", InPoker | InTutorial, "^AccountButton:AccountButtonComponent"),
                Popup<ConnectEmailDialogue>("ConnectEmailPopup", InPoker | InTutorial),
                Popup<ConnectToFaceBookDialogue>("ConnectToFacebookPopup", InPoker | InTutorial),
            };
        }
    }
}
