using System;
using System.IO;
using System.Linq;
using com.norvira.gop_tt.client.poker;
using com.norvira.gop_tt.client.worldnav.controller;
using com.norvira.gop_tt.communications.api;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// One game for all tests, started as stubs/Player starts it: the server stand-ins on the local config's ports,
    /// the first scene's objects, then a guest login through the loader's Play button up to the world map.
    /// </summary>
    public static class GameSession
    {
        static bool started;

        public static LoadingAndLoginComponent Loader { get; private set; }

        /// <summary>Runs frames until the condition holds. After the start, a hint that shows meanwhile is closed as a user
        /// would: a message hint with a tap, an unlocked saloon's prompt with its No thanks.</summary>
        public static bool Until(Func<bool> condition, double seconds = 10) { return Frames.RunUntil(() => { if (tutorialDone) DismissHints(); return condition(); }, seconds); }

        static bool tutorialDone;

        static void DismissHints()
        {
            if (UnityEngine.Object.FindObjectOfType<HintMessage>() != null) Input.Tap();
            HintUnlockedSaloon unlocked = UnityEngine.Object.FindObjectOfType<HintUnlockedSaloon>();
            if (unlocked != null) unlocked.ButtonNoThanks();
        }

        /// <summary>Closes the open popups and drops the queued ones, so that the next popup opens at once.</summary>
        public static void ClosePopups()
        {
            Singleton<PopupManager>.Instance.CloseAllPopups();
            Singleton<PopupManager>.Instance.RemoveFromQByTag("default");
            Singleton<PopupManager>.Instance.RemoveFromQByTag("unlockPopup"); // a level reached at a table queues it until the table is left
        }

        /// <summary>The popup of that name that the scene's popup loader holds, open or not.</summary>
        public static T Popup<T>(string name) where T : PopupBase { return Resources.FindObjectsOfTypeAll<T>().Single(p => p.PopupName == name); }

        public static void Start()
        {
            if (started) return;
            started = true;
            Frames.FrameInterval = 0.002;
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"), "PlayerPrefs.json"));
            PlayerPrefs.Reload();
            var config = new LocalServerConfig();
            config.SetVariables();
            new GameServer.ApiServer(new Uri(config.apiUrl).Port, 9933).Start();
            new GameServer.TableServer(9933).Start();
            InternetReachabilityVerifier.Url = config.apiUrl;
            Player.Scene.Build(config.apiManagerProfile);
            Frames.SceneLoaded += name => Player.Scene.Build(config.apiManagerProfile); // as the Player: a restart leads back to the start
            Assert.True(Until(() => PlayerNavigationController.GetState() == PlayerNavigationController.STATE.LOGIN), "login screen");
            Loader = UnityEngine.Object.FindObjectOfType<LoadingAndLoginComponent>();
            Loader.PlaySelected();
            Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<AgeLockComponent>() != null && Singleton<UserGameInfo>.Instance.userId != -1), "age lock and login reply");
            UnityEngine.Object.FindObjectOfType<AgeLockComponent>().ConfirmAge();
            Assert.True(Until(() => PlayerNavigationController.GetState() == PlayerNavigationController.STATE.WORLD_MAP, 20), "world map");
            PlayTutorial();
        }

        /// <summary>What the start's tutorial did (the tutorial test reads it): the chips held back and those given back, the gender
        /// replies to two presses, the tutorial table's room data.</summary>
        public static long HeldBack, GivenBack;
        public static int GenderReplies;
        public static PokerRoomData TutorialRoom;
        public static bool TutorialEnded;

        static bool Hint(string name) => UnityEngine.Object.FindObjectsOfType<HintBase>().Any(h => h.Name == name);

        // A first launch runs the starter tutorial, played as a user would: the gender hint's button, pressed again while its
        // reply is pending; the free chips on their timer; a tap on the area hint and one on the poker hint. Its table deals:
        // the player taps its first round's hints away, folds, sees the hand's end and leaves through the leave button and
        // the exit popup, then goes back to the world map with the top bar's back button.
        static void PlayTutorial()
        {
            HintSelectGender gender = null;
            Assert.True(Until(() => (gender = UnityEngine.Object.FindObjectOfType<HintSelectGender>()) != null), "gender hint");
            HeldBack = Singleton<HintsController>.Instance.HoldedBackChips;
            Action<int> replied = id => GenderReplies++;
            Singleton<UserGameInfo>.Instance.OnNameChanged += replied;
            Singleton<ExternalCommunicator>.Instance.userService.OnEndTutorial += reply => TutorialEnded = true;
            gender.ButtonFemale();
            gender.ButtonFemale();
            Assert.True(Until(() => Hint("EnterBeginnersLake")), "area hint");
            Singleton<UserGameInfo>.Instance.OnNameChanged -= replied;
            GivenBack = Singleton<UserGameInfo>.Instance.chips;
            Input.Tap();
            Assert.True(Until(() => Hint("PlayPoker")), "poker hint");
            Input.Tap();
            PokerController table = null;
            Assert.True(Until(() => (table = UnityEngine.Object.FindObjectOfType<PokerController>()) != null), "tutorial table");
            table.OnInitRoom += room => TutorialRoom = room;
            Assert.True(Until(() =>
            {
                DismissHints();
                UnityEngine.Object.FindObjectOfType<GUIButtonFold>()?.ButtonPressed();
                return Singleton<HintsController>.Instance.LoadHintConditionInt("HintChat") > 0 && UnityEngine.Object.FindObjectOfType<HintMessage>() == null;
            }, 60), "the first round and its hints");
            UnityEngine.Object.FindObjectOfType<GUIButtonLeave>().ButtonPressed();
            ExitSaloonComponent exit = null;
            Assert.True(Until(() => (exit = UnityEngine.Object.FindObjectOfType<ExitSaloonComponent>()) != null), "exit popup");
            exit.OnExitFunction();
            Assert.True(Until(() => PlayerNavigationController.GetState() == PlayerNavigationController.STATE.AREA_MAP, 10), "back on the area map");
            UnityEngine.Object.FindObjectOfType<TopBarComponent>().HandleBackPressed();
            tutorialDone = true;
        }
    }
}
