/*
 * Plain models for leaderboard data, each filled from a server JSONObject. A category holds its
 * types, and a type holds player, friend and big win rows. Each parser except LbBigWinData reads
 * only the fields that are present and keeps defaults otherwise. A category merges the types from
 * its regular and event arrays into one list sorted by orderId.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LbCatData
{
    /// <summary>
    /// Matched against the navigation's selected area, and used as the category key in
    /// LeaderboardController lookups.
    /// </summary>
    public int areaId;
    public bool isActive = false;
    public int orderId;
    public string areaName;
    public Color color;
    public Color stripeColor;
    public string languageKeyName = string.Empty;
    public List<LbTypeData> typeList = new List<LbTypeData>();
    public bool isSpecialEvent = false;

    public LbCatData()
    {
    }

    public LbCatData(JSONObject _data)
    {
        if (_data.HasField("areaId"))
            areaId = (int)_data["areaId"].n;

        if (_data.HasField("isActive"))
            isActive = (bool)_data["isActive"].b;

        if (_data.HasField("orderId"))
            orderId = (int)_data["orderId"].n;

        if (_data.HasField("areaName"))
            areaName = _data["areaName"].str;

        // An absent or empty hex string leaves color at the default Color value.
        if (_data.HasField("color"))
        {
            string hexValue = _data["color"].str;
            if (!string.IsNullOrEmpty(hexValue))
                color = UITools.HexToColor(hexValue);
        }
        
        if (_data.HasField("stripeColor"))
        {
            string hexValue = _data["stripeColor"].str;
            if (!string.IsNullOrEmpty(hexValue))
                stripeColor = UITools.HexToColor(hexValue);
        }

        if (_data.HasField("languageKeyName"))
            languageKeyName = _data["languageKeyName"].str;

        if (_data.HasField("gameTypes"))
        {
            List<JSONObject> typesList = _data["gameTypes"].list;

            // typeId is the position in this array and overwrites any typeId read from the JSON
            // entry; e.g. three entries get 0, 1 and 2.
            int id = 0;
            foreach (JSONObject _type in typesList)
            {
                LbTypeData type = new LbTypeData(_type);
                type.typeId = id;
                typeList.Add(type);
                id++;
            }
        }

        if (_data.HasField("specialEvent"))
            isSpecialEvent = _data["specialEvent"].b;
        if (_data.HasField("eventLeaderboards"))
        {
            List<JSONObject> typesList = _data["eventLeaderboards"].list;

            // Event entries count again from 0, so an event type and a regular type can share a
            // typeId; lookups by typeId return whichever comes first after sorting.
            int id = 0;
            foreach (JSONObject _type in typesList)
            {
                // The true flag marks the type as a special event, which makes its tab show
                // stripes.
                LbTypeData type = new LbTypeData(_type, true);
                type.typeId = id;
                typeList.Add(type);
                id++;
            }
        }

        // OrderBy is stable, so types with equal orderId keep regular entries ahead of event
        // entries; an absent orderId counts as 0.
        typeList = typeList.OrderBy(o => o.orderId).ToList();
    }
}

public class LbTypeData
{
    public int typeId;
    public bool isActive = false;
    public int orderId;
    public string typeName;
    public long resetTime;
    public List<LbPlayerData> playerList = new List<LbPlayerData>();
    public List<LbPlayerData> friendList = new List<LbPlayerData>();
    public long bwChipsPot = 0;
    public int bwGoldPot = 0;
    public List<LbBigWinData> bigWinList = new List<LbBigWinData>();
    public Color color;
    public string languageTypeKeyName;
    public Color stripeColor;
    public string leaderboardType;
    public bool isSpecialEvent = false;
    
    public LbTypeData()
    {
    }

    public LbTypeData(JSONObject _data, bool _special=false)
    {
        if (_special)
            UnityEngine.Debug.LogError("_data:" + _data.ToString());
        isSpecialEvent = _special;
        if (_data.HasField("typeId"))
            typeId = (int)_data["typeId"].n;

        if (_data.HasField("isActive"))
            isActive = (bool)_data["isActive"].b;

        if (_data.HasField("orderId"))
            orderId = (int)_data["orderId"].n;

        if (_data.HasField("typeName"))
            typeName = _data["typeName"].str;

        if (_data.HasField("resetTime"))
            resetTime = (long)_data["resetTime"].n;

        // Pot totals stay 0 when the server sends none.
        if (_data.HasField("bwChipsPot"))
            bwChipsPot = (long)_data["bwChipsPot"].n;

        if (_data.HasField("bwGoldPot"))
            bwGoldPot = (int)_data["bwGoldPot"].n;
        
        if (_data.HasField("leaderboardType"))
            leaderboardType = (string)_data["leaderboardType"].str;

        if (_data.HasField("languageTypeKeyName"))
            languageTypeKeyName = _data["languageTypeKeyName"].str;

        if (_data.HasField("color"))
        {
            string hexValue = _data["color"].str;
            if (!string.IsNullOrEmpty(hexValue))
                color = UITools.HexToColor(hexValue);
        }

        if (_data.HasField("stripeColor"))
        {
            string hexValue = _data["stripeColor"].str;
            if (!string.IsNullOrEmpty(hexValue))
                stripeColor = UITools.HexToColor(hexValue);
        }


        // players and friends fill separate lists, which GetPlayerList and GetFriendsList return;
        // all three row lists keep the server's order.
        if (_data.HasField("players"))
        {
            List<JSONObject> playersList = _data["players"].list;
            for (int i = 0; i < playersList.Count; i++)
            {
                LbPlayerData playerData = new LbPlayerData(playersList[i]);
                playerList.Add(playerData);
            }
        }
        if (_data.HasField("friends"))
        {
            List<JSONObject> playersList = _data["friends"].list;
            for (int i = 0; i < playersList.Count; i++)
            {
                LbPlayerData playerData = new LbPlayerData(playersList[i]);
                friendList.Add(playerData);
            }
        }
        
        if (_data.HasField("bigWinData"))
        {
            List<JSONObject> playersList = _data["bigWinData"].list;
            for (int i = 0; i < playersList.Count; i++)
            {
                LbBigWinData playerData = new LbBigWinData(playersList[i]);
                bigWinList.Add(playerData);
            }
        }
    }
}
public class LbBigWinData
{
    public int place;
    public long prizeChips = 0;
    public long prizeGold = 0;
    
    public LbBigWinData()
    {
    }

    /// <summary>
    /// Expects place, prizeChips and prizeGold all to be present, because it reads them without
    /// HasField checks.
    /// </summary>
    public LbBigWinData(JSONObject _data)
    {
        place = (int)_data["place"].n;
        prizeChips = (long)_data["prizeChips"].n;
        prizeGold = (long)_data["prizeGold"].n;
    }
}

public class LbPlayerData
{
    /// <summary>
    /// -1 and UNKNOWN mark values the server did not send.
    /// </summary>
    public int userId = -1;
    public int rank = -1;
    public string name = "UNKNOWN";
    public long score = -1;
    public string trophyKey = string.Empty;
    public int bwGoldReward = -1;
    public long bwChipReward = -1;
    
    public LbPlayerData()
    {
    }

    public LbPlayerData(JSONObject _data)
    {
        if (_data.HasField("userId"))
            userId = (int)_data["userId"].n;

        if (_data.HasField("rank"))
            rank = (int)_data["rank"].n;

        if (_data.HasField("name"))
            name = _data["name"].str;

        if (_data.HasField("score"))
            score = (long)_data["score"].n;

        if (_data.HasField("trophy_key"))
        {
            trophyKey = _data["trophy_key"].str;
            // A present but null trophy_key becomes an empty string, so trophyKey is never null
            // after parsing.
            if(trophyKey == null)
                trophyKey = "";
        }
        
        // position is read after rank, so position wins when both are sent; e.g. rank 7 and
        // position 3 give rank 3.
        if (_data.HasField("position"))
            rank = (int)_data["position"].n;

        if (_data.HasField("chipReward"))
            bwChipReward = (long)_data["chipReward"].n;

        if (_data.HasField("goldReward"))
            bwGoldReward = (int)_data["goldReward"].n;

        // In the same way, username replaces name when both are present.
        if (_data.HasField("username"))
            name = _data["username"].str;

    }
}
