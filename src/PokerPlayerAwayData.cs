/*
 * Reads an away-status message into a player id, a seat index and a name. Missing keys keep -1 or
 * "UNKNOWN", and ParseError here is empty, so nothing is reported.
 */
using UnityEngine;

public class PokerPlayerAwayData
{
	/// <summary>
	/// -1 stays when "playerGopId" is absent.
	/// </summary>
	public int playerGopId = -1;
	public int seatIndex = -1;
	public string name = "UNKNOWN";
	
	public PokerPlayerAwayData()
	{
	}
	
	public PokerPlayerAwayData( JSONObject _data )
	{
		this.ParseDict(_data);
	}
	
	private void ParseDict( JSONObject _data ) 
	{
		// playerGopId
		if (_data.HasField("playerGopId"))
			this.playerGopId = (int)_data["playerGopId"].n;
		else
			ParseError("playerGopId");
		
		// seatIndex
		if (_data.HasField("seatIndex"))
			this.seatIndex = (int)_data["seatIndex"].n;
		else
			ParseError("seatIndex");
		
		// name
		if (_data.HasField("name"))
			this.name = _data["name"].str;
		else
			ParseError("name");
	}
	
	/// <summary>
	/// Empty, so absent keys are dropped silently.
	/// </summary>
	private void ParseError( string _item )
	{
	}
}
