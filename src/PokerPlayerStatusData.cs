/*
 * Reads a player status change, with a seat index, a type string and a boolean mode, from JSON. A
 * missing key logs a warning and leaves the default -1, "UNKNOWN" or false.
 */
using UnityEngine;

public class PokerPlayerStatusData
{
	public int index = -1;
	public string type = "UNKNOWN";
	/// <summary>
	/// Read with .b, so it stays false when absent.
	/// </summary>
	public bool mode;
	
	public PokerPlayerStatusData()
	{
	}
	
	public PokerPlayerStatusData( JSONObject _data )
	{
		this.ParseDict(_data);
	}
	
	private void ParseDict( JSONObject _data ) 
	{
		// index
		if (_data.HasField("index"))
			this.index = (int)_data["index"].n;
		else
			ParseError("index");
		
		// type
		if (_data.HasField("type"))
			this.type = _data["type"].str;
		else
			ParseError("type");
		
		// mode
		if (_data.HasField("mode"))
			this.mode = _data["mode"].b;
		else
			ParseError("mode");
	}
	
	private void ParseError( string _item )
	{
		// The warning names the missing key, e.g. "Parse Error: Missing mode.".
		Debug.LogWarning("Parse Error: Missing " + _item + ".");
	}
}
