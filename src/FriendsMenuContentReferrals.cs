/*
 * Shows the player's referrals as a pooled list of rows. UpdateContent hides the old rows, shows
 * the loader and asks ReferralController to refresh. The controller's OnReferralUpdate event then
 * runs continueUpdate. That method fills one row per referral, stores the count on UserGameInfo,
 * sorts the grid and flags the scroll view for a reset in the next LateUpdate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FriendsMenuContentReferrals : FriendsMenuContent
{
	public GameObject ReferralListObject;
	public GameObject ReferralListObjectEmpty;
	public UIScrollView ScrollView;
	public UIGrid Grid;
	public Transform HolderInactive;
	private List<GameObject> mReferralObjects = new List<GameObject>();
	private ReferralData mReferralData;
	private bool mUpdateScrollbar;

	public override void Awake()
	{
		base.Awake();
		// This handler is removed in OnDestroy, so the controller stops calling a destroyed menu.
		Singleton<ReferralController>.Instance.OnReferralUpdate += new Action(this.continueUpdate);
	}

	public override void UpdateContent(bool _privateGameMode = false)
	{
		this.reset();
		this.ToggleLoader(true);
		Singleton<ReferralController>.Instance.UpdateReferralData();
	}

	private void continueUpdate()
	{
		this.reset();
		this.ToggleLoader(false);
		this.mReferralData = Singleton<ReferralController>.Instance.GetReferralData();
		Singleton<UserGameInfo>.Instance.referralsCount = this.mReferralData.ReferralList.Count;
		for (int i = 0; i < this.mReferralData.ReferralList.Count; i++)
		{
			GameObject referralObject = this.getReferralObject();
			referralObject.GetComponent<ListObjectReferral>().UpdateInfo(this.mReferralData.ReferralList[i]);
			// The grid sorts alphabetically by name, so these index-based names set the row order.
			// The empty-list object gets the next index after the rows.
			referralObject.name = UITools.GetOrderId(i) + " - Referral";
			NGUITools.SetActive(referralObject, true);
		}
		if (this.ReferralListObjectEmpty != null)
		{
			this.ReferralListObjectEmpty.name = UITools.GetOrderId(this.mReferralData.ReferralList.Count) + " - Referral";
		}
		this.Grid.sorting = UIGrid.Sorting.Alphabetic;
		this.Grid.Reposition();
		// The scroll view is reset in LateUpdate, after the grid has been repositioned.
		this.mUpdateScrollbar = true;
		base.UpdateContent(false);
	}

	private void LateUpdate()
	{
		if (this.mUpdateScrollbar)
		{
			this.mUpdateScrollbar = false;
			this.ScrollView.ResetPosition();
			this.ScrollView.UpdateScrollbars(true);
		}
	}

	private void reset()
	{
		for (int i = 0; i < this.mReferralObjects.Count; i++)
		{
			// Rows are moved out of the grid before being hidden, so the grid's children are only
			// the current rows.
			this.mReferralObjects[i].transform.parent = this.HolderInactive;
			NGUITools.SetActive(this.mReferralObjects[i], false);
		}
	}

	private GameObject getReferralObject()
	{
		for (int i = 0; i < this.mReferralObjects.Count; i++)
		{
			// An inactive row is free and goes back under the grid for reuse. If no row is free, a
			// new one is made from the template and added to the pool.
			if (!NGUITools.GetActive(this.mReferralObjects[i]))
			{
				this.mReferralObjects[i].transform.parent = this.Grid.transform;
				return this.mReferralObjects[i];
			}
		}
		GameObject gameObject = NGUITools.AddChild(this.Grid.gameObject, this.ReferralListObject);
		this.mReferralObjects.Add(gameObject);
		return gameObject;
	}

	private void OnDestroy()
	{
		if (Singleton<ReferralController>.HasInstance())
		{
			Singleton<ReferralController>.Instance.OnReferralUpdate -= new Action(this.continueUpdate);
		}
	}
}
