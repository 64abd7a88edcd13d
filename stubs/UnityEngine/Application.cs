// Stand-in for Unity's Application, SceneManager, LogType, RuntimePlatform, CrashReporting and Handheld:
// the player's facts for this machine, log callbacks, level loads and quit.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        static LogCallback registered;
        public static event LogCallback logMessageReceived;

        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => false;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string loadedLevelName => Frames.LoadedScene;

        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer :
            RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        static string dataPath;
        public static string persistentDataPath
        {
            get
            {
                if (dataPath != null) return dataPath;
                string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                string root = string.IsNullOrEmpty(home) ? Path.GetTempPath() : Path.Combine(home, ".local", "share");
                dataPath = Path.Combine(root, "unity3d", "game");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
        }

        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        public static void RegisterLogCallback(LogCallback handler) { registered = handler; }

        /// <summary>Called by Debug.Log* with each message: hands it to the registered log handlers.</summary>
        public static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            registered?.Invoke(condition, stackTrace, type);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        /// <summary>Loads a level at the end of the frame: no scene is shipped, so this only destroys every object not kept with DontDestroyOnLoad.</summary>
        public static void LoadLevel(string name) { Frames.LoadScene(name); }

        public static void OpenURL(string url) { Console.WriteLine("[Application] OpenURL " + url); }

        /// <summary>Browser calls exist only in a web player; off the web this does nothing, as in Unity.</summary>
        public static void ExternalCall(string functionName, params object[] args) { }

        /// <summary>Sends OnApplicationQuit to every behaviour and stops the frames (the Player then ends).</summary>
        public static void Quit() { Frames.RequestQuit(); }
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Application.LoadLevel(sceneName); }
    }
}

namespace UnityEngine.CrashLog
{
    /// <summary>Crash reports go to Unity's service; there is none here, so Init does nothing.</summary>
    public static class CrashReporting
    {
        public static void Init(string appId, string appVersion, string userId) { }
    }
}
