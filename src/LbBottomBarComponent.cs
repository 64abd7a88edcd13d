/*
 * Shows the tabs for the leaderboard types of one area, using a pool of button objects that is
 * reused across areas. InitBottomBar and SetActiveButton only record requests, and Update applies
 * them on the next frame. Tabs are built before highlighting, so the highlight finds the new
 * buttons at their grid positions.
 */
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class LbBottomBarComponent : MonoBehaviour
{
    public UIGrid Grid;
    public GameObject TypeButton;
    public GameObject InactiveHolder;

    private int mWidth;
    private int mHeight;
    private int mSelectedType;
    private bool mInit;
    private bool mSetActive;
    private List<LbTypeData> mTypeData = new List<LbTypeData>();
    private List<GameObject> mTypeButtons = new List<GameObject>();
    
    void Start()
    {
        mWidth = GetComponent<UIWidget>().width;
        mHeight = GetComponent<UIWidget>().height;
    }

    void Update()
    {
        if (mInit)
        {
            mInit = false;

            // With a single type no tabs are built, so the bar stays empty.
            if (mTypeData.Count > 1)
            {
                foreach (LbTypeData typeData in mTypeData)
                {
                    GameObject typeButton = getTypeButton();

                    typeButton.GetComponent<LbBottomButton>().SetupButton(typeData, 289, mHeight);
                }
            }

            Grid.cellWidth = 281;
            Grid.Reposition();
        }

        if (mSetActive)
        {
            // This runs after the build above in the same frame, so each tab captures its laid-out
            // position when it is first toggled.
            setActiveButton(mSelectedType);
        }
    }

    public void InitBottomBar(List<LbTypeData> _typeData)
    {
        reset();
        mTypeData = _typeData;
        mInit = true;
    }

    public void SetActiveButton(int _typeId)
    {
        mSelectedType = _typeId;
        mSetActive = true;
    }

    void setActiveButton(int _typeId)
    {
        foreach (GameObject _button in mTypeButtons)
        {
            // Pooled buttons parked in InactiveHolder are inactive and are skipped.
            if (NGUITools.GetActive(_button))
            {
                LbBottomButton typeButton = _button.GetComponent<LbBottomButton>();
                if (typeButton.TypeId == _typeId)
                    typeButton.ToggleButton(true);
                else
                    typeButton.ToggleButton(false);
            }
        }

        mSetActive = false;
    }

    GameObject getTypeButton()
    {
        foreach (GameObject _button in mTypeButtons)
        {
            // An inactive button belongs to the pool, so it is moved back under Grid where
            // Reposition can lay it out.
            if (!_button.activeSelf)
            {
                NGUITools.SetActive(_button, true);
                _button.transform.parent = Grid.transform;
                return _button;
            }
        }

        // If there are no more inactive objects, create a new one
        GameObject typeButton = NGUITools.AddChild(Grid.gameObject, TypeButton);
        mTypeButtons.Add(typeButton);
        return typeButton;
    }

    void reset()
    {
        foreach (GameObject _button in mTypeButtons)
        {
            // Parking buttons outside Grid keeps Reposition from spacing them, and their Reset
            // makes each button recapture its position on its next toggle.
            _button.transform.parent = InactiveHolder.transform;
            _button.GetComponent<LbBottomButton>().Reset();
            NGUITools.SetActive(_button, false);
        }
    }
}
