/*
 * Shows one selectable challenge option: Init fills in the entry fee, the top chip prize range and
 * an optional leaderboard prize from a config, and clears the selection. Select and Deselect
 * toggle the check mark and play the chest's open or close animation, and Select raises
 * OnChallengePressed with the config.
 */
using UnityEngine;
using Spine.Unity;
using System;

public class ChallengeSelectButton : MonoBehaviour 
{
	public UILabel entryFeeValue;
	public UILabel topPrizeChipsValue;
	public UILabel topPrizeSubValues;
	public SkeletonAnimation chest;
	public UILabel topPrizeLeaderboard;
	public GameObject leaderboardIcon;
	public GameObject checkMark;

	private int challengeId;
	public ChallengeConfigData config;
	public Action<ChallengeConfigData> OnChallengePressed;
	public bool challengeSelected = false; 

	public void Init(ChallengeConfigData challengeConfigData)
	{
		NGUITools.SetActive(checkMark, false);
		challengeSelected = false;
		config = challengeConfigData;
		entryFeeValue.text 		= config.admissionFee.ToString();
		topPrizeChipsValue.text = "$ " + UITools.ShortFormatNumber(config.topPrizeChipsMinValue, 1000) + " - " + UITools.ShortFormatNumber(config.topPrizeChipsMaxValue, 1000);
		// The leaderboard icon and label appear only for a positive value, and zero or less hides
		// both.
		if(config.topPrizeLeaderboardValue <= 0)
		{
			NGUITools.SetActive(leaderboardIcon, false);
			NGUITools.SetActive(topPrizeLeaderboard.gameObject, false);
		}
		else
		{
			NGUITools.SetActive(leaderboardIcon, true);
			NGUITools.SetActive(topPrizeLeaderboard.gameObject, true);
			topPrizeLeaderboard.text = config.topPrizeLeaderboardValue.ToString();
		}
	}

	void Update()
	{
	}

	public void ChallengePressed()
	{
		Select();
	}

	public void Select()
	{
		// The flag makes a repeated Select a no-op, so the event fires once per selection.
		if(!challengeSelected)
		{
			NGUITools.SetActive(checkMark, true);
			chest.AnimationState.SetAnimation(0, "open", false);

			// The event fires before challengeSelected becomes true, so when
			// ChallengeSelectContent's handler deselects both buttons, this button's Deselect
			// finds the flag false and keeps its check mark and open chest.
			if(OnChallengePressed != null)
			{
				OnChallengePressed(config);
			}
			challengeSelected = true;
		}
	}

	public void Deselect()
	{
		if(challengeSelected)
		{
			NGUITools.SetActive(checkMark, false);
			challengeSelected = false;
			chest.AnimationState.SetAnimation(0, "close", false);
		}
	}
}
