/*
 * Reads one betting-move message into PokerMoveData, with the seat index, name, whether a check is
 * allowed, the cost to call, the money amount, a numeric move type and the chips left. The
 * JSONObject constructor parses straight away, and a missing key is logged as a warning while the
 * field keeps its -1, "UNKNOWN" or zero/false default.
 */
using UnityEngine;

public class PokerMoveData
{
	public int index = -1;
	public string name = "UNKNOWN";
	/// <summary>
	/// Stays false when "can_check" is absent.
	/// </summary>
	public bool canCheck;
	public long costCall;
	public long money;
	public int type = -1;
	public long chipsLeft = -1;
	
	
	public PokerMoveData()
	{
	}
	
	public PokerMoveData( JSONObject _data )
	{
		this.ParseDict(_data);
	}
	
	private void ParseDict( JSONObject _data ) 
	{
		// can_check
		if (_data.HasField("can_check"))
			this.canCheck = _data["can_check"].b;
		else
			ParseError("can_check");
		
		// index
		if (_data.HasField("index"))
			this.index = (int)_data["index"].n;
		else
			ParseError("index");
		
		
		// The long cast drops any fractional part of the JSON number.
		if (_data.HasField("costCall"))
			this.costCall = (long)_data["costCall"].n;
		else
			ParseError("costCall");
		
		if (_data.HasField("name"))
			this.name = _data["name"].str;
		else
			ParseError("name");
		
		if (_data.HasField("money"))
			this.money = (long)_data["money"].n;
		else
			ParseError("money");
		
		if (_data.HasField("type"))
			this.type = (int)_data["type"].n;
		else
			ParseError("type");
		
		if (_data.HasField("chipsLeft"))
			this.chipsLeft = (long)_data["chipsLeft"].n;
		else
			ParseError("chipsLeft");
	}
	
	private void ParseError( string _item )
	{
		// The warning carries the missing key's name, e.g. "Parse Error: Missing costCall.".
		Debug.LogWarning("Parse Error: Missing " + _item + ".");
	}
	
}
