/*
 * Popup where a player enters a friend's referral code. ButtonReceivePressed sends the code to the
 * server and shows a spinning loader, and ReferralController later passes the server's answer to
 * OnReferralActivated. A successful activation credits any chips reward and closes the popup,
 * while the two refusal results show a warning and bring the button back. Editing the input hides
 * the warning again.
 */
using UnityEngine;
using System.Collections.Generic;
using com.norvira.gop_tt.communications.api;

public class ReferFriendMenu : PopupBase 
{
	public UIInput CodeInput;
	public UILabel HintReceiveLabel;
	public UILabel WarningLabel;
	public UISprite LoadingSprite;
	public GameObject ReceiveButton;
	public UILabel ButtonLabel;

	private bool mLoading;
	private Vector3 mLoaderRotation = Vector3.zero;
	
	private void Awake()
	{
		// Subscribed once, in Awake, and removed in OnDestroy.
		ReferralController.Instance.OnReferralActivated += OnReferralActivated;
	}

	private void OnDestroy()
	{
		if (ReferralController.HasInstance())
			ReferralController.Instance.OnReferralActivated -= OnReferralActivated;
	}

	public override void CustomStart(object _object = null)
	{
		base.CustomStart(_object);

		List<string> replaces = new List<string>();
		// The reward amount fills the placeholder in both localized strings.
		replaces.Add(ReferralController.Instance.GetReferralReward().ToString());

		HintReceiveLabel.text = LocalizationController.Instance.Localize(HintReceiveLabel, "referral_referfriend_hint3", replaces);
		ButtonLabel.text = LocalizationController.Instance.Localize(ButtonLabel, "referral_referfriend_buttontitle",replaces);
		NGUITools.SetActive(WarningLabel.gameObject, false);
		NGUITools.SetActive(LoadingSprite.gameObject, false);
		NGUITools.SetActive(ReceiveButton.gameObject, true);
	}

	private void Update()
	{
		if (mLoading)
		{
			LoadingSprite.transform.localEulerAngles = mLoaderRotation;
			// Turns 45 degrees per frame, so the spin speed follows the frame rate.
			mLoaderRotation.z -= 45f;
		}
	}
	
	private void OnReferralActivated(ReferralActivateResponse _reponse)
	{
		mLoading = false;
		NGUITools.SetActive(LoadingSprite.gameObject, false);

		switch (_reponse.Result)
		{
		case "ACTIVATED":
			switch (_reponse.Type)
			{
			case "chips":
				Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("GRIND", "submitReferralCodeReward", (int)_reponse.Amount);
				Singleton<UserGameInfo>.Instance.AddGolChipsXp(0, _reponse.Amount);
				break;
			}
			// Any ACTIVATED result closes the popup, whatever the reward type.
			Close();
			break;
			
		case "ALREADY_ACTIVATED":
			WarningLabel.text = Singleton<LocalizationController>.Instance.Localize( WarningLabel, "referral_referfriend_warningactivated");
			NGUITools.SetActive(WarningLabel.gameObject, true);
			NGUITools.SetActive(ReceiveButton.gameObject, true);
			break;
	
		case "CANNOT_ACTIVATE":
			WarningLabel.text = Singleton<LocalizationController>.Instance.Localize( WarningLabel, "referral_referfriend_warningexisting");
			NGUITools.SetActive(WarningLabel.gameObject, true);
			NGUITools.SetActive(ReceiveButton.gameObject, true);
			break;

		default:
			break;
		}
	}
	
	public void OnInputChanged()
	{
		NGUITools.SetActive(WarningLabel.gameObject, false);
	}
	
	public void ButtonReceivePressed()
	{
		if (string.IsNullOrEmpty(CodeInput.value))
		{
			return;
		}

		Singleton<ExternalCommunicator>.Instance.userService.ActivateReferrer( CodeInput.value);
		
		NGUITools.SetActive(LoadingSprite.gameObject, true);
		// The button stays hidden until a refusal result brings it back, so no second code is
		// submitted while one is pending.
		NGUITools.SetActive(ReceiveButton.gameObject, false);
		NGUITools.SetActive(WarningLabel.gameObject, false);
		mLoading = true;
	}
}
