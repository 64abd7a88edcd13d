/*
 * Turns the true flags in a decision prompt into allowed action names, in the fixed order hit,
 * stand, double, split, and reads the hand id and a numeric value.
 */
using UnityEngine;
using System.Collections.Generic;

public class NextDecisionData {

    public int handId;
    public double betValue;
    public List<string> options = new List<string>();

    public NextDecisionData(JSONObject data)
    {
        if (data["hit"].b)
        {
            options.Add(UserDecision.ACTION_HIT);
        }
        if (data["stand"].b)
        {
            options.Add(UserDecision.ACTION_STAND);
        }
        if (data["double"].b)
        {
            options.Add(UserDecision.ACTION_DOUBLE);
        }

        if (data["split"].b)
        {
            options.Add(UserDecision.ACTION_SPLIT);
        }

        handId = (int)data["handId"].n;
        // betValue is filled from the handValue field.
        betValue = data["handValue"].n;
    }
}
