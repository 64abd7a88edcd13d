/*
 * Builds the leaderboard model from a server reply: each entry of its leaderBoard array becomes an
 * LbCatData, and the categories are then stably sorted by orderId.
 */
using System.Collections.Generic;
using System.Linq;

public class LeaderboardData
{
    public List<LbCatData> categoryList = new List<LbCatData>();
    public long resetTime = -1;

    public LeaderboardData()
    {
    }

    public LeaderboardData(JSONObject _data)
    {
        List<JSONObject> catsList = _data["leaderBoard"].list;

        foreach (JSONObject _cat in catsList)
        {
            LbCatData categoryData = new LbCatData(_cat);
            categoryList.Add(categoryData);
        }
        categoryList = categoryList.OrderBy(o => o.orderId).ToList();
    }
}
