/*
 * Reads a player-removal message: the seat index, a reason, the name, a final position, a type,
 * and two chip amounts (chips left and chips result). Every missing key logs a warning naming it
 * and leaves the field at its default of -1, "UNKNOWN" or 0.
 */
using UnityEngine;

public class PokerPlayerRemoveData
{
	public int index = -1;
	public string reason = "UNKNOWN";
	public string name = "UNKNOWN";
	/// <summary>
	/// Read from the all-lowercase JSON key "finalposition".
	/// </summary>
	public int finalPosition;
	public string type = "UNKNOWN";
	/// <summary>
	/// Both chip amounts stay 0, not -1, when absent.
	/// </summary>
	public long chipsLeft;
	public long chipsResult;
	
	
	public PokerPlayerRemoveData()
	{
	}
	
	public PokerPlayerRemoveData( JSONObject _data )
	{
		this.ParseDict(_data);
	}
	
	/// <summary>
	/// The keys are independent, so a missing one only leaves its own field at the default.
	/// </summary>
	private void ParseDict( JSONObject dict ) 
	{
		// index
		if (dict.HasField("index"))
			this.index = (int)dict["index"].n;
		else
			ParseError("index");
		
		// reason
		if (dict.HasField("reason"))
			this.reason = dict["reason"].str;
		else
			ParseError("reason");
		
		// name
		if (dict.HasField("name"))
			this.name = dict["name"].str;
		else
			ParseError("name");
		
		// finalPosition
		if (dict.HasField("finalposition"))
			this.finalPosition = (int)dict["finalposition"].n;
		else
			ParseError("finalposition");

		// type
		if (dict.HasField("type"))
			this.type = dict["type"].str;
		else
			ParseError("type");
		
		// chipsLeft
		if (dict.HasField("chipsLeft"))
			this.chipsLeft = (long)dict["chipsLeft"].n;
		else
			ParseError("chipsLeft");
		
		// chipsResult
		if (dict.HasField("chipsResult"))
			this.chipsResult = (long)dict["chipsResult"].n;
		else
			ParseError("chipsResult");
		
	}
	
	private void ParseError( string _item )
	{
		// Logs the key name, e.g. "Parse Error: Missing reason.".
		Debug.LogWarning("Parse Error: Missing " + _item + ".");
	}
}
