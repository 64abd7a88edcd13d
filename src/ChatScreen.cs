/*
 * Runs a chat panel that slides in from the left edge with three tabs: emoticons, preset short
 * texts and free text. Preset buttons and typed messages are sent through the poker events of the
 * active game view. Incoming public notifications are kept per view id in roomChatHistory, and the
 * text list is redrawn only when the notification belongs to the view on screen. Free text is
 * rate-limited by a send counter that Update clears once a timer runs out. Close slides the panel
 * out, and base.Close runs only after that move finishes.
 */
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChatScreen : PopupBase {

	public Camera uiCamera;
	 
	public TweenAlpha overlay;

	public GameObject ChatComponent;

    public ChatButtonComponent emoticonBtn;
    public ChatButtonComponent shortTxtBtn;
    public ChatButtonComponent freeChatBtn;

    public UIGrid emoticonsGrid;
    public UIGrid shortTxtGrid;

    public GameObject freeChatHolder;
    public GameObject chatDisabled;

	/// <summary>
	/// Local position just off the left edge where the panel rests while closed; computed in Start
	/// and reused by Close.
	/// </summary>
	Vector3 hiddenPos;

	#region chatting free text
	public UITextList uiTextList;
    public UIInput uiFreeChatInput;

	/// <summary>
	/// Counts down only while chatsSend is above zero. Crossing below zero clears chatsSend and
	/// refills the timer with cooldownResetInterval.
	/// </summary>
	float cooldownTimer;
	int chatsSend = 0;
    int maxChats = 3;

    float cooldownResetInterval = 6f;

	/// <summary>
	/// Chat lines per game view id, oldest first, each list capped at 75 entries; entries are
	/// dropped when that game is removed.
	/// </summary>
	public Dictionary<int, List<string>> roomChatHistory = new Dictionary<int, List<string>>();
	#endregion    


    #region button pressed
    // OVERRIDE FOR CHAT SCREEN BUTTONS
    public void ButtonChatPressed(ChatMessageData data) {
        // Routes the preset message to the event handler of whichever game view is active, then
        // slides the panel shut.
        Singleton<PokerEventHandler>.Instance.GetPokerEvents( Singleton<PokerGamesController>.Instance.GetActiveViewInstanceId() ).ChatMessageSend(data);
        Close(true, false);
    }

    public void OnFreeChatSubmit() {
        // Removes NGUI markup symbols before the empty check, so text made only of markup counts
        // as empty and is dropped.
        string message = NGUIText.StripSymbols(uiFreeChatInput.value);

        if (message == string.Empty) 
			return;

		// A banned user's text is not sent or cleared from the input; only a local red notice is
		// added to the active view's history.
		if (Singleton<UserGameInfo>.Instance.chatBanned) {
            int viewId = Singleton<PokerGamesController>.Instance.GetActiveViewId();
            string remoteMessage = UITools.CollorizeBccCode("ff3737", Localization.Get("chatmessage_banned"));
            PublicNotificationReceived(remoteMessage, "", viewId);
            return;
        }
        // Example: with maxChats 3, the fourth submit inside one window is refused. It adds 5 s to
        // the timer, capped at 10 s, so repeated attempts lengthen the wait.
        if(chatsSend >= maxChats)
        {
            cooldownTimer += 5.0f;
            if(cooldownTimer > 10f) 
            {
                cooldownTimer = 10f;
            }
            int viewId = Singleton<PokerGamesController>.Instance.GetActiveViewId();
            string remoteMessage = UITools.CollorizeBccCode("ff3737", Localization.Get("chatmessage_chatcooldown"));
            PublicNotificationReceived(remoteMessage, "", viewId);
            return;
        }
        // The input is cleared only after all checks pass, so refused text stays in the field for
        // a retry.
        chatsSend++;

        uiFreeChatInput.value = string.Empty;

        Singleton<PokerEventHandler>.Instance.GetPokerEvents( Singleton<PokerGamesController>.Instance.GetActiveViewInstanceId() ).FreeChatMessageSend(message);
    }

    /// <summary>
    /// Unscaled time keeps the cooldown running even when Time.timeScale is changed.
    /// </summary>
    void Update() {
        if(chatsSend > 0) {
            cooldownTimer -= Time.unscaledDeltaTime;
            if(cooldownTimer < 0) {
                chatsSend = 0;
                cooldownTimer = cooldownResetInterval;
            }
        }
    }

	#endregion
    
    void Awake () {
		// The overlay tween disables itself when done so that Open and Close can restart it just
		// by setting enabled again.
		overlay.AddOnFinished(new EventDelegate.Callback(OnOverlayTweenFinished));

        fillUIGrid(shortTxtGrid,  ChatDataConfig.getShorttxt());
        fillUIGrid(emoticonsGrid, ChatDataConfig.getEmoticons());

        // Freechat is selected first, then the disable option is applied, so a disabled chat ends
        // with every tab hidden.
        freeChatButtonPressed();
        ChatDisabledOptionToggle(Singleton<ApplicationManager>.Instance.disableChat);
        Singleton<ApplicationManager>.Instance.OnChatDisabledOption += ChatDisabledOptionToggle;
        Singleton<PokerGamesController>.Instance.OnPublicNotificationReceived += PublicNotificationReceived;
        Singleton<PokerGamesController>.Instance.OnGameRemoved += OnGameRemoved;
        Singleton<PokerGamesController>.Instance.OnAllGameSessionsEnded += CloseChat;
	}

    /// <summary>
    /// HasInstance checks keep teardown from touching a singleton that no longer exists while still
    /// removing the handlers added in Awake.
    /// </summary>
    void OnDestroy() {
        if (Singleton<ApplicationManager>.HasInstance())
            Singleton<ApplicationManager>.Instance.OnChatDisabledOption -= ChatDisabledOptionToggle;
        if (Singleton<PokerGamesController>.HasInstance()) {
            Singleton<PokerGamesController>.Instance.OnPublicNotificationReceived -= PublicNotificationReceived;
            Singleton<PokerGamesController>.Instance.OnGameRemoved -= OnGameRemoved;
            Singleton<PokerGamesController>.Instance.OnAllGameSessionsEnded -= CloseChat;
        }
    }

    private void CloseChat() {
        Close(true, false);
    }

    /// <summary>
    /// Drops the stored chat of a removed game so its history does not linger or show up if the id
    /// is reused.
    /// </summary>
    public void OnGameRemoved(int viewId) {
        if (roomChatHistory.ContainsKey(viewId)) {
            roomChatHistory.Remove(viewId);
        }
    }

    /// <summary>
    /// Called for notifications of any view, not just the active one, so background tables keep
    /// their own history.
    /// </summary>
    void PublicNotificationReceived(string message, string gameId, int viewId)
	{
        List<string> chatList;
        if(roomChatHistory.ContainsKey(viewId)) {
            chatList = roomChatHistory[viewId];
        } else {
            chatList = new List<string>();
        }
        chatList.Add(message);
        
		// Only one line is added per call, so removing one oldest entry is enough to hold the list
		// at 75.
		if (chatList.Count > 75) 
		{
			chatList.RemoveAt(0);
		}
			
        // The list is rebuilt from history instead of appending, so it always matches the stored
        // lines for the visible view.
        if (viewId == Singleton<PokerGamesController>.Instance.GetActiveViewId()) {
            uiTextList.Clear();
			
            for (int i = 0; i < chatList.Count; i++) 
			{
                uiTextList.Add(( chatList[i] ));
			}
		}
        // Written back unconditionally so a newly created list for an unseen view gets stored.
        roomChatHistory[viewId] = chatList;
    }

    /// <summary>
    /// Receives the disable-chat setting: true hides all tabs and content and shows the disabled
    /// notice; false restores the tab buttons and reopens the free chat tab.
    /// </summary>
    void ChatDisabledOptionToggle(bool enabled) {
        if (enabled) {
            NGUITools.SetActive(freeChatBtn.gameObject, false);
            NGUITools.SetActive(emoticonBtn.gameObject, false);
            NGUITools.SetActive(shortTxtBtn.gameObject, false);

            NGUITools.SetActive(emoticonsGrid.gameObject, false);
            NGUITools.SetActive(shortTxtGrid.gameObject, false);
            NGUITools.SetActive(freeChatHolder.gameObject, false);
            NGUITools.SetActive(chatDisabled.gameObject, true);
        } else {
            NGUITools.SetActive(freeChatBtn.gameObject, true);
            NGUITools.SetActive(emoticonBtn.gameObject, true);
            NGUITools.SetActive(shortTxtBtn.gameObject, true);
            NGUITools.SetActive(chatDisabled.gameObject, false);

            freeChatButtonPressed();
        }
    }

    public void EnabledChatOptions() {
        Singleton<ApplicationManager>.Instance.SetDisableChatToggle();
    }

    /// <summary>
    /// Instantiates one ChatComponent per entry under the grid and wires its send event to
    /// ButtonChatPressed; the grid itself is not repositioned here.
    /// </summary>
    void fillUIGrid(UIGrid grid, List<ChatMessageData> list) {
        for (int i = 0; i < list.Count; i++) {
            GameObject chatDialogGO = NGUITools.AddChild(grid.gameObject, ChatComponent);
            chatDialogGO.GetComponent<ChatDialogComponent>().Init(list[i], false, false);
            chatDialogGO.GetComponent<ChatDialogComponent>().OnChatMessageSend += ButtonChatPressed;
        }
    }

    #region animate stuff
    public void OnOverlayTweenFinished()
	{
		overlay.enabled = false;
    }
		
	/// <summary>
	/// Computes the hidden spot from the viewport's left-middle point (0, 0.5) in this panel's
	/// local space, then shifts it 710 units further left.
	/// </summary>
	void Start()
	{
		hiddenPos = uiCamera.ViewportToWorldPoint (new Vector3(0, 0.5f, 0));
		hiddenPos = transform.InverseTransformPoint(hiddenPos);
		hiddenPos.x -= 710;

		transform.localPosition = hiddenPos;

		Open();
	}
		
	/// <summary>
	/// The passed flags are not forwarded; once the half-second slide completes, iTween calls
	/// AnimateBackDone, which calls base.Close(true, false).
	/// </summary>
	public override void Close(bool _checkForNextPopup = false, bool _forceClosed = false)
	{
		Hashtable moveTable = new Hashtable();
		moveTable.Add("position", hiddenPos);
		moveTable.Add("isLocal", true);
		moveTable.Add("time", 0.5f);
		moveTable.Add("oncomplete", "AnimateBackDone");
		iTween.MoveTo(gameObject, moveTable);
			
		overlay.from = 1;
		overlay.to = 0;
		overlay.duration = 0.5f;
		overlay.enabled = true;
	}

	public void AnimateBackDone()
	{
        base.Close(true, false);
	}
		
	/// <summary>
	/// Replaces the UI camera before opening, because Open reads uiCamera to find the on-screen
	/// target.
	/// </summary>
	public override void CustomStart(object _object = null)
	{
		uiCamera = (Camera)_object;
		Open();
	}

	/// <summary>
	/// Slides to the world-space left-middle point of the camera over 0.5 s while fading the
	/// overlay from 0 to 1.
	/// </summary>
	void Open() {
		NGUITools.SetActive(gameObject, true);
		Vector3 targetPos = uiCamera.ViewportToWorldPoint (new Vector3(0, 0.5f, 0));
		Hashtable moveTable = new Hashtable();
		moveTable.Add("position", targetPos);
		moveTable.Add("time", 0.5f);
		iTween.MoveTo(gameObject, moveTable);

		overlay.from = 0;
		overlay.to = 1;
		overlay.duration = 0.5f;
		overlay.enabled = true;

        // Skipped when chat is disabled so reopening does not bring back the free chat holder that
        // ChatDisabledOptionToggle hid.
        if (!Singleton<ApplicationManager>.Instance.disableChat)
            freeChatButtonPressed();
    }
    #endregion


    #region Button pressed function
    public void emoticonButtonPressed()
    {
        emoticonBtn.setActive();
        shortTxtBtn.setInactive();
        freeChatBtn.setInactive();

        NGUITools.SetActive(emoticonsGrid.gameObject,   true);
        NGUITools.SetActive(shortTxtGrid.gameObject,    false);
        NGUITools.SetActive(freeChatHolder.gameObject,  false);
    }

    public void shortTxtButtonPressed()
    {
        emoticonBtn.setInactive();
        shortTxtBtn.setActive();
        freeChatBtn.setInactive();

        NGUITools.SetActive(emoticonsGrid.gameObject,   false);
        NGUITools.SetActive(shortTxtGrid.gameObject,    true);
        NGUITools.SetActive(freeChatHolder.gameObject,  false);
    }

    public void freeChatButtonPressed()
    {
        emoticonBtn.setInactive();
        shortTxtBtn.setInactive();
        freeChatBtn.setActive();

        NGUITools.SetActive(emoticonsGrid.gameObject,   false);
        NGUITools.SetActive(shortTxtGrid.gameObject,    false);
        NGUITools.SetActive(freeChatHolder.gameObject,  true);

		int viewId = Singleton<PokerGamesController>.Instance.GetActiveViewId();
        // -1 is treated as no active view, in which case the text list keeps whatever it last
        // showed.
        if (viewId != -1) {

			uiTextList.Clear();
			
			List<string> chatList;
			if(roomChatHistory.ContainsKey(viewId)) {
				chatList = roomChatHistory[viewId];
			} else {
				chatList = new List<string>();
			}

			for (int i = 0; i < chatList.Count; i++) {
				uiTextList.Add(chatList[i]);
			}
		}
    }
	#endregion
}
