/*
 * Draws a friends-menu tab in an active or inactive style and shows its counters. Init must run
 * before Toggle, because it looks up the edge, background and mask sprites by child name. The
 * active style shows the mask and uses the blue colour, a height of 119 and depths from 5. The
 * inactive style hides the mask and uses grey, a height of 98 and depths from 0.
 */
using UnityEngine;

public class FriendsMenuTab : MonoBehaviour
{
	public int TabId;
	public UIWidget MainWidget;
	public UILabel CounterLabel;
	public UILabel CounterIconLabel;
	private UISprite mEdge;
	private UISprite mBackground;
	private UISprite mBackgroundMask;
	/// <summary>
	/// Never assigned, so the inactive depths are 0, 1 and 2.
	/// </summary>
	private int MinDepthInactive;
	private bool mIsActive;
	/// <summary>
	/// Lets Init be called repeatedly while the child lookup runs only once.
	/// </summary>
	private bool mInited;
	private Color32 mColorActive = new Color32(84, 137, 186, 255);
	private Color32 mColorInactive = new Color32(128, 122, 124, 255);
	private int mHeightActive = 119;
	private int mHeightInactive = 98;
	private int MinDepthActive = 5;

	public void Init()
	{
		if (this.mInited)
		{
			return;
		}
		this.mInited = true;
		this.mEdge = base.transform.FindChild("Sprite - Edge").GetComponent<UISprite>();
		this.mBackground = base.transform.FindChild("Sprite - Background").GetComponent<UISprite>();
		this.mBackgroundMask = this.mBackground.transform.FindChild("Sprite - Mask").GetComponent<UISprite>();
	}

	public void SetCounter(int _amount)
	{
		this.CounterLabel.text = _amount.ToString();
	}

	public void SetCounterIcon(int _amount)
	{
		if (this.CounterIconLabel != null)
		{
			// A count of zero or less hides the icon instead of showing a number.
			if (_amount < 1)
			{
				NGUITools.SetActive(this.CounterIconLabel.gameObject, false);
			}
			else
			{
				this.CounterIconLabel.text = _amount.ToString();
				NGUITools.SetActive(this.CounterIconLabel.gameObject, true);
			}
		}
	}

	public void Toggle(bool _toggle)
	{
		this.toggleTab(_toggle);
	}

	private void toggleTab(bool _toggle)
	{
		NGUITools.SetActive(this.mBackgroundMask.gameObject, _toggle);
		if (_toggle)
		{
			this.mBackground.color = this.mColorActive;
			this.mBackgroundMask.color = this.mColorActive;
			this.MainWidget.height = this.mHeightActive;
			this.mBackground.depth = this.MinDepthActive;
			this.mBackgroundMask.depth = this.MinDepthActive + 1;
			this.mEdge.depth = this.MinDepthActive + 2;
		}
		else
		{
			this.mBackground.color = this.mColorInactive;
			this.mBackgroundMask.color = this.mColorInactive;
			this.MainWidget.height = this.mHeightInactive;
			this.mBackground.depth = this.MinDepthInactive;
			this.mBackgroundMask.depth = this.MinDepthInactive + 1;
			this.mEdge.depth = this.MinDepthInactive + 2;
		}
	}
}
