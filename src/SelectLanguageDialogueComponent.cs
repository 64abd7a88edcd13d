/*
 * Popup listing the known languages as rows and applying the chosen one. The first CustomStart
 * builds one row per language; later opens only re-mark the rows for the current language. Rows
 * write SelectedLanguageKey back and call RefreshList; OK commits the key to Localization, stores
 * it in PlayerPrefs under "Language" and notifies UserGameInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class SelectLanguageDialogueComponent : PopupBase
{
    #region Members
    public GameObject SelectLanguageInfo;
    public UIGrid Grid;
    public string SelectedLanguageKey;

    private bool mInited = false;
    private List<SelectLanguageInfoComponent> mInfoComponentList = new List<SelectLanguageInfoComponent>();
    #endregion

    #region Methods
    /// <summary>
    /// Both branches reset SelectedLanguageKey, so a choice left when the popup was closed is
    /// dropped.
    /// </summary>
    public override void CustomStart(object _object = null)
    {
        if(mInited)
        {
            SelectedLanguageKey = Localization.language;
            RefreshList();
        }
        else
        {
            SelectedLanguageKey = Localization.language;
            createLanguageList();
            mInited = true;
        }        
    }

    void createLanguageList()
    {
        // Entries equal to "#" get no row.
        for (int i = 0; i < Localization.knownLanguages.Length; ++i)
        {
            if (Localization.knownLanguages[i] == "#")
            {
                continue;
            }

            var _objSelectInfo = NGUITools.AddChild(Grid.gameObject, SelectLanguageInfo);
            var _selectInfo = _objSelectInfo.GetComponent<SelectLanguageInfoComponent>();
            var _selected = Localization.language == Localization.knownLanguages[i];
            // Parity here uses the index in knownLanguages, counting skipped "#" entries, while
            // RefreshList counts only the rows built.
            var _unEven = i % 2 == 0 ? false : true;

            _selectInfo.SetLanguageButton(_selected, _unEven, Localization.knownLanguages[i], gameObject);

            mInfoComponentList.Add(_selectInfo);
        }
    }

    public void RefreshList()
    {
        int _elementCounter = 0;
        foreach (var _languageInfoComponent in mInfoComponentList)
        {
            var _selected = SelectedLanguageKey == _languageInfoComponent.LanguageKey;
            var _unEven = _elementCounter % 2 == 0 ? false : true;
            _languageInfoComponent.SetLanguageButton(_selected, _unEven, _languageInfoComponent.LanguageKey, gameObject);

            _elementCounter++;
        }
    }

    /// <summary>
    /// Closes first, then applies; if no row was pressed the key equals the current language and is
    /// simply saved again.
    /// </summary>
    public void ButtonPressedOke()
    {
        Close(true, false);

        // set the language in the localization-manager
        Localization.language = SelectedLanguageKey;

        PlayerPrefs.SetString("Language", Localization.language);

        UserGameInfo.Instance.LanguageChanged();
    }

    /// <summary>
    /// Discards the choice; the next CustomStart resets it.
    /// </summary>
    public void ButtonPressedClose()
    {
        Close(true, false);
    }
    #endregion
}
