/*
 * Parses the server's spin reply into plain fields; each field is read only when its key is
 * present, so missing keys keep the defaults.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpinningWheelData
{
    public bool SpinPerformed = false;
    public BonusSpinData NextBonusSpinData;
    public long Reward = 0;
    public string RewardType = string.Empty;

    public List<long> PrizePool = new List<long>();

    public double JackpotPreviousTime;

    public SpinningWheelData() { }

    public SpinningWheelData(JSONObject _data)
    {
        if (_data.HasField("spinPerformed"))
            SpinPerformed = _data["spinPerformed"].b;

        if (_data.HasField("jackpotPreviousTime"))
            JackpotPreviousTime = _data["jackpotPreviousTime"].n;

        if (_data.HasField("prizePool"))
        {
            List<JSONObject> resObject = _data["prizePool"].list;

            if (resObject != null)
            {
                for (int i = 0; i < resObject.Count; i++)
                {
                    // Only prize entries that carry a type key are added, and their numeric value
                    // is truncated to a long.
                    if (resObject[i].HasField("type"))
                        PrizePool.Add((long)resObject[i]["value"].n);
                }
            }
        }

        if (_data.HasField("reward"))
        {
            // Reward and RewardType are set together, and only when the reward object has a type.
            if (_data["reward"].HasField("type"))
            {
                RewardType = _data["reward"]["type"].str;
                Reward = (long)_data["reward"]["value"].n;
            }
        }
    }
}
