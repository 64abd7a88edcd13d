/*
 * Parses one referral achievement: its descriptive fields, the referred user's data and its levels
 * with their rewards. The two getters then search those rewards across all levels.
 */
using System.Collections.Generic;

public class ReferralFriendData
{
	public UserData UserData;

	/// <summary>
	/// Here and in Progress, -1 means the field was missing from the data.
	/// </summary>
	public int ReferralId = -1;

	public string Type = string.Empty;

	public string Keyword = string.Empty;

	public string Name = string.Empty;

	public string Description = string.Empty;

	public string ImageId = string.Empty;

	public int Progress = -1;

	public string LanguageKeyName = string.Empty;

	public string LanguageKeyDescription = string.Empty;

	public List<ReferralLevel> Levels = new List<ReferralLevel>();

	/// <summary>
	/// Each field is read only when present, so absent ones keep their defaults; UserData stays
	/// null without userInfo.
	/// </summary>
	public ReferralFriendData(JSONObject _data)
	{
		if (_data.HasField("achievementId"))
		{
			this.ReferralId = (int)_data["achievementId"].n;
		}
		if (_data.HasField("type"))
		{
			this.Type = _data["type"].str;
		}
		if (_data.HasField("keyword"))
		{
			this.Keyword = _data["keyword"].str;
		}
		if (_data.HasField("name"))
		{
			this.Name = _data["name"].str;
		}
		if (_data.HasField("description"))
		{
			this.Description = _data["description"].str;
		}
		if (_data.HasField("image"))
		{
			this.ImageId = _data["image"].str;
		}
		if (_data.HasField("progress"))
		{
			this.Progress = (int)_data["progress"].n;
		}
		if (_data.HasField("userInfo"))
		{
			this.UserData = new UserData(_data["userInfo"]);
		}
		if (_data.HasField("levels"))
		{
			List<JSONObject> list = _data["levels"].list;
			for (int i = 0; i < list.Count; i++)
			{
				ReferralLevel item = new ReferralLevel(list[i]);
				this.Levels.Add(item);
			}
		}
		if (_data.HasField("languageKeyName"))
		{
			this.LanguageKeyName = _data["languageKeyName"].str;
		}
		if (_data.HasField("languageKeyDescription"))
		{
			this.LanguageKeyDescription = _data["languageKeyDescription"].str;
		}
	}

	/// <summary>
	/// Scans levels and then their rewards in list order and returns the first value of the given
	/// type, or 0 when none matches. If two levels hold rewards of that type worth 100 and then
	/// 200, the result is 100.
	/// </summary>
	public long GetReward(string type)
	{
		for (int i = 0; i < this.Levels.Count; i++)
		{
			ReferralLevel referralLevel = this.Levels[i];
			for (int j = 0; j < referralLevel.Rewards.Count; j++)
			{
				RewardData rewardData = referralLevel.Rewards[j];
				if (rewardData.type == type)
				{
					return rewardData.value;
				}
			}
		}
		return 0L;
	}

	/// <summary>
	/// Collects the value of every item reward across all levels as an int, keeping duplicates; the
	/// list is empty when there are none.
	/// </summary>
	public List<int> GetItemRewards()
	{
		List<int> list = new List<int>();
		for (int i = 0; i < this.Levels.Count; i++)
		{
			ReferralLevel referralLevel = this.Levels[i];
			for (int j = 0; j < referralLevel.Rewards.Count; j++)
			{
				RewardData rewardData = referralLevel.Rewards[j];
				if (rewardData.type == "item")
				{
					list.Add((int)rewardData.value);
				}
			}
		}
		return list;
	}
}
