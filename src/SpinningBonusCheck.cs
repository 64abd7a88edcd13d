/*
 * Switches one bonus mark between an active and a faded background tint, and shows its optional
 * check object only while active.
 */
using UnityEngine;

public class SpinningBonusCheck : MonoBehaviour
{
    public GameObject Check;
    public UISprite Background;

    private Color32 mColorActive = new Color32(170, 189, 1, 255);
    private Color32 mColorInactive = new Color32(0, 0, 0, 80);

    public void Toggle(bool _toggle)
    {
        if (_toggle)
        {
            Background.color = mColorActive;
        }
        else
        {
            Background.color = mColorInactive;
        }

        if (Check != null)
        {
            NGUITools.SetActive(Check, _toggle);
        }
    }
}
