/*
 * Shows a list of promo messages as pooled buttons in an NGUI grid inside a scroll view whose
 * panel is anchored to the UI camera. OpenView takes buttons from the pool and fills them,
 * repositions the grid and sets a flag. Update uses that flag to run a delayed recenter with a
 * stiff spring, and onFinishedRecenter later restores the original spring strength. CloseView
 * moves every pooled button under InactiveContainer and deactivates it, so the next OpenView
 * reuses them instead of creating new ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScrollViewPromos : MonoBehaviour
{
    public UIScrollView scrollView;
    public UIGrid grid;
    public GameObject InactiveContainer;
    public GameObject PromoButton;

    private UICenterOnChild mCenterOnChild;
    /// <summary>
    /// Spring strength read from UICenterOnChild in Awake, so it can be restored after the fast
    /// recenter.
    /// </summary>
    private float mBaseSpringStrenght;
    /// <summary>
    /// Pool of every button ever created; it only grows, and a button counts as free while it is
    /// inactive.
    /// </summary>
    private List<GameObject> mPromoButtons = new List<GameObject>();
    private Camera mCamera;
    /// <summary>
    /// Set by OpenView; Update clears it once the recenter has run.
    /// </summary>
    private bool mUpdateView = false;
    /// <summary>
    /// Counts Updates while the flag is set. On the first open it starts at 0, so the recenter runs
    /// on the second Update after OpenView.
    /// </summary>
    private int frameSkip = 0;

    void Awake()
    {
        // The panel fills the camera view except for a 220-unit inset on the left edge.
        mCamera = NGUITools.FindCameraForLayer(this.gameObject.layer);
        mCenterOnChild = grid.GetComponent<UICenterOnChild>();
        mBaseSpringStrenght = mCenterOnChild.springStrength;
        
        UIPanel scrollPanel = scrollView.GetComponent<UIPanel>();
        scrollPanel.leftAnchor.target = mCamera.transform;
        scrollPanel.leftAnchor.absolute = 220;
        scrollPanel.rightAnchor.target = mCamera.transform;
        scrollPanel.rightAnchor.absolute = 0;
        scrollPanel.bottomAnchor.target = mCamera.transform;
        scrollPanel.bottomAnchor.absolute = 0;
        scrollPanel.topAnchor.target = mCamera.transform;
        scrollPanel.topAnchor.absolute = 0;
    }

    public void OpenView(List<PromoMessageData> _promoList)
    {
        for (int index = 0; index < _promoList.Count; index++)
        {
            PromoMessageData promoData = _promoList[index];

            GameObject button = getButton();
            // Scale is applied on every open, to reused buttons as well as new ones.
            button.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
            button.GetComponent<PromoMessage>().UpdateInfo(promoData, "FLOW_SHOP");
        }
        grid.Reposition();
        scrollView.ResetPosition();
        mUpdateView = true;
    }

    void Update()
    {
        if (mUpdateView)
        {
            if (frameSkip > 0)
            {
                mUpdateView = false;
                frameSkip = 0;
                // JUST RECENTER AGAIN TO FIX CENTERING BY SPRING
                scrollView.ResetPosition();

                // The handler is attached for this recenter only and detaches itself when it runs;
                // springStrength 1000 makes the spring settle almost at once.
                mCenterOnChild.onFinished += onFinishedRecenter;
                mCenterOnChild.springStrength = 1000f;
                mCenterOnChild.Recenter();
            }
            frameSkip++;
        }
    }

    private void onFinishedRecenter()
    {
        // Detaching first makes the handler run once per recenter, so later centering uses the
        // saved strength.
        mCenterOnChild.onFinished -= onFinishedRecenter;
        mCenterOnChild.springStrength = mBaseSpringStrenght;
    }

    public void CloseView()
    {
        Reset();
    }

    private GameObject getButton()
    {
        foreach (var button in mPromoButtons)
        {
            // The first inactive button is reused. It is re-parented because Reset moved it under
            // InactiveContainer.
            if (!NGUITools.GetActive(button))
            {
                NGUITools.SetActive(button, true);
                button.transform.parent = grid.transform;
                return button;
            }
        }

        // When no free button is left, a new one is created from the prefab under the grid and
        // added to the pool.
        GameObject newButton = NGUITools.AddChild(grid.gameObject, PromoButton);
        mPromoButtons.Add(newButton);
        return newButton;
    }

    private void Reset()
    {
        // Deactivates every pooled button, including ones not shown by the last OpenView.
        foreach (var message in mPromoButtons)
        {
            message.transform.parent = InactiveContainer.transform;
            NGUITools.SetActive(message, false);
        }
    }
}
