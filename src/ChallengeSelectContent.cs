/*
 * Holds the rookie and royal option buttons, passes a press up through OnChallengePressed and then
 * deselects the other button. Init fills each button from the controller's config, hides a button
 * whose config is missing, and preselects royal when the player can afford its fee.
 */
using UnityEngine;
using System;

public class ChallengeSelectContent : MonoBehaviour 
{
	public ChallengeSelectButton challenge1;
	public ChallengeSelectButton challenge2;
	public Action< ChallengeConfigData > OnChallengePressed;
	public UILabel mainPopupTitle;

	public void Awake()
	{
		challenge1.OnChallengePressed += OnChallengePressedHandler;
		challenge2.OnChallengePressed += OnChallengePressedHandler;
	}

	void OnChallengePressedHandler(ChallengeConfigData config)
	{
		// ChallengePopup subscribes to this in Open and stores the config as its selected one.
		OnChallengePressed(config);
		// The pressed button survives this step because its selected flag is set only after the
		// event returns.
		challenge1.Deselect();
		challenge2.Deselect();
	}

	public void Init()
	{
		mainPopupTitle.text = Localization.Get("challenge_title_main");
		ChallengeConfigData rookie = Singleton<ChallengeController>.Instance.GetChallengeConfigDataByIdentifier( "rookie" );
		ChallengeConfigData royal  = Singleton<ChallengeController>.Instance.GetChallengeConfigDataByIdentifier( "royal"  );

		if(rookie != null)
		{
			challenge1.Init(rookie);
		}
		else
		{
			NGUITools.SetActive(challenge1.gameObject, false);
		}

		if(royal != null)
		{
			challenge2.Init(royal);
		}
		else
		{
			NGUITools.SetActive(challenge2.gameObject, false);
		}

		// For example, a royal fee of 500 with 600 gold preselects royal; otherwise rookie is
		// selected, which also sets the popup's selected config through the event chain.
		if(royal != null && Singleton<UserGameInfo>.Instance.gold >= royal.admissionFee)
		{
			challenge2.Select();
		}
		else
		{
			challenge1.Select();
		}
	}
}
