// Stand-in for iTween: each tween is an iTween component on the moved GameObject that moves its position,
// scale (to, from, punch) or a plain float over time on the engine clock, and sends "onupdate" and
// "oncomplete" (with "oncompleteparams") by name via SendMessage. Argument keys are case-insensitive.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only these seven ease names exist here. An easetype naming any other iTween curve, such as
    /// spring, fails Enum.TryParse in Launch and falls back to easeOutExpo.
    /// </summary>
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInSine, easeOutExpo, easeInBack, easeOutBack }

    Hashtable args;
    string type, loopType;
    Vector3 from, to;
    float time, delay, elapsed;
    EaseType ease;
    bool islocal, started, stopped;

    /// <summary>
    /// With an odd number of arguments, the last one is dropped silently here; iTween's Hash logs
    /// an error and returns null instead.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value"); }
    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, "punch"); }
    public static void ScaleFrom(GameObject target, Vector3 scale, float time) { ScaleFrom(target, Hash("scale", scale, "time", time)); }
    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        var t = Launch(target, args, "scale");
        Vector3 end = target.transform.localScale;
        target.transform.localScale = t.Target(end);
        t.args["scale"] = end;
    }

    public static void Stop(GameObject target)
    {
        foreach (var t in target.GetComponents<iTween>()) t.Dispose();
    }

    public static void StopByName(GameObject target, string name)
    {
        foreach (var t in target.GetComponents<iTween>())
            if (t.args["name"] as string == name) t.Dispose();
    }

    static iTween Launch(GameObject target, Hashtable raw, string type)
    {
        if (type != "value")
            foreach (var old in target.GetComponents<iTween>())
                if (old.type == type) old.Dispose();
        var t = target.AddComponent<iTween>();
        t.type = type;
        t.args = new Hashtable();
        foreach (DictionaryEntry e in raw) t.args[e.Key.ToString().ToLowerInvariant()] = e.Value;
        t.time = t.args.Contains("time") ? Convert.ToSingle(t.args["time"]) : 1f;
        t.delay = t.args.Contains("delay") ? Convert.ToSingle(t.args["delay"]) : 0f;
        t.islocal = t.args["islocal"] is bool b && b;
        t.loopType = t.args["looptype"]?.ToString().ToLowerInvariant() ?? "none";
        object ez = t.args["easetype"];
        t.ease = ez is EaseType et ? et : ez != null && Enum.TryParse(ez.ToString(), true, out EaseType ep) ? ep : EaseType.easeOutExpo;
        if (type == "punch") t.ease = EaseType.linear;
        return t;
    }

    void Dispose() { stopped = true; Destroy(this); }

    Vector3 Current
    {
        get => type == "move" ? (islocal ? transform.localPosition : transform.position) : transform.localScale;
        set { if (type != "move") transform.localScale = value; else if (islocal) transform.localPosition = value; else transform.position = value; }
    }

    // The end value for a start value: a whole vector ("position"/"scale") or single axes "x", "y", "z".
    Vector3 Target(Vector3 start)
    {
        object whole = args[type == "move" ? "position" : "scale"];
        if (whole is Vector3 v) return v;
        if (args.Contains("x")) start.x = Convert.ToSingle(args["x"]);
        if (args.Contains("y")) start.y = Convert.ToSingle(args["y"]);
        if (args.Contains("z")) start.z = Convert.ToSingle(args["z"]);
        return start;
    }

    void Begin()
    {
        // Value tweens take only numbers here, since from and to go through Convert.ToSingle. The
        // Vector3, Color or Rect that iTween's ValueTo accepts throws InvalidCastException
        // instead.
        if (type == "value") { from = new Vector3(Convert.ToSingle(args["from"]), 0, 0); to = new Vector3(Convert.ToSingle(args["to"]), 0, 0); }
        else if (type == "punch") { from = Current; to = args["amount"] is Vector3 a ? a : Vector3.zero; }
        else { from = Current; to = Target(from); }
        if (args.Contains("speed") && type != "punch") time = Vector3.Distance(from, to) / Convert.ToSingle(args["speed"]);
    }

    void Update()
    {
        if (stopped) return;
        if (delay > 0) { delay -= Time.deltaTime; if (delay > 0) return; }
        if (!started) { started = true; Begin(); }
        elapsed += Time.deltaTime;
        float p = time <= 0 ? 1 : Mathf.Clamp01(elapsed / time), k = Ease(p);
        // Here onupdate reaches its receiver only for value tweens, and onstart is never sent;
        // iTween sends onstart and onupdate for every tween type.
        if (type == "punch")
            Current = from + to * (p >= 1 ? 0 : Mathf.Pow(2, -10 * p) * Mathf.Sin(p * 2 * Mathf.PI / 0.3f));
        else if (type == "value")
            Send("onupdate", from.x + (to.x - from.x) * k, true);
        else
            Current = from + (to - from) * k;
        if (p < 1) return;
        Send("oncomplete", args["oncompleteparams"], args.Contains("oncompleteparams"));
        if (stopped) return;
        if (loopType == "none") { Dispose(); return; }
        elapsed = 0;
        if (loopType == "pingpong" && type != "punch") { var f = from; from = to; to = f; }
    }

    void Send(string key, object value, bool withValue)
    {
        if (!(args[key] is string method)) return;
        var target = args[key + "target"] as GameObject ?? gameObject;
        if (withValue) target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
        else target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
    }

    float Ease(float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return -t * (t - 2);
            case EaseType.easeInSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
            case EaseType.easeOutExpo: return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
            case EaseType.easeInBack: return t * t * ((s + 1) * t - s);
            case EaseType.easeOutBack: { float u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
            default: return t;
        }
    }
}
