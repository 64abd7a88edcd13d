/*
 * Keeps a local NotificationData in step with the notification service's events and raises popups
 * for new arrivals. Received payloads are merged into the list, the top bar count is refreshed,
 * and OnShowPopup is raised with either the newest entry or a grouped summary. Accept and
 * reward-claim events remove the entry by id, while delete events only refresh the count.
 * prevTotalMessages holds the count after each event, so the next arrival can tell how many
 * entries were added. The list stays null until the first payload arrives.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using com.norvira.gop_tt.communications.api;
using com.norvira.gop_tt.client.worldnav.controller;


public class NotificationsController : Singleton<NotificationsController>
{
	public delegate void NotificationDelegate(Notification _data);
	public event NotificationDelegate OnShowPopup;

	private NotificationData notificationList;

	public Action<bool> OnHoldPopup;

	private int prevTotalMessages;

	/// <summary>
	/// Reward claims are routed to the same handler as accepts, so both remove the notification
	/// from the local list. OnDestroy detaches all four handlers.
	/// </summary>
	private NotificationsController()
	{
		ExternalCommunicator.Instance.notificationService.OnNotificationDataRecieved += OnNotificationDataRecieved;
		ExternalCommunicator.Instance.notificationService.OnNotificationDataAccepted += OnNotificationDataAccepted;
		ExternalCommunicator.Instance.notificationService.OnNotificationDataDeleted += OnNotificationDataDeleted;
		ExternalCommunicator.Instance.notificationService.OnNotficationRewardClaimed += OnNotificationDataAccepted;
	}

	#region Deprecated (old) notification api
	/// <summary>
	/// These wrappers forward to the private methods of the shared singleton instance rather than
	/// using this object's own state.
	/// </summary>
	public NotificationData GetNotificationList()
	{
		return Singleton<NotificationsController>.Instance.getNotificationList();
	}

	public void UpdateNotificationList(JSONObject obj)
	{
		Singleton<NotificationsController>.Instance.updateNotificationList(obj);
	}

	public void ShowDeals()
	{
		Singleton<NotificationsController>.Instance.showDeal();
	}

	public void JoinTable(int friendId)
	{
		Singleton<NotificationsController>.Instance.joinTable(friendId);
	}
	#endregion

	/*
	*
	* Return the total amount of notifications
	*/
	public int TotalMessages()
	{
		return Singleton<NotificationsController>.Instance.totalMessages();
	}

	/// <summary>
	/// Only passes the flag on to OnHoldPopup subscribers; nothing here stores it.
	/// </summary>
	public void HoldNotificationPopup(bool _hold)
	{
		if(OnHoldPopup != null)
			OnHoldPopup(_hold);
	}

	/*
	*
	* Function to delete a notification
	*/
	public void DeleteNotification(int _notificationId)
	{
		// The local entry is removed before the service is asked to delete it, so the list no
		// longer holds it even before the service answers.
		RemoveLocalNotification(_notificationId);
		ExternalCommunicator.Instance.notificationService.DeleteNotification(_notificationId);
	}

	public void RemoveLocalNotification(int _notificationId)
	{
		notificationList.Remove(_notificationId);
	}

	/*
	*
	* Function to accept a notification request
	*/
	public void AcceptRequest(int _notificationId)
	{
		ExternalCommunicator.Instance.notificationService.AcceptRequest(_notificationId);
	}

	/*
	*
	* Function to accept a bigwin notification request
	*/
	public void AcceptBigWin(Notification _notification)
	{
		Singleton<TopBarController>.Instance.OpenBigWinClaimPopup(_notification);
	}

	/*
	*
	* Event trigger for when the server sends a notification
	*/
	private void OnNotificationDataRecieved(JSONObject obj)
	{
		// The first received payload creates the list; until then totalMessages reports 0.
		if (notificationList == null)
			notificationList = new NotificationData();

		notificationList.Add(obj);

		Singleton<TopBarController>.Instance.OnUpdateNotifications(totalMessages());

		if (totalMessages() > 0)
		{
			// When more than one entry arrived since the last event, a single grouped popup shows
			// the total. For example, going from 2 to 5 sends one req popup with parameter 5;
			// otherwise the last list entry is shown.
			if(totalMessages() - prevTotalMessages > 1)
			{
				Notification newNotification = new Notification();
				newNotification.type = "req";
				newNotification.languageKeyTitle = "notificationpopup_group";
				List<string> paramValues = new List<string>();
				paramValues.Add(totalMessages().ToString());
				newNotification.paramValues = paramValues;
				Singleton<NotificationsController>.Instance.showMessage(newNotification);
			}
			else
				Singleton<NotificationsController>.Instance.showMessage(notificationList.NotificationList[totalMessages() - 1]);

		}
		prevTotalMessages = totalMessages();
	}

	/*
	*
	* Event trigger for when the server accepts notification
	*/
	private void OnNotificationDataAccepted(int _callId, JSONObject obj)
	{
		// Events that arrive before any payload was received are ignored.
		if (notificationList == null)
			return;

		notificationList.Remove(obj);

		Singleton<TopBarController>.Instance.OnUpdateNotifications(totalMessages());

		prevTotalMessages = totalMessages();
	}

	/*
	*
	* Event trigger for when the server deletes notification
	*/
	private void OnNotificationDataDeleted(JSONObject obj)
	{
		if (notificationList == null)
			return;

		// The list itself is left unchanged here; only the top bar count and the baseline are
		// refreshed.
		Singleton<TopBarController>.Instance.OnUpdateNotifications(totalMessages());

		prevTotalMessages = totalMessages();
	}

	private void updateNotificationList(JSONObject obj)
	{
	}

	public void CheckForImportantMessages()
	{
		if (notificationList == null || notificationList.NotificationList == null || notificationList.NotificationList.Count == 0)
			return;
		
		for(int i = 0; i < notificationList.NotificationList.Count; i++)
		{
			// Type matching is case-insensitive, and every matching entry opens its own claim
			// popup.
			if(notificationList.NotificationList[i].type.ToLower() == "big win")
			{
				Singleton<TopBarController>.Instance.OpenBigWinClaimPopup(notificationList.NotificationList[i]);
			}
		}
	}

	/*
	*
	* Return the total amount of notifications
	*/
	public int totalMessages()
	{
		if (notificationList == null)
			return 0;

		return notificationList.NotificationList.Count;
	}

	private void showDeal()
	{
		Debug.Log("Open shop with deal!");
	}

	/*
	*
	* Function that will join a specific player
	*/
	private void joinTable(int friendId)
	{
		Singleton<PlayerNavigationController>.Instance.JoinTable(friendId);
	}

	private NotificationData getNotificationList()
	{
		return notificationList;
	}

	/// <summary>
	/// With no subscribers the message is silently dropped.
	/// </summary>
	public void showMessage(Notification data)
	{
		if(OnShowPopup != null)
			OnShowPopup(data);
	}

	#region OnDestroy

	private void OnDestroy()
	{
		// Unsubscribing is skipped when ExternalCommunicator no longer exists.
		if (ExternalCommunicator.HasInstance())
		{
			ExternalCommunicator.Instance.notificationService.OnNotificationDataRecieved -= OnNotificationDataRecieved;
			ExternalCommunicator.Instance.notificationService.OnNotificationDataAccepted -= OnNotificationDataAccepted;
			ExternalCommunicator.Instance.notificationService.OnNotificationDataDeleted -= OnNotificationDataDeleted;
			ExternalCommunicator.Instance.notificationService.OnNotficationRewardClaimed -= OnNotificationDataAccepted;
		}
	}

	#endregion
}
