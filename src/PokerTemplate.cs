/*
 * Builds a poker table template from a server JSON object. Each scalar field is copied when its
 * key is present. When the key is absent, the field gets zero or an empty string, except
 * locationIcon, which gets -1. Numbers are cast from the JSON value, so integer and long fields
 * lose any fraction. The optional prize, spin-and-play and blind arrays replace the empty lists
 * set by the field initializers, so a template without them still has empty, non-null lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class PokerTemplate {

	public int worldTemplateId;
	public string description;
	public string saloonType;
	public int level;
	public long minBuyInValue;
	public string minBuyInType;
	public long maxBuyInValue;
	public string maxBuyInType;
	public int rematchCostValue;
	public string rematchCostType;
	public int seatCount;
	public int userDecisionTime;
	public int maxBotCount;
	public double xpMultiplier;
	public long rake;
	public int rakeDivider;
	public long feeCostValue;
	public string feeCostType;
	public int blindRaiseAfterSeconds;
	public int unlockPrice;
	public string badge;
	public int minPlayersRequired;
	public int averageWaitTime;
	public long playNowBrLow;
	public long playNowBrHigh;
	public int locationIcon;
	public string locationIconUrl;
	public long tournamentStartingChips;
	public int privateGameOption;
	public int maxTablesForMultitable;
	public int areaId;

	/// <summary>
	/// The constructor assigns these four again from the JSON, so each ends up empty when its key
	/// is missing.
	/// </summary>
	public string unlockImageUrl = string.Empty;
	public string languageKeyDescription = string.Empty;
	public string multiTableImageUrlHD = string.Empty;
	public string multiTableImageUrlSD = string.Empty;

	public List<Prize> prizeDistribution = new List<Prize>();
	public List<Blind> blindLevels = new List<Blind>();
	public List<SpinAndPlayConfig> spinAndPlayConfigs = new List<SpinAndPlayConfig>();

	public PokerTemplate(JSONObject data)
	{
		// read properties from data
		locationIcon = (!data.HasField("locationIcon") ? -1 : (int)data["locationIcon"].n);
		locationIconUrl = (!data.HasField("locationIconUrl") ? string.Empty : data["locationIconUrl"].str);
		playNowBrLow = (!data.HasField("playNowBrLow") ? 0 : (long)data["playNowBrLow"].n);
		playNowBrHigh = (!data.HasField("playNowBrHigh") ? 0 : (long)data["playNowBrHigh"].n);
		averageWaitTime = (!data.HasField("averageWaitTime") ? 0 : (int) data["averageWaitTime"].n);
		minPlayersRequired = (!data.HasField("minPlayersRequired") ? 0 : (int) data["minPlayersRequired"].n);
		worldTemplateId = (!data.HasField("worldTemplateId") ? 0 : (int) data["worldTemplateId"].n);
		description = (!data.HasField("description") ? string.Empty : data["description"].str);
		saloonType = (!data.HasField("saloonType") ? string.Empty : data["saloonType"].str);
		level = (!data.HasField("level") ? 0 : (int) data["level"].n);
		minBuyInValue =  (!data.HasField("minBuyInValue") ? 0 : (long) data["minBuyInValue"].n);
		minBuyInType = (!data.HasField("minBuyInType") ? string.Empty : data["minBuyInType"].str);
		maxBuyInValue = (!data.HasField("maxBuyInValue") ? 0 : (long) data["maxBuyInValue"].n);
		maxBuyInType = (!data.HasField("maxBuyInType") ? string.Empty : data["maxBuyInType"].str);
		rematchCostValue =  (!data.HasField("rematchCostValue") ? 0 : (int) data["rematchCostValue"].n);
		rematchCostType = (!data.HasField("rematchCostType") ? string.Empty : data["rematchCostType"].str);
		seatCount = (!data.HasField("seatCount") ? 0 : (int) data["seatCount"].n);
		userDecisionTime = (!data.HasField("userDecisionTime") ? 0 : (int) data["userDecisionTime"].n);
		maxBotCount = (!data.HasField("maxBotCount") ? 0 : (int) data["maxBotCount"].n);
		// The JSON number goes through a float cast and is then widened to double on assignment.
		xpMultiplier = (!data.HasField("xpMultiplier") ? 0 : (float) data["xpMultiplier"].n);
		rake =  (!data.HasField("rake") ? 0 : (long) data["rake"].n);
		rakeDivider = (!data.HasField("rakeDivider") ? 0 : (int) data["rakeDivider"].n);
		feeCostValue = (!data.HasField("feeCostValue") ? 0 : (long) data["feeCostValue"].n);
		feeCostType = (!data.HasField("feeCostType") ? string.Empty : data["feeCostType"].str);
		blindRaiseAfterSeconds = (!data.HasField("blindRaiseAfterSeconds") ? 0 : (int) data["blindRaiseAfterSeconds"].n);
		unlockPrice = (!data.HasField("unlockPrice") ? 0 : (int) data["unlockPrice"].n);
		badge = (!data.HasField("badge") ? string.Empty : data["badge"].str);
		tournamentStartingChips = (!data.HasField("tournamentStartingChips") ? 0 : (long) data["tournamentStartingChips"].n);
		// Backslashes are removed from this URL and the two multi-table image URLs, so an escaped
		// value such as a\/b is stored as a/b.
		unlockImageUrl = (!data.HasField("unlockImageUrl") ? string.Empty : data["unlockImageUrl"].str.Replace("\\", string.Empty));
		languageKeyDescription = (!data.HasField("languageKeyDescription") ? string.Empty : data["languageKeyDescription"].str);
		privateGameOption = (!data.HasField("privateGameOption") ? 0 : (int) data["privateGameOption"].n);
		areaId = (!data.HasField("areaId") ? 0 : (int) data["areaId"].n);
		maxTablesForMultitable = (!data.HasField("maxTablesForMultitable") ? 0 : (int) data["maxTablesForMultitable"].n);
		multiTableImageUrlSD = (!data.HasField("multiTableImageUrlSD") ? string.Empty : data["multiTableImageUrlSD"].str.Replace("\\", string.Empty));
		multiTableImageUrlHD = (!data.HasField("multiTableImageUrlHD") ? string.Empty : data["multiTableImageUrlHD"].str.Replace("\\", string.Empty));

		// Only an upper bound is enforced: a value of 7 becomes 4, while 0 or negative values pass
		// unchanged.
		if(maxTablesForMultitable > 4)
			maxTablesForMultitable = 4;
		// read prize distribution

		if (data.HasField("prizeDistribution"))
		{
			// The list is replaced only when the key exists; otherwise the empty list from the
			// initializer stays.
			prizeDistribution = new List<Prize>();
			List<JSONObject> prizes = data["prizeDistribution"].list;
			for (int i = 0; i < prizes.Count; i++)
			{
				// Each prize entry is a bare number, and its array position becomes the Prize
				// index, so [1000, 500] yields (1000, 0) and (500, 1).
				prizeDistribution.Add(new Prize((long)prizes[i].n, i));
			}
		}
		if (data.HasField("spinAndPlaySubConfig"))
		{
			spinAndPlayConfigs = new List<SpinAndPlayConfig>();
			List<JSONObject> spinAndPlaySubConfigList = data["spinAndPlaySubConfig"].list;
			for (int i = 0; i < spinAndPlaySubConfigList.Count; i++)
			{
				JSONObject subConfigInstance = spinAndPlaySubConfigList[i];
				// Every sub-config is read directly for buyin and maxPrize, with no HasField check
				// on either key.
				spinAndPlayConfigs.Add(new SpinAndPlayConfig((long)subConfigInstance["buyin"].n, (long)subConfigInstance["maxPrize"].n));
			}
		}
		// read blindlevel configs
		if (data.HasField("blindLevels"))
		{
			blindLevels = new List<Blind>();
			List<JSONObject> blINdList = data["blindLevels"].list;
			for (int i = 0; i < blINdList.Count; i++)
			{
				JSONObject blindInstance = blINdList[i];
				int smallBlind = (int)blindInstance["smallBlind"].n;
				int bigBlind = (int)blindInstance["bigBlind"].n;
				// Each JSON level adds two entries, small blind then big blind, both tagged with
				// level i. Three levels therefore give six Blind objects, with level 0 at
				// positions 0 and 1.
				blindLevels.Add(new Blind(Blind.TYPE_SMALL_BLIND, i, smallBlind));
				blindLevels.Add(new Blind(Blind.TYPE_BIG_BLIND, i, bigBlind));
			}
		}
	}
}
