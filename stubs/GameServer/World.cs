// The API stand-in's small in-memory world: one region with areas and saloons, items, levels, achievements, and the users.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed class Saloon
    {
        public int Id, Area, ReqLevel, UnlockPrice, MinBuyin, MaxBuyin, Small, Big, Seats = 5, Fee;
        public string Uid, Name, Type;
        public bool IsBlackjack => Type == "BLACKJACK_SALOON";
        public bool IsPoker => !IsBlackjack && Type != "STORE";
        public bool IsTourney => Type == "SIT_N_GO_TOURNAMENT_SALOON" || Type == "SPIN_AND_PLAY_SALOON";
        public bool IsChallenge => Type == "THREE_STRIKE_CHALLENGE_SALOON";
        public bool Tutorial; // the starter tutorial's saloon: its games are tutorial games
    }

    public sealed class Item
    {
        public int Id, Price = -1, PriceType = -1, Amount = 1, Level = 1;
        public string Name, Type, Sub; // Type: currency/appearance/chest; Sub: chips/gold or hat/shirt/pin
        public bool Shop = true, Gift, FreeGift;
    }

    public sealed class Achievement
    {
        public int Id; public string Type, Keyword, Name; public long[] Targets; public long[] Chips;
    }

    public sealed class User
    {
        public int Id, Gold = 100, Level = 1, Hat, Shirt = 201, Pin, PushFriends = 1, ReferredBy, SpinProgress, FreeGiftsSent;
        public long Chips = 20000, Xp;
        public string DeviceId, Token, Nickname, Gender = "male", Email = "", Affiliate = "", FreeGiftsDay = "", Challenge;
        public bool NeedsTutorial = true, IsNew = true;
        public double Created, LastSeen, BonusStart, BonusEnd, SpinStart, SpinEnd, JackpotPrev;
        public string CurrentGame = ""; public int CurrentLocation;
        public Dictionary<int, int> Inventory = new Dictionary<int, int> { [201] = 1 };
        public List<int> Unlocked = new List<int>(), Friends = new List<int>();
        public List<JsonObject> Notifications = new List<JsonObject>();
        public Dictionary<int, long> AchProgress = new Dictionary<int, long>();
        public Dictionary<int, int> AchClaimed = new Dictionary<int, int>(), RefClaimed = new Dictionary<int, int>();
        public Dictionary<string, int> FreeClaimed = new Dictionary<string, int>();
        public Dictionary<int, double> BigWinCooldown = new Dictionary<int, double>();
        public HashSet<string> Coupons = new HashSet<string>();
        public Dictionary<int, string> FreeGiftDay = new Dictionary<int, string>(); // friend id -> day a free gift was last sent
        public Dictionary<int, double> PromoStarted = new Dictionary<int, double>();
        public double OfferStart;
        public JsonNode Engagement;
        public string ReferrerKey => "GOP" + Id;
        public int Reports;
        public int Wins, Strikes; // the active challenge's rounds
    }

    public sealed class World
    {
        public const string RegionHash = "world-1", ItemHash = "items-1";
        // Tournaments: three seats start with these chips, blinds double every two hands up to the last level; a sit & go
        // pays its first two places (the client's result popup pays no third) these percents of the buy-ins, a spin & play
        // pays its winner the buy-in times a multiplier drawn by chance.
        public const int TourneyChips = 1500, BlindLevels = 5;
        public static readonly int[] PrizeShares = { 60, 30 };
        public static readonly (int multi, int chance)[] SpinPrizes = { (2, 75), (4, 20), (10, 5) };
        public readonly List<Saloon> Saloons = new List<Saloon>
        {
            new Saloon { Id = 101, Area = 1, Uid = "r0a1l1", Name = "Rookie Saloon", Type = "CASHGAME_SALOON", ReqLevel = 1, MinBuyin = 100, MaxBuyin = 2000, Small = 5, Big = 10 },
            new Saloon { Id = 102, Area = 1, Uid = "r0a1l2", Name = "Heads Up Saloon", Type = "HEADS_UP_SALOON", ReqLevel = 2, UnlockPrice = 10, MinBuyin = 500, MaxBuyin = 5000, Small = 25, Big = 50, Seats = 2 },
            new Saloon { Id = 103, Area = 1, Uid = "r0a1l3", Name = "Blackjack Saloon", Type = "BLACKJACK_SALOON", ReqLevel = 1, MinBuyin = 10, MaxBuyin = 50000 },
            new Saloon { Id = 201, Area = 2, Uid = "r0a2l1", Name = "High Stakes Saloon", Type = "CASHGAME_SALOON", ReqLevel = 5, UnlockPrice = 150, MinBuyin = 5000, MaxBuyin = 50000, Small = 250, Big = 500 },
            new Saloon { Id = 202, Area = 2, Uid = "r0a2l2", Name = "Big Win Saloon", Type = "BIG_WIN_SALOON", ReqLevel = 5, UnlockPrice = 25, MinBuyin = 2000, MaxBuyin = 2000, Small = 50, Big = 100 },
            new Saloon { Id = 203, Area = 2, Uid = "r0a2l3", Name = "Sit & Go Saloon", Type = "SIT_N_GO_TOURNAMENT_SALOON", ReqLevel = 1, MinBuyin = 1000, MaxBuyin = 1000, Small = 10, Big = 20, Fee = 100 },
            new Saloon { Id = 204, Area = 2, Uid = "r0a2l4", Name = "Spin & Play Saloon", Type = "SPIN_AND_PLAY_SALOON", ReqLevel = 1, MinBuyin = 100, MaxBuyin = 5000, Small = 10, Big = 20 },
            new Saloon { Id = 205, Area = 2, Uid = "r0a2l5", Name = "Challenge Saloon", Type = "THREE_STRIKE_CHALLENGE_SALOON", ReqLevel = 1, MinBuyin = TourneyChips, MaxBuyin = TourneyChips, Small = 10, Big = 20, Seats = 2 },
            new Saloon { Id = 100, Area = 1, Uid = "r0a1l0", Name = "Beginners Saloon", Type = "CASHGAME_SALOON", ReqLevel = 1, MinBuyin = 100, MaxBuyin = 2000, Small = 5, Big = 10, Tutorial = true },
        };
        public readonly List<Item> Items = new List<Item>
        {
            new Item { Id = 1, Name = "10,000 chips", Type = "currency", Sub = "chips", Amount = 10000, Shop = false },
            new Item { Id = 2, Name = "50,000 chips", Type = "currency", Sub = "chips", Amount = 50000, Shop = false },
            new Item { Id = 3, Name = "50 gold", Type = "currency", Sub = "gold", Amount = 50, Shop = false },
            new Item { Id = 4, Name = "200 gold", Type = "currency", Sub = "gold", Amount = 200, Shop = false },
            new Item { Id = 101, Name = "Cowboy Hat", Type = "appearance", Sub = "hat", Price = 1000, PriceType = 0, Gift = true },
            new Item { Id = 102, Name = "Sheriff Hat", Type = "appearance", Sub = "hat", Price = 20, PriceType = 1, Gift = true },
            new Item { Id = 103, Name = "Top Hat", Type = "appearance", Sub = "hat", Price = 5000, PriceType = 0, Level = 3 },
            new Item { Id = 201, Name = "Plain Shirt", Type = "appearance", Sub = "shirt", Price = 0, PriceType = 0 },
            new Item { Id = 202, Name = "Red Shirt", Type = "appearance", Sub = "shirt", Price = 2000, PriceType = 0 },
            new Item { Id = 251, Name = "Star Pin", Type = "appearance", Sub = "pin", Price = 5, PriceType = 1 },
            new Item { Id = 301, Name = "Small Chest", Type = "chest", Price = 10, PriceType = 1, Gift = true },
            new Item { Id = 401, Name = "Free chips gift", Type = "currency", Sub = "chips", Amount = 500, Shop = false, Gift = true, FreeGift = true },
        };
        // Package id, sku, price, item id; bought only through a store, which the server cannot verify.
        public readonly (int id, string sku, string price, int item)[] Packages =
            { (1, "chips_10000", "4.99", 1), (2, "chips_50000", "19.99", 2), (3, "gold_50", "4.99", 3), (4, "gold_200", "14.99", 4) };
        public readonly List<Achievement> Achievements = new List<Achievement>
        {
            new Achievement { Id = 1, Type = "social", Keyword = "inviteFriends", Name = "Invite friends", Targets = new long[] { 1, 5, 20 }, Chips = new long[] { 1000, 5000, 20000 } },
            new Achievement { Id = 2, Type = "poker", Keyword = "handsPlayed", Name = "Hands played", Targets = new long[] { 10, 100, 1000 }, Chips = new long[] { 500, 2000, 10000 } },
            new Achievement { Id = 3, Type = "shop", Keyword = "hatsBought", Name = "Hat collector", Targets = new long[] { 1, 3 }, Chips = new long[] { 500, 1500 } },
        };
        public readonly Dictionary<string, int[]> CouponItems = new Dictionary<string, int[]> { ["WELCOME"] = new[] { 1 }, ["GOLDRUSH"] = new[] { 3, 101 } };
        public readonly (int id, string ident, int fee, long min, long max)[] Challenges = { (1, "rookie", 5, 1000, 20000), (2, "royal", 20, 10000, 200000) };
        // A challenge runs heads-up rounds until 12 wins or 3 strikes; its reward rises with each win from its least top prize to its most.
        public static bool RunOver(User u) => u.Wins >= 12 || u.Strikes >= 3;
        public static long Reward((int id, string ident, int fee, long min, long max) c, int wins) => c.min + (c.max - c.min) * Math.Min(wins, 12) / 12;
        // The API's world: a challenge table (the table server runs in the same process) counts its rounds in the user's challenge.
        public static World Api;
        public void ChallengeRound(int userId, bool won)
        {
            lock (this) if (Users.TryGetValue(userId, out User u) && u.Challenge != null && !RunOver(u)) { if (won) u.Wins++; else u.Strikes++; }
        }
        // The games where a user's table is open, as the table server seats them: a new table at a saloon goes to another game.
        readonly HashSet<(int, string)> openTables = new HashSet<(int, string)>();
        public void TableOpen(int userId, string game, bool open) { lock (openTables) if (open) openTables.Add((userId, game)); else openTables.Remove((userId, game)); }
        public bool AtTable(int userId, string game) { lock (openTables) return openTables.Contains((userId, game)); }
        // The name a table shows for a user: the profile's nickname, null for an unknown user.
        public string Nickname(int userId) { lock (this) return Users.TryGetValue(userId, out User u) ? u.Nickname : null; }
        // The Big Win event's dress code: hats with its tag.
        public static readonly int[] BigWinHats = { 101, 102 };
        public const int BigWinId = 1, BigWinHatTag = 20, BigWinCooldownTime = 600, BigWinSkipPrice = 5, BonusChips = 1000, BonusGold = 1, MaxDailyFreeGifts = 5;
        public static readonly long[] LevelXp = { 0, 100, 300, 600, 1000, 1500, 2100, 2800, 3600, 4500 };

        public readonly Dictionary<int, User> Users = new Dictionary<int, User>();
        public readonly Dictionary<string, (string password, int userId)> Accounts = new Dictionary<string, (string, int)>();
        public string Images; // the address of the pictures that the offers show (this server's, a blank PNG)
        public readonly Dictionary<string, (int userId, string email)> PendingChoice = new Dictionary<string, (int, string)>();
        public readonly Random Rng = new Random();
        public int NextUserId = 1000, NextNotificationId = 1, NextGameId = 5000;

        public static double NowMs => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        public static double NowS => Math.Floor(NowMs / 1000);

        public Saloon Saloon(int id) => Saloons.FirstOrDefault(s => s.Id == id);
        public Item Item(int id) => Items.FirstOrDefault(i => i.Id == id);
        public User ByToken(string token) => string.IsNullOrEmpty(token) ? null : Users.Values.FirstOrDefault(u => u.Token == token);
        public User ByDevice(string deviceId) => Users.Values.FirstOrDefault(u => u.DeviceId == deviceId);
        public bool Accessible(User u, Saloon s) => u.Level >= s.ReqLevel || u.Unlocked.Contains(s.Id);

        public User NewUser(string deviceId)
        {
            var u = new User { Id = NextUserId++, DeviceId = deviceId, Created = NowS };
            u.Nickname = "Player" + u.Id;
            u.BonusStart = u.Created; u.BonusEnd = u.Created; u.SpinStart = u.Created; u.SpinEnd = u.Created;
            Users[u.Id] = u;
            return u;
        }

        public void Credit(User u, string type, long value)
        {
            if (type == "chips") u.Chips += value;
            else if (type == "gold") u.Gold += (int)value;
            else if (type == "xp") u.Xp += value;
            else if (type == "item") GiveItem(u, (int)value);
        }

        // Currency items credit their amount; other items go to the inventory.
        public void GiveItem(User u, int itemId)
        {
            var it = Item(itemId);
            if (it == null) return;
            if (it.Type == "currency") Credit(u, it.Sub, it.Amount);
            else u.Inventory[itemId] = u.Inventory.GetValueOrDefault(itemId) + 1;
        }

        // ---- JSON shapes read by the client ----
        public static JsonArray Arr<T>(IEnumerable<T> xs, Func<T, JsonNode> f) => new JsonArray(xs.Select(f).ToArray());

        public JsonObject Looks(User u) => new JsonObject { ["hatId"] = u.Hat, ["shirtId"] = u.Shirt, ["pinId"] = u.Pin };

        public JsonObject UserJson(User u, User viewer = null) => new JsonObject
        {
            ["userId"] = u.Id, ["nickname"] = u.Nickname, ["email"] = viewer == null ? u.Email : "", ["firstName"] = "", ["lastName"] = "",
            ["gender"] = u.Gender, ["facebookId"] = "", ["avatar"] = "", ["isElite"] = 0, ["isDeveloper"] = 0, ["country"] = "",
            ["level"] = u.Level, ["gold"] = u.Gold, ["chips"] = u.Chips, ["xp"] = u.Xp, ["chatBanned"] = false, ["userSegment"] = 0,
            ["referrerKey"] = u.ReferrerKey, ["usedReferralCode"] = u.ReferredBy != 0, ["createdAt"] = u.Created, ["looks"] = Looks(u),
            ["onlineStatus"] = NowMs - u.LastSeen >= 120000 ? "offline" : u.CurrentGame != "" ? "online_public_poker" : "online",
            ["friendRelation"] = viewer != null && viewer.Friends.Contains(u.Id) ? "friend" : "none",
            ["freeGiftSent"] = viewer != null && viewer.FreeGiftDay.GetValueOrDefault(u.Id) == DateTime.UtcNow.ToString("yyyyMMdd") ? 1 : 0,
        };

        public JsonObject ItemJson(Item i)
        {
            var o = new JsonObject
            {
                ["itemId"] = i.Id, ["name"] = i.Name, ["description"] = i.Name, ["type"] = i.Type, ["amount"] = i.Amount, ["level"] = i.Level,
                ["gender"] = "both", ["shopActive"] = i.Shop, ["shopPriceValue"] = i.Price, ["shopPriceType"] = i.PriceType, ["image"] = i.Id,
                ["canBeGifted"] = i.Gift, ["isFreeGift"] = i.FreeGift, ["languageKeyName"] = "item_name_" + i.Id,
                ["languageKeyDescription"] = "item_desc_" + i.Id, ["animatedAssetIdentifier"] = "",
                ["tags"] = new JsonArray(new JsonNode[] { TagOf(i) }.Concat(BigWinHats.Contains(i.Id) ? new JsonNode[] { BigWinHatTag } : new JsonNode[0]).ToArray()),
            };
            if (i.Type == "currency") { o["currencyType"] = i.Sub; o["offerImageUrl"] = Images + "item" + i.Id + ".png"; }
            if (i.Type == "appearance") o["appearanceType"] = i.Sub;
            return o;
        }

        // Tag ids as the client reads them: 2 hats, 17 shirts and 8 pins (the inventory's rows, the shop button's tab); the
        // chest tag is found by its name.
        static int TagOf(Item i) => i.Sub == "hat" ? 2 : i.Sub == "shirt" ? 17 : i.Sub == "pin" ? 8 : i.Type == "chest" ? 9 : 3;

        public JsonArray Inventory(User u) => Arr(u.Inventory.Where(p => p.Value > 0), p => new JsonObject { ["userId"] = u.Id, ["itemId"] = p.Key, ["amount"] = p.Value });

        public JsonArray Discounts() => new JsonArray(new JsonObject
        {
            ["itemId"] = 103, ["desc"] = "Top Hat sale", ["discountIndicator"] = "sale", ["orgPrice"] = 5000, ["newPrice"] = 4000,
            ["percentage"] = 20, ["newAmount"] = 1, ["bestDeal"] = true, ["startDate"] = SaleStart - 86400, ["endDate"] = SaleStart + 7 * 86400,
        });
        public readonly double SaleStart = NowS; // start times go out a day earlier: the client reads them as floats (to 128 s)
        public int PriceOf(Item i) => i.Id == 103 && NowS < SaleStart + 7 * 86400 ? 4000 : i.Price;

        public JsonArray Categories() => new JsonArray(
            new JsonObject { ["catId"] = 1, ["label"] = "Hats", ["order"] = 1, ["image"] = 1, ["tags"] = new JsonArray(2), ["languageKeyLabel"] = "shop_cat_hats" },
            new JsonObject { ["catId"] = 2, ["label"] = "Chests", ["order"] = 2, ["image"] = 2, ["tags"] = new JsonArray(9), ["languageKeyLabel"] = "shop_cat_chests" },
            new JsonObject { ["catId"] = 3, ["label"] = "Chips and gold", ["order"] = 3, ["image"] = 3, ["tags"] = new JsonArray(3), ["packageContainers"] = new JsonArray(1), ["languageKeyLabel"] = "shop_cat_currency" });

        public JsonArray Tags() => new JsonArray(
            new JsonObject { ["tagId"] = 2, ["name"] = "hat", ["description"] = "Hats", ["image"] = 1 },
            new JsonObject { ["tagId"] = 17, ["name"] = "shirt", ["description"] = "Shirts", ["image"] = 4 },
            new JsonObject { ["tagId"] = 8, ["name"] = "pin", ["description"] = "Pins", ["image"] = 5 },
            new JsonObject { ["tagId"] = 9, ["name"] = "chest", ["description"] = "Chests", ["image"] = 2 },
            new JsonObject { ["tagId"] = 3, ["name"] = "currency", ["description"] = "Chips and gold", ["image"] = 3 },
            new JsonObject { ["tagId"] = BigWinHatTag, ["name"] = "bigwin_hat", ["description"] = "Big Win dress code", ["image"] = 6 });

        public JsonArray PackageList() => Arr(Packages, p => new JsonObject
        {
            ["packageId"] = p.id, ["displayOrder"] = p.id, ["name"] = Item(p.item).Name, ["description"] = Item(p.item).Name, ["sku"] = p.sku,
            ["dollarPrice"] = p.price, ["discountPercentage"] = 0, ["imageId"] = p.id, ["currency"] = "USD", ["currencyPrice"] = p.price,
            ["itemList"] = new JsonArray(p.item), ["tags"] = PackageTags(p.sku), ["userSegmentIds"] = new JsonArray(0), ["packageContainerList"] = new JsonArray(p.sku.StartsWith("chips") ? 2 : 1),
        });

        // Package tags are names (the client reads strings): its shop tab, and the chips packs also answer the revenge offer.
        static JsonArray PackageTags(string sku) => sku.StartsWith("chips") ? new JsonArray("chips", "chipsShopPackage", "revengePackage") : new JsonArray("gold", "goldShopPackage");

        // One promo that hands out a coupon, and one direct-purchase deal on the big chips pack whose timer the client starts.
        public JsonArray Promos(User u) => new JsonArray(
            new JsonObject { ["messageId"] = 1, ["title"] = "Welcome gift", ["panelType"] = "MESSAGE_PROMO", ["action"] = "CLAIM_COUPON_CODE", ["couponCode"] = "WELCOME", ["promoImageId"] = 1,
                ["priority"] = 2, ["startTime"] = SaleStart - 86400, ["endTime"] = SaleStart + 30 * 86400, ["conditions"] = new JsonObject { ["showInPoker"] = true }, ["languageKeyButtonText"] = "promo_claim" },
            new JsonObject { ["messageId"] = 2, ["title"] = "Chips deal", ["panelType"] = "DIRECT_PURCHASE", ["action"] = "OPEN_SHOP_WITH_CHIPS", ["packages"] = new JsonArray("2"), ["promoImageId"] = 2,
                ["priority"] = 1, ["startTime"] = SaleStart - 86400, ["endTime"] = SaleStart + 30 * 86400, ["duration"] = 86400, ["cooldown"] = u.PromoStarted.GetValueOrDefault(2), ["conditions"] = new JsonObject() });

        // The special offer: the 50,000 chips item as its own pack, for an hour from the first time the client asks.
        public JsonObject Offer(User u)
        {
            if (u.OfferStart == 0) u.OfferStart = NowS;
            if (NowS - u.OfferStart >= 3600) return null;
            return new JsonObject
            {
                ["offerId"] = 1, ["type"] = "SPECIAL", ["referenceText"] = "chips_offer", ["title"] = "Special offer", ["topLineNotification"] = "A special chips offer!",
                ["duration"] = 3600, ["durationStartTime"] = u.OfferStart, ["shopTab"] = new JsonArray("CHIPS"), ["titleColor"] = "ffffff", ["subTitleColor"] = "ffffff",
                ["valueColor"] = "ffd700", ["buttonLeftColor"] = "5489ba", ["buttonRightColor"] = "aabd01", ["topGradientColor"] = "5489ba", ["bottomGradientColor"] = "34302f",
                ["dealsBackgroundColor"] = "5489ba", ["dealsStripeColor"] = "34302f", ["dealsTextColor"] = "ffffff", ["imageUrl"] = Images + "offer.png", ["dealsImageUrl"] = Images + "deals.png",
                ["packageData"] = new JsonObject { ["packageId"] = 5, ["sku"] = "chips_50000_offer", ["dollarPrice"] = "9.99", ["currencyPrice"] = "9.99", ["currency"] = "USD",
                    ["itemList"] = new JsonArray(2), ["tags"] = new JsonArray("specialOffer"), ["userSegmentIds"] = new JsonArray(0), ["packageContainerList"] = new JsonArray(2) },
            };
        }

        public JsonArray LevelList() => Arr(Enumerable.Range(1, LevelXp.Length), l => new JsonObject
        {
            ["levelId"] = l, ["xpNeeded"] = l < LevelXp.Length ? LevelXp[l] - LevelXp[l - 1] : 1000, // xp from this level to the next (the client counts from 0 at each level)
            ["levelName"] = "Level " + l, ["image"] = l,
            ["rewardList"] = new JsonArray(new JsonObject { ["type"] = "chips", ["value"] = 1000 * l }),
        });

        // The achievement as the user sees it: levels from the first unclaimed one on (the last stays, marked claimed, once all are).
        public JsonObject AchievementJson(User u, Achievement a)
        {
            int claimed = u.AchClaimed.GetValueOrDefault(a.Id);
            var levels = new JsonArray();
            for (int i = Math.Min(claimed, a.Targets.Length - 1); i < a.Targets.Length; i++)
                levels.Add(new JsonObject
                {
                    ["level"] = i + 1, ["target"] = a.Targets[i], ["buyGoldValue"] = 5 * (i + 1), ["title"] = a.Name + " " + (i + 1), ["image"] = a.Id,
                    ["claimed"] = i < claimed, ["languageKeyTitle"] = "achievement_" + a.Keyword + "_" + (i + 1),
                    ["rewards"] = new JsonArray(new JsonObject { ["type"] = "chips", ["value"] = a.Chips[i] }),
                });
            return new JsonObject
            {
                ["achievementId"] = a.Id, ["type"] = a.Type, ["keyword"] = a.Keyword, ["name"] = a.Name, ["description"] = a.Name,
                ["languageKeyName"] = "achievement_" + a.Keyword, ["languageKeyDescription"] = "achievement_" + a.Keyword + "_desc",
                ["image"] = a.Id.ToString(), ["progress"] = u.AchProgress.GetValueOrDefault(a.Id), ["levels"] = levels,
            };
        }

        public JsonArray AchievementList(User u) => Arr(Achievements, a => AchievementJson(u, a));

        // The Big Win event began at the top of this hour and runs for two, so it is always at least an hour from its end. With
        // one hour it ended at each hour's turn, and the client, which asks for the list every ten minutes, had no event left.
        public JsonObject BigWinEvent() => new JsonObject
        {
            ["bigwinEventId"] = BigWinId, ["locationId"] = 202, ["name"] = "Big Win", ["dressCode"] = "hat", ["allowedHats"] = BigWinHatTag,
            ["languageKeyDressCode"] = "bigwin_dresscode_hat", ["duration"] = 2 * 3600, ["startTime"] = (int)(NowS - NowS % 3600), ["image"] = 1,
            ["cooldownTime"] = BigWinCooldownTime, ["cooldownSkipPrice"] = BigWinSkipPrice, ["goldPrize"] = 50, ["processingStatus"] = "running", ["currentStack"] = 0,
        };

        JsonObject PokerTemplate(Saloon s) => new JsonObject
        {
            ["worldTemplateId"] = s.Id, ["description"] = s.Name, ["saloonType"] = s.Type, ["level"] = s.ReqLevel, ["areaId"] = s.Area, ["languageKeyDescription"] = "saloon_desc_" + s.Id,
            ["minBuyInValue"] = s.MinBuyin, ["minBuyInType"] = "chips", ["maxBuyInValue"] = s.MaxBuyin, ["maxBuyInType"] = "chips",
            ["seatCount"] = s.Seats, ["userDecisionTime"] = 20, ["maxBotCount"] = s.Seats - 1, ["xpMultiplier"] = 1, ["rake"] = 0, ["rakeDivider"] = 100,
            ["feeCostValue"] = s.Fee, ["feeCostType"] = "chips", ["blindRaiseAfterSeconds"] = s.IsTourney ? 120 : 0, ["unlockPrice"] = s.UnlockPrice,
            ["minPlayersRequired"] = s.IsTourney ? 3 : 2, ["averageWaitTime"] = 10, ["playNowBrLow"] = s.MinBuyin, ["playNowBrHigh"] = s.MaxBuyin * 5,
            ["tournamentStartingChips"] = s.IsTourney ? TourneyChips : 0, ["privateGameOption"] = 1, ["maxTablesForMultitable"] = s.Tutorial ? 0 : 4,
            ["prizeDistribution"] = Arr(s.Type == "SIT_N_GO_TOURNAMENT_SALOON" ? PrizeShares : new int[0], p => JsonValue.Create(s.MinBuyin * 3 * p / 100)),
            ["blindLevels"] = Arr(Enumerable.Range(0, s.IsTourney ? BlindLevels : 1), i => new JsonObject { ["smallBlind"] = s.Small << i, ["bigBlind"] = s.Big << i }),
            ["spinAndPlaySubConfig"] = Arr(s.Type == "SPIN_AND_PLAY_SALOON" ? new[] { 100, 500, 1000, 5000 } : new int[0],
                b => new JsonObject { ["buyin"] = b, ["maxPrize"] = b * SpinPrizes.Max(x => x.multi) }),
        };

        JsonObject LocationJson(Saloon s, int index)
        {
            var o = new JsonObject
            {
                ["index"] = index, ["uid"] = s.Uid, ["saloonId"] = s.Id, ["name"] = s.Name, ["languageKeyName"] = "saloon_" + s.Id, ["type"] = s.Type,
                ["reqLevel"] = s.ReqLevel, ["unlockPrice"] = s.UnlockPrice, ["minBuyin"] = s.MinBuyin, ["maxBuyin"] = s.MaxBuyin,
                ["minBet"] = s.MinBuyin, ["maxBet"] = s.MaxBuyin, ["fee"] = s.Fee, ["bigWinEvent"] = s.Type == "BIG_WIN_SALOON" ? BigWinEvent() : null,
            };
            if (s.IsBlackjack) o["blackjackTemplate"] = new JsonObject { ["worldTemplateId"] = s.Id, ["bets"] = Arr(new[] { 10, 20, 50, 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000 }.Select((v, i) => (v, i)),
                t => new JsonObject { ["value"] = t.v, ["image"] = t.i.ToString(), ["tableChipsImage"] = t.i.ToString() }) };
            // The map's labels read every location's description from a pokerTemplate; blackjack's holds only that.
            o["pokerTemplate"] = s.IsBlackjack ? new JsonObject { ["worldTemplateId"] = s.Id, ["saloonType"] = s.Type, ["level"] = s.ReqLevel, ["languageKeyDescription"] = "saloon_desc_" + s.Id } : PokerTemplate(s);
            return o;
        }

        JsonObject AreaJson(int area, string name, int level) => new JsonObject
        {
            ["index"] = area, ["uid"] = "r0a" + area, ["name"] = name, ["languageKey"] = "area_r0a" + area, ["level"] = level, ["minLevel"] = level,
            ["orderId"] = area, ["minBuyIn"] = Saloons.Where(s => s.Area == area).Min(s => s.MinBuyin), ["maxBuyin"] = Saloons.Where(s => s.Area == area).Max(s => s.MaxBuyin),
            ["bigWinSaloonId"] = Saloons.Where(s => s.Area == area && s.Type == "BIG_WIN_SALOON").Select(s => s.Id).FirstOrDefault(),
            ["areaLocations"] = Arr(Saloons.Where(s => s.Area == area), s => LocationJson(s, Saloons.IndexOf(s))),
        };

        public JsonArray RegionList() => new JsonArray(new JsonObject
        {
            ["index"] = 0, ["uid"] = "r0", ["name"] = "Wild West", ["languageKey"] = "region_r0",
            ["areas"] = new JsonArray(AreaJson(1, "Dusty Creek", 1), AreaJson(2, "Gold Ridge", 3)),
            ["regionLocations"] = new JsonArray(new JsonObject { ["index"] = 0, ["uid"] = "r0l0", ["saloonId"] = 900, ["name"] = "General Store", ["languageKeyName"] = "saloon_900", ["type"] = "STORE", ["reqLevel"] = 1 }),
        });

        public JsonObject FreeCurrencyList() => new JsonObject
        {
            ["VIDEOCHIPS_REWARD"] = new JsonObject { ["VIDEOCHIPS_REWARD"] = "500", ["VIDEOCHIPS_REWARD_MAX"] = "5" },
            ["VIDEOGOLD_REWARD"] = new JsonObject { ["VIDEOGOLD_REWARD"] = "2", ["VIDEOGOLD_REWARD_MAX"] = "3" },
            ["LIKEUS_REWARD"] = new JsonObject { ["LIKEUS_REWARD"] = "1000", ["LIKEUS_REWARD_MAX"] = "1" },
            ["RATEUS_REWARD"] = new JsonObject { ["RATEUS_REWARD"] = "1000", ["RATEUS_REWARD_MAX"] = "1" },
        };

        public JsonObject Claimed(User u) { var o = new JsonObject(); foreach (var p in u.FreeClaimed) o[p.Key] = p.Value; return o; }

        public JsonObject AddNotification(User to, User from, string type, JsonObject request, JsonObject parameters = null)
        {
            parameters ??= new JsonObject();
            parameters["user_name"] = from?.Nickname ?? "";
            var n = new JsonObject
            {
                ["notificationId"] = NextNotificationId++, ["senderUserId"] = from?.Id ?? 0, ["receiverUserId"] = to.Id, ["type"] = type,
                ["time"] = NowMs.ToString("F0"), ["status"] = "new", ["title"] = type, ["message"] = "[user_name]",
                ["key"] = type, ["languageKeyTitle"] = "notification_" + type.Replace(' ', '_') + "_title",
                ["languageKeyMessage"] = "notification_" + type.Replace(' ', '_') + "_message", ["params"] = parameters, ["request"] = request ?? new JsonObject(),
            };
            to.Notifications.Add(n);
            return n;
        }
    }
}
