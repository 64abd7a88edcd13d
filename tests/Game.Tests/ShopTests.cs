using System.Collections.Generic;
using System.Linq;
using com.norvira.gop_tt.communications.api;
using com.norvira.gop_tt.communications.api.services;
using Xunit;

namespace Game.Tests
{
    /// <summary>Shop, inventory, free currency, coupons and promos (jobs 9, 10, 12, 21, 22).</summary>
    public class ShopTests
    {
        public ShopTests()
        {
            GameSession.Start();
        }

        static UserGameInfo User => Singleton<UserGameInfo>.Instance;
        static ShopController Shop => Singleton<ShopController>.Instance;
        static ItemService Items => Singleton<ExternalCommunicator>.Instance.itemService;
        static int Owned(int itemId) => Shop.itemList.inventoryList.Where(i => i.itemId == itemId).Sum(i => i.amount);

        // Opens the confirmation popup as a shop tile's buy button does, confirms, and waits for the popup to close on the reply.
        static void BuyWithPopup(int itemId, int price)
        {
            Singleton<PopupManager>.Instance.AddToQueue("ConfirmationPopup", new object[] { itemId, price, "item_name_" + itemId }, true);
            Confirm();
        }

        // Confirms the open confirmation popup and waits for it to close on the reply.
        static void Confirm()
        {
            var popup = GameSession.Popup<ConfirmationPopup>("ConfirmationPopup");
            Assert.True(popup.gameObject.activeSelf);
            popup.ButtonConfirmPressed();
            Assert.True(GameSession.Until(() => !popup.gameObject.activeSelf), "buy-item reply");
            Singleton<PopupManager>.Instance.CloseAllPopups(); // the item-bought note
        }

        // The store stand-in answers unpaid; a store-paid purchase still needs the server's verification, which it never gives.
        [Fact]
        public void StorePurchaseIsRefusedUnpaidAndNotCreditedEvenWhenTheStoreSaysPaid()
        {
            var profile = UnityEngine.Object.FindObjectOfType<ApiManager>().ProfileLists.First(p => p.Name == ApiManager.activeProfile);
            var standalone = profile.PurchageApiList[0];
            var google = new ApiProxyConfig { apiProxyClass = standalone.apiProxyClass.gameObject.AddComponent<AndroidInAppsApiProxy>(), settings = new List<KeyValuePair>() };
            profile.PurchageApiList[0] = google; // the Android build's profile
            google.apiProxyClass.InitApiProxy(google.settings);
            var pvm = Singleton<PaymentVerificationManager>.Instance;
            bool? loaded = null; var failed = new List<string>();
            ShopController.StringDelegate onFailed = id => failed.Add(id);
            Shop.OnBuyRealCurrencyItemFailedToComplete += onFailed;
            try
            {
                pvm.InitPayments(User.products, pvm.storeKey, ok => loaded = ok);
                Assert.True(GameSession.Until(() => loaded == true), "Google store loaded");
                long chips = User.chips, gold = User.gold;

                pvm.doPurchase("chips_10000", "1", ShopController.PAYMENT_POINT_CHIPS_SHOP);
                Assert.True(GameSession.Until(() => failed.Count == 1), "unpaid purchase refused");

                Prime31.GoogleIAB.TestMarkPaid();
                pvm.doPurchase("gold_50", "3", ShopController.PAYMENT_POINT_GOLD_SHOP);
                Assert.True(GameSession.Until(() => failed.Count == 2), "store-paid purchase not verified by the server");

                Assert.Equal(new[] { "1", "3" }, failed);
                GameSession.Until(() => false, 0.5);
                Assert.Equal(chips, User.chips);
                Assert.Equal(gold, User.gold);
            }
            finally
            {
                Shop.OnBuyRealCurrencyItemFailedToComplete -= onFailed;
                profile.PurchageApiList[0] = standalone;
                pvm.InitPayments(User.products, pvm.storeKey, ok => { });
            }
        }

        // An item bought with chips through the confirmation popup is charged, owned and worn.
        [Fact]
        public void BuyingAHatWithChipsChargesItsPriceAndWearsIt()
        {
            long chips = User.chips; int owned = Owned(101);
            BuyWithPopup(101, 1000);
            Assert.Equal(chips - 1000, User.chips);
            Assert.Equal(owned + 1, Owned(101));
            Assert.Equal(101, User.hatId);
        }

        // Sales: an item on sale is charged its sale price, on the server as on the client; its shop tile's buy button has the
        // confirmation send the sale price it checked.
        [Fact]
        public void AnItemOnSaleIsChargedItsDiscountedPrice()
        {
            DiscountData sale = Shop.GetDiscountData(103);
            Assert.NotNull(sale);
            Assert.Contains(Shop.GetItemsOnSale(), i => i.itemId == 103);
            var send = Items.OnCallApi; int sent = 0;
            Items.OnCallApi = (m, d, e, t, b) => { if (m.EndsWith("buy-item.json")) sent = (int)d["price"].n; return send(m, d, e, t, b); };
            try
            {
                GameSession.ClosePopups();
                UnityEngine.Object.FindObjectOfType<TopBarComponent>().HandleShopPressed();
                ShopInfoItem tile = null;
                Assert.True(GameSession.Until(() => (tile = UnityEngine.Object.FindObjectsOfType<ShopInfoItem>().FirstOrDefault(t => t.itemData?.itemId == 103)) != null), "hats tab");
                long chips = User.chips;
                tile.BuyWithChipsPressed();
                Confirm();
                Assert.Equal(sale.newPrice, sent);
                Assert.Equal(chips - sale.newPrice, User.chips);
            }
            finally { Items.OnCallApi = send; GameSession.ClosePopups(); }
            Assert.Null(Shop.GetDiscountData(101));
        }

        // Too few chips or gold: the server refuses and nothing is charged or owned.
        [Theory]
        [InlineData(103, "not_enough_chips")]
        [InlineData(102, "not_enough_gold")]
        public void BuyingMoreThanTheBalanceCoversIsRefused(int itemId, string error)
        {
            JSONObject reply = null;
            System.Action<JSONObject> onError = o => reply = o;
            Items.OnItemError += onError;
            long chips = User.chips, gold = User.gold; int owned = Owned(itemId);
            Items.BuyItem(itemId, 100000, 0);
            Assert.True(GameSession.Until(() => reply != null), "error reply");
            Items.OnItemError -= onError;
            Assert.Contains(error, reply.ToString());
            Assert.Equal(chips, User.chips);
            Assert.Equal(gold, User.gold);
            Assert.Equal(owned, Owned(itemId));
        }

        // Special offers: the server's offer is taken with its package, then ends.
        [Fact]
        public void ASpecialOfferFromTheServerAddsItsPackageUntilRemoved()
        {
            SpecialOfferData seen = null;
            Shop.OnSpecialOfferTriggered = (o, startUp) => seen = o;
            Singleton<ExternalCommunicator>.Instance.promoMessageService.CheckForOffers(); // as a level-up does
            Assert.True(GameSession.Until(() => seen != null), "offer");
            Assert.Same(seen, Shop.specialOfferData);
            Assert.True(seen.HasShopTab("chips"));
            Assert.Equal("chips_50000_offer", Shop.getPackageFromId("5").sku);
            Shop.RemoveSpecialOffer();
            Shop.OnSpecialOfferTriggered = null;
            Assert.Null(Shop.specialOfferData);
        }

        // The revenge offer: chips packs that cover the table's max buy-in, one per price, best value last.
        [Theory]
        [InlineData(5000, new[] { 1, 2 })]
        [InlineData(20000, new[] { 2 })]
        [InlineData(60000, new int[0])]
        public void TheRevengeOfferHoldsPacksAboveTheMaxBuyin(long maxBuyin, int[] packageIds)
        {
            var packs = Shop.GetRevengePopupPackages(maxBuyin, 499f, "4.99");
            Assert.Equal(packageIds, packs.Select(p => p.packageId));
        }

        // Shop price rules: the start rates come from the cheapest chips and gold packs.
        [Fact]
        public void TheShopStartRatesComeFromTheCheapestPacks()
        {
            Assert.Equal(2004, Shop.ChipsStartAmount); // 10,000 chips at 4.99
            Assert.Equal(10, Shop.GoldStartAmount);    // 50 gold at 4.99
            Assert.Equal(new[] { "chips_10000", "chips_50000" }, Shop.GetChipsPackages().Select(p => p.sku));
            Assert.Equal("2", Shop.getPackageFromSku("chips_50000"));
        }

        // An owned hat is worn through item/use-item; an item that is not an outfit is refused.
        [Fact]
        public void WearingAnOwnedHatIsConfirmedAndAChestCannotBeWorn()
        {
            if (Owned(101) == 0) BuyWithPopup(101, 1000);
            var used = new List<int>();
            System.Action<int> onUsed = id => used.Add(id);
            Singleton<InventoryController>.Instance.Initialize(); // as the top bar's start does
            Singleton<InventoryController>.Instance.OnItemUsedEvent += onUsed;
            var ids = new JSONObject(); ids.Add(101); ids.Add(201);
            int call = Items.UseItem(ids);
            Assert.True(GameSession.Until(() => used.Contains(call)), "use-item reply");
            var chest = new JSONObject(); chest.Add(301);
            int refused = Items.UseItem(chest);
            GameSession.Until(() => false, 1);
            Singleton<InventoryController>.Instance.OnItemUsedEvent -= onUsed;
            Assert.DoesNotContain(refused, used);
            Items.UnwearItem("hat", (int)User.userId);
        }

        // The outfit popup: on its first opening, its no-pin row takes the worn pin off.
        [Fact]
        public void TheOutfitPopupsNoPinRowTakesTheWornPinOff()
        {
            BuyWithPopup(251, 5); // bought, so worn
            var menu = GameSession.Popup<InventoryDialogueContainerComponent>("InventoryMenu");
            UnityEngine.Object.FindObjectOfType<TopBarComponent>().InventoryButton.GetComponent<InventoryButtonComponent>().ButtonPressed();
            try
            {
                Assert.True(GameSession.Until(() => menu.gameObject.activeSelf), "outfit popup");
                menu.PinGrid.GetComponentsInChildren<InventoryItemComponent>().Last().ButtonPressed(); // the no-pin row follows the pins
                Assert.True(menu.ButtonApply.activeSelf, "the outfit changed");
                menu.ApplyPressed();
                Assert.True(GameSession.Until(() => User.buttonId == -1), "no pin worn");
            }
            finally { menu.ClosePressed(); }
        }

        // A chest bought with gold is opened by the chest popup; it leaves the inventory and its rewards are credited.
        [Fact]
        public void OpeningAChestCreditsItsRewards()
        {
            BuyWithPopup(301, 10);
            int chests = Owned(301);
            JSONObject reply = null;
            System.Action<int, JSONObject> onOpen = (id, o) => reply = o;
            Items.OnOpenChest += onOpen;
            long chips = User.chips, gold = User.gold;
            var popup = GameSession.Popup<ChestRewardAnimation>("ChestAnimationReward");
            Shop.ConsumeChestsInInventory(); // as the inventory does when it opens
            Assert.True(GameSession.Until(() => reply != null), "open-chest reply");
            Items.OnOpenChest -= onOpen;
            Assert.Equal(chests - 1, Owned(301));
            long wonChips = reply["rewards"].list.Where(r => r["type"].str == "chips").Sum(r => (long)r["value"].n);
            long wonGold = reply["rewards"].list.Where(r => r["type"].str == "gold").Sum(r => (long)r["value"].n);
            Assert.True(wonChips > 0 && wonGold > 0);
            for (int i = 0; i < 10 && popup.isOpen; i++) { GameSession.Until(() => false, 1); popup.NextReward(); }
            Assert.Equal(chips + wonChips, User.chips);
            Assert.Equal(gold + wonGold, User.gold);
        }

        // A one-time offer (like us) is claimed when the player comes back, once.
        [Fact]
        public void AOneTimeOfferIsClaimedOnReturnAndOnlyOnce()
        {
            var free = Singleton<FreeCurrencyController>.Instance;
            var results = new List<(bool ok, string type, int amount)>();
            for (int i = 0; i < 2; i++)
            {
                free.OneTimeOfferClicked(FreeCurrencyOneTimeOffer.FreeType.LIKEUS_REWARD, (ok, type, amount) => results.Add((ok, type, amount)));
                free.SendMessage("OnApplicationPause", false);
                Assert.True(GameSession.Until(() => results.Count == i + 1), "claim reply");
            }
            Assert.Equal((true, "chips", 1000), results[0]);
            Assert.Equal((true, "", 0), results[1]);
            Assert.Equal(1, (int)User.claimedFreeCurrency["LIKEUS_REWARD"].n);
        }

        // A known coupon credits its items; an unknown or used one is refused with the server's message.
        [Fact]
        public void ACouponCreditsItsGoldAndHat()
        {
            var coupons = Singleton<CouponController>.Instance;
            CouponData ok = null, bad = null;
            coupons.OnRedeemSucces = (id, d) => ok = d; coupons.OnRedeemFailed = d => bad = d;
            long gold = User.gold; int hats = Owned(101);
            coupons.RedeemCoupon("goldrush");
            Assert.True(GameSession.Until(() => ok != null || bad != null), "coupon reply");
            if (bad != null) { Assert.Equal("coupon_already_used", bad.MessageKey); return; }
            Assert.Equal(new[] { 3, 101 }, ok.ItemIds);
            Assert.Equal(gold + 50, User.gold);
            Assert.Equal(hats + 1, Owned(101));
        }

        [Theory]
        [InlineData("NOPE", "coupon_invalid")]
        [InlineData("WELCOME", "coupon_already_used")]
        public void AnUnknownOrUsedCouponIsRefused(string code, string message)
        {
            var coupons = Singleton<CouponController>.Instance;
            CouponData bad = null; int replies = 0;
            coupons.OnRedeemSucces = (id, d) => replies++; coupons.OnRedeemFailed = d => { bad = d; replies++; };
            coupons.RedeemCoupon("WELCOME"); // used from here on
            Assert.True(GameSession.Until(() => replies == 1), "first reply");
            long chips = User.chips;
            coupons.RedeemCoupon(code);
            Assert.True(GameSession.Until(() => bad != null && replies == 2), "refusal");
            Assert.Equal(message, bad.MessageKey);
            Assert.Equal(chips, User.chips);
        }

        // The game data's promos are queued once each; the deal stays out of the shop until its timer starts.
        [Fact]
        public void PromosAreQueuedOnceAndTheDealWaitsForItsTimer()
        {
            var promos = Singleton<PromoMessageController>.Instance; // started at world entry
            promos.messagesAddedToQueue.Clear(); // as on a first start: promos that other tests closed count as seen for good
            User.getUserData(User.userId.ToString()).RemoveField("promoMessageData");
            promos.CheckPromosAndAddToQueue();
            Assert.Contains("1", promos.messagesAddedToQueue);
            int queued = promos.messagesAddedToQueue.Count;
            promos.CheckPromosAndAddToQueue();
            Assert.Equal(queued, promos.messagesAddedToQueue.Count);
            Assert.Empty(promos.GetPromoShopList()); // the deal shows in the shop once its timer runs
            Singleton<PopupManager>.Instance.RemoveFromQByTag("default"); // no bare promo left to pop up after other tests' popups
        }
    }
}
