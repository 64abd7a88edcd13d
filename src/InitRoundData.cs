/*
 * Parses the opening player and dealer hands from the playerHand and dealerHand fields.
 */
using UnityEngine;

public class InitRoundData {

	public BlackjackHandData playerHand;
	public BlackjackHandData dealerHand;

	public InitRoundData(JSONObject data)
	{
		playerHand = new BlackjackHandData (data ["playerHand"]);
		dealerHand = new BlackjackHandData (data ["dealerHand"]);
	}
}
