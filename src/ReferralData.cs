/*
 * Parses the player's referrer key and builds one ReferralFriendData per entry of the referral
 * achievement list.
 */
using System.Collections.Generic;

public class ReferralData
{
	/// <summary>
	/// Stays as this placeholder when the response has no referrerKey.
	/// </summary>
	public string ReferrerKey = "----";

	public List<ReferralFriendData> ReferralList = new List<ReferralFriendData>();

	public ReferralData()
	{
	}

	public ReferralData(JSONObject _data)
	{
		if (_data.HasField("referrerKey"))
		{
			this.ReferrerKey = _data["referrerKey"].str;
		}
		if (_data.HasField("referralAchievementList"))
		{
			List<JSONObject> list = _data["referralAchievementList"].list;
			for (int i = 0; i < list.Count; i++)
			{
				ReferralFriendData item = new ReferralFriendData(list[i]);
				this.ReferralList.Add(item);
			}
		}
	}
}
