/*
 * Counts down to an end time given in seconds, starting from the server clock (milliseconds
 * divided by 1000), and writes the remaining time to a label each frame while active.
 */
using UnityEngine;

public class DateStartEndTimer : MonoBehaviour
{
	public UILabel TimeLabel;

	private double mEndTime;
	private double mTimer;

	private bool mTimerActive;

	void Update()
	{
		if (!mTimerActive)
		{
			return;
		}

		mTimer -= Time.deltaTime;

		// On reaching zero the value clamps to 0 and the timer stops, but the label still updates
		// this frame and shows zero. An end time already in the past clamps on the first active
		// frame.
		if (mTimer <= 0)
		{
			mTimer = 0;
			StopTimer();
		}

		if (TimeLabel != null)
		{
			TimeLabel.text = UITools.FormatTimeSeconds(mTimer);
		}
	}

	public void SetTimer(double _endTime, bool _startImmediatly = false)
	{
		mTimerActive = false;
		mEndTime = _endTime;
		mTimer = _endTime - (Singleton<TimeManager>.Instance.serverTime / 1000d);

		if (_startImmediatly)
		{
			StartTimer();
		}
	}

	public void StartTimer()
	{
		mTimerActive = true;
	}

	public void StopTimer()
	{
		mTimerActive = false;
	}
}
