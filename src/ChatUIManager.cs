/*
 * Shows a row of quick chat suggestions for a game outcome (won, lost, folded) and sends the
 * chosen one for this table. Suggestion widgets come from a pool that grows on demand: entries in
 * chatComponentPool but not in activeChatComponents are free for reuse. Show lays the row out,
 * dropping the first entry if it is too wide, and slides the panel up by tweening the widget's
 * bottom anchor. Hide and ButtonChatPressed slide it back down.
 */
using Holoville.HOTween;
using System.Collections.Generic;
using UnityEngine;

public class ChatUIManager : MonoBehaviour {
	[HideInInspector]
	public bool isActive = false;

    private UIWidget widget;
    
    Vector3 showUIPos =  new Vector3(150, -480f, 0);
    Vector3 hideUIPos =  new Vector3(150, -605f, 0);

	public GameObject chatMessageComponent;
	public GameObject chatComponentHolder;
	/// <summary>
	/// Pooled components currently in use; membership here, not active state, decides availability
	/// in GetChatSuggestionFromPoolByType.
	/// </summary>
	public List<ChatDialogComponent> activeChatComponents = new List<ChatDialogComponent>();
	public List<ChatDialogComponent> chatComponentPool = new List<ChatDialogComponent>();


    public enum ChatSuggestionType {
        NONE,
        PLAYER_WON,
        PLAYER_LOST,
        PLAYER_FOLDED
    }
    ChatSuggestionType typeInitiated = ChatSuggestionType.NONE;

    void Start () {
	}

    void Awake() {
        widget = GetComponent<UIWidget>();
        // The hidden position is 125 units below the scene position.
        showUIPos = transform.localPosition;
        hideUIPos = new Vector3(transform.localPosition.x, transform.localPosition.y - 125, 0);
        // Sets the bottom anchor to -65 so the panel starts in its hidden state.
        hideDone();
        
        // spawn chat components to prevent lag when browsing to the other screen
        List<ChatMessageData> playerFoldedData = ChatDataConfig.getFoldedTxtOptions();
        for (int i = 0; i < playerFoldedData.Count; i++) {
            // Called twice per folded option. Each call marks its component active, so the second
            // call cannot reuse the first and two widgets per option are created.
            GetChatSuggestionFromPoolByType(playerFoldedData[i]);
            GetChatSuggestionFromPoolByType(playerFoldedData[i]);
        }
    }

	// Update is called once per frame
	void Update () {
	

	}

	/// <summary>
	/// Returns the first pooled component not in activeChatComponents, re-initialised with data. If
	/// none is free, it instantiates a new one, adds it to both lists and leaves it inactive;
	/// callers must activate it.
	/// </summary>
	public ChatDialogComponent GetChatSuggestionFromPoolByType(ChatMessageData data) {
        for (int j = 0; j < chatComponentPool.Count; j++) {
            ChatDialogComponent c = chatComponentPool[j];
            
            if (activeChatComponents.Contains(c)) {
                continue;
            }

            c.Init(data, false, true);
			activeChatComponents.Add(c);
            return c;
		}

        // FALLBACK
        GameObject chatDialogGO = NGUITools.AddChild(chatComponentHolder, chatMessageComponent);
        ChatDialogComponent newCmp = chatDialogGO.GetComponent<ChatDialogComponent>();

        newCmp.Init(data, false, true);
        activeChatComponents.Add(newCmp);
        chatComponentPool.Add(newCmp);
        NGUITools.SetActive(newCmp.gameObject, false);
        return newCmp;
	}

	public void Show(ChatSuggestionType suggestionType) {
		List<ChatMessageData> list;
		switch (suggestionType) {
            case ChatSuggestionType.PLAYER_FOLDED:
				list = ChatDataConfig.getFoldedTxtOptions();
				break;
            case ChatSuggestionType.PLAYER_LOST:
				list = ChatDataConfig.getPlayerLostTxtOptions();
				break;
            case ChatSuggestionType.PLAYER_WON:
				list = ChatDataConfig.getPlayerWonTxtOptions();
				break;
            default:
				return;
		}
        // Switching type first releases every active component by unsubscribing and deactivating
        // it and clearing the active list, so the pool can hand the same objects out again.
        if (typeInitiated != suggestionType) {
            for (int i = 0; i < activeChatComponents.Count; i++) {
                ChatDialogComponent adc = activeChatComponents[i];
                adc.OnChatMessageSend -= ButtonChatPressed;
                NGUITools.SetActive(adc.gameObject, false);
            }
            activeChatComponents.Clear();
            int maxWidth = 1650;

            float currentPos = 0;
            float lastPos = 0;
            float fullWidth = 0;

            for (int j = 0; j < list.Count; j++) {
                ChatDialogComponent adc = GetChatSuggestionFromPoolByType(list[j]);
                NGUITools.SetActive(adc.gameObject, true);
                // Places each item's centre half of the previous width plus half its own width
                // plus 26 further right. Example: widths 200 then 300 give centres at 126 and 402.
                currentPos += lastPos * 0.5f + adc.publicWidth * 0.5f + 26; // extra space between the chat items
                lastPos = adc.publicWidth;
                adc.gameObject.transform.localPosition = new Vector3(currentPos, 3, adc.gameObject.transform.localPosition.z);
                adc.OnChatMessageSend += ButtonChatPressed;
                // Sums widths only, without the 26-unit gaps, and the total is what gets compared
                // with maxWidth.
                fullWidth += adc.publicWidth;
            }
            // See if details message is larger than the max width. If so, remove first item to see if it fits
            if (fullWidth > maxWidth) {
                // Only the first item is removed, once, and the rest shift left by its width;
                // there is no re-check after this.
                ChatDialogComponent temp = activeChatComponents[0];
                activeChatComponents.Remove(temp);
                NGUITools.SetActive(temp.gameObject, false);
                temp.OnChatMessageSend -= ButtonChatPressed;

                int removedItemWidth = temp.publicWidth;

                for (int k = 0; k < activeChatComponents.Count; k++) {
                    GameObject cmp = activeChatComponents[k].gameObject;
                    cmp.transform.localPosition = new Vector3(cmp.transform.localPosition.x - removedItemWidth, 3, cmp.transform.localPosition.z);
                }
            }
        }
        isActive = true;

		// Raises the bottom anchor to 65 over 0.35 s. The tween id is the root object's instance
		// id, so tweens of one table share an id.
		var _tweener =  HOTween.To(widget.bottomAnchor, 0.35f, 
            new TweenParms().IntId(transform.root.GetInstanceID())
			.Prop("absolute", 65)
			.Ease(EaseType.EaseInCirc));

	}

	public void Hide() {
        // The isActive guard keeps repeated Hide calls from restarting the slide-down tween.
        if (!isActive) {
            return;
        }
        isActive = false;
		var _tweener =  HOTween.To(widget.bottomAnchor, 0.35f, 
			new TweenParms().Prop("absolute", -65)
			.IntId(transform.root.GetInstanceID())
			.Ease(EaseType.EaseInCirc)
			.OnComplete(new Holoville.HOTween.Core.TweenDelegate.TweenCallback(hideDone)));
    }

    void hideDone(){
		// Snaps the anchor to exactly -65 after the tween; Awake also calls it directly to start
		// hidden.
		widget.bottomAnchor.absolute = -65;
    }

    #region button pressed function
    public void ButtonChatPressed(ChatMessageData data) {
        // Events are looked up by this table's root instance id rather than the active view, so
        // the message goes to the table that owns this panel.
        Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).ChatMessageSend(data);
        Hide();
    }
	#endregion
}
