/*
 * Builds a table player from a seat message plus a nested "playerData" profile object, which in
 * turn holds a "looks" object. ParseDict reads the top-level seat fields first and stores
 * playerData, then reads profile fields from it, then stores looks and reads hat, shirt and pin
 * from that, so each nested object must be stored before it is read. Consumable items are turned
 * into ConsumableData objects, and ConsumablesData wraps the same parsing for a message that
 * carries only a consumables list. Missing keys keep the declared defaults, and every ParseError
 * in this file is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class PokerPlayer
{
	public enum Action
	{
		NONE,
		SMALLBLIND,
		BIGBLIND,
		CALL,
		RAISE,
		FOLD,
		SHOWCARDS,
		HIDECARDS,
		ISBACK,
		LEAVE,
		XPDOUBLER,
		BUSTBOMB,
		REBUY,
		EXITROOM
	};
	
	public enum Gender
	{
		UNKNOWN,
		MALE,
		FEMALE
	}
	
	public enum Emote
	{
		GOTLUCKY,
		WELLPLAYED,
		NICEHAND,
		GOODBLUFF,
		HOWDY,
		THANKS,
		SORRY
	}
	
	/// <summary>
	/// Profile sub-object kept from the message; the profile fields below are read from it, not
	/// from the top level.
	/// </summary>
	private JSONObject playerData;
	private JSONObject playerLooks;
	
	/// <summary>
	/// Stored as raw JSON and not parsed further.
	/// </summary>
	public JSONObject badgeData;
	
	public bool isBot;
	public bool isElite;
	public List<string> playerEmotions;
	
	public bool hasCards;
	public bool isAway;
	public bool isInRebuyMode;
	
	/// <summary>
	/// The -1 and "UNKNOWN" defaults stay wherever the matching key is absent.
	/// </summary>
	public int phpId = -1;
	public int seatIndex = -1;
	public int seatId = -1; // backup for the deserialization
	public string playerName = "UNKNOWN";
	public string gameType = "UNKNOWN";
	public string type = "UNKNOWN"; // connected / disconnected
	public long chips = -1;
	public long handBetAmount;
	public long chipsBank = -1;
	public long chipsDeducted = -1;
	public long chipsBroughtToTable;
	public int userId = -1;
	public int level = -1;
	public int playerGopId = -1;
	public int playerLevel = -1;
	public int playerHatId = -1;
	public int playerShirtId = -1;
	public int playerPinId = -1;
	public string playerNickname = "UNKNOWN";
	public string playerEmail = "UNKNOWN";
	public string playerGender = "UNKNOWN";
	public string playerFirstName = "UNKNOWN";
	public string playerLastName = "UNKNOWN";
	public string facebookId = "UNKNOWN";
	/// <summary>
	/// Empty rather than "UNKNOWN", so the https prefix step below is skipped when no URL arrives.
	/// </summary>
	public string avatarUrl = string.Empty;
	
	/// <summary>
	/// Stays null unless "playerCards" is present; no warning when it is missing.
	/// </summary>
	public List<PokerCard> playerCards;
	
	/// <summary>
	/// Starts as an empty list and is replaced only when playerData has "consumables".
	/// </summary>
	public List<ConsumableData> consumables = new List<ConsumableData>();
	
	public PokerPlayer()
	{
	}
	
	public PokerPlayer( JSONObject _data )
	{
		this.ParseDict(_data);
	}
	
	private void ParseDict( JSONObject _data ) 
	{
		// phpId
		if (_data.HasField("phpId"))
			this.phpId = (int)_data["phpId"].n;
		else
			ParseError("phpId");
		
		// index
		if (_data.HasField("index"))
		{
			// Both seat fields take the "index" value.
			this.seatIndex = this.seatId = (int)_data["index"].n;
		}
		else
			ParseError("index");
		
		// seatId
		if (_data.HasField("seatId"))
		{
			// Runs after "index", so when both keys exist seatId wins: index 3 and seatId 5 leave
			// both fields at 5.
			this.seatId = this.seatIndex = (int)_data["seatId"].n;
		}
		else
			ParseError("seatId");
		
		// user_id
		if (_data.HasField("user_id"))
			this.userId = (int)_data["user_id"].n;
		else
			ParseError("user_id");
		
		// playerData
		if (_data.HasField("playerData"))
			this.playerData = _data["playerData"];
		else
			ParseError("playerData");
		
		// player_name
		if (_data.HasField("player_name"))
			this.playerName = _data["player_name"].str;
		else
			ParseError("player_name");
		
		// gametype
		if (_data.HasField("gametype"))
			this.gameType = _data["gametype"].str;
		else
			ParseError("gametype");
		
		// type
		if (_data.HasField("type"))
			this.type = _data["type"].str;
		else
			ParseError("type");
		
		// chips
		if (_data.HasField("chips"))
			this.chips = (long)_data["chips"].n;
		else
			ParseError("chips");
		
		// chipsDeducted
		if (_data.HasField("chipsDeducted"))
			this.chipsDeducted = (long)_data["chipsDeducted"].n;
		else
			ParseError("chipsDeducted");
		
		// isBot
		if (_data.HasField("isBot"))
			this.isBot = _data["isBot"].b;
		else
			ParseError("isBot");
		
		//player has cards?
		if (_data.HasField("hascards"))
			this.hasCards = _data["hascards"].b;
		else
			ParseError("hascards");
		
		// isAway
		if (_data.HasField("isAway"))
			this.isAway = _data["isAway"].b;
		else
			ParseError("isAway");
		
		// isInRebuyMode
		if (_data.HasField("isInRebuyMode"))
			this.isInRebuyMode = _data["isInRebuyMode"].b;
		else
			ParseError("isInRebuyMode");
		
		// Long cast, so any fractional part is dropped.
		if(_data.HasField("chipsBroughtToTable"))
			this.chipsBroughtToTable = (long)_data["chipsBroughtToTable"].n;
		else
			ParseError("chipsBroughtToTable");
		
		if (_data.HasField("playerCards"))
		{
			this.playerCards = new List<PokerCard>();
			
			List<JSONObject> cards = _data["playerCards"].list;
			
			for (int i = 0; i < cards.Count; ++i)
			{
				JSONObject c = cards[i];
				
				PokerCard card = new PokerCard((int)c["suit"].n, (int)c["value"].n);
				this.playerCards.Add(card);
			}
		}
		
		if(_data.HasField("handbetamount"))
		{
			// Long cast, so any fractional part is dropped.
			this.handBetAmount = (long)_data["handbetamount"].n;
		}
		else
		{
			ParseError("handbetamount");
		}
		
		// Facebook Id
		if (playerData.HasField("facebookId"))
			this.facebookId = playerData["facebookId"].str;
		else
			ParseError("facebookId");
		
		// gopId
		if (playerData.HasField("gopId"))
			this.playerGopId = (int)playerData["gopId"].n;
		else
			ParseError("gopId");
		
		// level
		if (playerData.HasField("level"))
			this.playerLevel = (int)playerData["level"].n;
		else
			ParseError("level");
		
		// chipsBank
		if (playerData.HasField("chipsBank"))
			this.chipsBank = (long)playerData["chipsBank"].n;
		else
			ParseError("chipsBank");
		
		// nickname
		if (playerData.HasField("nickname"))
			this.playerNickname = playerData["nickname"].str;
		else
			ParseError("nickname");
		
		// email
		if (playerData.HasField("email"))
			this.playerEmail = playerData["email"].str;
		else
			ParseError("email");
		
		// gender
		if (playerData.HasField("gender"))
			this.playerGender = playerData["gender"].str;
		else
			ParseError("gender");
		
		// firstname
		if (playerData.HasField("firstname"))
			this.playerFirstName = playerData["firstname"].str;
		else
			ParseError("firstname");
		
		// lastname
		if (playerData.HasField("lastname"))
			this.playerLastName = playerData["lastname"].str;
		else
			ParseError("lastname");
		
		// looks
		if (playerData.HasField("looks"))
			this.playerLooks = playerData["looks"];
		else
			ParseError("looks");
		
		// avatarUrl
		if (playerData.HasField("avatarUrl"))
			this.avatarUrl = playerData["avatarUrl"].str;
			
		// Numeric flag: any value above 0 (e.g. 1) gives true, while 0 or a negative gives false.
		if(playerData.HasField("isElite"))
			this.isElite = playerData["isElite"].n > 0 ? true : false;
			
		if (playerData.HasField("consumables"))
		{
			// A fresh list replaces the initial empty one, with one ConsumableData per JSON entry
			// in order.
			this.consumables = new List<ConsumableData>();
			
			List<JSONObject> consumablesJSONList = playerData["consumables"].list;
			for (int i = 0; i < consumablesJSONList.Count; ++i)
			{
				JSONObject consumableJSONList = consumablesJSONList[i];
				ConsumableData cd = new ConsumableData(consumableJSONList) as ConsumableData;
				this.consumables.Add(cd);
			}
		}
		
		if(!string.IsNullOrEmpty(this.avatarUrl) && this.avatarUrl.IndexOf("http") == -1) {
			this.avatarUrl = "https://" + this.avatarUrl;
		}
	 
	 	// badge data
	 	if(this.playerData.HasField("badgeData"))
	 	{
	 		// Copied only when present, so badgeData otherwise stays null.
	 		this.badgeData = this.playerData["badgeData"];
	 	}
	 	
		// Looks fields are read from the object stored just above from playerData.
		if (playerLooks.HasField("hatId"))
			this.playerHatId = (int)playerLooks["hatId"].n;
		else
		{
			ParseError("hatId");
			// Missing look ids are set back to -1, the same value as the field default.
			this.playerHatId = -1;
		}
		
		if (playerLooks.HasField("shirtId"))
			this.playerShirtId = (int)playerLooks["shirtId"].n;
		else {
			ParseError("shirtId");
			this.playerShirtId = -1;
		}
		
		if (playerLooks.HasField("pinId"))
			this.playerPinId = (int)playerLooks["pinId"].n;
		else {
			ParseError("pinId");
			 this.playerPinId = -1;
		}
		
		
		
		
	}
	
	private void ParseError( string _item )
	{
	}
	
}

/// <summary>
/// One timed item, with its remaining time, a type string and an item id, parsed from a single
/// consumables entry.
/// </summary>
public class ConsumableData
{
	
	/// <summary>
	/// Type names held as static strings; the parser here stores "type" as received and does not
	/// compare it with these.
	/// </summary>
	public static string TIMED_CONSUMABLE_XP_DOUBLER = "xp_doubler";
	public static string TIMED_CONSUMABLE_CIGAR 	= "cigar";
	public static string TIMED_CONSUMABLE_STRAW 	= "straw";
	
	/// <summary>
	/// Declared double but filled through an int cast, so 12.7 becomes 12 and the fraction is lost.
	/// </summary>
	public double timeLeft;
	public string type;
	public int itemId;

	public ConsumableData( JSONObject _data )
	{
		this.ParseDict(_data);
	}
	
	private void ParseDict( JSONObject _data ) 
	{
		if (_data.HasField("timeLeft"))
			this.timeLeft = (int)_data["timeLeft"].n;
		else
			ParseError("timeLeft");
		
		if (_data.HasField("itemId"))
			this.itemId = (int)_data["itemId"].n;
		else
			ParseError("itemId");
		
		if (_data.HasField("type"))
			this.type = (string)_data["type"].str;
		else
			ParseError("type");	
	}
	
	private void ParseError( string _item )
	{
	}
}

/// <summary>
/// Wraps a message that carries only a consumables list, parsing each entry the same way
/// PokerPlayer does.
/// </summary>
public class ConsumablesData
{
	public ConsumablesData( JSONObject _data )
	{
		this.ParseDict(_data);
	}
	
	private void ParseDict( JSONObject _data ) 
	{
		// When the key is missing, consumables stays null rather than empty.
		if (_data.HasField("consumables"))
		{
			this.consumables = new List<ConsumableData>();
			
			List<JSONObject> consumablesJSONList = _data["consumables"].list;
			for (int i = 0; i < consumablesJSONList.Count; ++i)
			{
				JSONObject consumableJSONList = consumablesJSONList[i];
				ConsumableData cd = new ConsumableData(consumableJSONList) as ConsumableData;
				this.consumables.Add(cd);
			}
		}
	}
	
	private void ParseError( string _item )
	{
	}
	
	/// <summary>
	/// Null until ParseDict finds "consumables".
	/// </summary>
	public List<ConsumableData> consumables;
}
