using System;
using UnityEngine;

/**
 * holder of all the GO holder-boxes and labels necessary for the chat-dialog-balloon
 */
public class ChatDialogComponent : MonoBehaviour {
	public GameObject shortTxtHolder; // default disabled holder GO for the shorttext-box
	public GameObject longTxtHolder; // default disabled holder GO for the longtext-box
	public GameObject emoticonHolder; // default disabled holder GO for the emoticon-box
	public GameObject freeTxtHolder; // default disabled holder GO for the freetext-box
	public GameObject suggestionHolder; // Object for the suggestion-box
	public UILabel shortTxtField; // default empty LABEL for the label of the shorttext-box
	public UILabel longTxtField; // default empty LABEL for the label of the longttext-box
	public UILabel freeTxtField; // default empty LABEL for the label of the freettext-box
	public UILabel suggestionTxtField;
	public UISprite suggestionBg;
	
	private UIPanel pannel; // the created UIPanel, if existing
	/// <summary>
	/// Only balloons shown at the poker table auto-hide after this many seconds; menu balloons stay
	/// until hidden.
	/// </summary>
	private readonly float duration = 3.0f; // seconds to show the dialog before auto-hide
	private ChatMessageData chatData; // the data currently bound to the dialog
	public bool inPoker; // flag if the dialog is triggered in poker scene
	public bool isSuggestion; // flag to check if chat is part of the suggestion menu
	[HideInInspector]
	public int seatId; // seatId to trigger the action and TM to blend in
	public int publicWidth; //Width for the container of current Item
	[HideInInspector]
	public bool isActive; // is currenty showing
	private float time; // actual showing time
	private GameObject emoticon; // the GO of the emoji, if inited

	public Action<ChatMessageData> OnChatMessageSend;

	void Update() {
		if (this.isActive && this.inPoker) {
			// The timer runs only while active and in poker, and resets to zero on Init and on
			// hide.
			if (this.time >= this.duration) {
				this.HideChatBalloon();
			} else {
				this.time += Time.deltaTime;
			}
		}	
	}

	/**
	 * finally hides the dialog
	 */
	private void HideChatBalloon() {
		this.time = 0f;
		this.isActive = false;
		NGUITools.SetActive(this.gameObject, false);
	}

	/**
	 * This is the main access-method for the dialog. It inits the dialog with the correct data based on the ChatMessageData.ChatType
	 * @param _data the ChatMessageData to display
	 * @param _inPoker is the display in the poker scene? otherwise in ingame menu
	 * @param _isSuggestion is this dialog a suggestion? // Quick fix
	 */
	public void Init(ChatMessageData _data, bool _inPoker = false, bool _isSuggestion = false) {
		this.time = 0f;
		// Layer 11 is used in the menu and 9 at the poker table; the layer is applied to all
		// children at the end.
		int layer = 11;
		if (_inPoker) {
			// override layer for in-poker
			layer = 9;
			
			// The panel is added once and reused; leaving poker only drops the reference, the
			// component stays on the object.
			if (this.pannel == null) {
				// create uipanel on-touch, if nessesary for the poker scene to work
				this.pannel = this.gameObject.AddComponent<UIPanel>();
				this.pannel.depth = 40;
			}
		} else {
			this.pannel = null;
		}
		
		// Naming by order prefix plus chatId lets name-sorted containers keep the config order.
		this.gameObject.name = _data.orderPrefix + _data.chatId;
		this.isActive = true;
		this.chatData = _data;
		this.inPoker = _inPoker;
		this.isSuggestion = _isSuggestion;

		// disabling default data holders

		NGUITools.SetActive(this.shortTxtHolder, false);
		NGUITools.SetActive(this.longTxtHolder, false);
		NGUITools.SetActive(this.freeTxtHolder, false);
		NGUITools.SetActive(this.emoticonHolder, false);
		NGUITools.SetActive(this.suggestionHolder, false);

		// there is only one emoji loaded and re-used for all cases.
		// so the before loaded emoji needs to be destroyed clean-up-friendly
		if ( this.emoticon != null ) {
			// Only one emoticon instance exists per dialog, so the previous one is destroyed
			// before any new content is shown.
			NGUITools.Destroy(this.emoticon);
			this.emoticon = null;
		}

		// enabling the one data holder depending on the chatType
		if (_isSuggestion && this.chatData.type != ChatMessageData.ChatType.EMOTICON) {
			suggestionTxtField.text = Singleton<LocalizationController>.Instance.Localize(suggestionTxtField, chatData.chatText);
			// 35 pixels of padding around the text; the collider below uses the same width and a
			// fixed height of 92.
			suggestionBg.width = suggestionTxtField.width + 35;
			publicWidth = suggestionBg.width;
			NGUITools.SetActive(this.suggestionHolder, true);
			this.suggestionHolder.GetComponent<BoxCollider>().size = new Vector3(publicWidth, 92f, 0f);
			return;
		}
		switch (this.chatData.type) {
		case ChatMessageData.ChatType.SHORT_TEXT:
			// setting data text
			NGUITools.SetActive(this.shortTxtHolder, true);
			shortTxtField.text = Singleton<LocalizationController>.Instance.Localize(shortTxtField, chatData.chatText);
			break;
		case ChatMessageData.ChatType.LONG_TEXT:
			// setting data text
			NGUITools.SetActive(this.longTxtHolder, true);
			longTxtField.text = Singleton<LocalizationController>.Instance.Localize(longTxtField, chatData.chatText);
			break;
		case ChatMessageData.ChatType.FREE_TXT:
			NGUITools.SetActive(this.freeTxtHolder, true);
			// Above 20 characters the label wraps at 362 pixels and grows in height; shorter text
			// sizes freely on one line.
			if (chatData.chatText.Length > 20)
			{
				freeTxtField.overflowMethod = UILabel.Overflow.ResizeHeight;
				freeTxtField.width = 362; // Max width
			} 
			else 
			{
				freeTxtField.overflowMethod = UILabel.Overflow.ResizeFreely;
			}
			// Free text is shown as typed and never localized.
			freeTxtField.text = chatData.chatText;
			break;
		case ChatMessageData.ChatType.EMOTICON:
			// we need to override the scale not having to use unecessary more prefabs
			if (this.inPoker) {
				this.emoticonHolder.transform.localScale = new Vector3(1f, 1f, 1f);
			} else {
				this.emoticonHolder.transform.localScale = new Vector3(0.85f, 0.85f, 1f);
			}
				
			// if isSuggestion the y pos must be set to 0
			if (isSuggestion) {
				this.emoticonHolder.transform.localPosition = new Vector3(this.emoticonHolder.transform.localPosition.x, 0f, 0f);
			}
			
			// loading the emoticon prefab into the emoticon holder
			NGUITools.SetActive(this.emoticonHolder, true);
			GameObject go = Resources.Load("emoticons/prefabs/" + _data.chatId) as GameObject;
			if (go == null) {
				Debug.LogError("go is null");
				// On a missing prefab this returns before the child layer pass, so the dialog
				// keeps its earlier layers.
				return;
			}
			this.emoticon = NGUITools.AddChild(this.emoticonHolder.gameObject, go);
			this.emoticon.AddComponent<UIWidget>();
			NGUITools.SetLayer(this.emoticon, layer);
			this.publicWidth = 110; // set the specific width for this chatType
			// if in poker triggering emoticon animation
			if (this.inPoker) {
				// Setting the animation and calling Update once makes the first frame show
				// immediately instead of on the next tick.
				this.emoticon.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = "emoticon";
				this.emoticon.GetComponent<Spine.Unity.SkeletonAnimation>().Update();
			}
			break;
		default:
		
			break;
		}
		
		// set child-layer for the actived holder and all childs to make them beeing in front
		NGUITools.SetChildLayer(this.gameObject.transform, layer);
	}

	/**
	 * internal action to blend into poker or trigger onChat where nessesary
	 */
	public void MessagePressed() {
		// Pressing a table balloon, or one with no data, just hides it; in the menu it forwards
		// the data to listeners.
		if (this.inPoker || this.chatData == null) {
			this.HideChatBalloon();
		} else {
			if (this.OnChatMessageSend != null) {
				this.OnChatMessageSend.Invoke(chatData);
			}
		}
	}
}
