/*
 * Keeps a reusable pool of bet-amount labels, one per betting player, plus a single pot display,
 * all created as children of this object. Awake fills the pool with eight hidden labels and
 * creates the pot. Init must run after Awake, because it uses the cameras found there to place the
 * pot, and it subscribes SetColor to this table's poker events. ShowBetLabel claims a free entry,
 * or grows the pool, and tags it with a player index. UpdateBetLabel, HideBetLabel and SetColor
 * use that index to find the entry again.
 */
using UnityEngine;
using System.Collections.Generic;

public class BetInfoManager : MonoBehaviour
{
	public GameObject BetInfo;
	public GameObject PotInfo;

	private GameObject mPotInfo;

	private Camera mGameCamera;
	private Camera mUICamera;
		
	/// <summary>
	/// Pool entries. An entry is free while inUse is false, and it is matched to a player through
	/// playerIndex.
	/// </summary>
	private List<BetInfo> mBetInfoList = new List<BetInfo>();
		
	private void Awake ()
	{
		mGameCamera = NGUITools.FindCameraForLayer (12);
		mUICamera = NGUITools.FindCameraForLayer (this.gameObject.layer);
			
		for (int i = 0; i < 8; i++)
		{
			BetInfo bi = new BetInfo ();
			bi.betId = i;
			bi.inUse = false;
			bi.bet = NGUITools.AddChild (this.gameObject, this.BetInfo);
			bi.component = bi.bet.GetComponent<GUIElementBetInfo> ();
			mBetInfoList.Add(bi);
			NGUITools.SetActiveChildren (bi.bet, false);
			NGUITools.SetActiveSelf(bi.bet, false);
		}

		mPotInfo = NGUITools.AddChild (this.gameObject, PotInfo);
		NGUITools.SetActive (mPotInfo, false);
	}

	public void Init()
	{
		Singleton<PokerEventHandler>.Instance.GetPokerEvents(this.transform.root.GetInstanceID()).OnSetBetLabelColor += SetColor;

		// The placeholder on which the pot should appear
		Vector3 pos = mGameCamera.WorldToViewportPoint(
				Singleton<PokerPositionManager>.Instance.GetPokerPosition(this.transform.root.GetInstanceID()).GetPotInfoPosition()
			);
		// The game camera turns the placeholder's world point into a viewport point, and the UI
		// camera turns that back into a world point, so the pot lands on the same screen spot.
		// Clearing z keeps the pot on the UI plane.
		pos = mUICamera.ViewportToWorldPoint (pos);
		pos.z = 0.0f;
		mPotInfo.GetComponent<GUIElementPotInfo>().Init(pos);
	}
		
	public void ShowBetLabel(int _playerIndex, long _amount, Transform _followObject, bool _isBlackJack = false)
	{
		BetInfo info = GetBetInfo ();
		info.playerIndex = _playerIndex;
		info.inUse = true;
		info.bet.transform.position = _followObject.position;
		NGUITools.SetActiveSelf (info.bet, true);
		NGUITools.SetActiveChildren (info.bet, true);
		info.component.SetAmount (_amount);
		info.component.FollowObject(_followObject, _isBlackJack);
	}

	public void UpdateBetLabel(int _playerIndex, long _amount)
	{
		BetInfo info = GetBetInfo (_playerIndex);
		if( info != null ) 
			info.component.SetAmount(_amount);
	}

	public void HideBetLabel(int _playerIndex)
	{
		BetInfo info = GetBetInfo (_playerIndex);
		if( info != null )
			disableBetInfox(info);
	}

	public void SetColor( int _playerIndex, string _type )
	{
		BetInfo playerInfo = GetBetInfo (_playerIndex);

		if( playerInfo == null )
			return;

		playerInfo.component.SetColor (_type);

		for( int i=0; i < mBetInfoList.Count; i++ )
		{
			// Example: if player 2's label shows 500, another player's label that is in use, not
			// folded and shows 200 is reset to "bet". A label showing 800, or a folded one, keeps
			// its color.
			if( mBetInfoList[i].inUse && 
				mBetInfoList[i].playerIndex != _playerIndex &&
				! mBetInfoList[i].component.isFold &&
				mBetInfoList[i].component.amount < playerInfo.component.amount )
			{
				mBetInfoList[i].component.SetColor ("bet");
			}
		}
	}

	public void UpdatePot( int _round )
	{
		mPotInfo.GetComponent<GUIElementPotInfo>().SetRound( _round );
	}

	public void AddToPot( long _amount )
	{
		mPotInfo.GetComponent<GUIElementPotInfo>().AddAmount( _amount );
	}

	public void ResetPot()
	{
		mPotInfo.GetComponent<GUIElementPotInfo>().Reset ();
	}
		
	public void TogglePot( bool _on )
	{
		NGUITools.SetActive (mPotInfo, _on);
	}

	private BetInfo GetBetInfo()
	{
		for (int i = 0; i < mBetInfoList.Count; i++)
		{
			if(! mBetInfoList[i].inUse )
				return mBetInfoList[i];
		}
			
		// No entry is free, so a new one is appended with betId equal to the old count. With all
		// eight entries from Awake busy, the new betId is 8.
		BetInfo bi = new BetInfo ();
		bi.betId = mBetInfoList.Count;
		bi.inUse = false;
		bi.bet = NGUITools.AddChild (this.gameObject, this.BetInfo);
		bi.component = bi.bet.GetComponent<GUIElementBetInfo> ();
		mBetInfoList.Add (bi);
		NGUITools.SetActiveChildren (bi.bet, false);
		NGUITools.SetActiveSelf(bi.bet, false);
		return bi;
	}
	
	private BetInfo GetBetInfo(int _playerIndex)
	{
		for( int i=0; i< mBetInfoList.Count; i++ )
			if( mBetInfoList[i].playerIndex ==_playerIndex )
				return mBetInfoList[i];

		return null;
	}

	private void disableBetInfox( BetInfo _betInfo )
	{
		_betInfo.inUse = false;
		// Setting -1 stops the released entry from being returned by a player-index lookup.
		_betInfo.playerIndex = -1;
		_betInfo.component.Disable();

		NGUITools.SetActiveChildren (_betInfo.bet, false);
		NGUITools.SetActiveSelf(_betInfo.bet, false);
	}

	void OnDestroy() 
	{
	}

}
