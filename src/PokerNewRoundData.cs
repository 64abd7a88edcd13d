/*
 * Reads a new-round message into a name, a round number and the list of cards dealt in it, built
 * from "suit"/"value" pairs. A missing key logs a warning and leaves the field at its default
 * (null for name and cards, 0 for round).
 */
using UnityEngine;
using System.Collections.Generic;

public class PokerNewRoundData
{
	public string name;
	public int round;
	public List<PokerCard> cards;
	
	
	public PokerNewRoundData()
	{
	}
	
	public PokerNewRoundData( JSONObject _data )
	{
		this.ParseDict(_data);
	}
	
	private void ParseDict( JSONObject _data ) 
	{
		// name
		if (_data.HasField("name"))
			this.name = _data["name"].str;
		else
			ParseError("name");
		
		// round
		if (_data.HasField("round"))
			this.round = (int)_data["round"].n;
		else
			ParseError("round");
		
		// cards
		if (_data.HasField("cards"))
		{
			// Created only when "cards" is present, so cards stays null otherwise.
			this.cards = new List<PokerCard>();
			
			List<JSONObject> cs = _data["cards"].list;
			
			for (int i = 0; i < cs.Count; ++i) 
			{
				JSONObject c = cs[i];
				
				// Each card entry is read for "suit" and "value" without HasField checks.
				PokerCard card = new PokerCard((int)c["suit"].n, (int)c["value"].n);
				this.cards.Add(card);
			}
		}
		else
		{
			ParseError("cards");
		}
	}
	
	private void ParseError( string _item )
	{
		Debug.LogWarning("Parse Error: Missing " + _item + ".");
	}
	
}
