/*
 * Acts as one shared entry point for top bar UI. It opens popups by queueing a string key with
 * PopupManager. Arguments travel as one object, or as an object array whose index order the
 * receiving popup must read the same way. It relays UI happenings to subscribers through events,
 * and each raise method checks for a null event so it does nothing when no one listens. InitTopbar
 * must run before StartTopbar, ShowBlocker and GetPositionProfileButton, and before
 * OpenPokerChatMenu if that popup is to get a camera rather than null.
 */
using System.Collections.Generic;
using UnityEngine;
using com.norvira.gop_tt.client.worldnav.model;

public class TopBarController : Singleton<TopBarController> 
{
	public delegate void StringDelegate(string _text);
	public delegate void GenericDelegate();
	public delegate void IntDelegate(int _amount);
	public delegate void FloatDelegate(float _amount);
	public delegate void BoolDelegate(bool _toggle);
	public delegate void DoubleIntDelegate(int _arg1, int _arg2);
	public delegate void OnOpenLeaderBoardPopupDelegate(int _bigWinId, bool _lockedByLevel, bool _lockedByTime, bool _inPoker, bool _infoOnly);
	public delegate void OnOpenCooldownPopupDelegate(double timeLeft, int goldPrize, int bigWinId);

	public delegate void ReserveValueEvent (string type, long value);

	public delegate void ExitPopupDelegate(float _amount, Location location);
	public delegate void LocationDelegate(Location location);
	public delegate void DefaultDialogueDelegate(DialogueSettings _settings);
	public delegate void LoadingDelegate(bool _toggle, string _message, float _restartTimeInSeconds, bool clearQ, float _removeTimeInSeconds);
	public delegate void NotificationDelegate(Notification _notification);

	#region Events
	/// <summary>
	/// C# lets only this class invoke these events, so other code subscribes here and raises them
	/// through the public On… methods below.
	/// </summary>
	public event StringDelegate OnBlackjackInfoPopupClosedEvent; 
	public event GenericDelegate OnHandRanksMenuEvent;
	public event GenericDelegate OnInventoryOpenedEvent;
	public event GenericDelegate OnClosedHatSelectionPopupEvent;
	public event GenericDelegate OnAppliedHatSelectionPopupEvent;
	public event GenericDelegate OnClosedCooldownPopupEvent;
	public event GenericDelegate OnPlayCooldownPopupEvent;
	public event GenericDelegate OnOpenBigwinClaimPopupEvent;
	public event BoolDelegate OnShowSaleIndicatorEvent;
	public event IntDelegate OnNotificationUpdateEvent;
	public event IntDelegate OnAchievementUpdateEvent;
	public event GenericDelegate OnHeadsupRematchPopupExitEvent;
	public event GenericDelegate OnHeadsupEndGamePopupNewGameEvent;
	public event GenericDelegate OnRematchRequestEvent;
	public event GenericDelegate OnCloseHeadsupRematchPopupEvent;
	public event GenericDelegate OnCloseHeadsupEndGamePopupEvent;
	public event ReserveValueEvent OnReserveValueEvent;
	public event GenericDelegate OnCloseExitRoomPopupEvent;
	public event GenericDelegate OnHeadsupEndGamePopupExitEvent;
	public event GenericDelegate OnCancelTopBarTweenEvent;
	public event DefaultDialogueDelegate OnOpenDefaultPopup;
	public event LoadingDelegate OnToggleLoadingEvent;
	public event System.Action<bool, int> OnExitRoomLeavePopupEvent;
	public event GenericDelegate OnCloseFreeCurrencyDialogEvent;
	
	public event System.Action<bool, bool, bool, Area> OnShowQuickNavButtonEvent;
	#endregion

	/// <summary>
	/// Assigned by initTopbar from the instantiated prefab; GetPositionProfileButton reads it, so
	/// it is null until InitTopbar runs.
	/// </summary>
	public TopBarComponent TopBarComponent;
	/// <summary>
	/// The live top bar instance; StartTopbar and ShowBlocker call GetComponent on it and fail
	/// while it is still null.
	/// </summary>
	private GameObject mTopBar;
	/// <summary>
	/// Camera found for the top bar's layer; it is handed to the poker chat popup as its data.
	/// </summary>
	private Camera topBarCamera;

	public void OpenAchievementMenu()
	{
		Singleton<PopupManager>.Instance.AddToQueue("AchievementMenu");
	}

	public void OpenBadUserNamePopup()
	{
		Singleton<PopupManager>.Instance.AddToQueue("BadUserNamePopup");
	}

	public void OpenFreeCurrencyDialog()
	{
		Singleton<PopupManager>.Instance.AddToQueue("FreeCurrencyMenu");
	}

	public void OpenHandRanksMenu()
	{
		Singleton<PopupManager>.Instance.AddToQueue("HandRankMenu");
	}

	public void OpenNamePopup(bool manualTriggered = false)
	{
		// The flag reaches the popup as its data, so the popup can tell a user-started open from
		// an automatic one.
		Singleton<PopupManager>.Instance.AddToQueue("EnterNamePopup", manualTriggered);
	}

	public void OpenNotificationMenu()
	{	
		Singleton<PopupManager>.Instance.AddToQueue("NotificationMenu");
	}

	public void OpenProfilePopup(int _userId)
	{
		Singleton<PopupManager>.Instance.AddToQueue("ProfileMenu", _userId);
	}

	public void OpenQuitGameDialog()
	{
		Singleton<PopupManager>.Instance.AddToQueue("QuitGamePopup");
	}

	public void OpenReportNamePopup(int userId)
	{
		Singleton<PopupManager>.Instance.AddToQueue("ReportNamePopup", userId);
	}

	public void OpenInviteFriendsPopup(string excludedIds)
	{
		Singleton<PopupManager>.Instance.AddToQueue("InviteFriendsPopup", excludedIds);
	}

	public void OpenSaloonInfoPopup(Location location)
	{
		Singleton<PopupManager>.Instance.AddToQueue("SaloonInfoPopup", location);
	}

	public void OpenBlackjackInfoPopup(Location location)
	{
		Singleton<PopupManager>.Instance.AddToQueue("BlackjackInfoPopup", location);
	}

	public void OpenItemBoughtPopup()
	{
		Singleton<PopupManager>.Instance.AddToQueue("ItemBoughtPopup");
	}
	public void OpenSaloonClosedPopup()
	{
		Singleton<PopupManager>.Instance.AddToQueue("SaloonClosedPopup");
	}

	public void OpenHatSelectionPopup(int _bigWinId)
	{
		Singleton<PopupManager>.Instance.AddToQueue("HatSelectionPopup", _bigWinId);
	}

	public void OpenLeaderboard()
	{
		Singleton<PopupManager>.Instance.AddToQueue("LeaderboardMenu");
	}

	public void OpenPokerChatMenu()
	{
		// Passes null as data if InitTopbar has not run yet.
		Singleton<PopupManager>.Instance.AddToQueue("PokerChatMenu", topBarCamera);
	}

	public void OnBlackjackInfoPopupClosed(string action)
	{
		if(OnBlackjackInfoPopupClosedEvent != null)
			this.OnBlackjackInfoPopupClosedEvent(action);
	}

	/// <summary>
	/// Index 1 is false here, so the shared results popup opens in info-only mode.
	/// </summary>
	public void OpenLbResultPopup(Notification _not)
	{
		// 0 -> big win notification
		// 1 -> is big win or no (if not it will be info only)
		object[] data = new object[2]{_not, false};
		Singleton<PopupManager>.Instance.AddToQueue("LeaderboardResultsPopup", data);
	}
	
	public void OpenShareImageDialog(Texture2D tex, string message)
	{
		object[] data = new object[2]{tex, message};
		Singleton<PopupManager>.Instance.AddToQueue("ShareImagePopup", data);
	}

	/// <summary>
	/// Uses the same popup key as OpenLbResultPopup and differs only in index 1 being true, which
	/// marks a claimable big win.
	/// </summary>
	public void OpenBigWinClaimPopup(Notification _notification)
	{
		// 0 -> big win notification
		// 1 -> is big win or no (if not it will be info only)
		object[] data = new object[2]{_notification, true};
		Singleton<PopupManager>.Instance.AddToQueue("LeaderboardResultsPopup", data);
	}
		
	/// <summary>
	/// The array order must match the indices the popup reads, for example {12, true, false, false,
	/// false} for big win 12 locked by level. Each call also sends one analytics UI event.
	/// </summary>
	public void OnOpenLeaderBoardPopup(int _bigWinId, bool _lockedByLevel, bool _lockedByTime, bool _inPoker, bool _justInfo)
	{
		// 0 -> bigwin id
		// 1 -> openByLevel
		// 2 -> openByTime
		// 3 -> inPoker
		// 4 -> onlyInfo
		object[] data = new object[5]{_bigWinId, _lockedByLevel, _lockedByTime, _inPoker, _justInfo};
		Singleton<PopupManager>.Instance.AddToQueue("LeaderboardBwPopup", data);
		Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("OpenLeaderboard", "OpenLeaderboardClick", "Leaderboard", "UITopbarLeaderboardButton");
	}

	/// <summary>
	/// The popup reads the time left as a double at index 0, the gold prize at 1 and the big win id
	/// at 2.
	/// </summary>
	public void OnOpenCooldownPopup(double timeLeft, int goldPrize, int bigWinId)
	{
		// 0 -> time left
		// 1 -> gold prize
		// 2 -> bigWinId
		object[] data = new object[3]{timeLeft, goldPrize, bigWinId};
		Singleton<PopupManager>.Instance.AddToQueue("BigWinCoolDownPopup", data);
	}

	/// <summary>
	/// Money is boxed as a float at index 0, so the popup must unbox it as float, not int or long.
	/// </summary>
	public void OpenExitRoomPopup(float money, Location location)
	{
		// 0 -> player money
		// 1 -> location
		object[] _data = new object[2]{money, location};
		Singleton<PopupManager>.Instance.AddToQueue("ExitSaloonPopup", _data);
	}

	/// <summary>
	/// Only raises the event, and listeners do the showing. For example, ToggleLoading(true) raises
	/// it with "", 0, false and 0.
	/// </summary>
	public void ToggleLoading(bool _toggle, string _message = "", float _restartTimeInSeconds = 0, bool clearQ = false, float _removeTimeInSeconds = 0)
	{
		if (OnToggleLoadingEvent != null)
			OnToggleLoadingEvent(_toggle, _message, _restartTimeInSeconds, clearQ, _removeTimeInSeconds);
	}

	public void CloseSaloonInfoPopup()
	{
		Singleton<PopupManager>.Instance.ClosePopup("SaloonInfoPopup");
	}

	public void CloseBlackjackInfoPopup()
	{
		Singleton<PopupManager>.Instance.ClosePopup("BlackjackInfoPopup");
	}

	public void ClosedHatSelectionPopup()
	{
		Singleton<PopupManager>.Instance.ClosePopup("HatSelectionPopup");
	}

	/// <summary>
	/// Sends a null payload to the LeaderboardBwPopup entry through TriggerAction; what that does
	/// depends on how that popup handles the action.
	/// </summary>
	public void ResetBigwinLeaderboardCache()
	{
		Singleton<PopupManager>.Instance.TriggerAction("LeaderboardBwPopup", null);
	}

	//public functions that push events. Other parts of the code listen to these events to update topbar information
	public void OnUpdateNotifications(int _amount)
	{
		if (OnNotificationUpdateEvent != null)
			OnNotificationUpdateEvent(_amount);
	}
	
	public void OnUpdateAchievements(int _amount)
	{
		if (OnAchievementUpdateEvent != null)
			OnAchievementUpdateEvent(_amount);
	}

	public void OnInventoryOpened()
	{
		if (OnInventoryOpenedEvent != null)
			OnInventoryOpenedEvent();
	}

	public void OnShowSaleIndicator(bool show)
	{
		if (OnShowSaleIndicatorEvent !=null)
			OnShowSaleIndicatorEvent(show);
	}
	public void OnClosedHatSelectionPopup()
	{
		if (OnClosedHatSelectionPopupEvent != null)
			OnClosedHatSelectionPopupEvent();
	}
	public void OnAppliedHatSelectionPopup()
	{
		if (OnAppliedHatSelectionPopupEvent != null)
			OnAppliedHatSelectionPopupEvent();
	}

	public void OnPlayCooldownPopup()
	{
		if (OnPlayCooldownPopupEvent != null)
			OnPlayCooldownPopupEvent();
	}

	public void OnClosedCooldownPopup()
	{
		if (OnClosedCooldownPopupEvent != null)
			OnClosedCooldownPopupEvent();
	}

	public void OnCloseExitRoomPopup()
	{
		if (OnCloseExitRoomPopupEvent != null)
			OnCloseExitRoomPopupEvent();
	}
	
	/// <summary>
	/// isSwitch and the view id are forwarded unchanged to the Action subscribers.
	/// </summary>
	public void OnExitRoomLeavePopup(bool isSwitch, int _viewId)
	{
		if (OnExitRoomLeavePopupEvent != null)
			OnExitRoomLeavePopupEvent(isSwitch, _viewId);
	}

	public void ShowQuickNavButton(bool _show, bool _leftArrow, bool _rightArrow, Area _area)
	{
		if (OnShowQuickNavButtonEvent != null)
			OnShowQuickNavButtonEvent(_show, _leftArrow, _rightArrow, _area);
	}

	public void OpenDefaultPopup(DialogueSettings _settings)
	{
		if (OnOpenDefaultPopup != null)
			OnOpenDefaultPopup(_settings);
	}

	/// <summary>
	/// Public entry that builds the top bar; it must run before StartTopbar.
	/// </summary>
	public void InitTopbar()
	{
		initTopbar();
	}

	public void StartTopbar()
	{
		startTopbar();
	}

	/// <summary>
	/// Forwards a type label and a long amount to reserve-value listeners, or does nothing when
	/// there are none.
	/// </summary>
	public void OnReserverValue(string type, long value)
	{
		if (OnReserveValueEvent != null)
			OnReserveValueEvent (type, value);
	}

	//NON PUBLIC FUNCTIONS

	private void initTopbar()
	{
		// Each call creates a new instance from the Resources prefab, so a second InitTopbar
		// repoints these fields and leaves the first object in the scene.
		mTopBar = Instantiate(Resources.Load<GameObject>("topbar/Top Bar"));
		TopBarComponent = mTopBar.GetComponent<TopBarComponent>();
		// NGUI looks up the camera whose culling mask includes the top bar's layer.
		topBarCamera = NGUITools.FindCameraForLayer(mTopBar.layer);
	}

	/// <summary>
	/// Escape is handled in priority order: close the newest popup, else leave the active poker
	/// room, else offer to quit. For example, Escape during poker with a chat popup open closes
	/// only the popup, and a second press leaves the room.
	/// </summary>
	private void Update()
	{			
		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (Singleton<PopupManager>.Instance.CheckForPopupOpen()) {
				Singleton<PopupManager>.Instance.CloseLatestPopup();
				return;
			}
			
			if (Singleton<PokerGamesController>.Instance.playingPoker) {
				// Leaves the room of the view instance that PokerGamesController reports as
				// active.
				Singleton<PokerEventHandler>.Instance.GetPokerEvents(Singleton<PokerGamesController>.Instance.GetActiveViewInstanceId()).LeaveRoom();
				return;
			}
			
			// On other platforms, Escape with no popup open and no poker game does nothing.
			if(Application.platform == RuntimePlatform.Android || Singleton<YConfig>.Instance.Config.buildPlatform=="steam")
				OpenQuitGameDialog();
		}
	}

	private void startTopbar()
	{
		// Fetches the component again from mTopBar; it is the same object that initTopbar stored
		// in TopBarComponent.
		mTopBar.GetComponent<TopBarComponent>().StartTopBar();
		
		// Asks the notification service for the current list; results come back outside this
		// method.
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.notificationService.GetNotificationList();

		// Inventory setup follows top bar start, so it comes after InitTopbar has created the bar.
		Singleton<InventoryController>.Instance.Initialize();
	}

	private void UpdateNotifications(Dictionary<string, object> obj)
	{
		Debug.Log("UpdateNotifications: " + obj);
	}
	
	public void ShowBlocker(bool show)
	{
		// Delegates to the component, so it needs InitTopbar to have run.
		mTopBar.GetComponent<TopBarComponent>().ShowBlocker(show);
	}
	
	/// <summary>
	/// Reads the position of the component's XpButton; TopBarComponent must already be set by
	/// InitTopbar.
	/// </summary>
	public Vector3 GetPositionProfileButton()
	{
		Vector3 pos = TopBarComponent.XpButton.position;
		return pos;
	}

}
