/*
 * Drives one notification row: its localized title and message, its age, its icon and the one
 * action button that fits its type. It also carries out the accept, join, view, change and delete
 * actions. Accepting sends a request through the notifications controller and then waits. The row
 * grants the gift and removes itself only when the notification service reports an accepted or
 * claimed notification with the same id. The accepted and joining flags block repeated presses and
 * also freeze the row against later UpdateInfo calls.
 */
using com.norvira.gop_tt.client.worldnav.controller;
using System.Collections.Generic;
using UnityEngine;

public class NotificationInfoComponent : MonoBehaviour
{
	public delegate void NotificationDialogueEventDelegate();

	public UILabel TitleLabel;

	public UILabel InfoLabel;

	public UILabel SoloMessage;

	public UILabel TimeLabel;

	public GameObject AcceptGiftButton;

	public GameObject AcceptButton;

	public GameObject JoinTableButton;

	public GameObject JoinFriendsTableButton;

	public GameObject ViewButton;

	public GameObject ChangeButton;

	public GameObject GetDealButton;

	public UISprite Icon;

	public NotificationDialogueEventDelegate OnMessageRemove;

	/// <summary>
	/// Set by AcceptPressed and cleared only by an error with code 606, which lets the player press
	/// accept again.
	/// </summary>
	private bool accepted;

	/// <summary>
	/// Set once a join starts and never cleared; the row is deleted straight after.
	/// </summary>
	private bool joining;

	private Notification notification;

	private void Awake()
	{
		// The accepted and reward-claimed events both go to one handler. Every row hears every
		// event, so the handler filters by notification id.
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.notificationService.OnNotificationDataAccepted += OnNotificationDataAccepted;
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.notificationService.OnNotficationRewardClaimed += OnNotificationDataAccepted;
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.errorService.OnErrorReceived += OnException;
	}

	private void OnException(com.norvira.gop_tt.communications.api.services.ErrorMessageObject _message)
	{
		if (_message.Code == 606)
		{
			accepted = false;
		}
	}

	public void UpdateInfo(Notification _not)
	{
		// Ignored while an accept or join is pending, so a list refresh cannot replace the
		// notification that a request was sent for.
		if (!accepted && !joining)
		{
			notification = _not;
			accepted = false;
			joining = false;
			setMessage();
			// All buttons are hidden first, so only the one chosen by type is shown. Unknown types
			// show none.
			TurnOffAllButtons();
			switch (notification.type)
			{
			case "gift":
				ToggleButton(AcceptGiftButton, true);
				break;
			case "freegift":
				ToggleButton(AcceptGiftButton, true);
				break;
			case "friendreq":
				ToggleButton(AcceptButton, true, UITools.COLOR_BACKGROUND_BLUE);
				break;
			case "gameinvite":
				// Privacy level 1 gets the orange friends-table button. Any other value, including
				// the -1 default, gets the blue join button.
				if (notification.gamePrivacyLevel == 1)
				{
					ToggleButton(JoinFriendsTableButton, true, UITools.COLOR_BACKGROUND_ORANGE);
				}
				else
				{
					ToggleButton(JoinTableButton, true, UITools.COLOR_BACKGROUND_BLUE);
				}
				break;
			case "gameinviterequest":
				ToggleButton(AcceptButton, true, UITools.COLOR_BACKGROUND_ORANGE);
				break;
			case "big win":
				ToggleButton(ViewButton, true);
				break;
			case "big win almost won":
				ToggleButton(ViewButton, true);
				break;
			case "facebook migration reward":
				ToggleButton(AcceptButton, true, UITools.COLOR_BACKGROUND_BLUE);
				break;
			case "nickname offensive":
				ToggleButton(ChangeButton, true);
				break;
			case "area leader board reward":
				ToggleButton(ViewButton, true);
				break;
			case "elite_status_gift":
				ToggleButton(AcceptButton, true, UITools.COLOR_BACKGROUND_BLUE);
				break;
			default:
				TurnOffAllButtons();
				break;
			}
			// The time difference is divided by 1000 and rounded to seconds. For example,
			// 9,000,000 gives 9000 s, 150 min, 2 h and 0 days, so the hours branch shows 2.
			int seconds = Mathf.RoundToInt((float)(Singleton<TimeManager>.Instance.serverTime - notification.time) / 1000f);
			int minutes = seconds / 60;
			int hours = minutes / 60;
			int days = hours / 24;
			// The comparisons are strict, so exactly one day falls through to hours: 30 h shows as
			// 30 hours. Likewise 1 h 59 min shows as 119 minutes.
			if (days > 1)
			{
				List<string> list = new List<string>();
				list.Add(days.ToString());
				TimeLabel.text = Singleton<LocalizationController>.Instance.Localize(TimeLabel, "notification_days", list);
			}
			else if (hours > 1)
			{
				List<string> list = new List<string>();
				list.Add(hours.ToString());
				TimeLabel.text = Singleton<LocalizationController>.Instance.Localize(TimeLabel, "notification_hours", list);
			}
			else
			{
				// A notification time ahead of the server clock gives a negative age, which is
				// shown as 0 minutes.
				if (minutes < 0)
				{
					minutes = 0;
				}
				List<string> list = new List<string>();
				list.Add(minutes.ToString());
				TimeLabel.text = Singleton<LocalizationController>.Instance.Localize(TimeLabel, "notification_minutes", list);
			}
			SetIcon(notification.key);
		}
	}

	/// <summary>
	/// Text comes from the localization keys, not from the raw message field. The raw title field
	/// only decides the layout: when it is empty the message appears alone in SoloMessage,
	/// otherwise the title and body labels are used.
	/// </summary>
	private void setMessage()
	{
		NGUITools.SetActive(InfoLabel.gameObject, false);
		NGUITools.SetActive(TitleLabel.gameObject, false);
		NGUITools.SetActive(SoloMessage.gameObject, false);
		string message = Localization.Get(notification.languageKeyMessage);
		if (message.Contains("[user_name]"))
		{
			message = message.Replace("[user_name]", notification.userName);
		}
		if (message.Contains("[item_name]"))
		{
			message = message.Replace("[item_name]", notification.itemName);
		}
		if (message.Contains("[area_name]"))
		{
			message = message.Replace("[area_name]", notification.areaName);
		}
		if (message.Contains("[trophy_key]"))
		{
			message = message.Replace("[trophy_key]", notification.trophyKey);
		}
		string title = Localization.Get(notification.languageKeyTitle);
		if (title.Contains("[user_name]"))
		{
			title = title.Replace("[user_name]", notification.userName);
		}
		if (title.Contains("[item_name]"))
		{
			title = title.Replace("[item_name]", notification.itemName);
		}
		if (title.Contains("[area_name]"))
		{
			title = title.Replace("[area_name]", notification.areaName);
		}
		if (title.Contains("[trophy_key]"))
		{
			title = title.Replace("[trophy_key]", notification.trophyKey);
		}
		if (string.IsNullOrEmpty(notification.title))
		{
			NGUITools.SetActive(SoloMessage.gameObject, true);
			SoloMessage.text = message;
		}
		else
		{
			NGUITools.SetActive(InfoLabel.gameObject, true);
			NGUITools.SetActive(TitleLabel.gameObject, true);
			TitleLabel.text = title;
			InfoLabel.text = message;
		}
	}

	/// <summary>
	/// Maps the notification's key to an icon sprite; keys not listed keep the default sprite.
	/// </summary>
	private void SetIcon(string _type)
	{
		string spriteName = "icon_message_default";
		switch (_type)
		{
		case "friendRequest":
			spriteName = "icon_message_friendinvite";
			break;
		case "BigWinResults":
			spriteName = "icon_message_bigwinnchips";
			break;
		case "GiftReceived":
			spriteName = "icon_message_gift";
			break;
		case "GiftRequest":
			spriteName = "icon_message_gift";
			break;
		case "GameInvite":
			spriteName = "icon_message_gameinvite";
			break;
		case "Welcome":
			spriteName = "icon_message_welcome";
			break;
		case "offensiveNickname":
			spriteName = "icon_message_friendinvite";
			break;
		case "WeeklyLeaderBoardResult":
			spriteName = "icon_message_welcome";
			break;
		case "EliteStatusGift":
			spriteName = "icon_message_elite";
			break;
		}
		Icon.spriteName = spriteName;
	}

	/// <summary>
	/// Shows or hides a button and tints its child named "Sprite - Background" only when a color is
	/// given. Without a color the previous tint stays as it was.
	/// </summary>
	private void ToggleButton(GameObject _button, bool _state, Color? _color = default(Color?))
	{
		NGUITools.SetActive(_button, _state);
		Transform background = _button.transform.FindChild("Sprite - Background");
		if (background != null && _color.HasValue)
		{
			background.GetComponent<UISprite>().color = _color.Value;
		}
	}

	private void TurnOffAllButtons()
	{
		NGUITools.SetActive(AcceptButton, false);
		NGUITools.SetActive(AcceptGiftButton, false);
		NGUITools.SetActive(JoinTableButton, false);
		NGUITools.SetActive(JoinFriendsTableButton, false);
		NGUITools.SetActive(GetDealButton, false);
		NGUITools.SetActive(ViewButton, false);
		NGUITools.SetActive(ChangeButton, false);
	}

	/// <summary>
	/// Grants the gifted item locally once the server confirms. Chips and gold are added with the
	/// reward effect starting from the gift button's viewport position, and any other item goes
	/// into inventory. An unknown item id grants nothing, yet the caller still removes the row.
	/// </summary>
	private void processGift()
	{
		ItemData item = Singleton<ShopController>.Instance.GetItem(notification.itemId);
		if (item == null)
		{
			return;
		}
		if (item.currencyType.Equals("chips"))
		{
			int chips = (int)item.amount;
			Singleton<UserGameInfo>.Instance.AddGolChipsXp(0L, chips, 0L, null, NGUITools.FindCameraForLayer(base.gameObject.layer).WorldToViewportPoint(AcceptGiftButton.transform.position));
			// The running total in the user data is only updated when that field already exists;
			// it is not created here.
			if (Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString()).HasField(PushWooshTags.TOTAL_AMOUNT_OF_SOFT_CURRENCY_BOUGHT))
			{
				Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString()).AddField(PushWooshTags.TOTAL_AMOUNT_OF_SOFT_CURRENCY_BOUGHT, (float)((long)Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString())[PushWooshTags.TOTAL_AMOUNT_OF_SOFT_CURRENCY_BOUGHT].n + item.amount));
			}
			Singleton<AnalyticsHandler>.Instance.DeltaGiftingEvent("ACCEPT_GIFT", "GRIND", item.amount, "chips");
			Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("GRIND", "accept_gift", item.amount);
		}
		else if (item.currencyType.Equals("gold"))
		{
			int gold = (int)item.amount;
			Singleton<UserGameInfo>.Instance.AddGolChipsXp(gold, 0L, 0L, null, NGUITools.FindCameraForLayer(base.gameObject.layer).WorldToViewportPoint(AcceptGiftButton.transform.position));
			if (Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString()).HasField(PushWooshTags.TOTAL_AMOUNT_OF_HARD_CURRENCY_BOUGHT))
			{
				Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString()).AddField(PushWooshTags.TOTAL_AMOUNT_OF_HARD_CURRENCY_BOUGHT, (float)((long)Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString())[PushWooshTags.TOTAL_AMOUNT_OF_HARD_CURRENCY_BOUGHT].n + item.amount));
			}
			Singleton<AnalyticsHandler>.Instance.DeltaGiftingEvent("ACCEPT_GIFT", "PREMIUM_GRIND", item.amount, "gold");
			Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("PREMIUM_GRIND", "accept_gift", item.amount);
		}
		else
		{
			Singleton<ShopController>.Instance.AddItemToInventory(item.itemId);
			List<int> list = new List<int>();
			list.Add(item.itemId);
			Singleton<UserGameInfo>.Instance.AddGolChipsXp(0L, 0L, 0L, list, NGUITools.FindCameraForLayer(base.gameObject.layer).WorldToViewportPoint(AcceptGiftButton.transform.position));
			Singleton<ShopController>.Instance.RegisterItemCollected("notification_" + notification.type, item);
		}
	}

	/// <summary>
	/// Drops the notification from the controller's local list and destroys this row, which leads
	/// to OnDestroy and its unsubscriptions.
	/// </summary>
	private void RemoveNotification()
	{
		Singleton<NotificationsController>.Instance.RemoveLocalNotification(notification.notificationId);
		NGUITools.Destroy(base.gameObject);
	}

	private void OnNotificationDataAccepted(int _callId, JSONObject _data)
	{
		// Data without a notificationId field is ignored.
		if (_data.HasField("notificationId") && (int)_data["notificationId"].n == notification.notificationId)
		{
			processGift();
			RemoveNotification();
		}
	}

	public void AcceptPressed()
	{
		// The flag makes repeated presses send a single request until a 606 error clears it. For
		// elite_status_gift, elite status is triggered locally before the request is sent.
		if (!accepted)
		{
			accepted = true;
			string type = notification.type;
			if (type != null && type == "gameinviterequest")
			{
				Singleton<AnalyticsHandler>.Instance.DeltaPrivateGameActionEvent("gameInviteRequestAccepted");
			}
			else if (type != null && type == "elite_status_gift")
			{
				Singleton<PlayerStatusController>.Instance.TriggerEliteStatus();
			}
			Singleton<NotificationsController>.Instance.AcceptRequest(notification.notificationId);
		}
	}

	public void ChangePressed()
	{
		Singleton<TopBarController>.Instance.OpenNamePopup();
	}

	public void JoinTablePressed()
	{
		if (!joining)
		{
			joining = true;
			// The table is found through the sender's user id. Then the row deletes itself and the
			// NotificationMenu popup closes.
			Singleton<NotificationsController>.Instance.JoinTable(notification.senderUserId);
			RemovePressed();
			Singleton<PopupManager>.Instance.ClosePopup("NotificationMenu");
		}
	}

	public void JoinFriendsTablePressed()
	{
		if (!joining)
		{
			joining = true;
			if (notification.type == "gameinvite" && notification.gamePrivacyLevel == 1)
			{
				Singleton<AnalyticsHandler>.Instance.DeltaPrivateGameActionEvent("joinTableFromPrivateGameInvite");
			}
			Singleton<NotificationsController>.Instance.JoinTable(notification.senderUserId);
			RemovePressed();
			Singleton<PopupManager>.Instance.ClosePopup("NotificationMenu");
		}
	}

	public void ViewPressed()
	{
		// Big win types hand the notification to the controller and keep the row. Area leader
		// board results open their popup and then delete the row. Other types do nothing.
		string type = notification.type;
		if (type != null)
		{
			if (type == "big win")
			{
				Singleton<NotificationsController>.Instance.AcceptBigWin(notification);
			}
			else if (type == "big win almost won")
			{
				Singleton<NotificationsController>.Instance.AcceptBigWin(notification);
			}
			else if (type == "area leader board reward")
			{
				Singleton<TopBarController>.Instance.OpenLbResultPopup(notification);
				RemovePressed();
			}
		}
	}

	public void RemovePressed()
	{
		// Compared in lower case, so any casing of "big win" keeps the row. "big win almost won"
		// does not match, so it is deleted.
		if (!(notification.type.ToLower() == "big win"))
		{
			Singleton<NotificationsController>.Instance.DeleteNotification(notification.notificationId);
			NGUITools.Destroy(base.gameObject);
		}
	}

	private void OnDestroy()
	{
		// Unsubscribes only while the communicator singleton still exists.
		if (Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.HasInstance())
		{
			Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.notificationService.OnNotificationDataAccepted -= OnNotificationDataAccepted;
			Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.notificationService.OnNotficationRewardClaimed -= OnNotificationDataAccepted;
		}
		if (Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.HasInstance())
		{
			Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.errorService.OnErrorReceived -= OnException;
		}
	}
}
