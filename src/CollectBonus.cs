/// <summary>
/// Turns a collect-bonus server reply into plain fields, reading each key only if present and
/// otherwise keeping the defaults. Start and end times arrive as strings. Chips and gold are read
/// from "collectedBonus" and then from "reward", so when both keys exist the reward values win.
/// </summary>
public class CollectBonus
{
	public bool	rewardClaimed = false;
	public int bonusChips = 0;
	public int bonusGold = 0;
	public int newBonusChips = 0;
	public int newBonusGold = 0;
	public double startTime;
	public double endTime;

	private JSONObject collected;
	private JSONObject newReward;

	public CollectBonus(JSONObject data)
	{
		if(data.HasField("rewardClaimed"))
		{
			rewardClaimed = data["rewardClaimed"].b;
		}

		if(data.HasField("collectedBonus"))
		{
			collected = data["collectedBonus"];
			bonusChips = (int)collected["chips"].n;
			bonusGold = (int)collected["gold"].n;
		}

		if(data.HasField("startTime"))
		{
			// Parsed with the invariant culture, so the decimal separator does not depend on the
			// device locale.
			startTime = System.Convert.ToDouble(data["startTime"].str, System.Globalization.CultureInfo.InvariantCulture);
		}

		if(data.HasField("endTime"))
		{
			endTime = System.Convert.ToDouble(data["endTime"].str, System.Globalization.CultureInfo.InvariantCulture);
		}

		if(data.HasField("reward"))
		{
			newReward = data["reward"];
			// Overwrites any values just read from collectedBonus.
			bonusChips = (int)newReward["chips"].n;
			bonusGold = (int)newReward["gold"].n;
		}
	}
}
