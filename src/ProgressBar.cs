/*
 * Shows a reward amount and narrows a mask sprite from MaxWidth toward MinWidth as current moves
 * from start to target; IsFilled reports whether current has reached target.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
    public UILabel RewardLabel;
    public UISprite RewardIcon;
    public UISprite Mask;
    public Color MaskColor;

    public int MinWidth;
    public int MaxWidth;

    private int mCurrent;
    private int mTarget;

    public void SetProgress(int _start, int _current, int _target, long _reward)
    {
        mCurrent = _current;
        mTarget = _target;

        RewardLabel.text = _reward.ToString();

        Mask.color = MaskColor;

        int m_maskWidthInterval = MaxWidth - MinWidth;
        // Example: MinWidth 20, MaxWidth 220, start 0, current 50 and target 100 give 220 -
        // round(200 × 0.5) = 120.
        Mask.width = MaxWidth - Mathf.RoundToInt(m_maskWidthInterval * ((float)(_current - _start) / (float)(_target - _start)));
    }

    public bool IsFilled()
    {
        if (mCurrent >= mTarget)
            return true;
        return false;
    }
}
