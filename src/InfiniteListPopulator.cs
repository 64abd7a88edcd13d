using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The invite-friends list. A few rows (itemPrefab, at most poolSize) under the scroll view stand
/// for the whole data list: a row that scrolls out of sight moves to the other end and shows the
/// next friend there, and clicking a row selects or unselects its friend in the data.
/// </summary>
public class InfiniteListPopulator : MonoBehaviour
{
	public event Action<int> InfiniteItemIsClickedEvent;

	public UIScrollView draggablePanel;
	public Transform itemsParent;
	public InviteFriendsColumComponent itemPrefab;
	public float cellHeight = 100f;
	public int poolSize = 10;

	[HideInInspector]
	public List<InviteFriendColumData> dataList = new List<InviteFriendColumData>();

	private List<InviteFriendsColumComponent> mItems = new List<InviteFriendsColumComponent>();

	public void SupplyData(List<InviteFriendColumData> _data)
	{
		dataList = _data;
		draggablePanel.ResetPosition();
		for (int i = mItems.Count; i < Mathf.Min(poolSize, dataList.Count); i++)
		{
			InviteFriendsColumComponent item = NGUITools.AddChild(itemsParent.gameObject, itemPrefab.gameObject).GetComponent<InviteFriendsColumComponent>();
			item.listPopulator = this;
			item.panel = draggablePanel.GetComponent<UIPanel>();
			item.itemNumber = i;
			mItems.Add(item);
		}
		for (int i = 0; i < mItems.Count; i++)
		{
			NGUITools.SetActive(mItems[i].gameObject, i < dataList.Count);
			if (i < dataList.Count)
				Show(mItems[i], i);
		}
	}

	// Shows the rows again from the data, e.g. after select all changed isSelected.
	public void UpdateViewsByData(List<InviteFriendColumData> _data)
	{
		dataList = _data;
		foreach (InviteFriendsColumComponent item in mItems)
		{
			if (item.gameObject.activeSelf && item.itemDataIndex < dataList.Count)
				item.Init(dataList[item.itemDataIndex]);
		}
	}

	public void itemClicked(int _dataIndex)
	{
		if (_dataIndex < 0 || _dataIndex >= dataList.Count)
			return;
		dataList[_dataIndex].isSelected = !dataList[_dataIndex].isSelected;
		UpdateViewsByData(dataList);
		if (InfiniteItemIsClickedEvent != null)
			InfiniteItemIsClickedEvent(_dataIndex);
	}

	// A press alone changes nothing; the click selects.
	public void itemIsPressed(int _dataIndex, bool _isDown)
	{
	}

	/// <summary>
	/// The top row that left the view goes below the last one shown, the bottom row above the first.
	/// </summary>
	public IEnumerator ItemIsInvisible(int _itemNumber)
	{
		InviteFriendsColumComponent item = mItems[_itemNumber];
		int first = int.MaxValue, last = -1;
		foreach (InviteFriendsColumComponent i in mItems)
		{
			if (i.gameObject.activeSelf)
			{
				first = Math.Min(first, i.itemDataIndex);
				last = Math.Max(last, i.itemDataIndex);
			}
		}
		if (item.itemDataIndex == first && last + 1 < dataList.Count)
			Show(item, last + 1);
		else if (item.itemDataIndex == last && first > 0)
			Show(item, first - 1);
		yield break;
	}

	private void Show(InviteFriendsColumComponent _item, int _dataIndex)
	{
		_item.itemDataIndex = _dataIndex;
		_item.transform.localPosition = new Vector3(0f, -_dataIndex * cellHeight, 0f);
		_item.Init(dataList[_dataIndex]);
		_item.Reset();
	}
}
