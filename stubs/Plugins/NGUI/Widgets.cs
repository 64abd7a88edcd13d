// Stand-in for NGUI's widgets (UIRect, UIWidget, UILabel, UISprite, UITexture, UI2DSprite, UIPanel): they keep the values set on them and build a plain quad.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Widgets keep what is set on them and mark themselves changed. Each Update first runs
/// UpdateAnchors, which puts an anchored rect's edges at the given fraction of the target's world
/// box plus a pixel offset and then resizes the widget or sets the panel's clip rectangle. OnUpdate
/// then rebuilds the four-vertex quad only while the changed flag is set. A widget is visible when
/// it is enabled, active, nearly opaque and inside any clipping panel above it. MakePixelPerfect
/// rounds the local position, then sizes labels to their text, sprites to their atlas entry and
/// textures to their texture.
/// </summary>
public class BetterList<T>
{
    public T[] buffer = new T[8];
    public int size;
    public T this[int i] => buffer[i];
    public void Add(T item)
    {
        if (size == buffer.Length) System.Array.Resize(ref buffer, size * 2);
        buffer[size++] = item;
    }
    public void Clear() { size = 0; }
}

public abstract class UIRect : MonoBehaviour
{
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;
    }
    public AnchorPoint leftAnchor = new AnchorPoint(), rightAnchor = new AnchorPoint(), bottomAnchor = new AnchorPoint(), topAnchor = new AnchorPoint();
    public abstract float alpha { get; set; }
    // Instantiate copies fields as they are; give a copy its own anchors, as Unity's serializer would.
    protected virtual void Awake()
    {
        leftAnchor = Copy(leftAnchor); rightAnchor = Copy(rightAnchor); bottomAnchor = Copy(bottomAnchor); topAnchor = Copy(topAnchor);
    }
    static AnchorPoint Copy(AnchorPoint a) => new AnchorPoint { target = a.target, relative = a.relative, absolute = a.absolute };
    bool Anchored => leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null;

    // The target's rectangle in world space: its widget's box, else the screen's size around it.
    static Vector4 TargetRect(Transform t)
    {
        var w = t.GetComponent<UIWidget>();
        float width = w != null ? w.width : Screen.width, height = w != null ? w.height : Screen.height;
        Vector3 p = t.position;
        return new Vector4(p.x - width / 2f, p.y - height / 2f, p.x + width / 2f, p.y + height / 2f);
    }
    static float Edge(AnchorPoint a, bool horizontal, float fallback)
    {
        if (a.target == null) return fallback;
        var r = TargetRect(a.target);
        float lo = horizontal ? r.x : r.y, hi = horizontal ? r.z : r.w;
        return Mathf.Lerp(lo, hi, a.relative) + a.absolute;
    }
    public void UpdateAnchors()
    {
        if (!Anchored) return;
        var w = this as UIWidget;
        Vector3 p = transform.position;
        float hw = w != null ? w.width / 2f : 0f, hh = w != null ? w.height / 2f : 0f;
        float l = Edge(leftAnchor, true, p.x - hw), r = Edge(rightAnchor, true, p.x + hw);
        float b = Edge(bottomAnchor, false, p.y - hh), t = Edge(topAnchor, false, p.y + hh);
        transform.position = new Vector3((l + r) / 2f, (b + t) / 2f, p.z);
        if (w != null) w.SetDimensions(Mathf.RoundToInt(r - l), Mathf.RoundToInt(t - b));
        else if (this is UIPanel pn) pn.SetRect(0f, 0f, r - l, t - b);
    }
    public void ResetAndUpdateAnchors() { UpdateAnchors(); }
    public void Update()
    {
        UpdateAnchors();
        OnUpdate();
    }
    protected virtual void OnUpdate() { }
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int depth;
    protected int mWidth = 100, mHeight = 100;
    protected bool mChanged = true;
    public BetterList<Vector3> verts = new BetterList<Vector3>();
    public BetterList<Vector2> uvs = new BetterList<Vector2>();
    public BetterList<Color32> cols = new BetterList<Color32>();
    protected override void Awake()
    {
        base.Awake();
        verts = new BetterList<Vector3>(); uvs = new BetterList<Vector2>(); cols = new BetterList<Color32>(); mChanged = true;
    }

    public override float alpha { get { return color.a; } set { if (color.a != value) { color.a = value; mChanged = true; } } }
    public virtual int width { get { return mWidth; } set { SetDimensions(value, mHeight); } }
    public virtual int height { get { return mHeight; } set { SetDimensions(mWidth, value); } }
    public Vector2 localSize => new Vector2(mWidth, mHeight);
    public void SetDimensions(int w, int h)
    {
        if (w == mWidth && h == mHeight) return;
        mWidth = w; mHeight = h; mChanged = true;
    }
    public bool isVisible
    {
        get
        {
            if (!enabled || !gameObject.activeInHierarchy || alpha < 0.001f) return false;
            var panel = GetComponentInParent<UIPanel>();
            return panel == null || panel.IsVisible(this);
        }
    }
    public virtual void MakePixelPerfect()
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
    }
    public virtual void MarkAsChanged() { mChanged = true; }

    // Rebuilds the quad when something changed, as NGUI does before drawing.
    protected override void OnUpdate()
    {
        if (!mChanged) return;
        mChanged = false;
        verts.Clear(); uvs.Clear(); cols.Clear();
        OnFill(verts, uvs, cols);
    }
    public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {
        float x = mWidth / 2f, y = mHeight / 2f;
        verts.Add(new Vector3(-x, -y)); verts.Add(new Vector3(-x, y)); verts.Add(new Vector3(x, y)); verts.Add(new Vector3(x, -y));
        uvs.Add(new Vector2(0, 0)); uvs.Add(new Vector2(0, 1)); uvs.Add(new Vector2(1, 1)); uvs.Add(new Vector2(1, 0));
        Color32 c = color;
        for (int i = 0; i < 4; i++) cols.Add(c);
    }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }
    public delegate void OnChangeCallback();
    public OnChangeCallback onChange;
    public int fontSize = 16;
    public NGUIText.Alignment alignment;
    public Effect effectStyle;
    public Color effectColor = Color.black;
    public Overflow overflowMethod;
    string mText = "";
    public string text
    {
        get { return mText; }
        set
        {
            value = value ?? "";
            if (mText == value) return;
            mText = value;
            mChanged = true;
            if (overflowMethod == Overflow.ResizeFreely || overflowMethod == Overflow.ResizeHeight) AssumeNaturalSize();
            onChange?.Invoke();
        }
    }
    // Sizes the label to its text, measured at half the font size per character and one font size per line.
    public void AssumeNaturalSize()
    {
        string[] lines = NGUIText.StripSymbols(mText).Split('\n');
        int longest = 0;
        foreach (var l in lines) longest = Mathf.Max(longest, l.Length);
        int w = overflowMethod == Overflow.ResizeHeight ? mWidth : Mathf.Max(2, Mathf.CeilToInt(longest * fontSize * 0.5f));
        SetDimensions(w, Mathf.Max(2, lines.Length * fontSize));
    }
    public override void MakePixelPerfect() { base.MakePixelPerfect(); AssumeNaturalSize(); }
}

public class UISpriteData
{
    public string name = "Sprite";
    public int x, y, width, height;
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    public UISpriteData GetSprite(string name) => spriteList.Find(s => s.name == name);
}

public class UIBasicSprite : UIWidget
{
    float mFill = 1f;
    public float fillAmount { get { return mFill; } set { float f = Mathf.Clamp01(value); if (f != mFill) { mFill = f; mChanged = true; } } }
}

public class UISprite : UIBasicSprite
{
    public UIAtlas atlas;
    string mSprite;
    public string spriteName { get { return mSprite; } set { if (mSprite != value) { mSprite = value; mChanged = true; } } }
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        var data = atlas != null ? atlas.GetSprite(mSprite) : null;
        if (data != null && data.width > 0 && data.height > 0) SetDimensions(data.width, data.height);
    }
}

public class UITexture : UIBasicSprite
{
    Texture mTex;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    public Texture mainTexture { get { return mTex; } set { if (mTex != value) { mTex = value; mChanged = true; } } }
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        if (mTex != null && mTex.width > 0 && mTex.height > 0) SetDimensions(mTex.width, mTex.height);
    }
}

public class UI2DSprite : UIBasicSprite
{
    Sprite mSprite;
    public Sprite sprite2D { get { return mSprite; } set { if (mSprite != value) { mSprite = value; mChanged = true; } } }
}

public class UIPanel : UIRect
{
    float mAlpha = 1f;
    public int depth;
    public Vector4 baseClipRegion;
    public Vector2 clipOffset;
    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    /// <summary>
    /// This stub clips whenever both clip sizes are positive, while NGUI clips only when the
    /// panel's clipping mode is not None.
    /// </summary>
    bool Clipped => baseClipRegion.z > 0f && baseClipRegion.w > 0f;
    public void SetRect(float x, float y, float width, float height) { baseClipRegion = new Vector4(x, y, width, height); }
    public Vector2 GetViewSize() => Clipped ? new Vector2(baseClipRegion.z, baseClipRegion.w) : new Vector2(Screen.width, Screen.height);
    // A widget is visible when its box overlaps the clip region (always, when the panel does not clip).
    public bool IsVisible(UIWidget w)
    {
        if (w == null) return false;
        if (!Clipped) return true;
        Vector3 d = w.transform.position - transform.position;
        float cx = baseClipRegion.x + clipOffset.x, cy = baseClipRegion.y + clipOffset.y;
        return Mathf.Abs(d.x - cx) <= (baseClipRegion.z + w.width) / 2f && Mathf.Abs(d.y - cy) <= (baseClipRegion.w + w.height) / 2f;
    }
}
