// Stand-in for HOTween: tweens named public fields/properties of any object (float, int, Vector2/3, Color,
// Quaternion given as Quaternion or euler Vector3) on the engine clock with eases, delays, loops, sequences
// and callbacks. A hidden component on a DontDestroyOnLoad object steps the tweens every frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween.Core
{
    /// <summary>
    /// HOTween.To and From wrap a target and TweenParms in a Tweener and add it to a static list,
    /// creating the runner object on first use; each frame Update steps every entry and drops those
    /// that report done. Step uses up the delay, runs Startup and onStart on the first active
    /// frame, then splits elapsed time into a loop index and in-loop time, mirrored on odd Yoyo
    /// loops, for Apply. Startup resolves members by reflection and fixes from and to values, which
    /// a From tween does at construction. A Sequence waits for Play and steps members from their
    /// start offsets.
    /// </summary>
    public class TweenDelegate
    {
        public delegate void TweenCallback();
        public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
    }
}

namespace Holoville.HOTween
{
    public enum EaseType { Linear, EaseOutSine, EaseInQuad, EaseOutQuad, EaseInOutQuad, EaseInCubic, EaseOutCubic, EaseInQuint, EaseInCirc, EaseOutCirc, EaseOutElastic, EaseInOutElastic, EaseOutBack, EaseOutBounce }
    public enum LoopType { Restart, Yoyo }

    public class TweenEvent
    {
        public ABSTweenComponent tween;
        public object[] parms;
        public TweenEvent(ABSTweenComponent tween, object[] parms) { this.tween = tween; this.parms = parms; }
    }

    /// <summary>
    /// This class carries no settings and Sequence ignores it, whereas HOTween's SequenceParms sets
    /// loops, ids and callbacks for the sequence.
    /// </summary>
    public class SequenceParms { }

    public class TweenParms
    {
        internal readonly List<Tweener.Prop> props = new List<Tweener.Prop>();
        internal EaseType ease = EaseType.EaseOutQuad;
        internal float overshoot = 1.70158f, delay;
        internal int loops = 1, intId = -1;
        internal string id = "";
        internal LoopType loopType = LoopType.Restart;
        internal Action<ABSTweenComponent> onStart, onUpdate, onComplete;

        public TweenParms Prop(string p_propName, object p_endVal) { return Prop(p_propName, p_endVal, false); }
        public TweenParms Prop(string p_propName, object p_endVal, bool p_isRelative) { props.Add(new Tweener.Prop { name = p_propName, value = p_endVal, relative = p_isRelative }); return this; }
        public TweenParms Ease(EaseType p_easeType) { ease = p_easeType; return this; }
        public TweenParms Ease(EaseType p_easeType, float p_overshootOrAmplitude) { ease = p_easeType; overshoot = p_overshootOrAmplitude; return this; }
        public TweenParms Delay(float p_delay) { delay = p_delay; return this; }
        public TweenParms Loops(int p_loops, LoopType p_loopType) { loops = p_loops; loopType = p_loopType; return this; }
        public TweenParms IntId(int p_intId) { intId = p_intId; return this; }
        public TweenParms Id(string p_id) { id = p_id; return this; }
        public TweenParms OnStart(TweenDelegate.TweenCallback f) { onStart = t => f(); return this; }
        public TweenParms OnStart(TweenDelegate.TweenCallbackWParms f, params object[] p) { onStart = t => f(new TweenEvent(t, p)); return this; }
        public TweenParms OnUpdate(TweenDelegate.TweenCallback f) { onUpdate = t => f(); return this; }
        public TweenParms OnUpdate(TweenDelegate.TweenCallbackWParms f, params object[] p) { onUpdate = t => f(new TweenEvent(t, p)); return this; }
        public TweenParms OnComplete(TweenDelegate.TweenCallback f) { onComplete = t => f(); return this; }
        public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms f, params object[] p) { onComplete = t => f(new TweenEvent(t, p)); return this; }
    }

    // Common timing of tweeners and sequences: delay, loops, play state and callbacks.
    public abstract class ABSTweenComponent
    {
        public int intId = -1;
        public string id = "";
        internal float delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool paused, started, killed;
        internal Action<ABSTweenComponent> onStart, onUpdate, onComplete;

        internal abstract float Duration { get; }
        internal virtual float FullDuration => loops < 0 ? float.PositiveInfinity : delay + Duration * loops;
        internal virtual void Startup() { }
        internal abstract void Apply(float time, float dt);
        internal virtual bool Targets(object target) => false;

        public void Kill() { killed = true; }

        // Advances by dt seconds; true once finished (or killed).
        internal bool Step(float dt)
        {
            if (killed) return true;
            if (paused) return false;
            if (delay > 0) { delay -= dt; if (delay > 0) return false; dt = -delay; delay = 0; }
            if (!started) { started = true; Startup(); onStart?.Invoke(this); }
            if (killed) return true;
            elapsed += dt;
            float d = Duration;
            bool end = loops >= 0 && elapsed >= d * loops;
            int loop; float t;
            if (end || d <= 0) { loop = Math.Max(loops - 1, 0); t = d; end = true; }
            else { loop = (int)(elapsed / d); t = elapsed - loop * d; }
            Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? d - t : t, dt);
            onUpdate?.Invoke(this);
            if (end) onComplete?.Invoke(this);
            return end || killed;
        }
    }

    public class Tweener : ABSTweenComponent
    {
        internal class Prop { public string name; public object value; public bool relative; public PropertyInfo pi; public FieldInfo fi; public Type type; public object from, to; }

        internal readonly object target;
        readonly float duration, overshoot;
        readonly EaseType ease;
        readonly List<Prop> props;
        readonly bool isFrom;
        bool ready;

        internal Tweener(object target, float duration, TweenParms p, bool isFrom)
        {
            this.target = target; this.duration = duration; this.isFrom = isFrom;
            props = p.props; ease = p.ease; overshoot = p.overshoot; delay = p.delay; loops = p.loops; loopType = p.loopType;
            intId = p.intId; id = p.id; onStart = p.onStart; onUpdate = p.onUpdate; onComplete = p.onComplete;
            if (isFrom) { Startup(); Apply(0, 0); }
        }

        internal override float Duration => duration;
        internal override bool Targets(object t) => ReferenceEquals(target, t);

        internal override void Startup()
        {
            if (ready) return;
            ready = true;
            foreach (var p in props)
            {
                Type tt = target.GetType();
                p.pi = tt.GetProperty(p.name, BindingFlags.Public | BindingFlags.Instance);
                if (p.pi == null) p.fi = tt.GetField(p.name, BindingFlags.Public | BindingFlags.Instance);
                if (p.pi == null && p.fi == null) { Debug.LogWarning("HOTween : the property " + p.name + " doesn't exist on " + tt.Name); continue; }
                p.type = p.pi != null ? p.pi.PropertyType : p.fi.FieldType;
                object cur = PlugValues.ToTween(p.pi != null ? p.pi.GetValue(target) : p.fi.GetValue(target), p.type);
                object val = PlugValues.ToTween(p.value, p.type);
                if (p.relative) val = PlugValues.Add(cur, val);
                else if (p.type == typeof(Quaternion)) val = PlugValues.ShortestEuler((Vector3)cur, (Vector3)val);
                p.from = isFrom ? val : cur;
                p.to = isFrom ? cur : val;
            }
        }

        internal override void Apply(float time, float dt)
        {
            if (target is UnityEngine.Object uo && uo == null) { killed = true; return; }
            float k = Eases.Get(ease, duration <= 0 ? 1 : time / duration, overshoot);
            foreach (var p in props)
            {
                if (p.type == null) continue;
                object v = PlugValues.FromTween(PlugValues.Lerp(p.from, p.to, k), p.type);
                if (p.pi != null) p.pi.SetValue(target, v); else p.fi.SetValue(target, v);
            }
        }
    }

    public class Sequence : ABSTweenComponent
    {
        class Entry { public float start; public ABSTweenComponent tween; public Action<ABSTweenComponent> call; public bool done; }
        readonly List<Entry> entries = new List<Entry>();
        float duration;

        public Sequence() : this(null) { }
        public Sequence(SequenceParms p_parms) { paused = true; }

        internal override float Duration => duration;
        internal override bool Targets(object t) => entries.Exists(e => e.tween != null && !e.done && e.tween.Targets(t));
        internal bool HasIntId(int i) => entries.Exists(e => e.tween != null && !e.done && e.tween.intId == i);

        public float Append(ABSTweenComponent p_twMember)
        {
            HOTween.Remove(p_twMember);
            entries.Add(new Entry { start = duration, tween = p_twMember });
            return duration += p_twMember.FullDuration;
        }
        public float AppendInterval(float p_duration) { return duration += p_duration; }
        public float AppendCallback(TweenDelegate.TweenCallback f) { entries.Add(new Entry { start = duration, call = t => f() }); return duration; }
        public float AppendCallback(TweenDelegate.TweenCallbackWParms f, params object[] p) { entries.Add(new Entry { start = duration, call = t => f(new TweenEvent(t, p)) }); return duration; }

        public void Play() { paused = false; HOTween.Add(this); }

        // Runs, in order, every member whose start time has been reached, each by its own share of the frame.
        internal override void Apply(float time, float dt)
        {
            float prev = elapsed - dt, extra = elapsed >= duration ? 1f : 0f; // at the end, members finish despite rounding
            foreach (var e in entries)
            {
                if (e.done || e.start > elapsed) continue;
                if (e.tween != null) e.done = e.tween.Step(elapsed - Math.Max(e.start, prev) + extra);
                else { e.done = true; e.call(this); }
            }
        }
    }

    public static class HOTween
    {
        static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();
        static HoloVille.HOTweenRunner runner;

        internal static void Add(ABSTweenComponent t)
        {
            if (runner == null)
            {
                var go = new GameObject("HOTween");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<HoloVille.HOTweenRunner>();
            }
            if (!tweens.Contains(t)) tweens.Add(t);
        }
        internal static void Remove(ABSTweenComponent t) { tweens.Remove(t); }

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
                if (t.Step(dt)) tweens.Remove(t);
        }

        static Tweener Start(Tweener t) { Add(t); return t; }
        public static Tweener To(object p_target, float p_duration, TweenParms p_parms) { return Start(new Tweener(p_target, p_duration, p_parms, false)); }
        public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal) { return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal)); }
        public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal, bool p_isRelative, EaseType p_easeType, float p_delay = 0)
        { return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal, p_isRelative).Ease(p_easeType).Delay(p_delay)); }
        public static Tweener From(object p_target, float p_duration, TweenParms p_parms) { return Start(new Tweener(p_target, p_duration, p_parms, true)); }
        public static Tweener From(object p_target, float p_duration, string p_propName, object p_fromVal) { return From(p_target, p_duration, new TweenParms().Prop(p_propName, p_fromVal)); }
        public static Tweener From(object p_target, float p_duration, string p_propName, object p_fromVal, bool p_isRelative, EaseType p_easeType, float p_delay = 0)
        { return From(p_target, p_duration, new TweenParms().Prop(p_propName, p_fromVal, p_isRelative).Ease(p_easeType).Delay(p_delay)); }

        static int Kill(Predicate<ABSTweenComponent> match)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (match(t)) { t.Kill(); tweens.Remove(t); n++; }
            return n;
        }
        public static int Kill(object p_target) { return Kill(t => t.Targets(p_target)); }
        public static int Kill(int p_intId) { return Kill(t => t.intId == p_intId || (t is Sequence s && s.HasIntId(p_intId))); }

        public static bool IsTweening(object p_target) { return tweens.Exists(t => !t.killed && !t.paused && t.Targets(p_target)); }
    }
}

namespace Holoville.HOTween.Core
{
    // Penner ease equations: time fraction 0..1 to progress (may overshoot for back/elastic).
    internal static class Eases
    {
        internal static float Get(EaseType e, float t, float s)
        {
            const float PI = (float)Math.PI;
            switch (e)
            {
                case EaseType.EaseOutSine: return (float)Math.Sin(t * PI / 2);
                case EaseType.EaseInQuad: return t * t;
                case EaseType.EaseOutQuad: return -t * (t - 2);
                case EaseType.EaseInOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
                case EaseType.EaseInCubic: return t * t * t;
                case EaseType.EaseOutCubic: { float u = t - 1; return u * u * u + 1; }
                case EaseType.EaseInQuint: return t * t * t * t * t;
                case EaseType.EaseInCirc: return 1 - (float)Math.Sqrt(Math.Max(0, 1 - t * t));
                case EaseType.EaseOutCirc: { float u = t - 1; return (float)Math.Sqrt(Math.Max(0, 1 - u * u)); }
                case EaseType.EaseOutBack: { float u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
                // Both elastic cases ignore s and use a fixed period, whereas HOTween passes the
                // amplitude given to Ease(type, value) to its elastic eases.
                case EaseType.EaseOutElastic: return t <= 0 || t >= 1 ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t - 0.075) * 2 * Math.PI / 0.3) + 1);
                case EaseType.EaseInOutElastic:
                    if (t <= 0 || t >= 1) return t;
                    double v = 2 * t - 1, p = 0.45, sh = p / 4;
                    return v < 0 ? (float)(-0.5 * Math.Pow(2, 10 * v) * Math.Sin((v - sh) * 2 * Math.PI / p))
                                 : (float)(Math.Pow(2, -10 * v) * Math.Sin((v - sh) * 2 * Math.PI / p) * 0.5 + 1);
                case EaseType.EaseOutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return t;
            }
        }
    }
}

namespace Holoville.HOTween.Plugins
{
    // Mixes tweened values by type. Quaternions are tweened as euler angles (Vector3).
    internal static class PlugValues
    {
        internal static object ToTween(object v, Type t)
        {
            if (t == typeof(float)) return Convert.ToSingle(v);
            if (t == typeof(int)) return Convert.ToInt32(v);
            if (t == typeof(Quaternion)) return v is Quaternion q ? q.eulerAngles : v;
            return v;
        }
        internal static object FromTween(object v, Type t) => t == typeof(Quaternion) ? Quaternion.Euler((Vector3)v) : v;

        internal static Vector3 ShortestEuler(Vector3 a, Vector3 b) =>
            a + new Vector3(Mathf.DeltaAngle(a.x, b.x), Mathf.DeltaAngle(a.y, b.y), Mathf.DeltaAngle(a.z, b.z));

        internal static object Add(object a, object b)
        {
            switch (a)
            {
                case float f: return f + (float)b;
                case int i: return i + (int)b;
                case Vector3 v: return v + (Vector3)b;
                case Vector2 v: return v + (Vector2)b;
                case Color c: return c + (Color)b;
                default: return b;
            }
        }

        internal static object Lerp(object a, object b, float k)
        {
            switch (a)
            {
                case float f: return f + ((float)b - f) * k;
                case int i: return (int)Math.Round(i + ((int)b - i) * (double)k);
                case Vector3 v: return v + ((Vector3)b - v) * k;
                case Vector2 v: return v + ((Vector2)b - v) * k;
                case Color c: return c + ((Color)b - c) * k;
                default: return k < 1 ? a : b;
            }
        }
    }
}

namespace HoloVille
{
    // Steps every HOTween tween once a frame with the scaled frame time.
    internal class HOTweenRunner : MonoBehaviour
    {
        void Update() { Holoville.HOTween.HOTween.Update(Time.deltaTime); }
    }
}
