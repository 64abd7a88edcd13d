/*
 * Popup that takes a boxed int user id and, on report, sends an offensive-nickname report plus
 * analytics, then closes; cancel only closes.
 */
using UnityEngine;

public class ReportUsernameView : PopupBase 
{
	private int mUserId = 0;

	public override void CustomStart(object _object = null)
	{
		this.mUserId = (int)_object;
	}

	public void OnCancel()
	{
		Close();
	}

	public void OnReport()
	{
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.userService.ReportPlayer(this.mUserId, ReportPlayer.REPORTED_USER_NICKNAME);
		Singleton<AnalyticsHandler>.Instance.DeltaReportPlayer(ReportPlayer.REPORTED_USER_NICKNAME, this.mUserId);
		Close();
	}
}
