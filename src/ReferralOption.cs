/*
 * Carries out the referral share action chosen in the inspector when its button is pressed. Each
 * action builds a localized message by filling placeholders with the referral code, a link and
 * sometimes the reward. It hands the message to the clipboard, an email composer, Facebook or a
 * share manager, then logs an analytics event. ReferralMenu reads the platform flags to decide
 * whether the option is shown.
 */
using Facebook.Unity;
using Prime31;
using System;
using UnityEngine;

public class ReferralOption : MonoBehaviour
{
	public enum Option
	{
		NONE,
		COPY_CODE,
		SHARE,
		EMAIL_FRIEND,
		SHARE_ON_FACEBOOK,
		SHARE_APP_FACEBOOK
	}

	/// <summary>
	/// NONE has no case, so a press does nothing.
	/// </summary>
	public ReferralOption.Option ChosenOption;

	[Header("Select platforms:")]
	public bool Android;

	public bool Amazon;

	public bool iOS;

	public bool Steam;

	public bool WebStandAlone;

	public bool WebFacebook;

	private string oneLink = "http://m.onelink.me/ONELINK_ID";

	private void handleOption()
	{
		// The analytics event is logged after the action call returns, whatever the action's
		// outcome.
		switch (this.ChosenOption)
		{
		case ReferralOption.Option.COPY_CODE:
			this.copyCode();
			Singleton<AnalyticsHandler>.Instance.DeltaReferralActionEvent("ShareCopyCode");
			break;
		case ReferralOption.Option.EMAIL_FRIEND:
			this.sendMail();
			Singleton<AnalyticsHandler>.Instance.DeltaReferralActionEvent("ShareEmail");
			break;
		case ReferralOption.Option.SHARE_ON_FACEBOOK:
			this.shareOnFacebook();
			Singleton<AnalyticsHandler>.Instance.DeltaReferralActionEvent("ShareOnFacebook");
			break;
		case ReferralOption.Option.SHARE_APP_FACEBOOK:
			this.shareApp();
			Singleton<AnalyticsHandler>.Instance.DeltaReferralActionEvent("ShareAppOnFacebook");
			break;
		case ReferralOption.Option.SHARE:
			this.shareGeneric();
			Singleton<AnalyticsHandler>.Instance.DeltaReferralActionEvent("ShareGeneric");
			break;
		}
	}

	private void copyCode()
	{
		string message = Localization.Get("referral_referafriend_message5");
		// *[1] becomes the referral code in double quotes and *[2] the link held in oneLink.
		message = message.Replace("*[1]", "\"" + Singleton<ReferralController>.Instance.GetReferralCode() + "\"").Replace("*[2]", this.oneLink);
		UniPasteBoard.SetClipBoardString(message);
	}

	private void sendMail()
	{
		string subject = Localization.Get("freechips_emailsubject");
		string message = Localization.Get("referral_referafriend_message5");
		message = message.Replace("*[1]", "\"" + Singleton<ReferralController>.Instance.GetReferralCode() + "\"").Replace("*[2]", this.oneLink);
		EtceteraAndroid.showEmailComposer(string.Empty, subject, message, false);
	}

	private void shareOnFacebook()
	{
		string message = Localization.Get("referral_referafriend_message3");
		// Here a bare * takes the quoted code, and line breaks are percent-encoded as CR LF before
		// the text goes to Facebook's ShareLink.
		message = message.Replace("*", "\"" + Singleton<ReferralController>.Instance.GetReferralCode() + "\"");
		message = message.Replace("\n", "%0D%0A");
		FB.ShareLink(new Uri("https://www.facebook.com/FACEBOOK_PAGE_ID"), "Governor of Poker 3", message, new Uri("http://www.game.example/wp-content/app_page_share.jpg"), OnShareResult);
	}

	private void shareApp()
	{
		FB.Mobile.AppInvite(new Uri("https://fb.me/APP_LINK_ID"), new Uri("http://www.game.example/wp-content/app_page_share.jpg"), OnAppInviteResult);
	}

	private void shareGeneric()
	{
		string message = Localization.Get("referral_referafriend_message4");
		// Three placeholders are filled: the quoted code, the referral reward and the link.
		message = message.Replace("*[1]", "\"" + Singleton<ReferralController>.Instance.GetReferralCode() + "\"").Replace("*[2]", Singleton<ReferralController>.Instance.GetReferralReward().ToString()).Replace("*[3]", this.oneLink);
		Singleton<ShareManager>.Instance.Share("Governor of Poker 3", "Governor of Poker 3", message);
	}

	private void OnAppInviteResult(IAppInviteResult _result)
	{
		if (this.resultSuccess(_result))
		{
			Debug.Log("IAppInviteResult: Succes");
		}
	}

	private void OnShareResult(IShareResult _result)
	{
		if (this.resultSuccess(_result))
		{
			Debug.Log("IShareResult: Success");
		}
	}

	/// <summary>
	/// Success needs a non-null result with no error, no cancel and a non-empty raw result; the
	/// callbacks log only when this holds.
	/// </summary>
	private bool resultSuccess(IResult _result)
	{
		return _result != null && string.IsNullOrEmpty(_result.Error) && !_result.Cancelled && !string.IsNullOrEmpty(_result.RawResult);
	}

	public void ButtonPressed()
	{
		this.handleOption();
	}
}
