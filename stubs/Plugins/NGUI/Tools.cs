// Stand-in for NGUI's helpers, events and tweens: EventDelegate, NGUITools, NGUIText, RealTime, Localization, UICamera, event triggers, UITweener/TweenAlpha/TweenScale on the engine clock.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();
    Callback mCallback;
    public EventDelegate(Callback call) { mCallback = call; }
    public void Execute() { mCallback?.Invoke(); }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        foreach (var d in list) if (d.mCallback == callback) return d;
        var ed = new EventDelegate(callback);
        list.Add(ed);
        return ed;
    }
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (var d in list.ToArray()) d.Execute();
    }
}

public static class NGUITools
{
    /// <summary>
    /// A plain field that starts at 1 every run; NGUI's soundVolume is a property kept in
    /// PlayerPrefs.
    /// </summary>
    public static float soundVolume = 1f;

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = (GameObject)Object.Instantiate(prefab);
        go.name = prefab.name;
        Attach(parent, go);
        return go;
    }
    static void Attach(GameObject parent, GameObject go)
    {
        if (parent == null) return;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
    }
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        if (obj is GameObject go) go.transform.parent = null;
        Object.Destroy(obj);
    }
    // The first enabled camera whose culling mask holds the layer.
    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (var c in Object.FindObjectsOfType<Camera>())
            if (c.enabled && (c.cullingMask & mask) != 0) return c;
        return null;
    }
    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
    public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
    public static void SetActiveSelf(GameObject go, bool state) { if (go != null && go.activeSelf != state) go.SetActive(state); }
    public static void SetActiveChildren(GameObject go, bool state)
    {
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++) t.GetChild(i).gameObject.SetActive(state);
    }
    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        SetChildLayer(go.transform, layer);
    }
    public static void SetChildLayer(Transform t, int layer)
    {
        for (int i = 0; i < t.childCount; i++) SetLayer(t.GetChild(i).gameObject, layer);
    }
}

public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }
    static readonly Regex Symbols = new Regex(@"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[bius]|/?sub|/?sup|/?c|url=[^\]]*|/url)\]");
    // Removes NGUI's colour and style codes ([ff0000], [-], [b], [url=..] ...) from the text.
    public static string StripSymbols(string text) { return text == null ? null : Symbols.Replace(text, ""); }
}

public static class RealTime
{
    public static float deltaTime => Time.unscaledDeltaTime;
}

// The languages are the columns of the "Localization" text asset (a CSV: KEY, then one column per language) when one is
// shipped, else only the chosen one; no strings ship with the game here, so keys stand for themselves.
public static class Localization
{
    static string mLanguage;
    static string[] Columns => Resources.Load<TextAsset>("Localization")?.text.Split('\n')[0].Trim().Split(',')[1..];
    public static string language
    {
        get { return mLanguage ?? (mLanguage = PlayerPrefs.GetString("Language", Columns?[0] ?? "English")); }
        // Setting it only stores the name; NGUI's setter also loads that language, saves it and
        // tells listeners to relocalize.
        set { mLanguage = value; }
    }
    public static string[] knownLanguages => Columns ?? new[] { language };
    public static string Get(string key) { return key; }
}

public class UICamera : MonoBehaviour
{
    public delegate void BoolDelegate(GameObject go, bool state);
    public static BoolDelegate onPress;
    public static GameObject selectedObject, hoveredObject;
    public static Vector3 lastWorldPosition;
    public static RaycastHit lastHit;
    /// <summary>NGUI numbers mouse buttons -1, -2, -3 and touches from 0. The Player stands for the game's touch screen, one
    /// touch at a time (GameRunner turns multi-touch off), so each of its typed clicks is touch 0.</summary>
    public static int currentTouchID = 0;
    public static bool IsHighlighted(GameObject go) { return go != null && hoveredObject == go; }
}

public class UIEventTrigger : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    void OnClick() { if (enabled) EventDelegate.Execute(onClick); }
}

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;
    void OnClick()
    {
        if (!enabled || string.IsNullOrEmpty(functionName)) return;
        (target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    /// <summary>
    /// Copies the world position straight across; NGUI's UIFollowTarget projects a 3D target
    /// through the game camera into the UI camera's space.
    /// </summary>
    void Update() { if (target != null) transform.position = target.position; }
}

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public Method method = Method.Linear;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float mFactor;

    public void AddOnFinished(EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }

    // Plays once from the start each time it is enabled; at the end it stops and fires onFinished.
    protected virtual void OnEnable() { if (mFactor >= 1f) mFactor = 0f; }
    void Update()
    {
        // Runs on scaled Time.deltaTime and always plays once; NGUI tweens ignore time scale by
        // default and also offer looping, ping-pong and a start delay.
        mFactor = duration > 0f ? Mathf.Min(1f, mFactor + Time.deltaTime / duration) : 1f;
        Sample(mFactor);
        if (mFactor < 1f) return;
        enabled = false;
        EventDelegate.Execute(onFinished);
    }
    public void Sample(float factor)
    {
        float f = Mathf.Clamp01(factor);
        if (method == Method.EaseIn) f = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - f));
        else if (method == Method.EaseOut) f = Mathf.Sin(0.5f * Mathf.PI * f);
        else if (method == Method.EaseInOut) f = f - Mathf.Sin(f * 2f * Mathf.PI) / (2f * Mathf.PI);
        OnUpdate(f);
    }
    protected abstract void OnUpdate(float factor);

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T tw = go.GetComponent<T>();
        if (tw == null) tw = go.AddComponent<T>();
        tw.duration = duration;
        tw.mFactor = 0f;
        tw.enabled = true;
        return tw;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;
    protected override void OnUpdate(float factor)
    {
        var rect = GetComponent<UIRect>();
        if (rect != null) rect.alpha = Mathf.Lerp(from, to, factor);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void OnUpdate(float factor) { transform.localScale = Vector3.Lerp(from, to, factor); }
    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale ts = Begin<TweenScale>(go, duration);
        ts.from = go.transform.localScale;
        ts.to = scale;
        if (duration <= 0f) { ts.Sample(1f); ts.enabled = false; }
        return ts;
    }
}
