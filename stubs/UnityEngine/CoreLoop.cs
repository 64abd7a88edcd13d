// Stand-in for Unity's player loop: frames (Start, FixedUpdate once a frame, Update, coroutines, LateUpdate, culling, end of frame, destroy),
// Invoke, Time on a real clock, Debug to the console, PlayerPrefs kept in a file, and the script attributes.
// `Frames` is this stand-in's own entry point: tests and stubs/Player run frames through it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class Frames
    {
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly List<(double at, Action act)> timers = new List<(double, Action)>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastReal = -1;
        static string pendingScene;

        /// <summary>When set, each frame advances the game clock by this many seconds instead of the real time elapsed.</summary>
        public static double? FixedStep;
        /// <summary>Real seconds between frames when frames are run for a time.</summary>
        public static double FrameInterval = 1.0 / 60.0;
        public static bool QuitRequested { get; private set; }
        public static event Action Quitting;

        class InvokeEntry { public MonoBehaviour mb; public string method; public double at; public float repeat; }

        internal static void Register(MonoBehaviour mb) { behaviours.Add(mb); }
        internal static void MarkForDestroy(Object o) { if (!toDestroy.Contains(o)) toDestroy.Add(o); }
        internal static void At(double time, Action act) { timers.Add((time, act)); }

        /// <summary>Runs an action on the main thread at the start of the next frame; safe from any thread.</summary>
        public static void Post(Action action) { posted.Enqueue(action); }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { mb = mb, method = method, at = Time.timeAsDouble + time, repeat = repeat });
        }
        internal static void CancelInvokes(MonoBehaviour mb, string method) { invokes.RemoveAll(i => i.mb == (object)mb && (method == null || i.method == method)); }
        internal static bool IsInvoking(MonoBehaviour mb, string method) { return invokes.Any(i => i.mb == (object)mb && (method == null || i.method == method)); }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            double real = clock.Elapsed.TotalSeconds;
            double dt = lastReal < 0 ? 0.02 : (FixedStep ?? Math.Min(real - lastReal, Time.maximumDeltaTime));
            lastReal = real;
            Time.Advance(dt, FixedStep.HasValue ? dt : real - Time.realtimeSinceStartupAsDouble);

            while (posted.TryDequeue(out Action a)) Guard(a);

            foreach (MonoBehaviour mb in Live())
                if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; Messages.Call(mb, "Start"); }

            foreach (var t in timers.Where(t => t.at <= Time.timeAsDouble).ToList()) { timers.Remove(t); Guard(t.act); }
            foreach (InvokeEntry i in invokes.Where(i => i.at <= Time.timeAsDouble).ToList())
            {
                if (i.mb.destroyed) { invokes.Remove(i); continue; }
                if (i.repeat > 0f) i.at += i.repeat; else invokes.Remove(i);
                if (i.mb.isActiveAndEnabled || i.repeat <= 0f) Messages.Call(i.mb, i.method);
            }

            // Unity calls FixedUpdate zero or more times a frame to keep pace with
            // Time.fixedDeltaTime; this calls it exactly once per frame, whatever the frame's
            // length, and fixedDeltaTime plays no part in it.
            foreach (MonoBehaviour mb in Live()) if (mb.started && mb.isActiveAndEnabled) Messages.Call(mb, "FixedUpdate");
            foreach (MonoBehaviour mb in Live()) if (mb.started && mb.isActiveAndEnabled) Messages.Call(mb, "Update");
            ResumeCoroutines(false);
            foreach (MonoBehaviour mb in Live()) if (mb.started && mb.isActiveAndEnabled) Messages.Call(mb, "LateUpdate");
            Renderer.Cull();
            ResumeCoroutines(true);

            foreach (Object o in toDestroy.ToArray()) o.DestroyNow();
            toDestroy.Clear();
            behaviours.RemoveAll(b => b.destroyed);
            if (pendingScene != null) FinishSceneLoad();
        }

        static List<MonoBehaviour> Live() { return behaviours.Where(b => !b.destroyed).ToList(); }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour mb in Live())
                foreach (Coroutine co in mb.coroutines.ToArray())
                    if (!co.done && co.Ready(endOfFrame)) co.Step();
        }

        internal static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        public static void Run(int frames) { for (int i = 0; i < frames && !QuitRequested; i++) Step(); }

        /// <summary>Runs frames for the given real seconds (or, with FixedStep, game seconds).</summary>
        public static void RunFor(double seconds) { RunUntil(() => false, seconds); }

        /// <summary>Runs frames until the condition holds or the seconds pass; tells whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, double seconds)
        {
            double end = FixedStep.HasValue ? Time.timeAsDouble + seconds : clock.Elapsed.TotalSeconds + seconds;
            while (!condition())
            {
                if (QuitRequested) return false;
                if ((FixedStep.HasValue ? Time.timeAsDouble : clock.Elapsed.TotalSeconds) >= end) return condition();
                Step();
                if (!FixedStep.HasValue) Thread.Sleep(TimeSpan.FromSeconds(FrameInterval));
            }
            return true;
        }

        /// <summary>Sends a message by name to every live behaviour (e.g. OnApplicationPause).</summary>
        public static void SendToAll(string message, object arg = null)
        {
            foreach (MonoBehaviour mb in Live()) if (mb.isActiveAndEnabled || message == "OnApplicationQuit") Messages.Call(mb, message, arg, arg != null);
        }

        /// <summary>Application.Quit: tells every behaviour, then the frames stop.</summary>
        public static void RequestQuit()
        {
            if (QuitRequested) return;
            SendToAll("OnApplicationQuit");
            QuitRequested = true;
            Quitting?.Invoke();
        }

        /// <summary>Loading a scene: at the end of the frame every object not kept by DontDestroyOnLoad is destroyed.
        /// No scene files exist here: the host builds the scene's objects itself when told by SceneLoaded.</summary>
        public static void LoadScene(string name) { pendingScene = name ?? ""; }
        public static string LoadedScene { get; private set; } = "";
        public static event Action<string> SceneLoaded;

        static void FinishSceneLoad()
        {
            LoadedScene = pendingScene;
            pendingScene = null;
            foreach (GameObject go in GameObject.all.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad && !go.isAsset) go.DestroyNow();
            behaviours.RemoveAll(b => b.destroyed);
            Time.LevelLoaded();
            // Every load passes 0 here, where Unity passes the loaded level's build index.
            SendToAll("OnLevelWasLoaded", 0);
            SceneLoaded?.Invoke(LoadedScene);
        }

        /// <summary>Destroys every object and clears the loop's queues (tests start from an empty world).</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.all.ToArray()) if (go.transform.parent == null) go.DestroyNow();
            GameObject.all.Clear();
            behaviours.Clear(); timers.Clear(); invokes.Clear(); toDestroy.Clear();
            while (posted.TryDequeue(out _)) { }
            pendingScene = null;
            QuitRequested = false;
        }
    }

    public static class Time
    {
        static double t, unscaledT, real, levelStart;
        public static float timeScale = 1f;
        public static float maximumDeltaTime = 0.33333334f;
        public static float fixedDeltaTime = 0.02f;
        public static float time { get { return (float)t; } }
        public static double timeAsDouble { get { return t; } }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Returns the last deltaTime unsmoothed, where Unity averages it over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get { return (float)unscaledT; } }
        /// <summary>
        /// Changes only when Step calls Time.Advance, and under Frames.FixedStep by the fixed step,
        /// where Unity's value follows the real clock at each read; WaitForSecondsRealtime inherits
        /// this.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)real; } }
        public static double realtimeSinceStartupAsDouble { get { return real; } }
        public static float timeSinceLevelLoad { get { return (float)(t - levelStart); } }
        /// <summary>
        /// Equals time here, where Unity's fixedTime advances in steps of fixedDeltaTime.
        /// </summary>
        public static float fixedTime { get { return (float)t; } }
        public static int frameCount { get; private set; }
        internal static void Advance(double dt, double realDt)
        {
            unscaledDeltaTime = (float)dt;
            deltaTime = (float)(dt * timeScale);
            t += dt * timeScale;
            unscaledT += dt;
            real += Math.Max(0, realDt);
            frameCount++;
        }
        internal static void LevelLoaded() { levelStart = t; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// isDone and progress have public setters here, so the host finishes an operation by hand;
        /// in Unity they are read-only.
        /// </summary>
        public bool isDone { get; set; }
        public float progress { get; set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartupAsDouble + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartupAsDouble < until; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitOn;
        double resumeAt;
        int yieldedFrame;
        internal bool done;
        internal string methodName;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
        internal bool Runs(IEnumerator routine) { return stack.Contains(routine); }
        internal void Stop() { done = true; owner.coroutines.Remove(this); }

        internal bool Ready(bool endOfFrame)
        {
            if (owner.destroyed || owner.gameObject == null || !owner.gameObject.activeInHierarchy) { Stop(); return false; }
            if (waitOn is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || Time.frameCount <= yieldedFrame) return false;
            switch (waitOn)
            {
                case WaitForSeconds _: return Time.timeAsDouble >= resumeAt;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                // WaitForFixedUpdate falls to this case, so it resumes after Update of the next
                // frame, where Unity resumes it right after FixedUpdate.
                default: return true;
            }
        }

        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested && !(cur is Coroutine)) { stack.Push(nested); continue; }
                waitOn = cur;
                yieldedFrame = Time.frameCount;
                if (cur is WaitForSeconds w) resumeAt = Time.timeAsDouble + w.seconds;
                return;
            }
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here; in Unity it is false in a release player.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static bool developerConsoleVisible { get; set; }
        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type.ToString().ToUpperInvariant() + ": " + text);
            // For an exception the condition is e.ToString(), trace included, and the stackTrace
            // passed is where the log was made, where Unity passes the exception's own trace.
            Application.CallLogCallback(text, type == LogType.Exception || type == LogType.Error ? Environment.StackTrace : "", type);
        }
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception e) { Write(LogType.Exception, e); }
        public static void LogException(Exception e, Object context) { Write(LogType.Exception, e); }
        public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message); }
        public static void DrawLine(Vector3 a, Vector3 b) { }
        public static void DrawLine(Vector3 a, Vector3 b, Color c, float d = 0f) { }
        public static void DrawRay(Vector3 a, Vector3 dir) { }
        public static void DrawRay(Vector3 a, Vector3 dir, Color c, float d = 0f) { }
        public static void Break() { }
    }

    /// <summary>PlayerPrefs kept in a JSON file: $UNITY_PLAYERPREFS, else ~/.config/unity-standin/PlayerPrefs.json.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                return string.IsNullOrEmpty(p) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity-standin", "PlayerPrefs.json") : p;
            }
        }
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    try { if (File.Exists(FilePath)) values = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)); }
                    catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
                }
                return values;
            }
        }
        /// <summary>
        /// Each change writes the whole file at once, where Unity keeps changes in memory until
        /// Save or application quit.
        /// </summary>
        static void Set(string key, string v) { Values[key] = v; Save(); }
        static string Get(string key, char kind) { return Values.TryGetValue(key, out string v) && v.Length > 1 && v[0] == kind ? v.Substring(2) : null; }
        public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s:" + value); }
        public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, 'i'); return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { string v = Get(key, 'f'); return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, System.Text.Json.JsonSerializer.Serialize(Values));
        }
        /// <summary>Forgets what was read so that the next access reads the file again (tests that change the path).</summary>
        public static void Reload() { values = null; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class TooltipAttribute : Attribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    /// <summary>
    /// This and the TextArea, Multiline, AddComponentMenu and ContextMenu attributes below drop
    /// their arguments, where Unity keeps them in public members.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TextAreaAttribute : Attribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class MultilineAttribute : Attribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}

namespace UnityEngine.Serialization
{
    /// <summary>
    /// Drops oldName, which Unity keeps in a public property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
