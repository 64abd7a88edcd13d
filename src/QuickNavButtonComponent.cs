/*
 * Shows the current area name with optional left and right arrows, and moves to the neighbouring
 * area by orderId. Awake finds the child objects by fixed names and subscribes to language
 * changes. SetupNavButton must run before any press or language update, since those read
 * selectedArea.
 */
using UnityEngine;
using com.norvira.gop_tt.client.worldnav.controller;
using com.norvira.gop_tt.client.worldnav.model;

public class QuickNavButtonComponent : MonoBehaviour 
{
    private GameObject leftArrow;
    private GameObject rightArrow;
    private Area selectedArea;
    private UILabel areaName;

    void Awake()
    {
        // Child names must match exactly; FindChild returns null for a missing child, and
        // .gameObject then throws.
        leftArrow = transform.FindChild("Sprite - Arrow Left").gameObject;
        rightArrow = transform.FindChild("Sprite - Arrow Right").gameObject;
        areaName = transform.FindChild("Label - Area Name").GetComponent<UILabel>();
        NGUITools.SetActive(leftArrow, false);
        NGUITools.SetActive(rightArrow, false);
        Singleton<UserGameInfo>.Instance.OnLanguageChanged += updateLanguage;
    }

    public void SetupNavButton(bool _leftArrow, bool _rightArrow, Area _area)
    {
        // Both arrows are hidden first so arrows from an earlier setup do not stay visible.
        NGUITools.SetActive(leftArrow, false);
        NGUITools.SetActive(rightArrow, false);

        selectedArea = _area;

        areaName.text = Localization.Get(selectedArea.languageKey).ToUpper();

        if(_leftArrow)
            NGUITools.SetActive(leftArrow, true);
        if (_rightArrow)
            NGUITools.SetActive(rightArrow, true);
    }
    
    public void PressedLeft()
    {
        // Targets orderId minus one; which arrows SetupNavButton showed decides whether this can
        // be pressed.
        Singleton<PlayerNavigationController>.Instance.NavigateToArea(selectedArea.orderId - 1, "QuickNavigationBoard");       
    }

    public void PressedRight()
    {
        Singleton<PlayerNavigationController>.Instance.NavigateToArea(selectedArea.orderId + 1, "QuickNavigationBoard");
    }

	private void updateLanguage()
	{
        // Inactive buttons skip the refresh and keep the old text until SetupNavButton runs again.
        if (!NGUITools.GetActive(gameObject))
            return;

        areaName.text = Localization.Get(selectedArea.languageKey).ToUpper();
	}

    void OnDestroy()
    {
        // The info object may already be gone at shutdown, so the handler is removed only when it
        // exists.
        if (Singleton<UserGameInfo>.HasInstance())
        {
            Singleton<UserGameInfo>.Instance.OnLanguageChanged -= updateLanguage;
        }
    }
}
