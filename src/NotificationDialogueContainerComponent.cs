/*
 * Lists the player's notifications as one child row per notification under a grid and keeps them
 * in step with the notifications controller's list. Rows are reused across openings. Enabling
 * hides every existing row, then UpdateMessageInfo shows again the rows whose id is still listed
 * and creates rows for new ids, so rows for ids no longer listed stay hidden. The top bar's
 * notification-update event refreshes both the count label and the rows. Scrollbars are
 * recalculated in the LateUpdate after the grid repositions.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationDialogueContainerComponent : PopupBase
{
	public delegate void DialogueEventDelegate();

	public UILabel TotalMessagesLabel;

	public GameObject MessageInfo;

	public UIScrollView MessageScrollView;

	public UIGrid MessageGrid;

	public DialogueEventDelegate OnCloseMenu;

	private int totalMessages;

	private List<Notification> notificationList = new List<Notification>();

	/// <summary>
	/// Row cache matched by notification id. Entries survive disabling and are reused on the next
	/// enable.
	/// </summary>
	private List<NotificationInfo> notifications = new List<NotificationInfo>();

	private bool updateScroll;

	private void Start()
	{
		// Subscribed in Start and removed in OnDestroy, so these handlers keep firing while the
		// popup is disabled.
		Singleton<TopBarController>.Instance.OnNotificationUpdateEvent += UpdateTotalMessagesLabel;
		Singleton<TopBarController>.Instance.OnNotificationUpdateEvent += UpdateMessagesDialogue;
	}

	private void OnEnable()
	{
		reset();
		UpdateMessageInfo();
	}

	private void UpdateMessageInfo()
	{
		// When the controller returns null, no row is shown and the count is not updated, but the
		// grid is still repositioned.
		NotificationData notificationList = Singleton<NotificationsController>.Instance.GetNotificationList();
		if (notificationList != null)
		{
			this.notificationList = notificationList.NotificationList;
			totalMessages = this.notificationList.Count;
			UpdateTotalMessagesLabel(totalMessages);
			for (int i = 0; i < this.notificationList.Count; i++)
			{
				bool found = false;
				// Match on notification id. A row whose object has been destroyed is dropped from
				// the list and a new one is created for it below.
				for (int j = 0; j < notifications.Count; j++)
				{
					if (this.notificationList[i].notificationId == notifications[j].messageId)
					{
						if (notifications[j].messageObject == null)
						{
							// The search stops here, before found is set.
							notifications.RemoveAt(j);
							break;
						}
						else
						{
							NGUITools.SetActive(notifications[j].messageObject, true);
							notifications[j].messageObject.GetComponent<NotificationInfoComponent>().UpdateInfo(this.notificationList[i]);
						}
						found = true;
					}
				}
				if (!found)
				{
					NotificationInfo notificationInfo = new NotificationInfo();
					notificationInfo.messageId = this.notificationList[i].notificationId;
					notificationInfo.messageObject = NGUITools.AddChild(MessageGrid.gameObject, MessageInfo);
					notificationInfo.messageObject.GetComponent<NotificationInfoComponent>().UpdateInfo(this.notificationList[i]);
					// A row created here stays subscribed for its lifetime. Rows reused above are
					// not subscribed again, so each row holds one handler.
					notificationInfo.messageObject.GetComponent<NotificationInfoComponent>().OnMessageRemove += UpdateMessageInfo;
					notifications.Add(notificationInfo);
				}
			}
		}
		MessageGrid.Reposition();
		updateScroll = true;
	}

	private void reset()
	{
		foreach (NotificationInfo notification in notifications)
		{
			if (notification.messageObject != null)
			{
				NGUITools.SetActive(notification.messageObject, false);
			}
		}
	}

	private void LateUpdate()
	{
		if (updateScroll)
		{
			updateScroll = false;
			MessageScrollView.UpdateScrollbars(true);
		}
	}

	private void UpdateTotalMessagesLabel(int _amount)
	{
		TotalMessagesLabel.text = _amount.ToString();
	}

	private void UpdateMessagesDialogue(int _amount)
	{
		UpdateMessageInfo();
	}

	public void ClosePressed()
	{
		Close();
	}

	private void OnDestroy()
	{
		if (Singleton<TopBarController>.HasInstance())
		{
			Singleton<TopBarController>.Instance.OnNotificationUpdateEvent -= UpdateTotalMessagesLabel;
			Singleton<TopBarController>.Instance.OnNotificationUpdateEvent -= UpdateMessagesDialogue;
		}
	}
}
