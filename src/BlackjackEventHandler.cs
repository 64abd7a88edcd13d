/*
 * Acts as a shared relay: any code can call one of these methods to raise the matching event for
 * all subscribers, passing its arguments straight through. Each method checks for a null delegate
 * first, so calling it when nothing has subscribed does nothing instead of throwing.
 */
using com.norvira.gop_tt.communications.smartfox.services;
using System;
using UnityEngine;

public class BlackjackEventHandler : Singleton<BlackjackEventHandler>
{

	public event Action<string, int, double> OnProcessBjAction;
	public event Action OnSplitCards;
	public event Action OnLeaveRoom;
	public event Action<float> OnSfResponseTimeReport;
	public event Action<BaseClientServerServiceComponent.ConnectionState> OnSfStatusReport;

	public void ProcessBjAction(string _action, int _handId, double _betAmount)
	{
		if (OnProcessBjAction != null)
		{
			OnProcessBjAction(_action,_handId,_betAmount);
		}
	}

	public void SplitCards()
	{
		if (OnSplitCards != null)
		{
			OnSplitCards();
		}
	}

	public void LeaveRoom()
	{
		if (OnLeaveRoom != null)
		{
			OnLeaveRoom();
		}
	}

	public void ReportSfStatusReport(BaseClientServerServiceComponent.ConnectionState state)
	{
		if (OnSfStatusReport != null)
		{
			OnSfStatusReport(state);
		}
	}

	public void ReportSfResponseTime(float value)
	{
		if (OnSfResponseTimeReport != null)
		{
			OnSfResponseTimeReport(value);
		}
	}

}
