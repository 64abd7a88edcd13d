using UnityEngine;

/**
 * The data implementation for a ChatMessage. 
 * It holds the ChatType with [EMOTICON, SHORT_TEXT, LONG_TEXT, FREE_TXT], the chatId, the chatText and
 * the orderPrefix which is put in front of the chatId to name and sort the dialog.
 */
public class ChatMessageData {
	// The ChatTypes [EMOTICON, SHORT_TEXT, LONG_TEXT, FREE_TXT]
	public enum ChatType {
		/// <summary>
		/// Matched by value in the config lookups and dialog switches; a new type needs cases in
		/// both.
		/// </summary>
		EMOTICON,
		SHORT_TEXT,
		LONG_TEXT,
		FREE_TXT
	}
	public ChatType type;
	public string chatId;
	public string chatText;
	public string orderPrefix;

	/**
	 * custom constructor for the ChatMessage Data holder
	 * 
	 * @param the param is self explaining. 
	 */
	public ChatMessageData(ChatType _type, string _chatId, string _chatText, string _orderPrefix = "") {
		this.type = _type;
		this.chatId = _chatId;
		this.chatText = _chatText;
		this.orderPrefix = _orderPrefix;
	}
}
