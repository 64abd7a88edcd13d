using System;
using System.IO;
using System.Linq;
using com.norvira.gop_tt.client.worldnav.controller;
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

        public static bool Until(Func<bool> condition, double seconds = 10) { return Frames.RunUntil(condition, seconds); }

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
        }
    }
}
