/*
 * xUnit tests that drive the running game through its singletons and popups: the settings menu and
 * sound toggle, language choice, Facebook and e-mail account connect, the rating popup, asset
 * bundle loading and caching, and sound muting with saved settings. Each test waits on game state
 * through GameSession.Until, which takes a condition and an optional time span and returns whether
 * the condition came true. Tests that change shared state, such as mute flags, language, event
 * handlers, bundles and temporary folders, put it back afterwards so later tests start from the
 * same settings.
 */
using System;
using System.IO;
using System.Linq;
using com.norvira.gop_tt.client.worldnav.controller;
using com.norvira.unity.assets;
using com.norvira.utility;
using UnityEngine;
using Xunit;
using BundleEntry = com.norvira.unity.assets.AssetBundleEntry;

namespace Game.Tests
{
    /// <summary>Settings (language, sound, account connect), rating (sharing is the poker table's camera), asset bundles, sound and push.</summary>
    public class SettingsTests
    {
        public SettingsTests()
        {
            GameSession.Start();
            // Closing them in the constructor gives every test an empty popup queue, whichever
            // test ran before it.
            GameSession.ClosePopups(); // popups that other tests left open would queue these behind them
        }

        [Fact]
        public void SettingsMenuLaysOutItsRowsTogglesSoundAndSavesItWhenItsCloseTweenEnds()
        {
            var menu = GameSession.Popup<SettingsDialogueContainerComponent>("SettingsMenu");
            // The current flag is kept so the test can check the toggle against it and restore it
            // at the end.
            bool muted = Singleton<SoundEngine>.Instance.MuteSFX;
            UnityEngine.Object.FindObjectOfType<TopBarComponent>().OpenSettingsMenu();
            // The grid is filled after the menu opens, so the test waits for the first row before
            // reading the layout.
            Assert.True(GameSession.Until(() => menu.SettingsGrid.transform.childCount > 0));
            // The condition never holds, so this only lets 0.2 of time pass for the grid to finish
            // placing its rows.
            GameSession.Until(() => false, 0.2);

            var rows = menu.SettingsGrid.GetChildList();
            Assert.Equal("001 - Email Connect", rows[0].name);
            // The first three rows sit 80 units apart, at y = 0, -80 and -160.
            Assert.Equal(new[] { 0f, -80f, -160f }, rows.Take(3).Select(r => r.localPosition.y));
            rows.Single(r => r.name.EndsWith(" - Sound")).GetComponent<SettingsInfoComponent>().ButtonPressed();
            Assert.Equal(!muted, Singleton<SoundEngine>.Instance.MuteSFX);
            // The volume follows the new state: if sound was muted before the press, it is now
            // unmuted and the volume is 1, otherwise 0.
            Assert.Equal(muted ? 1f : 0f, NGUITools.soundVolume);

            menu.ClosePressed();
            // The menu is still active right after ClosePressed; it only hides once its close
            // tween has finished.
            Assert.True(menu.gameObject.activeSelf);
            Assert.True(GameSession.Until(() => !menu.gameObject.activeSelf, 3), "close tween ends in onPopupCloseComplete");
            // The pref is written only when the menu closes, and stores 1 when sound is now muted
            // (muted was false before the toggle).
            Assert.Equal(muted ? 0 : 1, PlayerPrefs.GetInt("MuteSound"));
            Singleton<SoundEngine>.Instance.MuteSFX = muted;
            Singleton<SoundEngine>.Instance.SaveSoundData();
        }

        [Fact]
        public void ChosenLanguageIsAppliedKeptInPlayerPrefsAndAnnounced()
        {
            string before = Localization.language;
            var dialog = GameSession.Popup<SelectLanguageDialogueComponent>("SelectLanguagePopup");
            int announced = 0;
            // The counter is subscribed so the test can check that exactly one announcement
            // follows a real change.
            Action count = () => announced++;
            Singleton<UserGameInfo>.Instance.OnLanguageChanged += count;
            try
            {
                Singleton<PopupManager>.Instance.AddToQueue("SelectLanguagePopup", null, true);
                Assert.Equal(before, dialog.SelectedLanguageKey); // the first opening starts on the current language
                dialog.ButtonPressedOke(); // and OK with no pick keeps it
                Assert.Equal(before, Localization.language);
                Assert.Equal(before, PlayerPrefs.GetString("Language"));
                // The first OK applied no new language, so the counter is reset to count only the
                // change to DE.
                announced = 0;
                Singleton<PopupManager>.Instance.AddToQueue("SelectLanguagePopup", null, true);
                var shown = dialog.Grid.GetComponentsInChildren<SelectLanguageInfoComponent>();
                // Every known language except the "#" entry gets its own row in the grid.
                Assert.Equal(Localization.knownLanguages.Count(l => l != "#"), shown.Length);
                Assert.True(shown.Single(l => l.LanguageKey == before).CheckMark.activeSelf);

                shown.Single(l => l.LanguageKey == "DE").ButtonPressedLanguage();
                // Picking DE moves the check mark, so the row for the previous language loses its
                // mark.
                Assert.False(shown.Single(l => l.LanguageKey == before).CheckMark.activeSelf);
                dialog.ButtonPressedOke();
                Assert.Equal("DE", Localization.language);
                Assert.Equal("DE", PlayerPrefs.GetString("Language"));
                Assert.Equal(1, announced);
                Assert.False(dialog.gameObject.activeSelf);
            }
            finally
            {
                Singleton<UserGameInfo>.Instance.OnLanguageChanged -= count;
                // The language and the stored pref are both reset so that later tests run in the
                // language they started with.
                Localization.language = before;
                PlayerPrefs.SetString("Language", before);
            }
        }

        [Fact]
        public void FacebookConnectFromSettingsAnswersNotLoggedInAndCanBeTriedAgain()
        {
            int errors = 0;
            Action<string> count = e => errors++;
            Singleton<UserFacebookAuthentication>.Instance.OnFacebookError += count;
            try
            {
                Singleton<SettingsController>.Instance.ConnectFacebook();
                // With no Facebook login available, each connect attempt ends in exactly one error
                // event.
                Assert.True(GameSession.Until(() => errors == 1));
                Singleton<SettingsController>.Instance.ConnectFacebook();
                Assert.True(GameSession.Until(() => errors == 2), "a failed connect lets the button start again");
                // After the failed attempts, no connect provider is recorded.
                Assert.Equal(string.Empty, Singleton<ConnectAccountController>.Instance.lastConnectProvider);

                // The friends list that a Facebook login asks for: a refused reply is not kept as the list.
                JSONObject friends = null;
                Singleton<SocialManager>.Instance.GetFriendsList(f => friends = f);
                // The callback is expected to run even for a refused reply, which is why the test
                // can wait for a non-null result.
                Assert.True(GameSession.Until(() => friends != null), "friends list reply");
                Assert.False(Singleton<SocialManager>.Instance.IsFriendAFbFriend("1"));
            }
            finally { Singleton<UserFacebookAuthentication>.Instance.OnFacebookError -= count; }
        }

        // Jobs 19 and 1: an e-mail account registered from its popup is connected to the player, the game restarts
        // and logs in with it; a malformed address is refused first.
        [Fact]
        public void AnEMailAccountIsRegisteredConnectedAndTheRestartLogsInWithIt()
        {
            // The player id from before the registration is kept to show that the new account was
            // attached to the same player.
            long id = Singleton<UserGameInfo>.Instance.userId;
            var popup = GameSession.Popup<LoginOrCreateAccountComponent>("LoginOrRegisterPopup");
            Singleton<ConnectAccountController>.Instance.OpenEmailLogin();
            Assert.True(GameSession.Until(() => popup.gameObject.activeSelf), "e-mail popup");
            popup.email.text = "no-address"; popup.password.text = "secret";
            popup.Register();
            // An address without "@" is refused with the localized register_error_email message
            // shown in the popup.
            Assert.True(GameSession.Until(() => popup.errorText.text == Localization.Get("register_error_email")), "refused");
            // A fresh Guid makes the address unique, so the registration cannot clash with an
            // account left by an earlier run.
            popup.email.text = "ann" + Guid.NewGuid().ToString("N") + "@example.com";
            popup.Register();
            // The test first waits for the game to leave the world map (the restart), then waits
            // up to 20 for it to come back.
            Assert.True(GameSession.Until(() => PlayerNavigationController.GetState() != PlayerNavigationController.STATE.WORLD_MAP), "restarted");
            Assert.True(GameSession.Until(() => PlayerNavigationController.GetState() == PlayerNavigationController.STATE.WORLD_MAP, 20), "logged in by e-mail");
            Assert.Equal(id, Singleton<UserGameInfo>.Instance.userId);
            Assert.Equal("orange", Singleton<UserGameInfo>.Instance.getUserData("general", false)["lastlogin"].str);
        }

        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 1)]
        public void RatingCountsTheAnswerAndClosesThePopup(bool rateNow, int timesShown)
        {
            // Deleting the counter makes each theory case start from zero: rating now should bring
            // it to 2, closing to 1.
            PlayerPrefs.DeleteKey("timesRateShown");
            var rate = GameSession.Popup<RateGameComponent>("RateGamePopup");
            Singleton<PopupManager>.Instance.AddToQueue("RateGamePopup");
            // A normal queue request is refused here, so the popup stays hidden and its
            // CustomCheck reports false.
            Assert.False(rate.gameObject.activeSelf, "not offered on the standalone build");
            Assert.False(rate.CustomCheck());
            // The refused request is dropped from the queue before the popup is forced open with
            // the third argument true.
            Singleton<PopupManager>.Instance.RemoveFromQByTag("default");
            Singleton<PopupManager>.Instance.AddToQueue("RateGamePopup", null, true); // a shown popup skips the check
            Assert.Equal("rateus_content1", rate.Message.text);
            if (rateNow) rate.RateUsPressed(); else rate.ClosePressed();
            Assert.Equal(timesShown, Singleton<ApplicationManager>.Instance.TimesRateShown);
            Assert.False(rate.gameObject.activeSelf);
            PlayerPrefs.DeleteKey("timesRateShown");
        }

        [Fact]
        public void AssetBundleSourcesDownloadOnceAreCachedByVersionAndAFailureStillCompletes()
        {
            string dir = Path.Combine(Path.GetTempPath(), "bundles-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Both URLs are file URIs in a fresh temp folder; only the first one gets a file, so
            // the second cannot load.
            string good = new Uri(Path.Combine(dir, "gopassets.gopasset")).AbsoluteUri, missing = new Uri(Path.Combine(dir, "hats.gopasset")).AbsoluteUri;
            File.WriteAllBytes(new Uri(good).LocalPath, new byte[] { 1, 2, 3 });
            try
            {
                AssetBundleController.AddSource(good, 7);
                AssetBundleController.AddSource(missing, 7);
                // A third source points into a subfolder "x" that does not exist, with version 8.
                AssetBundleController.AddSource(new Uri(Path.Combine(dir, "x", "gopassets.gopasset")).AbsoluteUri, 8);
                var entries = AssetBundleController.transform.GetComponentsInChildren<BundleEntry>();
                bool done = false;
                AssetBundleController.PreloadAll(() => done = true);
                Assert.True(GameSession.Until(() => done), "completes though one source failed");
                var loaded = entries.First(e => e.url == good);
                Assert.True(loaded.isLoaded);
                Assert.False(loaded.wasCachedDownload);
                Assert.True(Caching.IsVersionCached(good, 7));
                Assert.False(entries.First(e => e.url == missing).isLoaded);
                // The expected progress is (1 + 0.99) / 2 = 0.995, compared to three decimal
                // places.
                Assert.Equal((1f + 0.99f) / 2, AssetBundleController.loadProgress, 3);
                Assert.Null(AssetBundleController.GetAsset<Texture>("298", "ex_assets/Blackjack/"));

                // After unloading, the same URL and version are added again, and the newest child
                // entry is the one to check.
                Singleton<AssetBundleController>.Instance.UnloadAllAssetBundles();
                AssetBundleController.AddSource(good, 7);
                var again = AssetBundleController.transform.GetComponentsInChildren<BundleEntry>().Last();
                done = false;
                AssetBundleController.PreloadAll(() => done = true);
                Assert.True(GameSession.Until(() => done));
                // The second load of version 7 is served from the cache filled by the first
                // download.
                Assert.True(again.wasCachedDownload, "the same version comes from the cache");
            }
            finally
            {
                Singleton<AssetBundleController>.Instance.UnloadAllAssetBundles();
                // Unloading first releases the bundles before the temp folder and its files are
                // deleted.
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SoundMutesPlayingSourcesAndTheSavedSettingsAreReadOnTheNextStart()
        {
            var clip = Player.Scene.Prefab<AudioClipSettings>("test/Sounds/plop");
            clip.gameObject.AddComponent<AudioSource>();
            // A 5-unit clip is long enough that the source is still playing when the test checks
            // it right after starting playback.
            clip.clipCollection = new System.Collections.Generic.List<AudioClip> { new AudioClip { length = 5f } };
            var sound = Singleton<SoundEngine>.Instance;
            // Both flags are kept and written back at the end, so saved preferences are left as
            // they were found.
            bool sfx = sound.MuteSFX, music = sound.MuteMusic;
            sound.LoadAudioResources(new[] { "test/Sounds/plop", "test/Sounds/none" });
            sound.PlayAudioFromResource("plop");
            sound.PlayAudioFromResource("none");
            // The engine keeps each loaded sound as a child object named after its resource.
            var source = sound.transform.Find("plop").GetComponent<AudioSource>();
            Assert.True(source.isPlaying);

            sound.MuteSFX = true;
            sound.MuteMusic = false;
            // Muting SFX also mutes a source that is already playing, not only sounds started
            // later.
            Assert.True(source.mute);
            sound.MuteAudio = true;
            // The global mute sets the listener volume to 0, and clearing it lets the saved flags
            // below reflect only SFX and music.
            Assert.Equal(0f, AudioListener.volume);
            sound.MuteAudio = false;
            sound.SaveSoundData();
            // A newly added SoundEngine is expected to read the values SaveSoundData just stored,
            // as on the next start.
            var next = new GameObject("next start").AddComponent<SoundEngine>();
            Assert.True(next.MuteSFX);
            Assert.False(next.MuteMusic);
            UnityEngine.Object.Destroy(next.gameObject);
            sound.MuteSFX = sfx;
            sound.MuteMusic = music;
            sound.SaveSoundData();

            // No push token is set here, so the handler returns an empty string.
            Assert.Equal(string.Empty, Singleton<PushWooshHandler>.Instance.getPushToken());
        }
    }
}
