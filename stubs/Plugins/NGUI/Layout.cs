// Stand-in for NGUI's layout and input components: grids and tables place their children, scroll views and drag objects move their targets, slider/input/text list keep their values.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
    public delegate void OnReposition();
    public OnReposition onReposition;
    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    public int maxPerLine;
    public float cellWidth = 200f, cellHeight = 200f;
    public bool animateSmoothly, hideInactive = true;

    public List<Transform> GetChildList()
    {
        var list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        // Custom sorting keeps hierarchy order and animateSmoothly is ignored, so Place moves
        // children at once; NGUI's grid sorts Custom through a callback and springs children into
        // place when animating.
        if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        return list;
    }
    public bool RemoveChild(Transform t)
    {
        var list = GetChildList();
        if (!list.Remove(t)) return false;
        Place(list);
        return true;
    }
    void Start() { Reposition(); }
    public void Reposition() { Place(GetChildList()); }
    void Place(List<Transform> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            int a = maxPerLine > 0 ? i % maxPerLine : i, b = maxPerLine > 0 ? i / maxPerLine : 0;
            int col = arrangement == Arrangement.Horizontal ? a : b, row = arrangement == Arrangement.Horizontal ? b : a;
            float z = list[i].localPosition.z;
            list[i].localPosition = new Vector3(cellWidth * col, -cellHeight * row, z);
        }
        onReposition?.Invoke();
    }
}

public class UITable : MonoBehaviour
{
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }
    public delegate void OnReposition();
    public OnReposition onReposition;
    public Sorting sorting = Sorting.None;
    public int columns;
    public Vector2 padding;
    public bool hideInactive = true;

    // Lays children out in rows of `columns` (0 = one row), each cell as large as the widget it holds.
    public void Reposition()
    {
        var list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        // Each cell moves x on by its own width, so columns line up only when widths match; NGUI's
        // table sizes each column to its widest cell and each row to its tallest.
        float x = 0f, y = 0f, rowHeight = 0f;
        for (int i = 0; i < list.Count; i++)
        {
            var w = list[i].GetComponent<UIWidget>();
            float cw = (w != null ? w.width : 0) + padding.x * 2f, ch = (w != null ? w.height : 0) + padding.y * 2f;
            list[i].localPosition = new Vector3(x + padding.x, y - padding.y, list[i].localPosition.z);
            x += cw; rowHeight = Mathf.Max(rowHeight, ch);
            if (columns > 0 && (i + 1) % columns == 0) { x = 0f; y -= rowHeight; rowHeight = 0f; }
        }
        onReposition?.Invoke();
    }
}

public class UIProgressBar : MonoBehaviour
{
    public int numberOfSteps;
    float mValue = 1f;
    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
            // The value is only stored; NGUI's bar also redraws its foreground and thumb and runs
            // its onChange callbacks.
            mValue = v;
        }
    }
}

public class UISlider : UIProgressBar { }

public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }
    public Movement movement = Movement.Horizontal;
    public float scrollWheelFactor = 0.25f;
    public UIProgressBar verticalScrollBar;
    public Vector3 currentMomentum;
    Vector3 mStart;
    bool mHasStart;
    public bool shouldMoveHorizontally => movement == Movement.Horizontal || movement == Movement.Unrestricted;
    public bool shouldMoveVertically => movement == Movement.Vertical || movement == Movement.Unrestricted;

    void Remember() { if (!mHasStart) { mStart = transform.localPosition; mHasStart = true; } }
    void Awake() { Remember(); }

    // Moves the content and shifts the panel's clip the other way so the view stays put.
    public void MoveRelative(Vector3 delta)
    {
        Remember();
        // Content moves with no momentum, and nothing holds it inside the panel, unlike NGUI's
        // scroll view, which can restrict it and spring it back.
        transform.localPosition += delta;
        var panel = GetComponent<UIPanel>();
        if (panel != null) panel.clipOffset -= new Vector2(delta.x, delta.y);
        UpdateScrollbars();
    }
    public void Drag(Vector2 delta)
    {
        MoveRelative(new Vector3(shouldMoveHorizontally ? delta.x : 0f, shouldMoveVertically ? delta.y : 0f, 0f));
    }
    public void Scroll(float delta)
    {
        float d = delta * scrollWheelFactor * 100f;
        Drag(shouldMoveHorizontally && !shouldMoveVertically ? new Vector2(d, 0f) : new Vector2(0f, -d));
    }
    public void ResetPosition()
    {
        Remember();
        // Returns to where the transform was when first seen; NGUI instead scrolls to the top-left
        // of the content's bounds.
        MoveRelative(mStart - transform.localPosition);
    }
    public void UpdatePosition() { UpdateScrollbars(); }
    public void UpdateScrollbars() { UpdateScrollbars(false); }
    public void UpdateScrollbars(bool recalculateBounds)
    {
        var panel = GetComponent<UIPanel>();
        if (panel == null) return;
        if (verticalScrollBar != null) verticalScrollBar.value = Mathf.Clamp01(Mathf.Abs(panel.clipOffset.y) / Mathf.Max(1f, panel.GetViewSize().y));
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
    void OnDrag(Vector2 delta)
    {
        if (!enabled) return;
        var sv = scrollView != null ? scrollView : GetComponentInParent<UIScrollView>();
        if (sv != null) sv.Drag(delta);
    }
}

public class UIDragObject : MonoBehaviour
{
    public enum DragEffect { None, Momentum, MomentumAndSpring }
    public Transform target;
    public Vector3 dragMovement = Vector3.one;
    public DragEffect dragEffect = DragEffect.MomentumAndSpring;
    void OnDrag(Vector2 delta)
    {
        if (!enabled || target == null) return;
        // dragEffect is ignored, so the target stops the moment the drag does; NGUI can let it
        // carry on with momentum.
        target.localPosition += Vector3.Scale(new Vector3(delta.x, delta.y, 0f), dragMovement);
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnFinished();
    public OnFinished onFinished;
    public float springStrength = 8f;

    // Moves the parent scroll view so that the child sits at the panel's centre.
    public void CenterOn(Transform target)
    {
        var sv = GetComponentInParent<UIScrollView>();
        if (target != null && sv != null)
        {
            var panel = sv.GetComponent<UIPanel>();
            Vector3 centre = sv.transform.position;
            if (panel != null) centre += new Vector3(panel.baseClipRegion.x + panel.clipOffset.x, panel.baseClipRegion.y + panel.clipOffset.y, 0f);
            Vector3 d = centre - target.position;
            // The move is instant and springStrength is unused; NGUI animates it with a spring and
            // calls onFinished when that settles.
            sv.MoveRelative(new Vector3(sv.shouldMoveHorizontally ? d.x : 0f, sv.shouldMoveVertically ? d.y : 0f, 0f));
        }
        onFinished?.Invoke();
    }
    // Centres the active child nearest to the centre.
    public void Recenter()
    {
        var sv = GetComponentInParent<UIScrollView>();
        Vector3 centre = sv != null ? sv.transform.position : transform.position;
        Transform best = null;
        float bestDist = float.MaxValue;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!t.gameObject.activeInHierarchy) continue;
            float d = (t.position - centre).sqrMagnitude;
            if (d < bestDist) { bestDist = d; best = t; }
        }
        CenterOn(best);
    }
}

public class UIInput : MonoBehaviour
{
    public enum Validation { None, Integer, Float, Alphanumeric, Username, Name, Filename }
    public UILabel label;
    public Validation validation;
    public string defaultText = "";
    public Color activeTextColor = Color.white;
    public bool isSelected;
    string mValue = "";
    public string value
    {
        get { return mValue; }
        set
        {
            mValue = value ?? "";
            UpdateLabel();
        }
    }
    public void UpdateLabel()
    {
        if (label == null) return;
        label.text = string.IsNullOrEmpty(mValue) ? defaultText : mValue;
        if (!string.IsNullOrEmpty(mValue)) label.color = activeTextColor;
    }
}

public class UITextList : MonoBehaviour
{
    public UILabel textLabel;
    public int paragraphHistory = 100;
    public List<string> paragraphs = new List<string>();
    public void Add(string text)
    {
        paragraphs.Add(text);
        if (paragraphs.Count > paragraphHistory) paragraphs.RemoveAt(0);
        Show();
    }
    public void Clear() { paragraphs.Clear(); Show(); }
    void Show() { if (textLabel != null) textLabel.text = string.Join("\n", paragraphs); }
}
