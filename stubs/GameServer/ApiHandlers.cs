// The API stand-in's table of methods: each "v1.0/…json" method the client calls, computed from the request and the world.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class ApiServer
    {
        static readonly HashSet<string> noUser = new HashSet<string>
        { "v1.0/user/do-account-authentication.json", "v1.0/config/get-config.json", "v1.0/user/create-og-account.json", "v1.0/user/get-profiles.json", "v1.0/user/register-affiliate.json", "v1.0/user/logout.json" };

        Dictionary<string, Func<JsonObject, User, JsonObject>> _handlers;
        /// <summary>
        /// In this stub, get-region-data always sends an empty "locationStates" list, so the client
        /// builds no LocationState and no saloon is shown in maintenance, with a play overlay or as
        /// coming soon. The client's LocationState reads entries of this list (locationId or uid,
        /// plus a state) when the server sends them.
        /// </summary>
        Dictionary<string, Func<JsonObject, User, JsonObject>> handlers => _handlers ??= new Dictionary<string, Func<JsonObject, User, JsonObject>>
        {
            // ---- account ----
            ["v1.0/user/do-account-authentication.json"] = Login,
            ["v1.0/user/logout.json"] = (r, u) => { if (u != null) u.Token = null; return Cmd("Logout", new JsonObject { ["result"] = true }); },
            ["v1.0/user/create-og-account.json"] = (r, u) =>
            {
                string email = Str(r, "email").Trim(), pw = Str(r, "password");
                string err = !email.Contains('@') ? "register_error_email" : pw.Length < 4 ? "register_error_password" : w.Accounts.ContainsKey(email) ? "register_error_email_taken" : null;
                if (err == null) w.Accounts[email] = (pw, 0);
                return Cmd("CreateOgAccount", new JsonObject { ["success"] = err == null, ["errorMessage"] = err ?? "" });
            },
            ["v1.0/user/connect-account-provider.json"] = ConnectAccount,
            ["v1.0/user/choose-profile.json"] = (r, u) =>
            {
                bool ok = w.PendingChoice.TryGetValue(Str(r, "verificationToken"), out var other) && (Int(r, "chosenUserId") == other.userId || Int(r, "chosenUserId") == u.Id);
                if (ok)
                {   // the chosen player keeps the device and the e-mail
                    User chosen = w.Users[Int(r, "chosenUserId")];
                    w.PendingChoice.Remove(Str(r, "verificationToken")); chosen.DeviceId = u.DeviceId; if (chosen != u) u.DeviceId = null;
                    w.Users[other.userId].Email = ""; w.Accounts[other.email] = (w.Accounts[other.email].password, chosen.Id); chosen.Email = other.email;
                }
                return Cmd("ChooseProfile", new JsonObject { ["result"] = ok });
            },
            ["v1.0/user/get-profile.json"] = (r, u) => w.Users.TryGetValue(Int(r, "queriedUserId"), out var q) ? Cmd("GetProfile", new JsonObject { ["profile"] = Profile(q, u) }) : Error("user_not_found", "No such user"),
            ["v1.0/user/get-profiles.json"] = GetProfiles,
            ["v1.0/user/set-friend-push-setting.json"] = (r, u) => { u.PushFriends = Int(r, "enabled"); return Cmd("SetFriendPushSetting", new JsonObject { ["enabled"] = u.PushFriends }); },
            ["v1.0/user/set-engagement-variable.json"] = (r, u) => { u.Engagement = r["engagementVariables"]?.DeepClone(); return Cmd("SetEngagementVariable", new JsonObject { ["result"] = true }); },
            ["v1.0/user/register-affiliate.json"] = (r, u) => { if (u != null) u.Affiliate = Str(r, "affiliateName"); return Cmd("RegisterAffiliate", new JsonObject { ["result"] = u != null }); },
            ["v1.0/user/end-tutorial.json"] = (r, u) => { u.NeedsTutorial = false; return Cmd("EndTutorial", new JsonObject { ["needsTutorial"] = false }); },
            ["v1.0/user/set-gender.json"] = (r, u) => { if (Str(r, "gender") != "") u.Gender = Str(r, "gender"); return Cmd("SetGender", new JsonObject { ["gender"] = u.Gender }); },
            ["v1.0/user/change-character.json"] = (r, u) =>
            {
                string nick = Str(r, "nickname").Trim(), gender = Str(r, "gender");
                bool allowed = nick.Length > 0 ? nick.Length <= 20 : gender != "";
                if (allowed && nick.Length > 0) u.Nickname = nick;
                if (allowed && gender != "") u.Gender = gender;
                return Cmd("ChangeCharacter", new JsonObject { ["nameAllowed"] = allowed, ["gender"] = u.Gender, ["nickname"] = u.Nickname, ["looks"] = w.Looks(u), ["inventory"] = w.Inventory(u) });
            },
            ["v1.0/user/report-user.json"] = (r, u) => Report(r, "ReportUser"),
            ["v1.0/user/report-nickname.json"] = (r, u) => Report(r, "ReportNickname"),
            ["v1.0/config/get-config.json"] = (r, u) => Cmd("GetConfig", new JsonObject { ["dataPairList"] = DataPairs() }),
            ["v1.0/config/get-game-data.json"] = GameData,
            ["v1.0/user/get-game-data.json"] = GameData,
            ["v1.0/heartbeat/heartbeat.json"] = (r, u) => Cmd("Heartbeat", new JsonObject { ["result"] = true, ["chips"] = u.Chips, ["gold"] = u.Gold, ["notificationCount"] = u.Notifications.Count }),
            ["v1.0/heartbeat/player-update.json"] = (r, u) => Cmd("PlayerUpdate", new JsonObject { ["user"] = w.UserJson(u) }),
            ["v1.0/user/activate-referrer.json"] = ActivateReferrer,

            // ---- world and tables ----
            ["v1.0/world/get-region-data.json"] = (r, u) => Cmd("GetRegionData", new JsonObject
            {
                ["regionListVersionHash"] = World.RegionHash, ["regionList"] = w.RegionList(), ["locationStates"] = new JsonArray(),
                ["unlockedLocations"] = World.Arr(u.Unlocked, i => i),
            }),
            ["v1.0/user/buy-unlock.json"] = (r, u) =>
            {
                var s = w.Saloon(Int(r, "locationId"));
                if (s == null || s.UnlockPrice <= 0 || u.Unlocked.Contains(s.Id)) return Error("unlock_not_possible", "This saloon cannot be unlocked");
                if (u.Gold < s.UnlockPrice) return Error("not_enough_gold", "Not enough gold");
                u.Gold -= s.UnlockPrice; u.Unlocked.Add(s.Id);
                return Cmd("BuyUnlock", new JsonObject { ["locationId"] = s.Id, ["gold"] = u.Gold, ["unlockedLocations"] = World.Arr(u.Unlocked, i => i) });
            },
            ["v1.0/user/get-unlocked-locations.json"] = (r, u) => Cmd("GetUnlockedLocations", new JsonObject { ["unlockedLocations"] = World.Arr(u.Unlocked, i => i) }),
            ["v1.0/poker/play-game.json"] = PlayPoker,
            ["v1.0/poker/play-now.json"] = (r, u) =>
            {
                long chips = Math.Min((long)Num(r, "chips"), u.Chips);
                var s = w.Saloons.Where(x => x.Type == "CASHGAME_SALOON" && w.Accessible(u, x) && x.MinBuyin <= chips).OrderByDescending(x => x.MinBuyin).FirstOrDefault();
                if (s == null) return Error("not_enough_chips", "Not enough chips to play", "error", "close_game");
                var o = Seat(u, s, "Pokerzone", Math.Min(chips, s.MaxBuyin), "");
                return Cmd("PlayNow", o);
            },
            ["v1.0/blackjack/play-game.json"] = (r, u) =>
            {
                var s = w.Saloon(Int(r, "locationId"));
                if (s == null || !s.IsBlackjack) return Error("location_not_found", "No blackjack saloon there", "error", "close_game");
                if (!w.Accessible(u, s)) return Error("location_locked", "This saloon is locked", "error", "close_game");
                if (u.Chips < s.MinBuyin) return Error("not_enough_chips", "Not enough chips", "error", "close_game");
                return Cmd("PlayBlackjackGame", Seat(u, s, "Blackjackzone", 0, ""));
            },
            ["v1.0/user/get-friends-game.json"] = (r, u) =>
            {
                if (!w.Users.TryGetValue(Int(r, "friendId"), out var f)) return Error("user_not_found", "No such user");
                return Cmd("GetFriendsGame", new JsonObject { ["friendId"] = f.Id, ["gameId"] = f.CurrentGame, ["locationId"] = f.CurrentLocation, ["playing"] = f.CurrentGame != "" });
            },

            // ---- items ----
            ["v1.0/item/get-items.json"] = (r, u) =>
            {
                var o = new JsonObject();
                if (Bool(r, "fetchItemList")) { o["itemListVersionHash"] = World.ItemHash; o["itemList"] = World.Arr(w.Items, w.ItemJson); }
                if (Bool(r, "fetchInventory")) o["inventory"] = w.Inventory(u);
                if (Bool(r, "fetchSaleList")) o["discountList"] = w.Discounts();
                if (Bool(r, "fetchTagList")) o["tagList"] = w.Tags();
                if (Bool(r, "fetchCategoryList")) o["categoryList"] = w.Categories();
                return Cmd("GetItems", o);
            },
            ["v1.0/item/buy-item.json"] = (r, u) =>
            {
                var it = w.Item(Int(r, "itemId"));
                if (it == null || !it.Shop || it.Price < 0) return Error("item_not_found", "This item is not for sale");
                int price = w.PriceOf(it) * Math.Max(1, Int(r, "amount", 1));
                if (it.PriceType == 0 && u.Chips < price) return Error("not_enough_chips", "Not enough chips");
                if (it.PriceType == 1 && u.Gold < price) return Error("not_enough_gold", "Not enough gold");
                if (it.PriceType == 0) u.Chips -= price; else u.Gold -= price;
                u.Inventory[it.Id] = u.Inventory.GetValueOrDefault(it.Id) + Math.Max(1, Int(r, "amount", 1));
                if (it.Sub == "hat") { u.Hat = it.Id; Progress(u, "hatsBought", 1); }
                if (it.Sub == "shirt") u.Shirt = it.Id;
                if (it.Sub == "pin") u.Pin = it.Id;
                return Cmd("BuyItem", new JsonObject { ["inventoryRow"] = new JsonObject { ["userId"] = u.Id, ["itemId"] = it.Id, ["amount"] = u.Inventory[it.Id] }, ["chips"] = u.Chips, ["gold"] = u.Gold });
            },
            ["v1.0/item/use-item.json"] = (r, u) =>
            {
                var ids = (r["itemIds"] as JsonArray ?? new JsonArray()).Select(n => n is JsonValue v && v.TryGetValue(out double d) ? (int)d : 0).Where(i => i > 0).ToList();
                var bad = ids.FirstOrDefault(i => w.Item(i)?.Type != "appearance" || u.Inventory.GetValueOrDefault(i) <= 0);
                if (bad != 0) return Error("item_not_owned", "You do not own this item");
                foreach (var it in ids.Select(w.Item)) { if (it.Sub == "hat") u.Hat = it.Id; if (it.Sub == "shirt") u.Shirt = it.Id; if (it.Sub == "pin") u.Pin = it.Id; }
                return Cmd("UseItem", new JsonObject { ["itemIds"] = World.Arr(ids, i => i), ["looks"] = w.Looks(u) });
            },
            ["v1.0/item/unwear-item.json"] = (r, u) =>
            {
                string t = Str(r, "type");
                if (t == "hat") u.Hat = 0; else if (t == "pin") u.Pin = 0; else if (t == "shirt") u.Shirt = 201;
                return Cmd("UnwearItem", new JsonObject { ["type"] = t, ["looks"] = w.Looks(u) });
            },
            ["v1.0/item/open-chest.json"] = (r, u) =>
            {
                var it = w.Item(Int(r, "itemId"));
                if (it?.Type != "chest" || u.Inventory.GetValueOrDefault(it.Id) <= 0) return Error("item_not_owned", "You do not own this chest");
                u.Inventory[it.Id]--;
                var rewards = new List<(string, long)> { ("chips", 500 * w.Rng.Next(1, 11)), ("gold", w.Rng.Next(1, 6)) };
                if (w.Rng.Next(3) == 0) rewards.Add(("item", 101));
                foreach (var (t, v) in rewards) w.Credit(u, t, v);
                return Cmd("OpenChest", new JsonObject { ["itemId"] = it.Id, ["rewards"] = World.Arr(rewards, x => new JsonObject { ["type"] = x.Item1, ["value"] = x.Item2 }) });
            },

            // ---- payments: the server cannot verify a receipt, so nothing is credited ----
            ["v1.0/payment/verify.json"] = (r, u) => Cmd("Verify", new JsonObject
            {
                ["verified"] = false, ["status"] = "failed", ["packageId"] = Str(r, r["packageId"] != null ? "packageId" : "package_id"), ["sku"] = Str(r, "product_id"),
                ["error"] = "receipt_not_verified",
            }),
            ["v1.0/payment/check-payment-queue.json"] = (r, u) => Cmd("CheckPaymentQueue", new JsonObject { ["results"] = new JsonArray() }),
            ["v1.0/payment/init-steam-payment.json"] = (r, u) => Cmd("InitSteamPayment", new JsonObject { ["result"] = false, ["packageId"] = Str(r, "package_id"), ["error"] = "steam_not_available" }),
            ["v1.0/payment/finalize-steam-payment.json"] = (r, u) => Cmd("FinalizeSteamPayment", new JsonObject { ["status"] = "failed", ["error"] = "order_not_paid", ["orderId"] = Str(r, "orderId") }),
            ["v1.0/payment/init-facebook-payment.json"] = (r, u) => Cmd("InitFacebookPayment", new JsonObject { ["requestId"] = "req" + u.Id + "-" + World.NowMs.ToString("F0"), ["packageId"] = Str(r, "packageId"), ["sku"] = Str(r, "sku") }),

            // ---- bonuses ----
            ["v1.0/BonusCollect/status-collect-bonus.json"] = (r, u) => Cmd("StatusCollectBonus", new JsonObject { ["bonusCollectList"] = BonusList(u) }),
            ["v1.0/BonusCollect/collect-bonus.json"] = (r, u) =>
            {
                if (World.NowS < u.BonusEnd) return Error("bonus_not_ready", "The bonus is not ready yet");
                w.Credit(u, "chips", World.BonusChips); w.Credit(u, "gold", World.BonusGold);
                u.BonusStart = World.NowS; u.BonusEnd = u.BonusStart + 4 * 3600;
                return Cmd("CollectBonus", new JsonObject
                {
                    ["rewardClaimed"] = true, ["collectedBonus"] = new JsonObject { ["chips"] = World.BonusChips, ["gold"] = World.BonusGold },
                    ["reward"] = new JsonObject { ["chips"] = World.BonusChips, ["gold"] = World.BonusGold },
                    ["startTime"] = u.BonusStart.ToString("F0"), ["endTime"] = u.BonusEnd.ToString("F0"),
                });
            },
            ["v1.0/BonusCollect/claim-free-currency.json"] = (r, u) =>
            {
                string key = Str(r, "rewardKey");
                var entry = w.FreeCurrencyList()[key] as JsonObject;
                int max = entry == null ? 0 : int.Parse(Str(entry, key + "_MAX"));
                if (u.FreeGiftsDay != DateTime.UtcNow.ToString("yyyyMMdd")) { u.FreeGiftsDay = DateTime.UtcNow.ToString("yyyyMMdd"); u.FreeClaimed.Clear(); u.FreeGiftsSent = 0; }
                if (entry == null || u.FreeClaimed.GetValueOrDefault(key) >= max) return Cmd("ClaimFreeCurrency", new JsonObject { ["rewardKey"] = key, ["claimed"] = false });
                string type = key.Contains("GOLD") ? "gold" : "chips"; int amount = int.Parse(Str(entry, key));
                w.Credit(u, type, amount); u.FreeClaimed[key] = u.FreeClaimed.GetValueOrDefault(key) + 1;
                return Cmd("ClaimFreeCurrency", new JsonObject { ["rewardKey"] = key, ["claimed"] = true, ["currencyAmount"] = amount, ["currencyType"] = type, ["claimedFreeCurrency"] = w.Claimed(u) });
            },
            ["v1.0/BonusSpin/get-bonus-spin-info.json"] = (r, u) => Cmd("GetBonusSpinInfo", SpinInfo(u)),
            ["v1.0/BonusSpin/do-spin.json"] = (r, u) =>
            {
                if (World.NowS < u.SpinEnd) return Cmd("DoSpin", new JsonObject { ["spinPerformed"] = false, ["prizePool"] = new JsonArray(), ["nextInfo"] = SpinInfo(u) });
                long[] pool = { 100, 250, 500, 750, 1000, 1500, 2500, 5000 };
                bool jackpot = u.SpinProgress >= 5;   // the client's rule: the spin after 5 counted spins; it multiplies pool and reward itself
                long win = pool[w.Rng.Next(pool.Length)];
                w.Credit(u, "chips", win * (jackpot ? 3 : 1));
                u.SpinProgress = jackpot ? 0 : u.SpinProgress + 1; if (jackpot) u.JackpotPrev = World.NowS;
                u.SpinStart = World.NowS; u.SpinEnd = u.SpinStart + 4 * 3600;
                return Cmd("DoSpin", new JsonObject
                {
                    ["spinPerformed"] = true, ["jackpotPreviousTime"] = u.JackpotPrev, ["prizePool"] = World.Arr(pool, v => new JsonObject { ["type"] = "chips", ["value"] = v }),
                    ["reward"] = new JsonObject { ["type"] = "chips", ["value"] = win }, ["nextInfo"] = SpinInfo(u),
                });
            },

            // ---- achievements, referrals, coupons ----
            ["v1.0/achievement/get-achievements.json"] = (r, u) => Cmd("GetAchievements", new JsonObject { ["achievementList"] = w.AchievementList(u) }),
            ["v1.0/achievement/claim-achievement.json"] = (r, u) =>
            {
                var a = w.Achievements.FirstOrDefault(x => x.Id == Int(r, "achievementId"));
                int lvl = a == null ? 0 : u.AchClaimed.GetValueOrDefault(a.Id);
                if (a == null || lvl >= a.Targets.Length || u.AchProgress.GetValueOrDefault(a.Id) < a.Targets[lvl]) return Error("achievement_not_completed", "This achievement is not completed yet");
                w.Credit(u, "chips", a.Chips[lvl]); u.AchClaimed[a.Id] = lvl + 1;
                return Cmd("ClaimAchievement", new JsonObject { ["claimedAchievementId"] = a.Id, ["nextAchievement"] = w.AchievementJson(u, a), ["rewards"] = new JsonArray(new JsonObject { ["type"] = "chips", ["value"] = a.Chips[lvl] }) });
            },
            ["v1.0/achievement/set-social-achievement.json"] = (r, u) =>
            {
                var a = w.Achievements.FirstOrDefault(x => x.Keyword == Str(r, "achievementType"));
                if (a == null) return Error("achievement_not_found", "Unknown achievement");
                Progress(u, a.Keyword, Math.Max(0, Int(r, "amount")));
                return Cmd("AchievementProgress", new JsonObject { ["progressList"] = new JsonArray(new JsonObject { ["keyword"] = a.Keyword, ["value"] = Math.Max(0, Int(r, "amount")) }) });
            },
            ["v1.0/achievement/get-referral-achievements.json"] = (r, u) => Cmd("GeReferralAchievements", new JsonObject
            {
                ["referrerKey"] = u.ReferrerKey, ["referralAchievementList"] = World.Arr(w.Users.Values.Where(f => f.ReferredBy == u.Id), f => Referral(u, f)),
            }),
            ["v1.0/achievement/claim-referral-achievement.json"] = (r, u) =>
            {
                if (!w.Users.TryGetValue(Int(r, "friendId"), out var f) || f.ReferredBy != u.Id) return Error("referral_not_found", "No such referred friend");
                int lvl = u.RefClaimed.GetValueOrDefault(f.Id);
                if (lvl >= RefLevels.Length || f.Level < RefLevels[lvl]) return Error("achievement_not_completed", "Your friend has not reached this level yet");
                w.Credit(u, "chips", RefChips[lvl]); u.RefClaimed[f.Id] = lvl + 1;
                return Cmd("ClaimReferralAchievement", new JsonObject { ["nextAchievement"] = Referral(u, f) });
            },
            ["v1.0/coupon/redeem-coupon.json"] = (r, u) =>
            {
                string code = Str(r, "couponCode").Trim().ToUpperInvariant();
                if (!w.CouponItems.TryGetValue(code, out var items)) return Cmd("RedeemCoupon", new JsonObject { ["result"] = false, ["message"] = "coupon_invalid" });
                if (!u.Coupons.Add(code)) return Cmd("RedeemCoupon", new JsonObject { ["result"] = false, ["message"] = "coupon_already_used" });
                foreach (var i in items) w.GiveItem(u, i);
                return Cmd("RedeemCoupon", new JsonObject { ["result"] = true, ["message"] = "coupon_redeemed", ["itemIds"] = World.Arr(items, i => i) });
            },

            // ---- friends and notifications ----
            ["v1.0/user/get-friend-list.json"] = (r, u) => Cmd("GetFriendList", new JsonObject { ["friendList"] = World.Arr(u.Friends.Select(i => w.Users[i]), f => w.UserJson(f, u)) }),
            ["v1.0/user/delete-friend.json"] = (r, u) =>
            {
                int id = Int(r, "friendId");
                if (!u.Friends.Remove(id)) return Error("friend_not_found", "This player is not your friend");
                w.Users[id].Friends.Remove(u.Id);
                return Cmd("DeleteFriend", new JsonObject { ["friendId"] = id });
            },
            ["v1.0/user/buddy-request.json"] = (r, u) => Cmd("BuddyRequest", FriendRequest(u, Int(r, "buddyId"), "")),
            ["v1.0/notification/send-friend-request.json"] = (r, u) => Cmd("SendFriendRequest", FriendRequest(u, Int(r, "receiverUserId"), Str(r, "referralCode"))),
            ["v1.0/notification/get-notifications.json"] = (r, u) => Cmd("GetNotifications", new JsonObject { ["notifications"] = World.Arr(u.Notifications, n => n.DeepClone()) }),
            ["v1.0/notification/delete-notification.json"] = (r, u) =>
            {
                var n = Note(u, Int(r, "notificationId"));
                if (n == null) return Error("notification_not_found", "No such notification");
                u.Notifications.Remove(n);
                return Cmd("DeleteNotification", new JsonObject { ["notificationId"] = Int(r, "notificationId") });
            },
            ["v1.0/notification/accept-request.json"] = (r, u) => AcceptNote(r, u, "AcceptRequest"),
            ["v1.0/notification/claim-notification-reward.json"] = (r, u) => AcceptNote(r, u, "ClaimNotificationReward"),
            ["v1.0/notification/send-gift.json"] = (r, u) =>
            {
                var it = w.Item(Int(r, "itemId"));
                bool free = Bool(r, "freeGift");
                if (!w.Users.TryGetValue(Int(r, "receiverUserId"), out var to) || to == u) return Error("user_not_found", "No such player");
                if (it == null || !it.Gift || free != it.FreeGift) return Error("gift_not_possible", "This item cannot be gifted");
                if (u.FreeGiftsDay != DateTime.UtcNow.ToString("yyyyMMdd")) { u.FreeGiftsDay = DateTime.UtcNow.ToString("yyyyMMdd"); u.FreeClaimed.Clear(); u.FreeGiftsSent = 0; }
                if (free && u.FreeGiftsSent >= World.MaxDailyFreeGifts) return Error("gift_limit_reached", "No free gifts left today");
                if (free && u.FreeGiftDay.GetValueOrDefault(to.Id) == u.FreeGiftsDay) return Error("gift_already_sent", "A free gift was already sent to this friend today");
                if (!free && (it.PriceType == 0 ? u.Chips : u.Gold) < it.Price) return Error(it.PriceType == 0 ? "not_enough_chips" : "not_enough_gold", "Not enough to buy this gift");
                if (free) { u.FreeGiftsSent++; u.FreeGiftDay[to.Id] = u.FreeGiftsDay; } else if (it.PriceType == 0) u.Chips -= it.Price; else u.Gold -= it.Price;
                w.AddNotification(to, u, free ? "freegift" : "gift", new JsonObject { ["itemId"] = it.Id }, new JsonObject { ["item_name"] = it.Name });
                return Cmd("SendGift", new JsonObject { ["result"] = true, ["receiverUserId"] = to.Id, ["itemId"] = it.Id, ["chips"] = u.Chips, ["gold"] = u.Gold });
            },
            ["v1.0/notification/send-game-invite.json"] = (r, u) => Invite(r, u, "gameinvite", "SendGameInvite"),
            ["v1.0/notification/request-game-invite.json"] = (r, u) => Invite(r, u, "gameinviterequest", "RequestGameInvite"),

            // ---- events, leaderboards, challenges, promotions ----
            ["v1.0/leaderboard/get-leaderboards.json"] = (r, u) => Cmd("getLeaderboards", new JsonObject { ["leaderBoard"] = Leaderboard(u) }),
            ["v1.0/bigwin/get-bigwin-event-list.json"] = (r, u) => Cmd("GetBigwinEventList", new JsonObject { ["bigwinEventList"] = new JsonArray(w.BigWinEvent()) }),
            ["v1.0/bigwin/get-leaderboards.json"] = (r, u) => Int(r, "bigWinId") != World.BigWinId ? Error("event_not_found", "No such event") :
                Cmd("GetLeaderboards", new JsonObject { ["leaderboard"] = new JsonObject { ["totalPlayersRewarded"] = 3, ["totalChips"] = 100000, ["entries"] = new JsonArray() } }),
            ["v1.0/bigwin/check-admission-cooldown.json"] = (r, u) => Cmd("CheckAdmissionCooldown", new JsonObject { ["status"] = new JsonObject { ["cooldown"] = Cooldown(u, Int(r, "eventId")) } }),
            ["v1.0/bigwin/remove-cooldown.json"] = (r, u) =>
            {
                if (Cooldown(u, Int(r, "eventId")) <= 0) return Error("cooldown_not_active", "There is no cooldown to remove");
                if (u.Gold < World.BigWinSkipPrice) return Error("not_enough_gold", "Not enough gold");
                u.Gold -= World.BigWinSkipPrice; u.BigWinCooldown.Remove(Int(r, "eventId"));
                return Cmd("RemoveCooldown", new JsonObject { ["status"] = new JsonObject { ["cooldown"] = 0 }, ["gold"] = u.Gold });
            },
            ["v1.0/ThreeStrikeChallenge/get-user-challenge-info.json"] = (r, u) => Cmd("GetUserChallengeInfo", ChallengeInfo(u)),
            ["v1.0/ThreeStrikeChallenge/buy-challenge-admission.json"] = (r, u) =>
            {
                var c = w.Challenges.FirstOrDefault(x => x.id == Int(r, "challengeId"));
                if (c.id == 0) return Error("challenge_not_found", "No such challenge");
                if (u.Challenge != null) return Error("challenge_already_active", "A challenge is already running");
                if (u.Gold < c.fee) return Error("not_enough_gold", "Not enough gold");
                u.Gold -= c.fee; u.Challenge = c.ident; u.Wins = u.Strikes = 0;
                return Cmd("BuyThreeStrikeChallengeAdmission", ChallengeInfo(u));
            },
            ["v1.0/ThreeStrikeChallenge/claim-reward.json"] = (r, u) =>
            {
                var c = w.Challenges.FirstOrDefault(x => x.ident == u.Challenge);
                if (c.id == 0) return Error("challenge_not_active", "No challenge to claim");
                if (!World.RunOver(u)) return Error("challenge_not_finished", "The challenge is still running");
                long prize = World.Reward(c, u.Wins);
                u.Challenge = null; w.Credit(u, "chips", prize);
                return Cmd("ThreeStrikeTournamentClaimReward", new JsonObject { ["rewards"] = new JsonArray(new JsonObject { ["type"] = "chips", ["value"] = prize }) });
            },
            ["v1.0/PromotionMessage/start-cooldown.json"] = (r, u) =>
            {
                if (Int(r, "cooldown", 1) == 0) u.PromoStarted.Remove(Int(r, "messageId")); else u.PromoStarted.TryAdd(Int(r, "messageId"), World.NowS);
                return Cmd("StartCooldown", new JsonObject { ["messageId"] = Int(r, "messageId"), ["cooldown"] = u.PromoStarted.GetValueOrDefault(Int(r, "messageId")) });
            },
            ["v1.0/Offer/check-for-offers.json"] = (r, u) => Cmd("CheckForOffers", new JsonObject { ["offer"] = w.Offer(u) }),
            ["v1.0/Offer/get-offer-by-id.json"] = (r, u) => Cmd("GetOfferById", new JsonObject { ["offer"] = Int(r, "offerId") == 1 ? w.Offer(u) : null }),
        };

        static readonly int[] RefLevels = { 5, 10 };
        static readonly long[] RefChips = { 2000, 10000 };

        // Guest login finds or makes the user of the deviceId; "orange" logs in with "email:password"; other provider tokens cannot be checked here.
        JsonObject Login(JsonObject r, User _)
        {
            string provider = Str(r, "provider"), token = Str(r, "providerToken"), device = Str(r, "deviceId");
            User u;
            if (provider == "orange")
            {
                int colon = token.IndexOf(':');
                string email = colon < 0 ? token : token.Substring(0, colon), pw = colon < 0 ? "" : token.Substring(colon + 1);
                if (!w.Accounts.TryGetValue(email, out var acc) || acc.password != pw) return Error("login_error_wrong_credentials", "Wrong e-mail or password");
                if (acc.userId == 0 || !w.Users.ContainsKey(acc.userId)) { var n = w.NewUser(device); n.Email = email; w.Accounts[email] = (pw, n.Id); acc.userId = n.Id; }
                u = w.Users[acc.userId];
            }
            else
            {
                if (string.IsNullOrEmpty(device)) return Error("login_error_no_device", "No device id");
                u = w.ByDevice(device) ?? w.NewUser(device);
            }
            bool isNew = u.IsNew; u.IsNew = false;
            u.Token = Guid.NewGuid().ToString("N"); u.LastSeen = World.NowMs;
            return Cmd("DoAccountAuthentication", new JsonObject
            {
                ["token"] = u.Token, ["userId"] = u.Id, ["needsTutorial"] = u.NeedsTutorial, ["isUserNew"] = isNew, ["affiliateId"] = u.Affiliate, ["campaignId"] = "",
                ["connectProviders"] = u.Email != "" ? new JsonArray(new JsonObject { ["providerName"] = "orange" }) : new JsonArray(),
            });
        }

        JsonObject ConnectAccount(JsonObject r, User u)
        {
            string provider = Str(r, "newProvider"), token = Str(r, "newProviderToken");
            int colon = token.IndexOf(':');
            if (provider != "orange" || colon < 0) return Cmd("ConnectAccountProvider", new JsonObject { ["result"] = "failed", ["errorMessage"] = "provider_not_verified" });
            string email = token.Substring(0, colon), pw = token.Substring(colon + 1);
            // A refused e-mail login is the client's OrangeLoginResponse, which shows the error in the e-mail popup.
            if (!w.Accounts.TryGetValue(email, out var acc) || acc.password != pw) return Cmd("OrangeLoginResponse", new JsonObject { ["errorMessage"] = "login_error_wrong_credentials" });
            if (acc.userId == 0 || acc.userId == u.Id) { w.Accounts[email] = (pw, u.Id); u.Email = email; return Cmd("ConnectAccountProvider", new JsonObject { ["result"] = "connected" }); }
            string verification = Guid.NewGuid().ToString("N");
            w.PendingChoice[verification] = (acc.userId, email);
            return Cmd("ConnectAccountProvider", new JsonObject
            {
                ["result"] = "chooseProfile", ["verificationToken"] = verification,
                ["userObjects"] = new JsonArray(ChoiceEntry(u), ChoiceEntry(w.Users[acc.userId])),
            });
        }

        // The choose-account popup reads each account's user fields and when it was last active.
        JsonObject ChoiceEntry(User q) { var o = w.UserJson(q, q); o["updatedAt"] = Math.Floor(q.LastSeen / 1000); return o; }

        JsonObject ProfileEntry(User q) => new JsonObject
        {
            ["userId"] = q.Id, ["providerToken"] = q.DeviceId ?? "", ["user"] = w.UserJson(q, q),
            ["gameStatistics"] = new JsonObject { ["lastLoginTime"] = Math.Floor(q.LastSeen / 1000), ["loginCount"] = 1 },
        };

        JsonObject GetProfiles(JsonObject r, User u)
        {
            var found = new List<User>();
            foreach (var n in r["userIdList"] as JsonArray ?? new JsonArray()) if (n is JsonValue v && v.TryGetValue(out double d) && w.Users.TryGetValue((int)d, out var q)) found.Add(q);
            foreach (var n in r["providerTokenList"] as JsonArray ?? new JsonArray())
            {
                string dev = n is JsonObject o ? Str(o, "deviceId") : n is JsonValue v && v.TryGetValue(out string s) ? s : "";
                var q = w.ByDevice(dev);
                if (q != null && !found.Contains(q)) found.Add(q);
            }
            return Cmd("GetProfiles", new JsonObject { ["profiles"] = World.Arr(found, ProfileEntry) });
        }

        JsonObject Profile(User q, User viewer) => new JsonObject
        {
            ["user"] = w.UserJson(q, viewer),
            ["pokerStatistics"] = new JsonObject
            {
                ["totalHandsPlayed"] = 0, ["winHand"] = 0, ["biggestHandWon"] = 0, ["totalSitAndGoWon"] = 0, ["bustPlayer"] = 0, ["bigWinHandsPlayed"] = 0,
                ["bigWinBiggestPrizeWon"] = 0, ["bigwinpos"] = 0, ["threeStrikeRookieChallengesCompleted"] = 0, ["threeStrikeRookieHighestWinAmount"] = 0,
                ["threeStrikeRookieRoundsWon"] = 0, ["threeStrikeRoyalChallengesCompleted"] = 0, ["threeStrikeRoyalHighestWinAmount"] = 0, ["threeStrikeRoyalRoundsWon"] = 0,
            },
            ["gameStatistics"] = new JsonObject { ["badges"] = new JsonObject(), ["trophies"] = new JsonObject(), ["achievementsCompleted"] = q.AchClaimed.Values.Sum() },
            ["buddyCount"] = q.Friends.Count,
            // The profile's achievement slots: each achievement at the level the player has claimed.
            ["achievementList"] = World.Arr(w.Achievements, a => new JsonObject
            {
                ["achievementId"] = a.Id, ["level"] = q.AchClaimed.GetValueOrDefault(a.Id), ["completed"] = q.AchClaimed.GetValueOrDefault(a.Id) > 0,
                ["achievementImage"] = a.Id, ["achievementLevelImage"] = 0, ["languageKeyTitle"] = "achievement_" + a.Keyword + "_" + Math.Max(1, q.AchClaimed.GetValueOrDefault(a.Id)),
            }),
        };

        JsonObject Report(JsonObject r, string cmd)
        {
            if (!w.Users.TryGetValue(Int(r, "reportedUserId"), out var q)) return Error("user_not_found", "No such player");
            q.Reports++;
            return Cmd(cmd, new JsonObject { ["result"] = true, ["reportedUserId"] = q.Id });
        }

        static JsonObject DataPairs() => new JsonObject
        {
            ["max_daily_free_gifts"] = World.MaxDailyFreeGifts.ToString(), ["allSaloonsUnlocked"] = "false", ["xpDoublerActivated"] = "false",
            ["area0LockedLevel"] = "1", ["HELPSHIFT_TOGGLE"] = "0", ["scalableShopBanner"] = "0", ["SHOP_PERCENT_FREE_LIMIT"] = "10",
            ["MAX_TABLES_FOR_MULTITABLE"] = "4", ["google_licenseKey"] = "",
        };

        JsonObject GameData(JsonObject r, User u) => Cmd("GetGameData", new JsonObject
        {
            ["user"] = w.UserJson(u),
            ["levelList"] = w.LevelList(),
            ["gameStats"] = new JsonObject
            {
                ["totalPlayTime"] = 0, ["achievementRewardGold"] = 0, ["achievementRewardXp"] = 0, ["achievementRewardChips"] = 0,
                ["badges"] = new JsonObject(), ["loginCount"] = 1, ["inAppPurchaseCount"] = 0,
            },
            ["pokerStats"] = new JsonObject { ["totalHandsPlayed"] = 0 },
            ["pushFriendsEnabled"] = u.PushFriends, ["totalHandsPlayed"] = 0, ["comfortPrice"] = "0", ["highestPricePoint"] = "0",
            ["onlineFriendsCount"] = u.Friends.Count(i => World.NowMs - w.Users[i].LastSeen < 120000),
            ["tagList"] = w.Tags(),
            ["dataPairList"] = DataPairs(),
            ["freeCurrencyList"] = w.FreeCurrencyList(),
            ["claimedFreeCurrency"] = w.Claimed(u),
            ["bonusCollectList"] = BonusList(u),
            ["promotionMessages"] = w.Promos(u),
            ["chipsGiftList"] = new JsonObject { ["1"] = "401", ["5"] = "401", ["10"] = "401" }, // friend level -> the gift item offered
            ["badgeList"] = new JsonArray(),
            ["skuList"] = World.Arr(w.Packages, p => p.sku),
            ["userRoomInfo"] = new JsonArray(),
            ["userRoomInfoBlackjack"] = null,
            ["achievementList"] = w.AchievementList(u),
            ["packageList"] = w.PackageList(),
        });

        JsonObject BonusList(User u) => new JsonObject
        {
            ["startTime"] = u.BonusStart.ToString("F0"), ["endTime"] = u.BonusEnd.ToString("F0"),
            ["reward"] = new JsonObject { ["chips"] = World.BonusChips, ["gold"] = World.BonusGold },
        };

        static JsonObject SpinInfo(User u) => new JsonObject
        {
            ["startTime"] = u.SpinStart, ["endTime"] = u.SpinEnd, ["jackpotSpinProgress"] = u.SpinProgress, ["jackpotSpinsRequired"] = 5,
            ["jackpotMultiplier"] = 3, ["jackpotPreviousTime"] = u.JackpotPrev,
        };

        void Progress(User u, string keyword, long amount)
        {
            var a = w.Achievements.FirstOrDefault(x => x.Keyword == keyword);
            if (a != null) u.AchProgress[a.Id] = u.AchProgress.GetValueOrDefault(a.Id) + amount;
        }

        JsonObject ActivateReferrer(JsonObject r, User u)
        {
            string code = Str(r, "referrerCode").Trim().ToUpperInvariant();
            var referrer = w.Users.Values.FirstOrDefault(x => x.ReferrerKey == code);
            string result = u.ReferredBy != 0 ? "ALREADY_ACTIVATED" : referrer == null || referrer == u ? "CANNOT_ACTIVATE" : "ACTIVATED";
            var o = new JsonObject { ["result"] = result };
            if (result == "ACTIVATED")
            {
                u.ReferredBy = referrer.Id; w.Credit(u, "chips", 2000);
                if (!u.Friends.Contains(referrer.Id)) { u.Friends.Add(referrer.Id); referrer.Friends.Add(u.Id); }
                o["reward"] = new JsonObject { ["type"] = "chips", ["value"] = 2000 };
            }
            return Cmd("ActivateReferrer", o);
        }

        JsonObject Referral(User u, User f)
        {
            int claimed = u.RefClaimed.GetValueOrDefault(f.Id);
            var levels = new JsonArray();
            for (int i = Math.Min(claimed, RefLevels.Length - 1); i < RefLevels.Length; i++)
                levels.Add(new JsonObject
                {
                    ["level"] = i + 1, ["target"] = RefLevels[i], ["buyGoldValue"] = 0, ["title"] = "Level " + RefLevels[i], ["image"] = 1, ["claimed"] = i < claimed,
                    ["rewards"] = new JsonArray(new JsonObject { ["type"] = "chips", ["value"] = RefChips[i] }),
                });
            return new JsonObject
            {
                ["achievementId"] = f.Id, ["type"] = "referral", ["keyword"] = "friendLevel", ["name"] = "Friend level", ["description"] = "Your friend reaches a level",
                ["image"] = "1", ["progress"] = f.Level, ["userInfo"] = w.UserJson(f, u), ["levels"] = levels,
                ["languageKeyName"] = "referral_friendlevel", ["languageKeyDescription"] = "referral_friendlevel_desc",
            };
        }

        JsonObject FriendRequest(User u, int receiverId, string code)
        {
            code = (code ?? "").Trim().ToUpperInvariant();
            var to = receiverId > 0 ? w.Users.GetValueOrDefault(receiverId) : w.Users.Values.FirstOrDefault(x => code != "" && x.ReferrerKey == code);
            string err = to == null ? "user_not_found" : to == u ? "cannot_add_self" : u.Friends.Contains(to.Id) ? "already_friends" : null; // the client shows "buddylist_" + message
            if (err == null && !to.Notifications.Any(n => (string)n["type"] == "friendreq" && (int)n["senderUserId"] == u.Id)) w.AddNotification(to, u, "friendreq", new JsonObject());
            return new JsonObject { ["result"] = err == null, ["message"] = err ?? "", ["userName"] = to?.Nickname ?? "-", ["receiverUserId"] = to?.Id ?? 0 };
        }

        static JsonObject Note(User u, int id) => u.Notifications.FirstOrDefault(n => (int)n["notificationId"] == id);

        // Accepting a friend request makes both friends; a gift gives its item; a reward notification pays its prize.
        JsonObject AcceptNote(JsonObject r, User u, string cmd)
        {
            var n = Note(u, Int(r, "notificationId"));
            if (n == null) return Error("notification_not_found", "No such notification");
            u.Notifications.Remove(n);
            string type = (string)n["type"];
            var request = n["request"] as JsonObject; var p = n["params"] as JsonObject;
            int sender = (int)n["senderUserId"];
            if (type == "friendreq" && w.Users.TryGetValue(sender, out var s) && !u.Friends.Contains(sender)) { u.Friends.Add(sender); s.Friends.Add(u.Id); }
            if ((type == "gift" || type == "freegift") && request?["itemId"] != null) w.GiveItem(u, Int(request, "itemId"));
            if (p?["chipsPrize"] != null) w.Credit(u, "chips", (long)Num(p, "chipsPrize"));
            if (p?["goldPrize"] != null) w.Credit(u, "gold", (long)Num(p, "goldPrize"));
            return Cmd(cmd, new JsonObject { ["notificationId"] = (int)n["notificationId"], ["type"] = type, ["chips"] = u.Chips, ["gold"] = u.Gold });
        }

        JsonObject Invite(JsonObject r, User u, string type, string cmd)
        {
            if (!w.Users.TryGetValue(Int(r, "receiverUserId"), out var to) || to == u) return Error("user_not_found", "No such player");
            var req = new JsonObject { ["type"] = type, ["privacyLevel"] = 0 };
            if (type == "gameinvite") { req["gameId"] = Int(r, "gameId"); req["locationId"] = u.CurrentLocation; }
            w.AddNotification(to, u, type, req);
            return Cmd(cmd, new JsonObject { ["result"] = true, ["receiverUserId"] = to.Id });
        }

        JsonArray Leaderboard(User u)
        {
            JsonArray Rank(IEnumerable<User> us) => World.Arr(us.OrderByDescending(x => x.Chips).Take(20).Select((x, i) => (x, i)),
                t => new JsonObject { ["userId"] = t.x.Id, ["rank"] = t.i + 1, ["name"] = t.x.Nickname, ["score"] = t.x.Chips });
            return new JsonArray(new JsonObject
            {
                ["areaId"] = 1, ["isActive"] = true, ["orderId"] = 1, ["areaName"] = "Wild West", ["languageKeyName"] = "leaderboard_area_1",
                ["gameTypes"] = new JsonArray(new JsonObject
                {
                    ["typeId"] = 0, ["isActive"] = true, ["orderId"] = 1, ["typeName"] = "Richest players", ["leaderboardType"] = "chips",
                    ["languageTypeKeyName"] = "leaderboard_type_chips", ["resetTime"] = World.NowS - World.NowS % 604800 + 604800,
                    ["players"] = Rank(w.Users.Values), ["friends"] = Rank(u.Friends.Select(i => w.Users[i]).Append(u)),
                }),
            });
        }

        static int Cooldown(User u, int eventId) => (int)Math.Max(0, u.BigWinCooldown.GetValueOrDefault(eventId) - World.NowS);

        JsonObject ChallengeInfo(User u)
        {
            var active = w.Challenges.FirstOrDefault(x => x.ident == u.Challenge);
            JsonObject Reward(int wins) => new JsonObject { ["hatWinChance"] = 0, ["rewardItems"] = new JsonArray(new JsonObject { ["type"] = "chips", ["minValue"] = World.Reward(active, wins), ["maxValue"] = World.Reward(active, wins) }) };
            return new JsonObject
            {
                ["challenges"] = World.Arr(w.Challenges, c => new JsonObject
                {
                    ["challengeId"] = c.id, ["admissionFee"] = c.fee, ["topPrizeChipsMinValue"] = c.min, ["topPrizeChipsMaxValue"] = c.max,
                    ["topPrizeLeaderboardValue"] = 0, ["identifier"] = c.ident,
                }),
                ["activeChallenge"] = active.id == 0 ? null : new JsonObject
                {
                    ["identifier"] = active.ident, ["strikes"] = u.Strikes, ["wins"] = u.Wins, ["currentReward"] = Reward(u.Wins), ["nextReward"] = Reward(u.Wins + 1),
                },
            };
        }

        // Seats the user: answers the table server's host (127.0.0.1) and port, the zone and the room ("id"), which the client joins.
        JsonObject Seat(User u, Saloon s, string zone, long buyin, string ignore, string id = null)
        {
            id ??= Enumerable.Range(1, 9).Select(k => (s.Id * 10 + k).ToString()).First(g => g != ignore && !w.AtTable(u.Id, g));
            u.CurrentGame = id; u.CurrentLocation = s.Id;
            return new JsonObject
            {
                ["id"] = long.Parse(id), ["serverIp"] = "127.0.0.1", ["serverPort"] = tablePort, ["zone"] = zone, ["roomName"] = id,
                ["locationId"] = s.Id, ["buyin"] = buyin, ["privacyLevel"] = 0,
            };
        }

        JsonObject PlayPoker(JsonObject r, User u)
        {
            Saloon s;
            string gameId = Str(r, "id");
            if (gameId != "" && r["locationId"] == null)
            {
                var owner = w.Users.Values.FirstOrDefault(x => x.CurrentGame == gameId);
                s = w.Saloon(int.TryParse(gameId, out int g) ? g / 10 : 0) ?? (owner == null ? null : w.Saloon(owner.CurrentLocation));
            }
            else s = w.Saloon(Int(r, "locationId"));
            long buyin = (long)Num(r, "buyin");
            if (s == null || !s.IsPoker) return Error("location_not_found", "No such poker saloon", "error", "close_game");
            if (!w.Accessible(u, s)) return Error("location_locked", "This saloon is locked", "error", "close_game");
            if (buyin < s.MinBuyin || buyin > s.MaxBuyin) return Error("buyin_out_of_range", "The buy-in must be between " + s.MinBuyin + " and " + s.MaxBuyin, "error", "close_game");
            if (u.Chips < buyin + s.Fee) return Error("not_enough_chips", "Not enough chips", "error", "close_game");
            // A Big Win buy-in starts the event's admission cooldown: the next one waits for it, or skips it with gold.
            if (s.Type == "BIG_WIN_SALOON")
            {
                if (Cooldown(u, World.BigWinId) > 0) return Error("cooldown_active", "The Big Win admission is cooling down", "error", "close_game");
                u.BigWinCooldown[World.BigWinId] = World.NowS + World.BigWinCooldownTime;
            }
            var o = Seat(u, s, "Pokerzone", buyin, Str(r, "ignoreGame"), gameId != "" && r["locationId"] == null ? gameId : null);
            o["privacyLevel"] = Int(r, "privacyLevel");
            return Cmd("PlayPokerGame", o);
        }
    }
}
