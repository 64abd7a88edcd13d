/*
 * These tests exercise friends, referrals, notifications and profiles end to end. The running game
 * session acts as the local player, while each other player is a fresh device login driven by
 * direct form-encoded calls to the same HTTP API. A typical test has a remote player send or
 * accept something through Api, drives the local client through its button handlers, popups and
 * singleton controllers, and then checks both local state and the server as the other player sees
 * it. GameSession.Until polls a condition, and ClosePopups clears the UI before each popup step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json.Nodes;
using com.norvira.gop_tt.communications.api;
using com.norvira.gop_tt.communications.api.services;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Friends, referrals, notifications and profiles (jobs 15-18); other players log in over HTTP as their client would.</summary>
    public class SocialTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for every test case, so GameSession.Start runs
        /// before each test.
        /// </summary>
        public SocialTests()
        {
            GameSession.Start();
        }

        static UserGameInfo User => Singleton<UserGameInfo>.Instance;
        static NotificationService Notes => ExternalCommunicator.Instance.notificationService;
        /// <summary>
        /// A single static client is shared by every remote player, because each player's identity
        /// travels in the request body and not in the client.
        /// </summary>
        static readonly HttpClient http = new HttpClient();

        // Another player's client: one API call with its token, answering the reply's first entry.
        static JsonObject Api(string method, string token, JsonObject fields = null)
        {
            // A null field set is replaced so the token can be attached; when a caller passes its
            // own object, the token is added to that object.
            fields ??= new JsonObject();
            fields["token"] = token;
            // The whole request is serialised to JSON and sent as a single form field named
            // "data".
            var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["data"] = fields.ToJsonString() });
            // The call blocks on both tasks. For example, the method "user/get-friend-list" posts
            // to apiUrl + "v1.0/user/get-friend-list.json".
            string body = http.PostAsync(Singleton<YConfig>.Instance.Config.apiUrl + "v1.0/" + method + ".json", form).Result.Content.ReadAsStringAsync().Result;
            return (JsonObject)JsonNode.Parse(body)["data"]["responseList"][0];
        }

        static (int id, string token) Login()
        {
            // The token is null because no one is logged in yet. A GUID in "N" format gives a
            // device id never presented before, so every call yields a separate player.
            var r = Api("user/do-account-authentication", null, new JsonObject { ["provider"] = "device", ["providerToken"] = "", ["deviceId"] = "social-" + Guid.NewGuid().ToString("N") });
            return ((int)r["userId"], (string)r["token"]);
        }

        // A player who is already my friend: their request, accepted on my account.
        static (int id, string token) NewFriend()
        {
            var f = Login();
            Api("notification/send-friend-request", f.token, new JsonObject { ["receiverUserId"] = User.userId, ["referralCode"] = "" });
            // Single throws unless exactly one notification from the new player is in my inbox, so
            // this also asserts that the request arrived once.
            int id = (int)NotesOf(User.token).Single(n => (int)n["senderUserId"] == f.id)["notificationId"];
            Api("notification/accept-request", User.token, new JsonObject { ["notificationId"] = id });
            return f;
        }

        static JsonArray NotesOf(string token) => (JsonArray)Api("notification/get-notifications", token)["notifications"];
        static bool IsFriendOf(string token, long id) => ((JsonArray)Api("user/get-friend-list", token)["friendList"]).Any(f => (long)f["userId"] == id);

        // Fetches the inbox as the top bar does when it starts, until the wanted notification is in.
        static Notification Inbox(int sender, string type)
        {
            var nc = Singleton<NotificationsController>.Instance;
            // This triggers a fetch, then polls the controller's list until a notification with
            // this sender and type appears. The null-conditional covers a list that has not loaded
            // yet, and the assignment inside the lambda keeps the match.
            Notes.GetNotificationList();
            Notification n = null;
            Assert.True(GameSession.Until(() => (n = nc.GetNotificationList()?.NotificationList.FirstOrDefault(x => x.senderUserId == sender && x.type == type)) != null), type + " in the inbox");
            return n;
        }

        // Asks for the friends list as BuddyController does (without its 6 s throttle) and waits for the reply.
        static BuddyData Friends()
        {
            bool got = false;
            BuddyController.GenericDelegate done = () => got = true;
            // The handler is attached before the request so the reply can't be missed, and removed
            // afterwards so handlers don't pile up across calls.
            Singleton<BuddyController>.Instance.OnFriendsListUpdated += done;
            ExternalCommunicator.Instance.userService.GetFriendsList();
            Assert.True(GameSession.Until(() => got), "friend list");
            Singleton<BuddyController>.Instance.OnFriendsListUpdated -= done;
            return Singleton<BuddyController>.Instance.GetBuddyList();
        }

        // The friends menu as its top bar button opens it, and the row that shows a friend.
        static BuddyInfoComponent Row(UserData friend)
        {
            GameSession.ClosePopups();
            UnityEngine.Object.FindObjectOfType<BuddyButtonComponent>().ButtonPressed();
            BuddyInfoComponent row = null;
            // Rows are matched by the label "Player" plus the user id, which is what the freshly
            // logged-in players show.
            Assert.True(GameSession.Until(() => (row = UnityEngine.Object.FindObjectsOfType<BuddyInfoComponent>().FirstOrDefault(r => r.NameLabel.text == "Player" + friend.userId)) != null), "friend's row");
            return row;
        }

        // The inbox as its top bar button opens it, and the row that shows a notification.
        static NotificationInfoComponent InboxRow(Notification n)
        {
            GameSession.ClosePopups();
            UnityEngine.Object.FindObjectOfType<MessageButtonComponent>().ButtonPressed();
            // The row keeps its notification in a private instance field, read here by reflection
            // so the row can be matched by notificationId.
            var shown = typeof(NotificationInfoComponent).GetField("notification", BindingFlags.Instance | BindingFlags.NonPublic);
            // There is no wait here, so the inbox rows must already exist when the button handler
            // returns. Single fails on zero rows and also on duplicates.
            return UnityEngine.Object.FindObjectsOfType<NotificationInfoComponent>().Single(r => ((Notification)shown.GetValue(r)).notificationId == n.notificationId);
        }

        // The add-friend popup as the friends menu's add button opens it, with a code typed in and sent.
        static AddFriendMenu AddFriend(string code)
        {
            GameSession.ClosePopups();
            // The popup reference is taken before queueing, and the assert checks that queueing
            // activated that same object at once.
            var menu = GameSession.Popup<AddFriendMenu>("AddFriendPopup");
            Singleton<PopupManager>.Instance.AddToQueue("AddFriendPopup");
            Assert.True(menu.gameObject.activeSelf);
            menu.CodeInput.value = code;
            menu.AddFriendPressed();
            return menu;
        }

        // The name popup as the profile's edit button opens it, with a name typed in and confirmed.
        static ChangeNameComponent ChangeName(string name)
        {
            GameSession.ClosePopups();
            var popup = GameSession.Popup<ChangeNameComponent>("EnterNamePopup");
            Singleton<TopBarController>.Instance.OpenNamePopup(true);
            Assert.True(popup.gameObject.activeSelf);
            popup.InputText.value = name;
            popup.OnConfirmFunction();
            return popup;
        }

        [Fact]
        public void AddAFriendByCodeSeeThemInTheListSendAGiftAndDeleteThem()
        {
            // Friend codes are "gop" plus the user id, so player 1234 is added with "gop1234".
            var b = Login();
            var menu = AddFriend("gop" + b.id);
            Assert.True(GameSession.Until(() => menu.MessageSuccessLabel.gameObject.activeSelf), "request sent");
            // The request is accepted as b, using the notification id from b's own inbox; Single
            // checks that exactly one request from me reached b.
            int req = (int)NotesOf(b.token).Single(n => (string)n["type"] == "friendreq" && (int)n["senderUserId"] == User.userId)["notificationId"];
            Api("notification/accept-request", b.token, new JsonObject { ["notificationId"] = req });

            UserData friend = Friends().friendsList.Single(f => f.userId == b.id);
            Assert.True(friend.online);
            Assert.Contains(friend, Singleton<BuddyController>.Instance.GetOnlineFriendsData());
            var row = Row(friend);
            Assert.Equal("Player" + b.id, row.NameLabel.text);
            // Gift delivery is checked on the server as b sees it, polled because the client's
            // send is asynchronous.
            row.GiftPressed();
            Assert.True(GameSession.Until(() => NotesOf(b.token).Any(n => (string)n["type"] == "freegift" && (int)n["senderUserId"] == User.userId)), "gift received");

            DialogueSettings asked = null;
            // DeleteFriendPressed only raises a confirmation dialogue, so its settings are
            // captured through the event and the handler is removed at once. If no dialogue
            // opened, asked stays null and the callback call throws.
            TopBarController.DefaultDialogueDelegate open = s => asked = s;
            Singleton<TopBarController>.Instance.OnOpenDefaultPopup += open;
            row.DeleteFriendPressed();
            Singleton<TopBarController>.Instance.OnOpenDefaultPopup -= open;
            asked.callback(); // the dialogue's "yes"
            // Local removal is checked straight after the "yes", while the server side is polled.
            Assert.False(Singleton<BuddyController>.Instance.isFriend(b.id));
            Assert.True(GameSession.Until(() => !IsFriendOf(b.token, User.userId)), "deleted on the server");
            GameSession.ClosePopups();
        }

        [Fact]
        public void ReferralCodeRefusesOwnCodeActivatesAFriendsAndListsReferredFriends()
        {
            var referred = Login();
            // The new player activates my code, which makes me their referrer on the server.
            Api("user/activate-referrer", referred.token, new JsonObject { ["referrerCode"] = "gop" + User.userId });
            var rc = Singleton<ReferralController>.Instance; // started at world entry; asked again as the referrals tab does (at most every 6 s)
            // The referrals tab's refresh is asked for on every poll, with a longer limit of 15
            // passed to Until, because the controller refreshes at most every 6 s.
            Assert.True(GameSession.Until(() => { rc.UpdateReferralData(); return rc.GetReferralData().ReferralList.Any(r => r.UserData.userId == referred.id); }, 15), "referral list");
            Assert.Equal("gop" + User.userId, rc.GetReferralCode());
            Assert.Empty(rc.GetDataClaimableReferral()); // the friend is below the first level's target

            GameSession.ClosePopups();
            var menu = GameSession.Popup<ReferFriendMenu>("ReferFriendMenu");
            // The arguments null and true mirror the call made from the settings row.
            Singleton<PopupManager>.Instance.AddToQueue("ReferFriendMenu", null, true); // as the settings row does
            menu.CodeInput.value = rc.GetReferralCode();
            // Entering my own code must show the warning and leave usedReferralCode false.
            menu.ButtonReceivePressed();
            Assert.True(GameSession.Until(() => menu.WarningLabel.gameObject.activeSelf), "own code refused");
            Assert.False(User.usedReferralCode);

            var referrer = Login();
            // Chips are read before activation, so a valid code must add exactly 2000. Activation
            // must also make the referrer and me friends.
            long chips = User.chips;
            menu.CodeInput.value = "gop" + referrer.id;
            menu.ButtonReceivePressed();
            Assert.True(GameSession.Until(() => User.usedReferralCode && !menu.gameObject.activeSelf), "code activated");
            Assert.Equal(chips + 2000, User.chips);
            Assert.True(IsFriendOf(referrer.token, User.userId));
        }

        [Fact]
        public void NotificationsAreListedAGiftIsClaimedAndAnInviteRequestDeleted()
        {
            var b = Login();
            Api("notification/send-gift", b.token, new JsonObject { ["receiverUserId"] = User.userId, ["itemId"] = 401, ["freeGift"] = true });
            Api("notification/request-game-invite", b.token, new JsonObject { ["receiverUserId"] = User.userId });
            // Both notifications are fetched through the inbox before any row is opened.
            Notification ask = Inbox(b.id, "gameinviterequest"), gift = Inbox(b.id, "freegift");
            Assert.Equal(401, gift.itemId);

            var giftRow = InboxRow(gift);
            Assert.True(giftRow.AcceptGiftButton.activeSelf);
            long chips = User.chips;
            giftRow.AcceptPressed();
            // Unity's overloaded == reports a destroyed component as null, so this waits for the
            // claimed row to be removed. Claiming item 401 then adds 500 chips.
            Assert.True(GameSession.Until(() => giftRow == null), "gift claimed, row removed");
            Assert.Equal(chips + 500, User.chips);

            var askRow = InboxRow(ask);
            askRow.RemovePressed();
            // The server is polled until nothing from b is left: the claimed gift and the deleted
            // invite request.
            Assert.True(GameSession.Until(() => !NotesOf(User.token).Any(n => (int)n["senderUserId"] == b.id)), "both gone on the server");
            Assert.DoesNotContain(Singleton<NotificationsController>.Instance.GetNotificationList().NotificationList, n => n.senderUserId == b.id);
        }

        [Fact]
        public void ProfilesOfOthersAndOwnShowTheirDataAndTheNameCanBeChanged()
        {
            var b = Login();
            GameSession.ClosePopups();
            var view = GameSession.Popup<ProfileView>("ProfileMenu");
            Singleton<TopBarController>.Instance.OpenProfilePopup(b.id); // as a friend's row does
            // The expected name goes through UITools.ReformatName, as the view formats it, so the
            // comparison matches what the label shows.
            Assert.True(GameSession.Until(() => view.contentHolder.activeSelf && view.txtUserName.text == UITools.ReformatName("Player" + b.id)), "other profile");
            // Another player's profile shows report and add-friend buttons but no name editing;
            // the own profile at the end shows the reverse.
            Assert.True(view.reportButton.activeSelf && view.addFriendButton.activeSelf && !view.editUserNameButton.activeSelf);

            var popup = ChangeName("Sundance");
            Assert.True(GameSession.Until(() => !popup.gameObject.activeSelf), "name changed");
            // The server accepted "Sundance" and the stored nickname now holds it.
            Assert.Equal("Sundance", User.nickname);
            Singleton<TopBarController>.Instance.OpenProfilePopup((int)User.userId); // as the top bar's own profile button does
            Assert.True(GameSession.Until(() => view.contentHolder.activeSelf && view.editUserNameButton.activeSelf), "own profile");
            Assert.Equal(UITools.ReformatName("Sundance"), view.txtUserName.text);
            Assert.True(!view.reportButton.activeSelf && !view.addFriendButton.activeSelf);
            GameSession.ClosePopups();
        }

        // An empty field falls back to the current name; a name the server refuses leaves the popup open and the name as it was.
        [Theory]
        [InlineData("", true)]
        [InlineData("AVeryLongNicknameOverTwenty", false)]
        public void NameValidation(string typed, bool allowed)
        {
            string before = User.nickname;
            var popup = ChangeName(typed);
            var spinner = popup.GetComponent<LoadingIndicator>();
            // The spinner stops once the change-character reply arrives, whether the name was
            // accepted or not.
            Assert.True(GameSession.Until(() => !spinner.IsLoading), "change-character reply");
            // An accepted entry closes the popup and a refused one keeps it open. Either way the
            // nickname stays unchanged: an empty entry keeps the current name, and the long one is
            // refused.
            Assert.Equal(!allowed, popup.gameObject.activeSelf);
            Assert.Equal(before, User.nickname);
            GameSession.ClosePopups();
        }

        [Fact]
        public void FriendRequestBecomesANotificationAndAcceptingItMakesBothFriends()
        {
            var b = Login();
            Api("notification/send-friend-request", b.token, new JsonObject { ["receiverUserId"] = User.userId, ["referralCode"] = "" });
            var row = InboxRow(Inbox(b.id, "friendreq"));
            // A friend request row offers an accept button. Accepting it must remove the row and
            // put b on both friend lists.
            Assert.True(row.AcceptButton.activeSelf);
            row.AcceptPressed();
            Assert.True(GameSession.Until(() => row == null), "accepted");
            Assert.Contains(Friends().friendsList, f => f.userId == b.id);
            Assert.True(IsFriendOf(b.token, User.userId));
        }

        // The add-friend popup shows the server's refusal under the "buddylist_" key.
        [Theory]
        [InlineData("nobody-has-this-code", "buddylist_user_not_found")]
        [InlineData(null, "buddylist_cannot_add_self")]
        public void AddFriendRefusals(string code, string warning)
        {
            // Attribute arguments must be constants, so null stands for my own code, which is
            // built here from my user id.
            var menu = AddFriend(code ?? "gop" + User.userId);
            Assert.True(GameSession.Until(() => menu.WarningLabel.gameObject.activeSelf), "refusal");
            // The label shows the server's key as it stands, for example
            // "buddylist_cannot_add_self" for my own code.
            Assert.Equal(warning, menu.WarningLabel.text);
            Assert.False(menu.MessageSuccessLabel.gameObject.activeSelf);
            GameSession.ClosePopups();
        }

        // One free gift a friend a day (the server marks it sent), and no more once the daily total is reached.
        [Fact]
        public void GiftLimits()
        {
            // Two existing friends let the per-friend limit and the daily total be tested
            // separately.
            var b = NewFriend(); var c = NewFriend();
            var dialogs = new List<string>();
            TopBarController.DefaultDialogueDelegate open = s => dialogs.Add(s.messageText);
            Singleton<TopBarController>.Instance.OnOpenDefaultPopup += open;
            // The counter and the handler are restored in finally so later tests see the original
            // daily count.
            int total = User.TotalGiftsSent;
            try
            {
                // Zeroing the counter keeps the local daily total from blocking the first gift.
                User.TotalGiftsSent = 0;
                var row = Row(Friends().friendsList.Single(f => f.userId == b.id));
                row.GiftPressed();
                Assert.True(GameSession.Until(() => NotesOf(b.token).Any(n => (string)n["type"] == "freegift")), "first gift");
                // A second gift to b sent straight to the server is refused with the key
                // gift_already_sent.
                Assert.Equal("gift_already_sent", (string)Api("notification/send-gift", User.token, new JsonObject { ["receiverUserId"] = b.id, ["itemId"] = 401, ["freeGift"] = true })["languageKey"]);

                var again = Row(Friends().friendsList.Single(f => f.userId == b.id)); // as the menu rebuilt after a restart
                // The rebuilt row refuses the second gift locally, so the dialogue list holds
                // exactly that one key.
                again.GiftPressed();
                Assert.Equal(new[] { "gift_onceperday" }, dialogs);
                Assert.Equal(1, User.TotalGiftsSent); // the refreshed list and its rows count b's gift once

                var toC = Row(Friends().friendsList.Single(f => f.userId == c.id)); // the list's reply counts the day's gifts afresh
                // The counter is set after the list reply, because that reply recounts the day's
                // gifts and would overwrite an earlier value.
                User.TotalGiftsSent = User.MaxDailyFreeGifts;
                toC.GiftPressed();
                Assert.Equal("gift_limitreached", dialogs.Last());
                // On the server b still holds exactly one free gift, and c never got one.
                Assert.Single(NotesOf(b.token), n => (string)n["type"] == "freegift");
                Assert.DoesNotContain(NotesOf(c.token), n => (string)n["type"] == "freegift");
            }
            finally
            {
                Singleton<TopBarController>.Instance.OnOpenDefaultPopup -= open;
                User.TotalGiftsSent = total;
            }
        }
    }
}
