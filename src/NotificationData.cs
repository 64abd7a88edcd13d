/*
 * Holds the notifications received so far: Add merges a server payload while skipping ids already
 * in the list and stale game invites, and both Remove overloads drop one entry by notificationId.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationData
{
	private List<Notification> notificationList;

	public NotificationData()
	{
		notificationList = new List<Notification>();
	}

	public List<Notification> NotificationList
	{
		get { return notificationList; }
	}

	public void Add(JSONObject data)
	{
		// A payload without a notifications field adds nothing.
		List<JSONObject> array = new List<JSONObject>();
		if (data.HasField("notifications"))
		{
			array = data["notifications"].list;
		}
		foreach (JSONObject item in array)
		{
			Notification itemData = new Notification(item);
			if (checkIfNotificationIsAlreadyAvailable(itemData))
				continue;

			//Force ignore incomming inivte requests older than 15 minutes
			if(itemData.gameId != -1)
			{
				// Dividing by 1000 treats both times as milliseconds; e.g. a gap of 960000 gives
				// 960 seconds, then 16 minutes, so the invite is skipped, while 900000 gives
				// exactly 15 minutes and is kept.
				int secondsAgo = Mathf.RoundToInt((float)((Singleton<TimeManager>.Instance.serverTime - itemData.time) / 1000f));
				int minutesAgo = secondsAgo / 60;

				if(minutesAgo > 15)
					continue;
			}
			
			notificationList.Add(itemData);
		}
	}

	private bool checkIfNotificationIsAlreadyAvailable(Notification _notification)
	{
		for (int i = 0; i < notificationList.Count; i++)
		{
			if (notificationList[i].notificationId == _notification.notificationId)
			{
				return true;
			}
		}

		return false;
	}

	public void Remove(JSONObject data)
	{
		int id = (int)data["notificationId"].n;

		// Searches from the end and stops at the first match, so only one entry with this id is
		// removed; an unknown id changes nothing.
		for (int i = notificationList.Count - 1; i >= 0; i--)
		{
			if (notificationList[i].notificationId == id)
			{
				notificationList.RemoveAt(i);
				break;
			}
		}
	}

	public void Remove(int _notificationId)
	{
		int id = _notificationId;

		for (int i = notificationList.Count - 1; i >= 0; i--)
		{
			if (notificationList[i].notificationId == id)
			{
				notificationList.RemoveAt(i);
				break;
			}
		}
	}
}
