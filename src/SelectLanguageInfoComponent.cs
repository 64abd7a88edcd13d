/*
 * One language row: it stores its key and the dialog to notify, then shows the flag, check mark,
 * background and localized name. Pressing it writes the key back to the dialog, which refreshes
 * every row.
 */
using UnityEngine;

public class SelectLanguageInfoComponent : MonoBehaviour 
{
    #region Members
    [HideInInspector]
    public string LanguageKey;

    public GameObject CheckMark;
    public UISprite BackgroundSprite;
    public UISprite SelectedSprite;
    public UISprite FlagSprite;
    public UILabel LanguageLabel;

    private GameObject mTrigger;

    private bool mSetTrigger = false;

    /// <summary>
    /// Private and default-constructed, so all components are zero.
    /// </summary>
    private Color32 colorSelected = new Color32();
    private Color32 colorUneven = new Color32();
    private Color32 colorEven = new Color32();
    #endregion

    #region Methods
    public void SetLanguageButton(bool _selected, bool _uneven, string _languageKey,  GameObject _notifyTrigger)
    {
        LanguageKey = _languageKey;
        mTrigger = _notifyTrigger;

        // Hidden first because rows are reused on refresh and must lose an earlier selection.
        NGUITools.SetActive(CheckMark.gameObject, false);
        NGUITools.SetActive(SelectedSprite.gameObject, false);

        // Select sprite from available language sprites
        if (UITools.LangKeySpriteList.ContainsKey(_languageKey))
        {
            FlagSprite.color = new Color32(255, 255, 255, 255);
            FlagSprite.spriteName = UITools.LangKeySpriteList[_languageKey];
        }
        else
        {
            // An unknown key falls back to the "EN" sprite tinted black, so "EN" must be in
            // LangKeySpriteList.
            FlagSprite.spriteName = UITools.LangKeySpriteList["EN"];
            FlagSprite.color = new Color32(0, 0, 0, 255); // black flag
        }

        // A selected row keeps whatever background colour it had before.
        if (_selected)
        {
            NGUITools.SetActive(CheckMark.gameObject, true);
            NGUITools.SetActive(SelectedSprite.gameObject, true);
        }
        else if (_uneven)
        {
            BackgroundSprite.color = colorUneven;
        }
        else
        {
            BackgroundSprite.color = colorEven;
        }

        // Set right language translation
        LanguageLabel.text = Localization.Get("language_" + LanguageKey.ToLower());
    }

    /// <summary>
    /// mTrigger is only set by SetLanguageButton and must carry a SelectLanguageDialogueComponent.
    /// </summary>
    public void ButtonPressedLanguage()
    {
        mTrigger.GetComponent<SelectLanguageDialogueComponent>().SelectedLanguageKey = LanguageKey;
        mTrigger.GetComponent<SelectLanguageDialogueComponent>().RefreshList();
    }
    #endregion
}
