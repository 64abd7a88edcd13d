using UnityEngine;

/// <summary>
/// TimerComponent is used to create a timer that will callback when completed.
/// Countdown in Seconds.
/// Also includes a visual interpretation of the countdown, a mask that slowly reveals the underlying panel.
/// </summary>
public class TimerComponent : MonoBehaviour
{
    public Color32 above30PercentColor;
    public Color32 below30PercentColor;

    public UIPanel mask;
    public UILabel time;
    public UISprite maskSprite;

    float timePassed = 0;
    float duration = 0;

    /// <summary>
    /// Full width of the clip region, read once so each frame scales from the original rather than
    /// from the already shrunk value.
    /// </summary>
    float maxProcessHeight = 0; // Remembers original height so can do processing height.

    public delegate void OnCompleteDelegate();
    public event OnCompleteDelegate OnComplete;


    // Use this for initialization
    void Awake()
    {
        maxProcessHeight = mask.baseClipRegion.z;
    }

    // Update is called once per frame
    void Update()
    {
        // Zero duration marks the timer as stopped, so Update does nothing.
        if (duration == 0)
            return;

        // Unscaled time, so the countdown keeps running when Time.timeScale is changed.
        timePassed += Time.unscaledDeltaTime;
        // Fraction elapsed, 0..1 and beyond at the end, e.g. 30 s duration after 12 s gives 0.4.
        float processP = (((100f / duration) * timePassed) / 100);
        // Whole seconds left, e.g. 30 - floor(30 * 0.4) = 18.
        float currentTime = duration - Mathf.Floor(duration * processP);
        if (currentTime < 0)
            currentTime = 0;

        time.text = "" + currentTime;

        float calculatedHeight = maxProcessHeight * processP;

        mask.baseClipRegion = new Vector4(calculatedHeight, mask.baseClipRegion.y, mask.baseClipRegion.z, mask.baseClipRegion.w);

        // Colour switches once 70% has elapsed, i.e. under 30% left.
        if (processP >= 0.7)
            maskSprite.color = below30PercentColor;
        else
            maskSprite.color = above30PercentColor;

        if (timePassed >= duration)
        {
            // Cleared before the callback so the callback may start a new timer without it being
            // stopped.
            duration = 0;

            if (OnComplete != null)
            {
                OnComplete();
            }
        }
    }

    public void StopTimer()
    {
        duration = 0;
        OnComplete = null;
    }

    public void StartTimer(float _duration, OnCompleteDelegate _onComplete)
    {
        duration = _duration;
        OnComplete = _onComplete;
        timePassed = 0;
    }
}
