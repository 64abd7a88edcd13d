/*
 * A popup that sends a private-table game request to one user and then closes itself.
 */
using com.norvira.gop_tt.communications.api;
using UnityEngine;

public class RequestTableComponent : PopupBase
{
	private int mReceiverUserId;

	public override void CustomStart(object _object = null)
	{
		// The popup must be opened with the receiver's user id as a boxed int, because any other
		// type fails this cast.
		this.mReceiverUserId = (int)_object;
	}

	public void RequestTablePressed()
	{
		Singleton<AnalyticsHandler>.Instance.DeltaPrivateGameActionEvent("sendRequestPrivateTableInvite");
		Singleton<ExternalCommunicator>.Instance.notificationService.RequestGameInvite(this.mReceiverUserId);
		if (Singleton<BuddyController>.Instance.OnRequestGameInvite != null)
		{
			Singleton<BuddyController>.Instance.OnRequestGameInvite();
		}
		base.Close(true, false);
	}
}
