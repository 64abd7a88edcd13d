/*
 * Parses the round's final results, turning each entry of the hands array into a BlackjackHandData
 * in the same order.
 */
using UnityEngine;
using System.Collections.Generic;

public class EndRoundData {

    public List<BlackjackHandData> hands = new List<BlackjackHandData>();

    public EndRoundData(JSONObject data)
    {
        List<JSONObject> jshands = data["hands"].list;
        for(int i = 0; i<jshands.Count; i++)
        {
            hands.Add(new BlackjackHandData(jshands[i]));
        }
    }
}
