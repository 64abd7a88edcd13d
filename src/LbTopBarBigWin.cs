using UnityEngine;

/// <summary>
/// Leaderboard Top Bar Big Win
/// Handles the top bar of big win equivalent custom leaderboard, which displays a pot of chips and gold.
/// </summary>
public class LbTopBarBigWin : MonoBehaviour
{
	public UISprite Icon;
	public UILabel TitleLabel;
	public UILabel TimerTitleLabel;
	public UILabel TimerLabel;
	public UILabel ChipsPotLabel;
	public UILabel GoldPotLabel;

	private double countDownTimer = 0.0;
	private bool isActive = false;
	private LbTypeData mTypeData;

	public void InitBar(LbTypeData _typeData)
	{
		// Save
		mTypeData = _typeData;

		// Set Data
		ChipsPotLabel.text = UITools.StringFormatCurrency(_typeData.bwChipsPot);
		GoldPotLabel.text = UITools.StringFormatCurrency(_typeData.bwGoldPot);

		// Seconds left until reset, from server reset time minus current Unix time; a past reset
		// gives a negative value, which Update clamps to zero on its first frame.
		countDownTimer = mTypeData.resetTime - Singleton<TimeManager>.Instance.getUnixTimeSeconds();
		TimerLabel.text = UITools.FormatTimeDays(countDownTimer);

		isActive = true;
	}

	private void Update()
	{
		if(isActive)
		{
			// Unscaled time keeps the countdown running when Time.timeScale is changed.
			countDownTimer -= Time.unscaledDeltaTime;
			if(countDownTimer <= 0)
			{
				countDownTimer = 0;
				isActive = false;
			}

			TimerLabel.text = UITools.FormatTimeDays(countDownTimer);
		}
	}

	/// <summary>
	/// Stops the countdown while hidden; InitBar must run again to restart it, which recomputes the
	/// time from the clock.
	/// </summary>
	private void OnDisable()
	{
		isActive = false;
	}
}
