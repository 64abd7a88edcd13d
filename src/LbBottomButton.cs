/*
 * One leaderboard type tab that lifts and colours itself when selected. SetupButton fills its
 * label and colours from an LbTypeData. ToggleButton raises or lowers the tab and reorders sprite
 * depths so the selected tab draws over its neighbours. A press asks LeaderboardController to open
 * the tab's type.
 */
using UnityEngine;
using Holoville.HOTween;

public class LbBottomButton : MonoBehaviour
{
    public UILabel NameLabel;
    public UISprite Overlay;
    public UISprite Background;
    public UISprite Stripes;
    [HideInInspector]
    public int TypeId;
    
    private string mName;
    private Color mActiveColor = new Color(239f/255f, 137f/255f, 53f/255f, 1);
    private Color mInActiveColor = new Color(0.266f, 0.243f, 0.25f, 1);
    private bool mIsInited = false;
    private bool mToggle = false;
    private Vector3 orgPosition;
    private Vector3 targetPosition;
    private BoxCollider mCollider;

    void Awake()
    {
        mCollider = GetComponent<BoxCollider>();
    }

    void Init()
    {
        // Positions are captured lazily on the first toggle, after the grid has placed the button;
        // the raised spot is 25 units higher, so y 0 becomes 25.
        orgPosition = targetPosition = transform.localPosition;
        targetPosition.y += 25;
        Background.color = mInActiveColor;
        mIsInited = true;
        mToggle = false;
    }

    public void SetupButton(LbTypeData _type, int _width = 260, int _height = 100)
    {
        TypeId = _type.typeId;
        mName = _type.languageTypeKeyName;
        NameLabel.text = Singleton<LocalizationController>.Instance.Localize(NameLabel, mName);
        mActiveColor = _type.color;
        NGUITools.SetActive(Stripes.gameObject, false);
        if (_type.isSpecialEvent)
        {
            Stripes.color = _type.stripeColor;
            NGUITools.SetActive(Stripes.gameObject, true);
        }

        setSize(_width, _height);
    }

    public void ToggleButton(bool _on, bool _instant = false)
    {
        if (!mIsInited)
            Init();

        // Turning off a tab that is already off does nothing, so unselected tabs do not bounce.
        if (!mToggle && !_on)
            return;

        // Reselecting a tab that is already on snaps it in place instead of replaying the lift.
        if (mToggle)
        {
            if (_on)
                _instant = true;
        }

        if (_on)
        {
            NameLabel.depth = 9;
            Overlay.depth = 8;
            Stripes.depth = 7;
            Background.depth = 6;
            Background.color = mActiveColor;
            transform.localPosition = targetPosition;
            // HOTween.From starts at the given position and animates to the one just set, so the
            // tab rises from orgPosition over half a second.
            if(!_instant)
                HOTween.From(transform, .5f, new TweenParms().Prop("localPosition", orgPosition));
        }
        else
        {
            NameLabel.depth = 5;
            Overlay.depth = 4;
            Stripes.depth = 3;
            Background.depth = 2;
            Background.color = mInActiveColor;
            transform.localPosition = orgPosition;
            if (!_instant)
                HOTween.From(transform, .5f, new TweenParms().Prop("localPosition", targetPosition));
        }

        mToggle = _on;
    }

    public void Reset()
    {
        // Forces the next ToggleButton to recapture positions, because a pooled button may sit
        // elsewhere after reuse.
        mIsInited = false;
    }

    void setSize(int _width, int _height)
    {
    }

    public void ButtonPressed()
    {
        Singleton<LeaderboardController>.Instance.OpenType(TypeId);
    }
}
