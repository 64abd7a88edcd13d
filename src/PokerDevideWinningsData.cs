/*
 * Turns one end-of-hand JSON message into a plain data object, with the winners, a second list of
 * per-player hand results, updated chip counts and the table's shared cards. Construction and
 * parsing are one step: the JSONObject constructor hands the message to ParseDict, which reads
 * top-level scalars first and then walks each nested list into new WinningPlayerData, WinData,
 * ValueUpdatePlayer and PokerCard objects. Entries in players and handResult share one layout and
 * are parsed by two matching blocks. Each hand-type string is turned into a numeric rank by
 * getHandRank. A missing key leaves its field at its default, and ParseError here records nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class PokerDevideWinningsData
{
	
	/// <summary>
	/// The -1 defaults stay in place whenever the matching key is absent, so -1 marks a value the
	/// message did not carry.
	/// </summary>
	public int numWinners = -1;
	public int MaxBettingPlayerGetsBack = -1;
	public string name;
	public int timeToShowWin = -1;
	public int lastBettingPlayerIndex = -1;
	public int MaxBettingPlayerGetsBackAtIndex = -1;
	
	/// <summary>
	/// These lists stay null until their keys are found; a present but empty JSON array gives an
	/// empty list.
	/// </summary>
	public List<WinningPlayerData> players;
	public List<WinningPlayerData> lastHandResult;
	public List<ValueUpdatePlayer> valueUpdatePlayer;
	
	/// <summary>
	/// Stays false when "premature" is missing.
	/// </summary>
	public bool premature;
	
	/// <summary>
	/// ParseDict never assigns roundsStarted, so it stays 0 on an object built from JSON.
	/// </summary>
	public int roundsStarted;
	public List<PokerCard> TableCards;
	
	/// <summary>
	/// Leaves every field at its default for code that fills the object by hand.
	/// </summary>
	public PokerDevideWinningsData()
	{
	}
	
	/// <summary>
	/// Parses at once; _data must not be null, because ParseDict calls HasField on it straight
	/// away.
	/// </summary>
	public PokerDevideWinningsData( JSONObject _data )
	{
		this.ParseDict(_data);
	}
	
	/// <summary>
	/// The blocks run in a fixed order (scalars, playersChipsValue, players, handResult,
	/// tableCards), but none reads another's result, so a missing block does not stop later ones.
	/// </summary>
	private void ParseDict( JSONObject _data ) 
	{
		// num_winners
		if (_data.HasField("num_winners"))
			this.numWinners = (int)_data["num_winners"].n;
		else
			ParseError("num_winners");
		// MaxBettingPlayerGetsBack
		if (_data.HasField("MaxBettingPlayerGetsBack"))
			this.MaxBettingPlayerGetsBack = (int)_data["MaxBettingPlayerGetsBack"].n;
		else
			ParseError("MaxBettingPlayerGetsBack");
		// name
		if (_data.HasField("name"))
			this.name = _data["name"].str;
		else
			ParseError("name");
		// timeToShowWin
		if (_data.HasField("timeToShowWin"))
			this.timeToShowWin = (int)_data["timeToShowWin"].n;
		else
			ParseError("timeToShowWin");
		// lastBettingPlayerIndex
		if (_data.HasField("lastBettingPlayerIndex"))
			this.lastBettingPlayerIndex = (int)_data["lastBettingPlayerIndex"].n;
		else
			ParseError("lastBettingPlayerIndex");
		// MaxBettingPlayerGetsBackAtIndex
		if (_data.HasField("MaxBettingPlayerGetsBackAtIndex"))
			this.MaxBettingPlayerGetsBackAtIndex = (int)_data["MaxBettingPlayerGetsBackAtIndex"].n;
		else
			ParseError("MaxBettingPlayerGetsBackAtIndex");

		// Read with .b, so the JSON value is taken as a boolean.
		if (_data.HasField("premature"))
			this.premature = _data["premature"].b;
		else
		 	ParseError("premature");

		// Unlike the other lists, a missing playersChipsValue is not passed to ParseError and
		// valueUpdatePlayer simply stays null.
		if (_data.HasField("playersChipsValue"))
		{
			List<JSONObject> pcvList = _data["playersChipsValue"].list;
			
			this.valueUpdatePlayer = new List<ValueUpdatePlayer>();
			for (int i = 0; i < pcvList.Count; i++)
			{
				JSONObject s = pcvList[i];
				ValueUpdatePlayer value = new ValueUpdatePlayer ();
				// chipsLeft is read only inside this check, with no HasField test of its own.
				if (s.HasField ("index"))
				{
					value.index = (int)s["index"].n;
					value.chipsLeft = (long)s["chipsLeft"].n;
				}
			
			// Added whether or not "index" was present, so the list has one entry per JSON
			// element, some possibly left with their default values.
			this.valueUpdatePlayer.Add (value);
			}
		}
		
		// players
		if (_data.HasField("players"))
		{
			List<JSONObject> playerList = _data["players"].list;
			
			this.players = new List<WinningPlayerData>();
			// Each element is parsed into a fresh WinningPlayerData; one missing key only leaves
			// that field at its default, and parsing goes on.
			for (int i = 0; i < playerList.Count; ++i) 
			{
				JSONObject p = playerList[i];
				WinningPlayerData player = new WinningPlayerData(); 
				
				// hand_type
				if (p.HasField("hand_type"))
				{
					player.handType = p["hand_type"].str;
					// The rank comes from the string just read, so "flush" gives 5 and an unknown
					// string gives -1.
					player.handRank = this.getHandRank(player.handType);
				}
				else
				{
					ParseError("hand_type");
				}
				
				if(p.HasField("hand_type_int")) {
					// The integer hand type is stored separately from handRank and is not checked
					// against it.
					player.handTypeInt = (int)p["hand_type_int"].n;
				} else {
					ParseError("hand_type_int");
				}
				
				// hand_hi
				if (p.HasField("hand_hi"))
					player.handHi = (int)p["hand_hi"].n;
				else
					ParseError("hand_hi");
				
				// Index
				if (p.HasField("index"))
				{
					player.index = (int)p["index"].n;
				}
				else
				{
					ParseError("index");
				}
				
				// User id
				if (p.HasField("userId"))
				{
					player.userId = (int)p["userId"].n;
				}
				else
				{
					ParseError("userId");
				}
				
				// Username
				if (p.HasField("name"))
				{
					player.name = p["name"].str;
				}
				else
				{
					ParseError("name");
				}
				
				// Facebook id
				if (p.HasField("facebookId"))
				{
					player.facebookId = p["facebookId"].str;
				}
				else
				{
					ParseError("facebookId");
				}
				
				// hatId
				if (p.HasField("hatId"))
				{
					player.hatId = (int)p["hatId"].n;
				}
				else
				{
					ParseError("hatId");
				}
				
				// Betted amount
				if (p.HasField("betted"))
				{
					// The cast to long drops any fractional part of the JSON number.
					player.betted = (long)p["betted"].n;
				}
				else
				{
					ParseError("betted");
				}
				
				
				
				// hand cards - best cards to be used
				if(p.HasField("hand_cards"))
				{
					// Kept as the raw string from the message; it is not split into PokerCard
					// objects.
					player.handCards = p["hand_cards"].str;
				}
				else
				{
					this.ParseError("hand_cards");
				}
				
				// Avatar url
				if (p.HasField("avatarUrl"))
				{
					player.avatarUrl = p["avatarUrl"].str;
				}
				else
				{
					ParseError("avatarUrl");
				}
				
				
				// pocketcards
				if (p.HasField("pocketcards"))
				{
					// Each card object is read for "suit" and "value" without a HasField check.
					player.pocketCards = new List<PokerCard>();
					
					List<JSONObject> ps = p["pocketcards"].list;
					
					for (int j = 0; j < ps.Count; ++j)
					{
						JSONObject c = ps[j];
						
						PokerCard card = new PokerCard((int)c["suit"].n, (int)c["value"].n);
						player.pocketCards.Add(card);
					}
				}
				else
				{
					ParseError("pocketcards");
				}
				
				// winning
				if (p.HasField("win"))
				{
					// One WinData per pot entry, pairing the amount with the pot it came from.
					player.win = new List<WinData>();
					
					List<JSONObject> ws = p["win"].list;
					
					for (int j = 0; j < ws.Count; ++j)
					{
						JSONObject w = ws[j];
						
						WinData winData = new WinData();
						winData.winAmount = (long)w["win_amount"].n;
						winData.potIndex = (int)w["pot_index"].n;
						
						player.win.Add(winData);
						
						// Sums the entries into totalWon: two entries of 300 and 150 raise it by
						// 450.
						player.totalWon += winData.winAmount;
					}
				}
				else
				{
					ParseError("win");
				}
				
				// cards
				if (p.HasField("cards"))
				{
					player.cards = new List<PokerCard>();
					
					List<JSONObject> cs = p["cards"].list;
					
					for (int j = 0; j < cs.Count; ++j)
					{
						JSONObject c = cs[j];
						
						PokerCard card = new PokerCard((int)c["suit"].n, (int)c["value"].n);
						player.cards.Add(card);
					}
				}
				else
				{
					ParseError("cards");
				}
				
				// Players are added in JSON order; list position is not the same as the player's
				// "index" field.
				this.players.Add(player);
			}
		}
		else
		{
			ParseError("players");
		}
		
		if (_data.HasField("handResult"))
		{
			
			// Same per-player layout as the players block, except that avatarUrl is not read here.
			List<JSONObject> hand = _data["handResult"].list;
			this.lastHandResult = new List<WinningPlayerData>();
			for(int i = 0; i < hand.Count; ++i) {
				
				
				JSONObject p = hand[i];
				WinningPlayerData player = new WinningPlayerData(); 
				
				// hand_type
				if (p.HasField("hand_type"))
				{
					player.handType = p["hand_type"].str;
					player.handRank = this.getHandRank(player.handType);
				}
				else
				{
					ParseError("hand_type");
				}

				if(p.HasField("hand_type_int")) {
					player.handTypeInt = (int)p["hand_type_int"].n;
				} else {
					ParseError("hand_type_int");
				}
				
				// hand_hi
				if (p.HasField("hand_hi"))
					player.handHi = (int)p["hand_hi"].n;
				else
					ParseError("hand_hi");
				
				// Index
				if (p.HasField("index"))
				{
					player.index = (int)p["index"].n;
				}
				else
				{
					ParseError("index");
				}
				
				// User id
				if (p.HasField("userId"))
				{
					player.userId = (int)p["userId"].n;
				}
				else
				{
					ParseError("userId");
				}
				
				// Username
				if (p.HasField("name"))
				{
					player.name = p["name"].str;
				}
				else
				{
					ParseError("name");
				}
				
				// Facebook id
				if (p.HasField("facebookId"))
				{
					player.facebookId = p["facebookId"].str;
				}
				else
				{
					ParseError("facebookId");
				}
				
				// hatId
				if (p.HasField("hatId"))
				{
					player.hatId = (int)p["hatId"].n;
				}
				else
				{
					ParseError("hatId");
				}
				
				// Betted amount
				if (p.HasField("betted"))
				{
					player.betted = (long)p["betted"].n;
				}
				else
				{
					ParseError("betted");
				}
				
				// hand cards - best cards to be used
				if(p.HasField("hand_cards"))
				{
					player.handCards = p["hand_cards"].str;
				}
				else
				{
					this.ParseError("hand_cards");
				}
				
				// pocketcards
				if (p.HasField("pocketcards"))
				{
					player.pocketCards = new List<PokerCard>();
					
					List<JSONObject> ps = p["pocketcards"].list;
					
					for (int j = 0; j < ps.Count; ++j)
					{
						JSONObject c = ps[j];
						
						PokerCard card = new PokerCard((int)c["suit"].n, (int)c["value"].n);
						player.pocketCards.Add(card);
					}
				}
				else
				{
					ParseError("pocketcards");
				}
				
				// winning
				if (p.HasField("win"))
				{
					player.win = new List<WinData>();
					
					List<JSONObject> ws = p["win"].list;
					
					for (int j = 0; j < ws.Count; ++j)
					{
						JSONObject w = ws[j];
						
						WinData winData = new WinData();
						winData.winAmount = (long)w["win_amount"].n;
						winData.potIndex = (int)w["pot_index"].n;
						
						player.win.Add(winData);
						
						player.totalWon += winData.winAmount;
					}
				}
				else
				{
					ParseError("win");
				}
				
				// cards
				if (p.HasField("cards"))
				{
					player.cards = new List<PokerCard>();
					
					List<JSONObject> cs = p["cards"].list;
					
					for (int j = 0; j < cs.Count; ++j)
					{
						JSONObject c = cs[j];
						
						PokerCard card = new PokerCard((int)c["suit"].n, (int)c["value"].n);
						player.cards.Add(card);
					}
				}
				else
				{
					ParseError("cards");
				}
				
				// Appended in the order of the handResult array.
				this.lastHandResult.Add(player);
			}
		}
		else
		{
			ParseError("handResult");
		}
		
		// Shared table cards, read the same way as player cards, with "suit" and "value" taken
		// without checks.
		if (_data.HasField("tableCards"))
		{
			this.TableCards = new List<PokerCard>();
			
			List<JSONObject> cs = _data["tableCards"].list;
			
			for (int j = 0; j < cs.Count; ++j)
			{
				PokerCard card = new PokerCard((int)cs[j]["suit"].n, (int)cs[j]["value"].n);
				this.TableCards.Add(card);
			}
		}
		else
		{
			ParseError("tableCards");
		}
	}
	
	/// <summary>
	/// Empty, so every missing key is dropped silently.
	/// </summary>
	private void ParseError( string _item )
	{
	}
	
	/* Helper Functions */
	private int getHandRank(string _handType) { // returns the ranking of the winning hand 
		// Maps a hand-type string to an ascending strength from 0 (highcard) to 9 (royalflush);
		// the string switch matches exact, case-sensitive text.
		switch (_handType)
		{
		case "highcard":
			return 0;
			
		case "pair":
			return 1;
			
		case "twopairs":
			return 2;
			
		case "trips":
			return 3;
			
		case "straight":
			return 4;
			
		case "flush":
			return 5;
			
		case "fullhouse":
			return 6;
			
		case "quads":
			return 7;
			
		case "straightflush":
			return 8;
			
		case "royalflush":
			return 9;
		}
		
		// Any other text, including a known name in different case such as "Flush", gives -1.
		return -1;
	}
}
