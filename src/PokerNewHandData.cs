/*
 * Reads a new-hand message into a round counter and a per-seat chip list. "playerChips" is a bare
 * array of numbers, and each one's position becomes its seat index.
 */
using UnityEngine;
using System.Collections.Generic;

public class UpdatePlayerData
{
	public int index = -1;
	public long chips = -1;
	
	public UpdatePlayerData()
	{
	}
}

public class PokerNewHandData
{
	public int roundsStarted = -1;
	/// <summary>
	/// Made at declaration, so playerData is never null, and it stays empty when "playerChips" is
	/// absent.
	/// </summary>
	public List<UpdatePlayerData> playerData = new List<UpdatePlayerData>();
	
	public PokerNewHandData()
	{
	}
	
	public PokerNewHandData( JSONObject _data )
	{
		this.ParseDict(_data);
	}

	private void ParseDict( JSONObject _data ) {
		// Left at -1 when absent, with a logged warning.
		if (_data.HasField("roundsStarted"))
			this.roundsStarted = (int)_data["roundsStarted"].n;
		else
			ParseError("roundsStarted");
		
		// No warning is logged when this key is missing.
		if (_data.HasField("playerChips"))
		{
			List <JSONObject> playerList = _data["playerChips"].list;
			for (var i =0; i < playerList.Count; ++i) 
			{
				UpdatePlayerData data = new UpdatePlayerData();
				// Index comes from array position: [500, 0, 1200] gives seats 0, 1 and 2 with 500,
				// 0 and 1200 chips.
				data.index = i;
				data.chips = (long)playerList[i].n;
				playerData.Add(data);
			}
		}
	}
	
	private void ParseError( string _item )
	{
		Debug.LogWarning("Parse Error: Missing " + _item + ".");
	}
}
