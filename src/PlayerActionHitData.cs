/*
 * Holds the hand returned after a hit, parsed from newHand.
 */
using UnityEngine;

public class PlayerActionHitData {

    public BlackjackHandData newHand;

    public PlayerActionHitData(JSONObject data)
    {
        newHand = new BlackjackHandData(data["newHand"]);
    }
}
