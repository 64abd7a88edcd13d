/*
 * Tracks badge configuration and the local player's badge progress. Config entries come in one
 * JSON object at a time through addBadgeToConfig and are stored as BadgeType objects, each owning
 * a list of BadgeLevel rungs. The player's state lives in the shared UserGameInfo badges JSON
 * object, with two numbers per type: the earned level under the type key, and the wins toward the
 * next level under the type key plus "_LEVEL". incrementBadgeLevelProgression reads and writes
 * that pair using the config lookups. getHighestBadgeTypeAndLevel reads it to pick the badge to
 * display.
 */
using UnityEngine;
using System.Collections.Generic;

public class BadgeController : Singleton<BadgeController> {

	public const string HORSE_SHOE 		= "HORSE_SHOE";
	public const string PAIR_BOOTS 		= "PAIR_BOOTS";
	public const string BIG_BULL 		= "BIG_BULL";
	public const string LUCKY_CLUBS 	= "LUCKY_CLUBS";
	public const string KINGS_CROWN 	= "KINGS_CROWN";

	/// <summary>
	/// Badge types in the order addBadgeToConfig received them; every lookup scans this list
	/// linearly and stops at the first matching badgeKey, so a later entry with a duplicate key is
	/// never found.
	/// </summary>
	public List<BadgeType> badgeListConfig = new List<BadgeType>();

	public BadgeController(){}
	
	#region CONFIG

	/// <summary>
	/// Requires badgeKey, badgeName, badgePriority and badgeLevels in the JSON entry; only the
	/// language key is optional.
	/// </summary>
	public void addBadgeToConfig(JSONObject data)
	{
		BadgeType bdt = new BadgeType();
		bdt.badgeKey 		= data["badgeKey"].str;
		bdt.badgeName 		= data["badgeName"].str;
		// JSON numbers are read as floats and truncated toward zero by the cast, so 2.9 becomes 2.
		bdt.badgePriority 	= (int)data["badgePriority"].n;
		bdt.addBadgeLevels( data["badgeLevels"].list );

		// if it does not contains it pass string empty. 
		bdt.languageKeyBadgeTypeName = !data.HasField("languageKeyBadgeTypeName")? string.Empty : data["languageKeyBadgeTypeName"].str;
		
		badgeListConfig.Add(bdt);
	}

	/// <summary>
	/// Returns the first matching type's name, or an empty string when no type has that key.
	/// </summary>
	public string GetBadgeNameByType(string type)
	{
		for(int i=0; i<badgeListConfig.Count; i++)
		{
			BadgeType bdt = badgeListConfig[i];
			if(bdt.badgeKey == type)
			{
				return bdt.badgeName;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Empty both when the type is unknown and when its config entry had no language key.
	/// </summary>
	public string GetBadgeLanguageKeyByType(string type)
	{
		for(int i=0; i<badgeListConfig.Count; i++)
		{
			BadgeType bdt = badgeListConfig[i];
			if(bdt.badgeKey == type)
			{
				return bdt.languageKeyBadgeTypeName;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns 0 for an unknown type, the same result as a known type with no levels.
	/// </summary>
	public int getLevelsCountByType(string type)
	{
		for(int i=0; i<badgeListConfig.Count; i++)
		{
			BadgeType bdt = badgeListConfig[i];
			if(bdt.badgeKey == type)
			{
				return bdt.badgeLevels.Count;
			}
		}
		return 0;
	}

	/// <summary>
	/// level is matched against each rung's badgeLevel value, not used as a list index; -1 when
	/// either the type or the level is missing.
	/// </summary>
	public int getImageIdForBadgeByTypeAndLevel(string type,int level)
	{
		// search for type
		for(int i=0; i<badgeListConfig.Count; i++)
		{
			BadgeType bdt = badgeListConfig[i];
			if(bdt.badgeKey == type)
			{
				// search for level
				for(int j=0; j<bdt.badgeLevels.Count; j++)
				{
					BadgeLevel bdl = bdt.badgeLevels[j];
					if(level == bdl.badgeLevel)
					{
						return bdl.badgeImageId;
					}
				}
			}
		}
		return -1;
	}

	#endregion

	#region BADGE LEVEL AND PROGRESSION

	/// <summary>
	/// The bare type key holds the number of levels the player has completed; 0 when the player has
	/// none recorded.
	/// </summary>
	public int getCurrentBadgeLevelPerType(string type)
	{
		JSONObject badges = Singleton<UserGameInfo>.Instance.badges;
		if(badges.HasField(type))
		{
			return (int)badges[type].n;
		}
		return 0;
	}

	/// <summary>
	/// Example: for BIG_BULL the wins toward the next level are stored under BIG_BULL_LEVEL.
	/// </summary>
	public int getCurrentBadgeProgression(string type)
	{
		JSONObject badges = Singleton<UserGameInfo>.Instance.badges;
		string key = type+"_LEVEL";

		if(badges.HasField(key))
		{
			return (int)badges[key].n;
		}
		return 0;
	}

	/// <summary>
	/// Returns 0 when the type or level has no config, which makes incrementBadgeLevelProgression
	/// promote on the very next win.
	/// </summary>
	public int getWinsNeededPerTypeAndLevel(string type, int level)
	{
		// search for type
		for(int i=0; i<badgeListConfig.Count; i++)
		{
			BadgeType bdt = badgeListConfig[i];
			if(bdt.badgeKey == type)
			{
				// search for level
				for(int j=0; j<bdt.badgeLevels.Count; j++)
				{
					BadgeLevel bdl = bdt.badgeLevels[j];
					if(level == bdl.badgeLevel)
					{
						return bdl.badgeTournamentWins;
					}
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Same two-step search as getImageIdForBadgeByTypeAndLevel, but returns the whole rung, or
	/// null.
	/// </summary>
	public BadgeLevel getLevelConfigPerType(string type, int level)
	{
		// search for type
		for(int i=0; i<badgeListConfig.Count; i++)
		{
			BadgeType bdt = badgeListConfig[i];
			if(bdt.badgeKey == type)
			{
				// search for level
				for(int j=0; j<bdt.badgeLevels.Count; j++)
				{
					BadgeLevel bdl = bdt.badgeLevels[j];
					if(level == bdl.badgeLevel)
					{
						return bdl;
					}
				}
			}
		}
		return null;
	}

	// when you win a tournament this increments your level badge
	public BadgeLevel incrementBadgeLevelProgression(string badgeType)
	{
		// Example: at level 0 needing 3 wins with stored progress 2, the new progress is 3 and 3
		// >= 3, so progress resets to 0, level becomes 1 and the level-0 rung is returned. With
		// stored progress 1, it only stores 2 and returns null.
		string badgeLevelKey = badgeType+"_LEVEL";
		int currentLevelProgression = getCurrentBadgeProgression(badgeType);
		int newLevelProgression = currentLevelProgression + 1;
		
		int currentLevel = getCurrentBadgeLevelPerType(badgeType);
		
		if(newLevelProgression >= getWinsNeededPerTypeAndLevel(badgeType,currentLevel))
		{
			// player has won badge, reset badge progression and asign new badge level
			Singleton<UserGameInfo>.Instance.badges.SetField(badgeLevelKey, 0);
			Singleton<UserGameInfo>.Instance.badges.SetField(badgeType, currentLevel+1);
			
			// it wins, so now pass the full data of previously badge level
			BadgeLevel _bdl = getLevelConfigPerType(badgeType,currentLevel);
			return _bdl;
		}
		else
		{
			Singleton<UserGameInfo>.Instance.badges.SetField(badgeLevelKey, currentLevelProgression+1);
		}

		return null;
	}

	#endregion

	#region UTILS
	/// <summary>
	/// Among types the player holds at level 1 or more, picks the largest badgePriority; with equal
	/// priorities the earlier config entry stays. A null badgeData falls back to the local player's
	/// badges.
	/// </summary>
	public BadgeLevel getHighestBadgeTypeAndLevel(JSONObject badgeData)
	{
		if(badgeData == null)
		{
			badgeData = Singleton<UserGameInfo>.Instance.badges;	
		}
		
		BadgeType _bdtHigh = null;
		
		for(int i=0; i<badgeListConfig.Count; i++)
		{
			BadgeType bdt = badgeListConfig[i];
			
			if(badgeData.HasField(bdt.badgeKey))
			{
				int levelIndex = (int)badgeData[bdt.badgeKey].n;
				if(levelIndex > 0)
				{
					if(_bdtHigh == null)
					{
						_bdtHigh = bdt;
					}
					else if( _bdtHigh.badgePriority < bdt.badgePriority )
					{
						_bdtHigh = bdt;
					}
				}
			}
		}
		
		if(_bdtHigh == null)
		{
			return null;
		}
		else
		{
			int levelIndex = (int)badgeData[_bdtHigh.badgeKey].n;
			// Stored levels count completed rungs, so the last completed one is at stored minus 1.
			// Example: HORSE_SHOE stored 2 with priority 1 loses to BIG_BULL stored 1 with
			// priority 3, and BIG_BULL's badgeLevel 0 rung is returned.
			BadgeLevel bdl = getLevelConfigPerType(_bdtHigh.badgeKey, levelIndex-1);
			return bdl;
		}
	}
	#endregion
}
/// <summary>
/// One rung of a badge type: its config level number, the tournament wins needed to complete it,
/// and the image shown for it.
/// </summary>
public class BadgeLevel
{
	public int badgeLevel;
	public int badgeTournamentWins;
	public int badgeImageId;
	
	/// <summary>
	/// Default text with [color] and [badge_name] placeholders; addBadgeLevels does not set it.
	/// </summary>
	public string badgeWonTitle = "The [color]\n[badge_name] badge\nis yours";
	
	public BadgeLevel()
	{}
}

public class BadgeType
{
	public string badgeName;
	public string badgeKey;
	public int badgePriority;
	
	public List<BadgeLevel> badgeLevels = new List<BadgeLevel> ();
	
	public string languageKeyBadgeTypeName = string.Empty;
	
	public BadgeType()
	{}
	
	/// <summary>
	/// Adds one BadgeLevel per JSON entry, in list order. Each entry must carry badgeLevel,
	/// badgeImageId and badgeTournamentWins.
	/// </summary>
	public void addBadgeLevels(List<JSONObject> bls)
	{
		for(int i=0; i<bls.Count; i ++)
		{
			JSONObject jso = bls[i];
			BadgeLevel badgeLevel = new BadgeLevel();
			badgeLevel.badgeLevel 				= (int)jso["badgeLevel"].n;
			badgeLevel.badgeImageId 			= (int)jso["badgeImageId"].n;
			badgeLevel.badgeTournamentWins 		= (int)jso["badgeTournamentWins"].n;
			badgeLevels.Add(badgeLevel);
		}
	}
}
