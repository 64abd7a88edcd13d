/*
 * Two-sprite on/off switch. isActive holds the state, and setButton shows sliderOn when it is true
 * and sliderOff when it is false. Awake starts the switch off. ButtonPressed flips the state,
 * while SetStateButton sets it outright. If either sprite is unassigned, the state still changes
 * but no sprite is shown or hidden.
 */
using UnityEngine;

public class ToggleButtonComponent : MonoBehaviour
{

	public UISprite sliderOn;
	public UISprite sliderOff;

    private bool isActive;
    Vector3 sliderPos;

    void Awake()
    {
        if (sliderOn && sliderOff)
        {
            NGUITools.SetActive(sliderOff.gameObject, true);
            NGUITools.SetActive(sliderOn.gameObject, false);
        }

    }
    void setButton()
    {
        if (sliderOn && sliderOff)
        {
            if (isActive)
            {
                NGUITools.SetActive(sliderOff.gameObject, false);
                NGUITools.SetActive(sliderOn.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(sliderOff.gameObject, true);
                NGUITools.SetActive(sliderOn.gameObject, false);
            }
        }
    }

    /// <summary>
    /// Repeating the same value leaves the state unchanged, unlike ButtonPressed.
    /// </summary>
    public void SetStateButton(bool enabled)
    {
        isActive = enabled;
        setButton();
    }
    public void ButtonPressed()
    {
        isActive = !isActive;
        setButton();
    }
}
