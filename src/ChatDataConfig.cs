/*
 * Supplies a fixed catalogue of predefined chat messages as static lists: emoticons, short texts
 * and long texts, plus three smaller picks for a player who folded, won or lost. Each getter
 * builds its list on the first call and caches it in the matching static field. Later calls return
 * that same list instance, so any change a caller makes is seen by every later caller.
 * getChatMessageDataFor maps a type and a chatId onto one of the three main lists and scans it.
 * Each entry pairs a chatId with a chatText that ChatDialogComponent passes to localization, and
 * with an orderPrefix that it puts before the chatId to name the dialog object.
 */
using System.Collections.Generic;

/**
 * This config class simply holds dummy data for the chat-dialogs and
 * the core chat-data which can't be changed without changes in the sprite-atlases ordering.
 */
public class ChatDataConfig {
	// the data array for the emoticon-holder inside the dialog component
	public static List<ChatMessageData> emoticonItems;

	// the data array for the short-text-holder partially holding texts from gameconfig
	public static List<ChatMessageData> shorttxtItems;
	
	// the data array for the long-text-holder partially holding texts from gameconfig
	public static List<ChatMessageData> longtxtItems;

	// the default long text array for when the player folds
	public static List<ChatMessageData> foldedTxtItems;

	// plyaer won text for when their player won
	public static List<ChatMessageData> playerWonTxtItems;

	// player lost text for when their player lost
	public static List<ChatMessageData> playerLostTxtItems;

	/**
	 * a string check to determine the needed partial data-array based on type
	 */
	public static ChatMessageData getChatMessageDataFor(ChatMessageData.ChatType type, string chatId) {
		// Only the three catalogue types are searched. FREE_TXT and any other value return null
		// before a list is chosen.
		List<ChatMessageData> array;
		switch (type) {
		case ChatMessageData.ChatType.SHORT_TEXT:
			// Calling the getter instead of reading the field makes sure the list exists even if
			// nothing has asked for it yet.
			array = getShorttxt();
			break;
		case ChatMessageData.ChatType.LONG_TEXT:
			array = getLongtxt();
			break;
		case ChatMessageData.ChatType.EMOTICON:
			array = getEmoticons();
			break;
		default:
			return null;
		}
		// Linear scan that compares chatId by string value; the first match wins. Example:
		// (SHORT_TEXT, "thanks") builds the short-text list if needed and returns its fifth entry,
		// which has text "chat_thanks" and prefix "e".
		for (int i = 0; i < array.Count; i++ ) {
			ChatMessageData data = array[i];
			if ( data.chatId == chatId ) {
				return data;
			}
		}
		// Reached when the id is absent from the chosen list, including an id that belongs to
		// another type, such as (EMOTICON, "thanks"). Callers must handle null.
		return null;
	}

	/**
	 * The const and static putting together of the emoticons-data-list
	 */
	public static List<ChatMessageData> getEmoticons() {
		// This null check is the whole caching rule. The list is built at most once, unless the
		// public field is set back to null or replaced from outside.
		if ( emoticonItems != null ) {
			return emoticonItems;
		}
		
		// The list is stored in the field before it is filled, but every add happens within this
		// call, so the cached list is complete once the getter returns.
		emoticonItems = new List<ChatMessageData>();
		// Emoticon entries carry no display text or prefix. Their chatId is also the resource name
		// that ChatDialogComponent loads under "emoticons/prefabs/", so each id needs a matching
		// prefab there or the dialog logs an error.
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_angel", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_angry", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_bigsmile", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_cheeky", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_cool", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_creepy", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_cry", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_evil", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_grumpy", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_kiss", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_laughcry", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_lipssealed", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_love", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_meh", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_moneyeyes", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_omg", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_sad", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_scared", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_sleepy", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_smile", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_suprised", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_tongue", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_wink", string.Empty, string.Empty));
		emoticonItems.Add(new ChatMessageData(ChatMessageData.ChatType.EMOTICON, "emoticon_wtf", string.Empty, string.Empty));
		// Returns 24 entries, in the order they were added.
		return emoticonItems;
	}

	/**
	 * The const and static putting together of the partial data-list out of all config-short-texts
	 */
	public static List<ChatMessageData> getShorttxt() {
		// Same lazy caching as the emoticon list.
		if ( shorttxtItems != null ) {
			return shorttxtItems;
		}
		
		shorttxtItems = new List<ChatMessageData>();
		// Short-text entries take prefix letters in listing order, from "a" for the first to "p"
		// for the sixteenth. A dialog name such as "ethanks" (prefix plus chatId) therefore sorts
		// alphabetically in the same order as this list.
		shorttxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.SHORT_TEXT, "howdy", "chat_howdy", "a"));
		shorttxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.SHORT_TEXT, "zzzz", "chat_zzzz", "b"));
		shorttxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.SHORT_TEXT, "swearing", "chat_swearing", "c"));
		shorttxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.SHORT_TEXT, "nice_hand", "chat_nice_hand", "d"));
		shorttxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.SHORT_TEXT, "thanks", "chat_thanks", "e"));
		shorttxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.SHORT_TEXT, "good_game", "chat_good_game", "f"));
		shorttxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.SHORT_TEXT, "are_you_serious", "chat_are_you_serious", "g"));
		shorttxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.SHORT_TEXT, "nice_bluff", "chat_nice_bluff", "h"));
		shorttxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.SHORT_TEXT, "scared", "chat_scared", "i"));
		shorttxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.SHORT_TEXT, "bezinga", "chat_bazinga", "j"));
		shorttxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.SHORT_TEXT, "hahaha", "chat_hahaha", "k"));
		shorttxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.SHORT_TEXT, "yes", "chat_yes", "l"));
		shorttxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.SHORT_TEXT, "no", "chat_no", "m"));
		shorttxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.SHORT_TEXT, "well_played", "chat_well_played", "n"));
		shorttxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.SHORT_TEXT, "got_to_go", "chat_got_to_go", "o"));
		shorttxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.SHORT_TEXT, "cu_later", "chat_cu_later", "p"));
		return shorttxtItems;
	}

	/**
	 * The const and static putting together of the partial data-list out of all config-long-texts
	 */
	public static List<ChatMessageData> getLongtxt() {
		// Same caching. The long-text letters restart at "a", so a short entry and a long entry
		// can share a letter, for example "a" for howdy and for add_me.
		if ( longtxtItems != null ) {
			return longtxtItems;
		}
			
		// Ten long-text entries. ChatDialogComponent localizes their chatText and shows it in its
		// long-text holder.
		longtxtItems = new List<ChatMessageData>();
		longtxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.LONG_TEXT, "add_me", "chat_add_me", "a"));
		longtxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.LONG_TEXT, "got_a_great_hand", "chat_got_a_great_hand", "b"));
		longtxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.LONG_TEXT, "why_did_i_fold", "chat_why_did_i_fold", "c"));
		longtxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.LONG_TEXT, "did_you_bluff", "chat_did_you_bluff", "d"));
		longtxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.LONG_TEXT, "im_going_to_win", "chat_im_going_to_win", "e"));
		longtxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.LONG_TEXT, "only_getting_bad_cards", "chat_only_getting_bad_cards", "f"));
		longtxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.LONG_TEXT, "that_hurts", "chat_that_hurts", "g"));
		longtxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.LONG_TEXT, "money_money_money", "chat_money_money_money", "h"));
		longtxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.LONG_TEXT, "be_right_back", "chat_be_right_back", "i"));
		longtxtItems.Add(new ChatMessageData(ChatMessageData.ChatType.LONG_TEXT, "sorry_bad_connection", "chat_sorry_bad_connection", "j"));
		return longtxtItems;
	}

	/// <summary>
	/// Folded-player picks mix all three types in one list. Each entry is a new object with the
	/// same values as the catalogue entry of the same chatId, not the same instance, so compare
	/// entries by chatId rather than by reference.
	/// </summary>
	public static List<ChatMessageData> getFoldedTxtOptions ()
	{
		if (foldedTxtItems != null) {
			return foldedTxtItems;
		}

		// Like the other getters, this list is created once and then reused.
		foldedTxtItems = new List<ChatMessageData> ();
		// These entries keep their catalogue type and id, so getChatMessageDataFor(entry.type,
		// entry.chatId) finds the matching catalogue entry for each of them.
		foldedTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.SHORT_TEXT, "nice_bluff", "chat_nice_bluff", "h"));
		foldedTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.LONG_TEXT, "only_getting_bad_cards", "chat_only_getting_bad_cards", "f"));
		foldedTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.LONG_TEXT, "that_hurts", "chat_that_hurts", "g"));
		foldedTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.EMOTICON, "emoticon_angry", string.Empty, string.Empty));
		foldedTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.EMOTICON, "emoticon_grumpy", string.Empty, string.Empty));
		foldedTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.EMOTICON, "emoticon_sleepy", string.Empty, string.Empty));
		return foldedTxtItems;
	}

	/// <summary>
	/// Same lazy caching. The list has seven entries: four text messages followed by three
	/// emoticons.
	/// </summary>
	public static List<ChatMessageData> getPlayerWonTxtOptions ()
	{
		if (playerWonTxtItems != null) {
			return playerWonTxtItems;
		}
		
		playerWonTxtItems = new List<ChatMessageData> ();
		// Short and long texts are mixed here, so each entry's own type decides which holder a
		// dialog shows, not the list it sits in.
		playerWonTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.SHORT_TEXT, "well_played", "chat_well_played", "n"));
		playerWonTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.LONG_TEXT, "money_money_money", "chat_money_money_money", "h"));
		playerWonTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.SHORT_TEXT, "hahaha", "chat_hahaha", "k"));
		playerWonTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.SHORT_TEXT, "thanks", "chat_thanks", "e"));
		playerWonTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.EMOTICON, "emoticon_bigsmile", string.Empty, string.Empty));
		playerWonTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.EMOTICON, "emoticon_laughcry", string.Empty, string.Empty));
		playerWonTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.EMOTICON, "emoticon_moneyeyes", string.Empty, string.Empty));
		return playerWonTxtItems;
	}

	/// <summary>
	/// Same pattern for a losing player: five short texts, then two emoticons. well_played also
	/// appears in the winning list, as a separate object.
	/// </summary>
	public static List<ChatMessageData> getPlayerLostTxtOptions ()
	{
		if (playerLostTxtItems != null) {
			return playerLostTxtItems;
		}
		
		playerLostTxtItems = new List<ChatMessageData> ();
		playerLostTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.SHORT_TEXT, "nice_hand", "chat_nice_hand", "d"));
		playerLostTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.SHORT_TEXT, "are_you_serious", "chat_are_you_serious", "g"));
		playerLostTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.SHORT_TEXT, "swearing", "chat_swearing", "c"));
		playerLostTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.SHORT_TEXT, "zzzz", "chat_zzzz", "b"));
		playerLostTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.SHORT_TEXT, "well_played", "chat_well_played", "n"));
		playerLostTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.EMOTICON, "emoticon_omg", string.Empty, string.Empty));
		playerLostTxtItems.Add (new ChatMessageData (ChatMessageData.ChatType.EMOTICON, "emoticon_wtf", string.Empty, string.Empty));
		return playerLostTxtItems;
	}
}
