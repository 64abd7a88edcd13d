/*
 * Shows a localized message whose key arrives as the CustomStart argument. ClosePopup and any
 * forced close clear the player navigation controller's pending game to join, while JoinGame only
 * closes the popup.
 */
using com.norvira.gop_tt.client.worldnav.controller;
using UnityEngine;

public class ConfirmJoinGameDialogue : PopupBase
{
	public UILabel Message;

	private string gameId = string.Empty;

	private string uid = string.Empty;

	private string mReason = string.Empty;

	public override void CustomStart(object _object = null)
	{
		mReason = (string)_object;
		Message.text = Localization.Get(mReason);
	}

	public void JoinGame()
	{
		Close();
	}

	public void ClosePopup()
	{
		Singleton<PlayerNavigationController>.Instance.ClearNextGameToJoin();
		Close();
	}

	public override void Close(bool _checkForNextPopup = true, bool _forceClosed = false)
	{
		if (_forceClosed)
		{
			Singleton<PlayerNavigationController>.Instance.ClearNextGameToJoin();
		}
		base.Close(_checkForNextPopup, _forceClosed);
	}
}
