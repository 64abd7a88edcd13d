/*
 * Shows the player's referral code and only the share options flagged for the running build
 * platform. Options move between the grid and an inactive holder each time the menu is enabled, so
 * the grid lays out only the enabled ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReferralMenu : PopupBase
{
	public List<ReferralOption> Options = new List<ReferralOption>();

	public UILabel CodeLabel;

	public UIGrid Grid;

	public GameObject InactiveHolder;

	private void OnEnable()
	{
		this.CodeLabel.text = Singleton<ReferralController>.Instance.GetReferralCode();
		this.updateMenu();
	}

	private void updateMenu()
	{
		// Each option is first hidden, then shown if any of its platform flags matches YConfig's
		// buildPlatform string; an option with no matching flag stays hidden.
		for (int i = 0; i < this.Options.Count; i++)
		{
			this.toggleOption(this.Options[i], false);
			if (this.Options[i].Android && Singleton<YConfig>.Instance.Config.buildPlatform == "android")
			{
				this.toggleOption(this.Options[i], true);
			}
			if (this.Options[i].Amazon && Singleton<YConfig>.Instance.Config.buildPlatform == "amazon_kindle")
			{
				this.toggleOption(this.Options[i], true);
			}
			if (this.Options[i].iOS && Singleton<YConfig>.Instance.Config.buildPlatform == "ios")
			{
				this.toggleOption(this.Options[i], true);
			}
			if (this.Options[i].WebStandAlone && Singleton<YConfig>.Instance.Config.buildPlatform == "standalone")
			{
				this.toggleOption(this.Options[i], true);
			}
			if (this.Options[i].WebFacebook && Singleton<YConfig>.Instance.Config.buildPlatform == "facebook")
			{
				this.toggleOption(this.Options[i], true);
			}
			if (this.Options[i].Steam && Singleton<YConfig>.Instance.Config.buildPlatform == "steam")
			{
				this.toggleOption(this.Options[i], true);
			}
		}
		this.Grid.Reposition();
		NGUITools.SetActive(this.Grid.gameObject, false);
		NGUITools.SetActive(this.Grid.gameObject, true);
	}

	/// <summary>
	/// Reparenting keeps hidden options out of the grid's layout.
	/// </summary>
	private void toggleOption(ReferralOption _option, bool _toggle)
	{
		NGUITools.SetActive(_option.gameObject, _toggle);
		if (_toggle)
		{
			_option.transform.parent = this.Grid.transform;
		}
		else
		{
			_option.transform.parent = this.InactiveHolder.transform;
		}
	}

	/// <summary>
	/// Queues the FriendsMenu popup with an argument array holding a mode string and false.
	/// </summary>
	public void OpenReferralMenu()
	{
		object _object = new object[]
		{
			"open_referral",
			false
		};
		Singleton<PopupManager>.Instance.AddToQueue("FriendsMenu", _object, true, "default");
	}
}
