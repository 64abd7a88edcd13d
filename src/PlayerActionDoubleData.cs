/*
 * Holds the hand returned after a double, parsed from newHand.
 */
using UnityEngine;

public class PlayerActionDoubleData {

    public BlackjackHandData newHand;

    public PlayerActionDoubleData(JSONObject data)
    {
        newHand = new BlackjackHandData(data["newHand"]);
    }
}
