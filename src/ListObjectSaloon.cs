/*
 * Drives one saloon entry in the saloon selection popup. The popup calls SetInfo first, which
 * fills the labels and preview image from a Location and resets the entry to unlocked, and may
 * then call SetLock with a reason code. Selection only changes the outline colour. Locking swaps
 * the locked and unlocked holders and recolours the header. SaloonPressed starts a game in the
 * stored location unless the entry is locked.
 */
using com.norvira.gop_tt.client.worldnav.model;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ListObjectSaloon : MonoBehaviour
{
	/// <summary>
	/// Reason codes accepted by SetLock; each maps to a localization key made of saloon_select_
	/// plus the code.
	/// </summary>
	public const string BIG_WIN_IN_PROGRESS = "locked_bigwin";

	public const string LEVEL_TOO_LOW = "level_too_low";

	public const string TOO_MANY_OPEN = "too_many_open";

	public const string MAINTENANCE = "in_maintenance";

	public const string COMING_SOON = "coming_soon";

	public UILabel NameLabel;

	public UILabel TypeLabel;

	public UILabel PlayerAmountLabel;

	public UILabel BuyinRangeLabel;

	public UILabel FooterLabel;

	public UISprite OutlineSprite;

	public UISprite HeaderSprite;

	public UITexture PreviewTexture;

	public GameObject LockedHolder;

	public GameObject UnlockedHolder;

	public UILabel LockReasonLabel;

	private UnityEngine.Color32 mOutlineColorNormal = new UnityEngine.Color32(253, 246, 214, 255);

	private UnityEngine.Color32 mOutlineColorSelected = new UnityEngine.Color32(229, 255, 0, 255);

	private UnityEngine.Color32 mHeaderColorOpen = new UnityEngine.Color32(84, 137, 186, 255);

	private UnityEngine.Color32 mHeaderColorClosed = new UnityEngine.Color32(195, 53, 52, 255);

	private int mViewId;

	private Location mLocation;

	private SaloonSelectPopup mSaloonSelectPopup;

	private bool mIsLocked;

	public void SetInfo(bool _selected, int _viewId, Location _loc, SaloonSelectPopup _popup)
	{
		// Every call starts unlocked, so a reused entry does not keep the lock of the location it
		// showed before; callers lock it afterwards with SetLock.
		this.setLock(false, string.Empty);
		this.SetSelected(_selected);
		this.mViewId = _viewId;
		this.mLocation = _loc;
		this.mSaloonSelectPopup = _popup;
		this.NameLabel.text = Localization.Get(this.mLocation.languageKeyName);
		this.TypeLabel.text = Localization.Get(this.mLocation.type.ToString());
		this.PlayerAmountLabel.text = string.Concat(new object[]
		{
			this.mLocation.pokerTemplate.seatCount,
			" ",
			Localization.Get("area_playerscaps")
		});
		// One figure is shown when both bounds match, otherwise a min - max range, each shortened
		// by UITools.ShortFormatNumber.
		if (this.mLocation.minBuyin != this.mLocation.maxBuyin)
		{
			this.BuyinRangeLabel.text = UITools.ShortFormatNumber(this.mLocation.minBuyin, 1000) + " - " + UITools.ShortFormatNumber(this.mLocation.maxBuyin, 1000);
		}
		else
		{
			this.BuyinRangeLabel.text = UITools.ShortFormatNumber(this.mLocation.minBuyin, 1000);
		}
		string url = this.mLocation.pokerTemplate.multiTableImageUrlHD;
		// The SD image is used whenever its URL is non-empty; the HD URL is the fallback.
		if (this.mLocation.pokerTemplate.multiTableImageUrlSD != string.Empty)
		{
			url = this.mLocation.pokerTemplate.multiTableImageUrlSD;
		}
		if (url != string.Empty)
		{
			Singleton<ExternalImageLoader>.Instance.LoadImageFromWWWOrCache(url, delegate(Texture tex)
			{
				// The load can finish after this entry is destroyed; destroyed Unity objects
				// compare equal to null, so the callback stops there.
				if (this == null)
				{
					return;
				}
				if (tex != null)
				{
					this.PreviewTexture.mainTexture = tex;
					this.PreviewTexture.width = 512;
					this.PreviewTexture.height = 512;
				}
			}, string.Empty, false);
		}
	}

	/// <summary>
	/// Unknown or null reasons change nothing, leaving whatever state SetInfo set.
	/// </summary>
	public void SetLock(string _reason)
	{
		string reason = _reason;
		if (reason != null)
		{
			Dictionary<string, int> reasonCases = new Dictionary<string, int>(5)
			{
				{
					"locked_bigwin",
					0
				},
				{
					"level_too_low",
					1
				},
				{
					"too_many_open",
					2
				},
				{
					"in_maintenance",
					3
				},
				{
					"coming_soon",
					4
				}
			};
			int reasonCase;
			if (reasonCases.TryGetValue(reason, out reasonCase))
			{
				switch (reasonCase)
				{
				case 0:
					this.setLock(true, "saloon_select_locked_bigwin");
					return;
				case 1:
					this.setLock(true, "saloon_select_level_too_low");
					return;
				case 2:
					this.setLock(true, "saloon_select_too_many_open");
					return;
				case 3:
					this.setLock(true, "saloon_select_in_maintenance");
					return;
				case 4:
					this.setLock(true, "saloon_select_coming_soon");
					return;
				}
			}
		}
	}

	public void SetSelected(bool _toggle)
	{
		if (_toggle)
		{
			this.OutlineSprite.color = this.mOutlineColorSelected;
		}
		else
		{
			this.OutlineSprite.color = this.mOutlineColorNormal;
		}
	}

	/// <summary>
	/// Shared by SetInfo to unlock and SetLock to lock. A * in the localized text becomes the
	/// location's required level, so a text reading "Reach level *" with reqLevel 12 shows "Reach
	/// level 12".
	/// </summary>
	private void setLock(bool _toggle, string _reason = "")
	{
		this.mIsLocked = _toggle;
		NGUITools.SetActive(this.LockedHolder, _toggle);
		NGUITools.SetActive(this.UnlockedHolder, !_toggle);
		string reasonText = Localization.Get(_reason);
		if (reasonText.Contains("*"))
		{
			reasonText = reasonText.Replace("*", this.mLocation.reqLevel.ToString());
		}
		this.LockReasonLabel.text = reasonText;
		if (_toggle)
		{
			this.HeaderSprite.color = this.mHeaderColorClosed;
		}
		else
		{
			this.HeaderSprite.color = this.mHeaderColorOpen;
		}
	}

	/// <summary>
	/// Ignored while locked; otherwise starts a game at the stored location uid for the stored view
	/// id, then closes the owning popup.
	/// </summary>
	public void SaloonPressed()
	{
		if (this.mIsLocked)
		{
			return;
		}
		Singleton<PokerGamesController>.Instance.StartPokerGame(string.Empty, this.mLocation.uid, false, 0, this.mViewId, 0L, false, false, false, true);
		this.mSaloonSelectPopup.Close(true, false);
	}
}
