/*
 * Abstract base for UI popups. Its inspector fields describe when and how each popup may appear.
 * Close hides the popup at once or after a scale-down animation, and in both cases reports to
 * PopupManager. Subclasses override the virtual hooks; by default they accept any argument and do
 * nothing.
 */
using UnityEngine;

public abstract class PopupBase : MonoBehaviour
{
	[HideInInspector]
	public int PopupId;

	[Tooltip("The name of the popup. This can be used to open a specific popup by using this name")]
	public string PopupName;

	[Tooltip("If true, this popup will force close if another popup opens (if NoForceClose = false).")]
	public bool ForceCloseWhenOtherOpens = false;

	[Tooltip("If true, this popup will force close all currently open popups (if NoForceClose = false).")]
	public bool CloseOther = false;

	[Tooltip("If true, this popup can't be force closed by the PopupManager. It has to be closed by explicitly calling base.Close()")]
	public bool NoForceClose = false;

	[Tooltip("Can this popup be shown while playing poker?")]
	public bool ShowInPoker = false;

	[Tooltip("Can this popup be shown while browsing the shop?")]
	public bool ShowInShop = false;

    [Tooltip("Can this popup be shown while the tutorial is active?")]
    public bool ShowInTutorial = false;

	[Tooltip("Higher = more priority.")]
	public int Priority = 0;

	[Tooltip("Show a nice animation when showing and closing the popup.")]
	public bool Animated;

	[Tooltip("Should the popup block other input or not (black overlay behind the popup).")]
	public bool UseBlocker = false;

	[HideInInspector]
	public bool IsInstant = false;

    public string tagName = "default";

    /// <summary>
    /// The default check returns true for any argument.
    /// </summary>
    public virtual bool CustomCheck(object _object = null)
	{
		return true;
	}

	public virtual void CustomStart(object _object = null)
	{
        
	}

	public virtual void TriggeredAction(object _object = null)
	{

	}

	/// <summary>
	/// An animated popup stays active and visible while it shrinks to zero over 0.25 seconds.
	/// PopupManager is told only when the tween completes.
	/// </summary>
	public virtual void Close(bool _checkForNextPopup = true, bool _forceClosed = false)
	{

		if (Animated)
		{
			// iTween calls onPopupCloseComplete by name on this gameObject and passes
			// _checkForNextPopup, so renaming that method breaks the animated close.
			iTween.ScaleTo(gameObject, iTween.Hash("time", .25f, "scale", Vector3.zero, "onComplete", "onPopupCloseComplete", "onCompleteTarget", gameObject, "onCompleteParams", _checkForNextPopup));
		}
		else
		{
			// Reports the close before hiding the popup, and asks for the next popup only after
			// this one is hidden.
			Singleton<PopupManager>.Instance.ClosedPopup(this);
			NGUITools.SetActive(gameObject, false);
			if (_checkForNextPopup)
            {
                Singleton<PopupManager>.Instance.CheckForPopup();
            }
		}
	}

	private void onPopupCloseComplete(object _params)
	{
        Singleton<PopupManager>.Instance.ClosedPopup(this);
        bool checkForNextPopup = (bool)_params;
        

		// The scale is left at zero; nothing here restores it.
		NGUITools.SetActive(gameObject, false);

        if (checkForNextPopup)
        {
            Singleton<PopupManager>.Instance.CheckForPopup();
        }
	}
}
