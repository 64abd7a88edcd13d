/*
 * Parses level definitions from JSON into LevelData objects with their reward lists. It also keeps
 * a raw JSON level list in the LevelInfo singleton, which must be set through LevelList before
 * GetImageId is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelData
{
	public int levelId;
	public string levelName;
	public int xpNeeded;
	public int image;
	/// <summary>
	/// The constructor does not set this or xpPrevLevels, so both start at zero.
	/// </summary>
	public int xpForThisLevel;
	public int xpPrevLevels;
	public List<RewardData> rewards = new List<RewardData>();
	
	public LevelData(JSONObject data)
	{
		levelId = (int)data["levelId"].n;
		xpNeeded = (int)data["xpNeeded"].n;
		levelName = data["levelName"].str;
		image = (int)data["image"].n;
		
		// Each reward entry becomes a RewardData with only type and value; min and max stay zero.
		List<JSONObject> rewardJsonData = data["rewardList"].list;
		
		for(int j = 0; j < rewardJsonData.Count; j++)
		{
			JSONObject obj = rewardJsonData[j];
			string type = obj["type"].str;
			int value = (int)obj["value"].n;
			rewards.Add( new RewardData(type, value) );
		}
	}
}

public class LevelInfo : Singleton<LevelInfo>
{
	List<JSONObject> _levelList;

	public List<JSONObject> LevelList{ set{ _levelList = value; }}

	public int GetImageId(int level)
	{
		for(int i = 0; i < _levelList.Count; i++)
		{
			if(_levelList[i]["levelId"].n == level)
			{
				return (int)_levelList[i]["image"].n;
			}
		}
		
		// -1 signals that no entry has the requested levelId.
		return -1;
	}
}
