/*
 * Shows one account entry, fills its labels from the account JSON, and shows a check mark while it
 * is selected. Clicks do not change its own state; they are reported through buttonToggled, and
 * the owner then calls Select or DeSelect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChooseAccountSelectionButton : MonoBehaviour
{
    public UILabel txtName;
    public UILabel txtChips;
    public UILabel txtLevel;
    public UILabel txtGold;
    public UILabel txtActive;
    public GameObject checkMark;

    public Action<ChooseAccountSelectionButton, JSONObject> buttonToggled;
    private bool selected = false;
    private JSONObject data;

    public void InitInfo(JSONObject _data, bool selected)
    {
        data = _data;
        txtName.text = data["nickname"].str;
        // Level, chips and gold are read as numbers and turned into text before they are passed to
        // localization.
        txtLevel.text = Singleton<LocalizationController>.Instance.Localize(txtLevel, "choose_account_level", new List<string> {data["level"].n.ToString()});
        txtChips.text = Singleton<LocalizationController>.Instance.Localize(txtChips, "choose_account_chips", new List<string> {data["chips"].n.ToString()});
        txtGold.text = Singleton<LocalizationController>.Instance.Localize(txtGold, "choose_account_gold", new List<string> {data["gold"].n.ToString()});
        // updatedAt is read as a Unix timestamp and shown as a short date.
        txtActive.text = Singleton<LocalizationController>.Instance.Localize(txtActive, "choose_account_lastactive", new List<string>{ UITools.UnixTimeStampToDateTime(data["updatedAt"].n).ToShortDateString()});

        if (selected)
        {
            Select();
            // Only the entry that starts selected reports itself, so the owner learns the default
            // pick.
            if (buttonToggled != null)
            {
                buttonToggled(this, data);
            }
        }
        else
        {
            DeSelect();
        }
    }

    public void Select()
    {
        NGUITools.SetActive(checkMark, true);
        selected = true;
    }

    public void DeSelect()
    {
        NGUITools.SetActive(checkMark, false);
        selected = false;
    }

    /// <summary>
    /// Does not change the selection here; the owner's handler decides which entry gets marked.
    /// </summary>
    public void Toggle()
    {
        if (buttonToggled != null)
        {
            buttonToggled(this, data);
        }
    }

}
