/*
 * Holds the two hands that result from a split, parsed from hand1 and hand2.
 */
using UnityEngine;

public class PlayerActionSplitData {

    public BlackjackHandData hand1;
    public BlackjackHandData hand2;

    public PlayerActionSplitData(JSONObject data)
    {
        hand1 = new BlackjackHandData(data["hand1"]);
        hand2 = new BlackjackHandData(data["hand2"]);
    }
}
