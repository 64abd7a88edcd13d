/*
 * Shows a big-win event's chip total and starts a countdown for it, relaying the timer's zero
 * event to OnTimerIsZero. Awake subscribes to the timer, so the timer must be assigned by then.
 */
using System;
using UnityEngine;

public class LeaderBoardHeaderComponent : MonoBehaviour
{
	public LocationTimer timer;
	public UILabel chips;
	
	public Action OnTimerIsZero;
	
	
	private void Awake() 
	{
		timer.OnTimeZero += OnTimeZero;
	}
	
	public void UpdateData(int bigWinId, long chipsAmount)
	{
		Debug.Log("UpdateData: " + bigWinId + ", " + chipsAmount);
		chips.text = UITools.StringFormatCurrency(chipsAmount);
		timer.StarTimer(Singleton<BigWinEventController>.Instance.GetBigWinTimeLeft(bigWinId));
	}
	
	private void OnTimeZero()
	{
		if (OnTimerIsZero != null) OnTimerIsZero();
	}
	
	
}
