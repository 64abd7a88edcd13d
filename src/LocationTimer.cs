/*
 * Countdown label that recomputes the remaining seconds each frame from the time elapsed since
 * StarTimer. When it reaches zero it shows 00:00:00 and raises OnTimeZero. The UILabel on the same
 * object is fetched lazily on first start or stop.
 */
using System;
using UnityEngine;

public class LocationTimer : MonoBehaviour
{
	public Action OnTimeZero = null;

	private UILabel mTimeText = null;
	private double mTimeLeft = 0;
	private double mStartTime = 0;
	private double mStartTimeLeft = 0;
	private bool mIsActive = false;
	bool mInited = false;

	private void init()
	{
		if(mInited)
		{
			return;
		}
		mTimeText = GetComponent<UILabel>();
		mInited = true;
	}

	private void Update()
	{		
		if(!mIsActive)
		{
			return;
		}
		
		// Remaining time is the initial amount minus the seconds elapsed; for example, started
		// with 120 at time 1000, at 1030 it is 90.
		mTimeLeft = mStartTimeLeft -(Singleton<TimeManager>.Instance.getUnixTimeSeconds()-mStartTime);
		
		if(mTimeLeft <= 0)
		{
			StopTimer();
			return;
		}
		
		mTimeText.text = UITools.FormatTimeSeconds(mTimeLeft);
	}

	public void StarTimer(double _timeLeft)
	{
		init();
		// A non-positive time shows TBA and does not start counting.
		if (_timeLeft <= 0)
		{
			mTimeText.text = "TBA";
			return;
		}
		mStartTime = Singleton<TimeManager>.Instance.getUnixTimeSeconds();
		mStartTimeLeft = _timeLeft;
		mIsActive = true;
	}

	public void StopTimer(string _replaceText="")
	{        
		init();
		// Only the default empty text counts as reaching zero and fires OnTimeZero; any
		// replacement text stops the timer without raising the event.
		if(_replaceText == string.Empty)
		{
			mTimeText.text = "00:00:00"; // zero Time
			if (OnTimeZero != null)
			{
				OnTimeZero();
			}
		}
		else
		{
			mTimeText.text = _replaceText;
		}
		mIsActive = false;
	}

	public bool IsActive()
	{
		return mIsActive;
	}
}
