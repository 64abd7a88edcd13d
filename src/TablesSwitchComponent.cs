/*
 * Manages a column of table-switch buttons, one per poker view, stacked upward from the lower
 * right of the screen. Awake collects the child buttons and subscribes to game activation and
 * removal. Init enables the active view's button and lays out the column, and Reset lets Init run
 * again. Activation gives each newly used button an increasing order id, so the column keeps the
 * order in which views were opened. While fewer buttons than the table limit are in use, a spare
 * button is shown above them. Pressing a button either switches to its view or starts a game in
 * it.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using com.norvira.gop_tt.client.worldnav.controller;
using com.norvira.gop_tt.client.worldnav.model;

public class TablesSwitchComponent : MonoBehaviour
{
    private Camera mCamera;
    private List<TableSwitchButton> mButtons = new List<TableSwitchButton>();

    private Vector3 mStartPos;
    private Vector3 mNewPos;
    /// <summary>
    /// The vertical gap in world units between stacked buttons.
    /// </summary>
    private float mOffSet = 0.65f;

    private int mOrderId = 0;
    /// <summary>
    /// A hard cap on the number of tables, and Init clamps its argument to it.
    /// </summary>
    private int mMaxLimit = 4;
    private int mLimit = 1;
    private bool mInited = false;

    private void Awake()
    {
        mCamera = NGUITools.FindCameraForLayer(this.gameObject.layer);
        // The bottom slot sits near the right edge at 23.5% of the screen height. z is zeroed so
        // the buttons stay in the UI plane.
        mStartPos = mCamera.ViewportToWorldPoint(new Vector3(0.973f, 0.235f, 0f));
        mStartPos.z = 0f;
        foreach (TableSwitchButton button in this.transform.GetComponentsInChildren<TableSwitchButton>())
        {
            mButtons.Add(button);
        }

        PokerGamesController.Instance.OnGameRemoved += gameRemovedHandler;
        PokerGamesController.Instance.OnGameActivated += gameActivatedHandler;
    }

    public void Init(int _tableLimit)
    {
        // Runs once until Reset clears the flag. The private reset hides every button before the
        // rebuild.
        if (mInited)return;
        mInited = true;
        reset();

        mLimit = _tableLimit;
        // For example, Init(6) gives an mLimit of 4.
        if (mLimit > mMaxLimit) mLimit = mMaxLimit; 

        foreach (int viewId in PokerGamesController.Instance.pokerGames.Keys)
        {
            TableSwitchButton button = getButton(viewId);

            // Only the active view's button is enabled and focused, and every other view's button
            // is disabled.
            if (viewId == PokerGamesController.Instance.GetActiveViewId())
            {
                button.SetEnable(true, true);
            }
            else
            {
                button.SetEnable(false, false);
            }
        }

        organiseButtons();
    }

    public void Reset()
    {
        mInited = false;
    }

    private void gameActivatedHandler(int _viewId, bool _focusRoom)
    {
        activateButton(_viewId, _focusRoom);
    }

    private void gameRemovedHandler(int _viewId)
    {
        removeButton(_viewId);
    }

    public void ButtonSwitchPressed(int _viewId)
    {
        TableSwitchButton button = getButton(_viewId);
        if (button == null)
        {
            Debug.LogError("No table switch button found with id " + _viewId);
            return;
        }

        // The area of the game currently active decides the flow. A non-zero area offers a saloon
        // choice through a popup, while area 0 starts a game directly.
        int newAreaId = PokerGamesController.Instance.pokerGames[PokerGamesController.Instance.GetActiveViewId()].location.pokerTemplate.areaId;

        if (!button.IsActive)
        {
            // For an inactive button, the saloon popup is queued with the view id and the
            // locations of that area.
            if (newAreaId != 0)
            {
                Location[] locationsData = PlayerNavigationController.Instance.GetLocationsByAreaId(newAreaId);
                object options = new object[] { _viewId, new List<Location>(locationsData) };
                PopupManager.Instance.AddToQueue("SaloonSelectPopup", options);
            }
            else
            {
                // Area 0 starts a game in this view at the currently selected location.
                PokerGamesController.Instance.StartPokerGame(string.Empty, PlayerNavigationController.selectedLocation.uid, false, 0, _viewId);
            }
        }
        else
        {
            // For an active button, the view is switched, and the popup's action is then triggered
            // when the area is non-zero.
            PokerGamesController.Instance.ActivateView(_viewId);

            if (newAreaId != 0) {
                PopupManager.Instance.TriggerAction("SaloonSelectPopup");
            }
        }
    }

    private void activateButton(int _viewId, bool _focusRoom)
    {
        foreach (TableSwitchButton button in mButtons)
        {
            if (button.ButtonId == _viewId)
            {
                // -1 marks a button that has never been activated. Giving it the next order id
                // places it at the top of the column.
                if (button.OrderId == -1)
                {
                    button.OrderId = getNewOrderId();
                }
                button.SetEnable(true, _focusRoom);
            }
            else if(button.IsActive)
            {
                // Other active buttons lose focus only when the new view takes focus.
                if (_focusRoom)
                {
                    button.SetEnable(false, false);
                }
            }
        }
        organiseButtons();
    }

    private void removeButton(int _viewId)
    {
        foreach (TableSwitchButton button in mButtons)
        {
            if (button.ButtonId == _viewId)
            {
                // Only the matching button is disabled here. organiseButtons, run from Init and
                // activateButton, lays out the column again.
                button.Disable();
            }
        }
    }

    private int getNewOrderId()
    {
        // Starts at 1 and only grows, so three activations give 1, 2 and 3.
        mOrderId++;
        return mOrderId;
    }

    private void organiseButtons()
    {
        reset();
        mNewPos = mStartPos;
      
        int total = 0;
        // The sort is ascending, so the earliest-activated active buttons sit lowest.
        mButtons = mButtons.OrderBy(x => x.OrderId).ToList();
        foreach (TableSwitchButton button in mButtons)
        {
            if (button.IsActive)
            {
                button.transform.position = mNewPos;
                mNewPos.y += mOffSet;
                toggleButton(button, true);
                total++;
            }
        }

        // With mLimit 4 and two active buttons, the first hidden button is disabled and shown at
        // the third slot as a spare entry.
        if (total < mLimit)
        {
            TableSwitchButton button = getDisabledButton();
            button.Disable();
            button.transform.position = mNewPos;
            NGUITools.SetActive(button.gameObject, true);
        }
    }

    private void toggleButton(TableSwitchButton _button, bool _toggle)
    {
        NGUITools.SetActive(_button.gameObject, _toggle);
    }

    private TableSwitchButton getButton(int _buttonId)
    {
        for (int i = 0; i < mButtons.Count; i++)
        {
            if (mButtons[i].ButtonId == _buttonId)
            {
                return mButtons[i];
            }
        }
        return null;
    }
    private TableSwitchButton getDisabledButton()
    {
        for (int i = 0; i < mButtons.Count; i++)
        {
            // After reset, the first hidden button is the first one in sorted order that
            // organiseButtons did not reactivate.
            if (!NGUITools.GetActive(mButtons[i].gameObject))
            {
                return mButtons[i];
            }
        }
        return null;
    }

    /// <summary>
    /// organiseButtons relies on this, so only the buttons it reactivates stay visible.
    /// </summary>
    private void reset(){
        foreach (TableSwitchButton button in mButtons)
        {
            NGUITools.SetActive(button.gameObject, false);
        }
    }

    void OnDestroy ()
    {
        // Handlers are removed only while the controller still exists.
        if (PokerGamesController.HasInstance()) {
            PokerGamesController.Instance.OnGameRemoved -= gameRemovedHandler;
            PokerGamesController.Instance.OnGameActivated -= gameActivatedHandler;
        }
    }
}
