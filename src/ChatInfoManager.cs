/*
 * Shows chat balloons over poker seats using a pool of ChatDialogComponent objects created as
 * children of this object. Awake fills the pool with eight hidden balloons when a prefab is set.
 * Unless ApplicationManager has chat disabled, ShowMessage reuses the balloon last tagged with the
 * player's index, or else any balloon whose component is not active, and grows the pool when none
 * is free. It then places the balloon over the seat anchor for the message type and starts it with
 * Init(message, true), after which the component hides itself on its own timer.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One pool slot: the balloon object, its dialog component, and the player it was last shown for,
/// where -1 means none.
/// </summary>
public class ChatInfo {
	public bool inUse;
	public int balloonId = -1;
	public int playerIndex = -1;
	public GameObject balloon;
	public ChatDialogComponent component;
}

public class ChatInfoManager : MonoBehaviour
{
	public GameObject ChatInfo;
		
	private Camera mGameCamera;
	private Camera mUICamera;
		
	private List<ChatInfo> mChatInfoList = new List<ChatInfo>();
		
	private void Awake ()
	{
		mGameCamera = NGUITools.FindCameraForLayer (12);
		mUICamera = NGUITools.FindCameraForLayer (this.gameObject.layer);
			
		if (this.ChatInfo != null)
		{
			for (int i = 0; i < 8; i++)
			{
				ChatInfo info = new ChatInfo ();
				info.balloonId = i;
				info.inUse = false;
				GameObject bi = NGUITools.AddChild (this.gameObject, this.ChatInfo);
				info.balloon = bi;
				info.component = info.balloon.GetComponent<ChatDialogComponent> ();
				mChatInfoList.Add (info);
				NGUITools.SetActive (info.balloon, false);
			}
		}
	}
		
	public void ShowMessage (int _playerIndex, ChatMessageData _message)
	{
		if(Singleton<ApplicationManager>.Instance.disableChat) {
			return;
		}
		
		ChatInfo info = GetChatInfo (_playerIndex);
		if (info == null)
		{
			info = GetChatInfo();
		}
		
		info.playerIndex = _playerIndex;
			
		Vector3 pos = Vector3.zero;
		// Each type projects its seat anchor through the game camera to a viewport point. FREE_TXT
		// uses the long-text anchor.
		switch( _message.type )
		{
		case ChatMessageData.ChatType.EMOTICON:
			pos = mGameCamera.WorldToViewportPoint(
				Singleton<PokerPositionManager>.Instance.GetPokerPosition(this.transform.root.GetInstanceID()).GetEmoticonPosition(_playerIndex)
			);
			break;
		case ChatMessageData.ChatType.SHORT_TEXT:
			pos = mGameCamera.WorldToViewportPoint(
				Singleton<PokerPositionManager>.Instance.GetPokerPosition(this.transform.root.GetInstanceID()).GetShortTextPosition(_playerIndex)
			);
			break;
		case ChatMessageData.ChatType.LONG_TEXT:
			pos = mGameCamera.WorldToViewportPoint(
				Singleton<PokerPositionManager>.Instance.GetPokerPosition(this.transform.root.GetInstanceID()).GetLongTextPosition(_playerIndex)
				);
			break;
		case ChatMessageData.ChatType.FREE_TXT:
			pos = mGameCamera.WorldToViewportPoint(
				Singleton<PokerPositionManager>.Instance.GetPokerPosition(this.transform.root.GetInstanceID()).GetLongTextPosition(_playerIndex)
				);
			break;
		}
			
		// Converts from viewport back to UI world space, so the balloon appears on screen over the
		// seat.
		pos = mUICamera.ViewportToWorldPoint(pos);
		info.balloon.transform.position = pos;
		NGUITools.SetActive (info.balloon, true);
		info.component.Init (_message, true);		
	}

	private ChatInfo GetChatInfo ()
	{
		
		for (int i = 0; i < mChatInfoList.Count; i++)
		{
		// Whether a balloon is free is read from component.isActive, which the dialog clears when
		// it hides itself. A balloon therefore becomes reusable once its display time ends.
		if (!mChatInfoList [i].component.isActive)
			{
				return mChatInfoList[i];
			}
		}

		ChatInfo bi = new ChatInfo ();
		bi.balloonId = mChatInfoList.Count;
		bi.inUse = false;
		bi.balloon = NGUITools.AddChild (this.gameObject, this.ChatInfo);
		bi.component = bi.balloon.GetComponent<ChatDialogComponent> ();
		mChatInfoList.Add (bi);
		NGUITools.SetActive (bi.balloon, false);
		return bi;
	}
		
	private ChatInfo GetChatInfo(int _playerIndex)
	{
		for( int i=0; i< mChatInfoList.Count; i++ )
			if( mChatInfoList[i].playerIndex ==_playerIndex )
				return mChatInfoList[i];
		
		// A miss is normal for a player's first message and is logged every time. ShowMessage then
		// falls back to a free balloon.
		Debug.Log ("No chat info found with index " + _playerIndex);
		return null;
	}

	private void disableChatInfo( ChatInfo _chatInfo )
	{
		_chatInfo.inUse = false;
		_chatInfo.playerIndex = -1;
		NGUITools.SetActive (_chatInfo.balloon, false);
	}
}
