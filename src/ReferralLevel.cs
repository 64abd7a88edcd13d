/*
 * Parses one referral level: its goal, claim state, image and list of rewards.
 */
using System.Collections.Generic;

public class ReferralLevel
{
	public int Level;

	public string Title;

	public int Target;

	public int BuyGoldValue;

	public int ImageId;

	public bool Claimed;

	public List<RewardData> Rewards = new List<RewardData>();

	/// <summary>
	/// Top-level fields are optional, but each entry of rewards must hold both type and value,
	/// because those are read without a check.
	/// </summary>
	public ReferralLevel(JSONObject _data)
	{
		if (_data.HasField("level"))
		{
			this.Level = (int)_data["level"].n;
		}
		if (_data.HasField("title"))
		{
			this.Title = _data["title"].str;
		}
		if (_data.HasField("target"))
		{
			this.Target = (int)_data["target"].n;
		}
		if (_data.HasField("buyGoldValue"))
		{
			this.BuyGoldValue = (int)_data["buyGoldValue"].n;
		}
		if (_data.HasField("claimed"))
		{
			this.Claimed = _data["claimed"].b;
		}
		if (_data.HasField("image"))
		{
			this.ImageId = (int)_data["image"].n;
		}
		if (_data.HasField("rewards"))
		{
			List<JSONObject> list = _data["rewards"].list;
			// Each reward is built with zeros for its last two constructor arguments.
			for (int i = 0; i < list.Count; i++)
			{
				RewardData item = new RewardData(list[i]["type"].str, (long)list[i]["value"].n, 0L, 0L);
				this.Rewards.Add(item);
			}
		}
	}
}
