/*
 * Lists the saloons whose template allows multi-table play and keeps a pool of ListObjectSaloon
 * entries for them. CustomStart scales the popup and rebuilds the list from an array holding a
 * view id and a Location list. Each entry is filled and then may be locked for maintenance, coming
 * soon, access or table limits. TriggeredAction moves the highlight to the active game's saloon,
 * and the popup closes when all game sessions end.
 */
using com.norvira.gop_tt.client.worldnav.model;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SaloonSelectPopup : PopupBase
{
	public GameObject SaloonObject;

	public Transform InactiveHolder;

	public UIGrid Grid;

	private int mViewId;

	private UISprite mBase;

	private Camera mCamera;

	private List<SaloonObject> mSaloonObjectList = new List<SaloonObject>();

	private List<Location> mLocations = new List<Location>();

	/// <summary>
	/// The outline width is mBaseWidth plus mObjectWidth for each pooled entry.
	/// </summary>
	private int mBaseWidth = 100;

	private int mObjectWidth = 260;

	private void Awake()
	{
		this.mCamera = NGUITools.FindCameraForLayer(base.gameObject.layer);
		this.mBase = base.transform.FindChild("Sprite - Outline").GetComponent<UISprite>();
		Singleton<PokerGamesController>.Instance.OnAllGameSessionsEnded += new Action(this.ClosePopup);
	}

	private void ClosePopup()
	{
		this.Close(true, false);
	}

	public override void TriggeredAction(object _object = null)
	{
		this.setSaloonAsSelected(Singleton<PokerGamesController>.Instance.pokerGames[Singleton<PokerGamesController>.Instance.GetActiveViewId()].saloonId);
	}

	public override void CustomStart(object _object = null)
	{
		float x = 1f;
		// Narrow screens get a smaller scale: a 4:3 camera (aspect 1.33) is below 1.6 and uses
		// 0.85, while 16:9 (1.78) keeps 1.
		if (this.mCamera.aspect < 1.6f)
		{
			x = 0.85f;
		}
		base.transform.localScale = new Vector3(x, x, 1f);
		this.refreshView(_object);
	}

	private void refreshView(object _object)
	{
		this.reset();
		// _object must be an object array with the view id as an int at index 0 and a
		// List<Location> at index 1.
		object[] array = (object[])_object;
		this.mViewId = (int)array[0];
		this.mLocations = (List<Location>)array[1];
		int saloonId = Singleton<PokerGamesController>.Instance.pokerGames[Singleton<PokerGamesController>.Instance.GetActiveViewId()].saloonId;
		for (int i = 0; i < this.mLocations.Count; i++)
		{
			// Locations with a table limit of zero get no entry.
			if (this.mLocations[i].pokerTemplate.maxTablesForMultitable != 0)
			{
				SaloonObject saloonObject = this.getSaloonObject(this.mLocations[i].saloonId);
				saloonObject.Object.transform.parent = this.Grid.transform;
				saloonObject.Object.transform.localScale = Vector3.one;
				bool selected = this.mLocations[i].saloonId == saloonId;
				saloonObject.Script.SetInfo(selected, this.mViewId, this.mLocations[i], this);
				int totalActiveSaloonsById = Singleton<PokerGamesController>.Instance.GetTotalActiveSaloonsById(this.mLocations[i].saloonId);
				// Checks run in priority order and only the first match applies: maintenance,
				// coming soon, any other non-full access (shown as level too low), then the
				// open-table limit. With a limit of 4 and 4 tables already open in that saloon,
				// the entry is locked as too many open.
				if (this.mLocations[i].accessFlag == Location.ACCESS_FLAG.NO_ACCES_MAINTENANCE)
				{
					saloonObject.Script.SetLock("in_maintenance");
				}
				else if (this.mLocations[i].accessFlag == Location.ACCESS_FLAG.NO_ACCES_COMINGSOON)
				{
					saloonObject.Script.SetLock("coming_soon");
				}
				else if (this.mLocations[i].accessFlag != Location.ACCESS_FLAG.FULL_ACCESS)
				{
					saloonObject.Script.SetLock("level_too_low");
				}
				else if (totalActiveSaloonsById >= this.mLocations[i].pokerTemplate.maxTablesForMultitable)
				{
					saloonObject.Script.SetLock("too_many_open");
				}
			}
		}
		this.Grid.Reposition();
		// With three pooled entries the outline is 100 + 3 × 260 = 880 wide.
		this.mBase.width = this.mBaseWidth + this.mSaloonObjectList.Count * this.mObjectWidth;
	}

	private void setSaloonAsSelected(int _saloonId)
	{
		for (int i = 0; i < this.mSaloonObjectList.Count; i++)
		{
			if (this.mSaloonObjectList[i].SaloonId == _saloonId)
			{
				this.mSaloonObjectList[i].Script.SetSelected(true);
			}
			else
			{
				this.mSaloonObjectList[i].Script.SetSelected(false);
			}
		}
	}

	private void reset()
	{
		for (int i = 0; i < this.mSaloonObjectList.Count; i++)
		{
			NGUITools.SetActive(this.mSaloonObjectList[i].Object, false);
			this.mSaloonObjectList[i].Object.transform.parent = this.InactiveHolder;
		}
	}

	/// <summary>
	/// Always passes false for the next-popup check, whatever the caller asked.
	/// </summary>
	public override void Close(bool _checkForNextPopup = true, bool _forceClosed = false)
	{
		base.Close(false, _forceClosed);
	}

	/// <summary>
	/// Reuses the first inactive pooled entry, and after reset every entry is inactive, so entries
	/// are reused in list order. A new one is instantiated from the prefab only when all are
	/// active.
	/// </summary>
	private SaloonObject getSaloonObject(int _saloonId)
	{
		for (int i = 0; i < this.mSaloonObjectList.Count; i++)
		{
			if (!NGUITools.GetActive(this.mSaloonObjectList[i].Object))
			{
				NGUITools.SetActive(this.mSaloonObjectList[i].Object, true);
				this.mSaloonObjectList[i].SaloonId = _saloonId;
				return this.mSaloonObjectList[i];
			}
		}
		SaloonObject saloonObject = new SaloonObject();
		saloonObject.SaloonId = _saloonId;
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.SaloonObject);
		gameObject.transform.parent = this.Grid.transform;
		gameObject.transform.localScale = Vector3.one;
		saloonObject.Object = gameObject;
		saloonObject.Script = gameObject.GetComponent<ListObjectSaloon>();
		this.mSaloonObjectList.Add(saloonObject);
		return saloonObject;
	}
}
