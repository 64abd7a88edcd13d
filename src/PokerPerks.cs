/*
 * Reads one perk entry from JSON into PokerPerks: its name, whether it is available, its type, a
 * chip amount and a seat. Missing keys leave the defaults (false, 0, -1, "UNKNOWN") in place, and
 * ParseError here is empty, so nothing is reported.
 */
using UnityEngine;

public class PokerPerks
{
	public bool available;
	public long chips;
	/// <summary>
	/// -1 stays when "seat" is absent.
	/// </summary>
	public int seat = -1;
	public string name = "UNKNOWN";
	public string type = "UNKNOWN";

	public PokerPerks()
	{
	}
	
	public PokerPerks( JSONObject _data )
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
		
		// available
		if (_data.HasField("available"))
			this.available = _data["available"].b;
		else
			ParseError("available");
		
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
		
		// seat
		if (_data.HasField("seat"))
			this.seat = (int)_data["seat"].n;
		else
			ParseError("seat");
		
	}
	
	/// <summary>
	/// Empty, so missing perk keys go unreported.
	/// </summary>
	private void ParseError( string _item )
	{
	}
	
}
