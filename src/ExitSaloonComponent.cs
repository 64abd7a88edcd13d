/*
 * Shows the leave-saloon popup. CustomStart unpacks a chip amount and a Location. Init then
 * chooses the tip text and the extra buttons from the location type and the number of running
 * games, and switches the frame between a compact layout with no chip line and the layout recorded
 * in Awake. The public handlers clear the open flag and close the popup. All but cancel then ask
 * TopBarController to leave either the view captured at start or every active view. A close event
 * from TopBarController is routed to cancel.
 */
using System.Collections.Generic;
using UnityEngine;
using com.norvira.gop_tt.client.worldnav.model;

public class ExitSaloonComponent : PopupBase
{
    public UILabel subtitle;
    public UILabel chipsAmount;
    public UILabel tip;
    public UISprite chipImage;
    public UIEventTrigger exitBtn;
    public UIEventTrigger switchBtn;
    public UIEventTrigger leaveAllSaloons;
    public UIGrid btnGrid;
    public UILabel exitBtnLabel;
    /// <summary>
    /// Compact-layout values, used when no chip amount is shown. Each has an mOrg counterpart,
    /// recorded in Awake, so the full layout can be put back.
    /// </summary>
    Vector3 posScaleBackdrop = new Vector3(0, 96, 0);
    Vector3 mOrgPosScaleBackdrop;
    Vector2 dimensionsBackdrop = new Vector2(784, 410);
    Vector2 mOrgDimensionsBackdrop;
    Vector3 posScaleOverlay = new Vector3(0, 73, 0);
    Vector3 mOrgPosScaleOverlay;
    Vector2 dimensionsOverlay = new Vector2(902, 538);
    Vector2 mOrgDimensionsOverlay;
    Vector3 tipPoss = new Vector3(0, -10, 0);
    Vector3 mOrgTipPoss;
    Vector3 exitBtnPos = new Vector3(247, -124);

    public UISprite backdrop;
    public UISprite overlay;
    
    private Location location;

    private bool open;
    private int mViewId;

    /// <summary>
    /// Records the prefab's own positions and sizes before any Init can overwrite them. The restore
    /// branch in Init depends on these values.
    /// </summary>
    void Awake()
    {
        // Lets the top bar dismiss this popup through the same path as the cancel button.
        Singleton<TopBarController>.Instance.OnCloseExitRoomPopupEvent += OnCancelFunction;
		mOrgPosScaleBackdrop = backdrop.transform.localPosition;
		mOrgDimensionsBackdrop = backdrop.localSize;

		mOrgPosScaleOverlay = overlay.transform.localPosition;
		mOrgDimensionsOverlay = overlay.localSize;
		
		mOrgTipPoss = tip.transform.localPosition;
    }
    
    public override void CustomStart(object _object = null)
    {
        // Expects an object array of a boxed float and a Location, in that order. Unboxing demands
        // an exact float, so a boxed int or double throws InvalidCastException here.
        object[] parametersInCollection = (object[])_object;
        Init((float)parametersInCollection[0], (Location)parametersInCollection[1]);
        // Exit and switch later act on the view that was active when the popup opened, even if the
        // active view changes afterwards.
        mViewId = Singleton<PokerGamesController>.Instance.GetActiveViewId();
    }
    
    void Init(float amount, Location l)
    {
        // The location is stored before the open check. A repeat call while the popup is open
        // therefore updates the location used by switch analytics but leaves the UI unchanged.
        location = l;
        if (open)
            return;
        open = true;

        // Both optional buttons start hidden, and only the branches below turn them back on.
        switchBtn.gameObject.SetActive(false);
        leaveAllSaloons.gameObject.SetActive(false);

        // The special saloon types set the amount to zero, which forces the compact layout further
        // down. Only the default case keeps the caller's amount.
        switch (location.type)
        {
            case Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON:
            case Location.LocationType.SPIN_AND_PLAY_SALOON:
                amount = 0;
                subtitle.fontSize = 70;
                tip.text = Localization.Get("pokerexit_content2");
                break;
            case Location.LocationType.HEADS_UP_SALOON:
                amount = 0;
                subtitle.fontSize = 70;
                tip.text = Localization.Get("pokerexit_content3");
                break;
            case Location.LocationType.BIG_WIN_SALOON:
                amount = 0;
                subtitle.fontSize = 57;
                tip.text = Localization.Get("pokerexit_content4");
                break;
            case Location.LocationType.BLACKJACK_SALOON:
                amount = 0;
                tip.text = Localization.Get("pokerexit_content5");
                break;
			case Location.LocationType.THREE_STRIKE_CHALLENGE_SALOON:
				amount = 0;
				tip.text = Localization.Get("pokerexit_content7");
				break;
            default:
                tip.text = Localization.Get("pokerexit_content1");
                // Switching is offered only when exactly one game is running, the controller
                // allows a switch, and the first-time poker hint is no longer set. Otherwise the
                // tip falls back to content5.
                if (Singleton<PokerGamesController>.Instance.GetCurrentGamesCount() == 1)
                {
                    if (Singleton<PokerGamesController>.Instance.canSwitch() && !Singleton<HintsController>.Instance.FirstTimePoker)
                    {
                        tip.text = Localization.Get("pokerexit_content1");
                        switchBtn.gameObject.SetActive(true);
                        Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("SwitchFeature", "ShowSwitchButton", "Switch", location.uid);
                    }
                    else
                    {
                        tip.text = Localization.Get("pokerexit_content5");
                    }
                }
                break;
        }

        // With two or more games running, the leave-all button appears and its tip replaces any
        // tip chosen above.
        if (Singleton<PokerGamesController>.Instance.GetCurrentGamesCount() > 1)
        {
            leaveAllSaloons.gameObject.SetActive(true);
            tip.text = Localization.Get("pokerexit_content6");
        }
        
        // Runs after the buttons are toggled so the grid lays out the final set.
        btnGrid.Reposition();

        // Example: amount 0 gives a backdrop of 784x410 at y 96, an overlay of 902x538 at y 73 and
        // the tip at y -10, with the chip line hidden. Amount 250 restores the Awake layout and
        // shows the chip line.
        if (amount <= 0)
        {
			backdrop.transform.localPosition = posScaleBackdrop;
			backdrop.SetDimensions((int)dimensionsBackdrop.x, (int)dimensionsBackdrop.y);
			overlay.transform.localPosition = posScaleOverlay;
			overlay.SetDimensions((int)dimensionsOverlay.x, (int)dimensionsOverlay.y);
			tip.transform.localPosition = tipPoss;
			subtitle.gameObject.SetActive(false);
			chipsAmount.gameObject.SetActive(false);
			chipImage.gameObject.SetActive(false);
		}
        else
        {
			backdrop.transform.localPosition = mOrgPosScaleBackdrop;
			backdrop.SetDimensions ((int)mOrgDimensionsBackdrop.x, (int)mOrgDimensionsBackdrop.y);
			overlay.transform.localPosition = mOrgPosScaleOverlay;
			overlay.SetDimensions ((int)mOrgDimensionsOverlay.x, (int)mOrgDimensionsOverlay.y);
			tip.transform.localPosition = mOrgTipPoss;
			NGUITools.SetActive(subtitle.gameObject, true);
			NGUITools.SetActive(chipsAmount.gameObject, true);
			NGUITools.SetActive(chipImage.gameObject, true);
		}
			
		// The chip label is filled even when hidden. The amount, formatted as currency, is the
		// single argument passed into the pokerexit_chips text.
		List<string> l2 = new List<string>();
		l2.Add(UITools.StringFormatCurrency(amount));
		chipsAmount.text = Singleton<LocalizationController>.Instance.Localize(chipsAmount, "pokerexit_chips", l2);
    }
    
    public void OnExitFunction()
    {
        ExitPopup();
    }
    
    public void OnCancelFunction()
    {
        CancelPopup();
    }
    
    public void OnSwitchFunction()
    {
        SwitchPopup();
    }
    
    public void OnExitAllFunction()
    {
        ExitAllPopup();
    }
    
    /// <summary>
    /// Closes without leaving anything.
    /// </summary>
    private void CancelPopup()
    {
        open = false;
        base.Close(false);
    }
    
    /// <summary>
    /// Calls TopBarController once for each view that PokerGamesController reports as active,
    /// always with switch set to false, and only then closes.
    /// </summary>
    private void ExitAllPopup()
    {
        open = false;
        List<int> views = Singleton<PokerGamesController>.Instance.GetActiveViews();
        for (int i = 0; i < views.Count; i++)
        {
            Singleton<TopBarController>.Instance.OnExitRoomLeavePopup(false, views[i]);
        }
        base.Close(false);
    }
    
    /// <summary>
    /// The false argument marks a plain exit of the remembered view, not a switch.
    /// </summary>
    private void ExitPopup()
    {
        open = false;
        base.Close(false);
        Singleton<TopBarController>.Instance.OnExitRoomLeavePopup(false, mViewId);
    }
    
    /// <summary>
    /// Passes true to request a switch. Analytics is logged only if Init stored a location.
    /// </summary>
    private void SwitchPopup()
    {
        open = false;
        base.Close(false);
        Singleton<TopBarController>.Instance.OnExitRoomLeavePopup(true, mViewId);
        if (location != null)
        {
            Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("SwitchFeature", "UseSwitchButton", "Switch", location.uid);
        }
    }
}
