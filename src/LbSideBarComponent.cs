/*
 * Builds the column of category buttons from category data, reusing pooled button objects, and
 * highlights the one matching a selected category id. InitSideBar resets the pool before filling
 * it. SetActiveButton only looks at buttons that are currently active.
 */
using System.Collections.Generic;
using UnityEngine;

public class LbSideBarComponent : MonoBehaviour {
    public UIGrid Grid;
    public GameObject CatButton;

    public GameObject InactiveHolder;

    private List<LbCatData> mCatData = new List<LbCatData>();
    private List<GameObject> mCatButtons = new List<GameObject>();
    
    public void InitSideBar(List<LbCatData> _catData) {
        // Every pooled button goes back to InactiveHolder first, so buttons left over from a
        // longer earlier list stay hidden.
        reset();
        
        mCatData = _catData;

        foreach (LbCatData data in mCatData) {
            GameObject button = getCatButton();
            button.GetComponent<LbSideButton>().SetupButton(data);
        }
        
        Grid.Reposition();
    }

    /// <summary>
    /// Of the active buttons, the one whose CatId matches is switched on and all others off. With
    /// no match, every visible button ends up off.
    /// </summary>
    public void SetActiveButton(int _catId) {
        foreach (GameObject button in mCatButtons) {
            if (NGUITools.GetActive(button)) {
                LbSideButton lbButton = button.GetComponent<LbSideButton>();

                if (lbButton.CatId == _catId) {
                    lbButton.ToggleButton(true);
                } else {
                    lbButton.ToggleButton(false);
                }
            }
        }
    }

    /// <summary>
    /// The first inactive pooled button is reactivated and moved under the grid; if none is free, a
    /// new one is created and added to the pool.
    /// </summary>
    private GameObject getCatButton() {
        foreach (GameObject button in mCatButtons) {
            if (!button.activeSelf) {
                NGUITools.SetActive(button, true);
                button.transform.parent = Grid.transform;
                return button;
            }
        }
        
        GameObject go = NGUITools.AddChild(Grid.gameObject, CatButton);
        mCatButtons.Add(go);
        return go;
    }

    private void reset() {
        foreach (GameObject button in mCatButtons) {
            button.transform.parent = InactiveHolder.transform;
            button.GetComponent<LbSideButton>().ToggleButton(false, true);
            NGUITools.SetActive(button, false);
        }
    }
}
