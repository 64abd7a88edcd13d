using System;
using UnityEngine;

/// <summary>
/// Leaderboard Top Bar Normal
/// Handles the regular chip equivalent top bar for custom leaderboards, as well as the toggle for the user's friends.
/// </summary>
public class LbTopBarNormal : MonoBehaviour
{
	public UISprite Icon;
	public UILabel TitleLabel;
	public UILabel TimerTitleLabel;
	public UILabel TimerLabel;
	public GameObject CheckMarkObject;

	private double countDownTimer = 0.0;
	private bool isActive = false;
	private bool showFriendsOnly = false;
	private LbTypeData mTypeData;

	private void OnEnable()
	{
		// Setup friends check mark
		showFriendsOnly = false;
		NGUITools.SetActive(CheckMarkObject, showFriendsOnly);
	}

	public void InitBar(LbTypeData _typeData)
	{
		// Save
		mTypeData = _typeData;

		// Setup friends check mark
		NGUITools.SetActive(CheckMarkObject, showFriendsOnly);

		// Set Data
		countDownTimer = mTypeData.resetTime - Singleton<TimeManager>.Instance.getUnixTimeSeconds();
		TimerLabel.text = UITools.FormatTimeDays(countDownTimer);

		// Special Event name
		if(_typeData.isSpecialEvent)
		{
			TitleLabel.text = Localization.Get("leaderboard_title_special");
		}
		else
		{
			TitleLabel.text = Localization.Get("leaderboard_title");
		}

		isActive = true;
	}

	private void Update()
	{
		if(isActive)
		{
			// Scaled time, unlike the big win bar, so this countdown follows Time.timeScale.
			countDownTimer -= Time.deltaTime;
			if(countDownTimer <= 0)
			{
				countDownTimer = 0;
				isActive = false;

				// Reported once, since isActive is cleared before the call and only InitBar sets
				// it again.
				Singleton<LeaderboardController>.Instance.TimeUp(mTypeData.typeId);
			}

			TimerLabel.text = UITools.FormatTimeDays(countDownTimer);
		}
	}

	private void OnDisable()
	{
		isActive = false;
	}

	#region UI Triggers

	/// <summary>
	/// Action for the friends button when directly pressed from the UI.
	/// </summary>
	public void FriendsButtonPressed()
	{
		// Show
		Singleton<LeaderboardController>.Instance.ToggleFriendsList();

		// Handle Check mark
		showFriendsOnly = !showFriendsOnly;
		NGUITools.SetActive(CheckMarkObject, showFriendsOnly);
	}

	#endregion
}
