/*
 * Parses the bet amounts from a message's bets array into a list of integers, truncating each
 * number.
 */
using UnityEngine;
using System.Collections.Generic;

public class AskBetData {

    public List<int> bets = new List<int>();

    public AskBetData(JSONObject data)
    {
        List<JSONObject> jsbets = data["bets"].list;
        for (int i = 0; i < jsbets.Count; i++)
        {
            bets.Add((int)jsbets[i].n);
        }
    }

}
