/*
 * Parses one achievement level from a JSONObject: numeric fields are read as floats and truncated,
 * the title key is optional and defaults to empty, and each rewards entry becomes a RewardData
 * built from its type and value.
 */
using System.Collections.Generic;

public class AchievementLevelData
{
    public int level;

    public long target;

    public string languageKeyTitle = string.Empty;

    public List<RewardData> rewards = new List<RewardData>();

    public int buyGoldValue;

    public string title;

    public int image;

    public bool msgShown;

    public bool claimed;

    /// <summary>
    /// Every key except languageKeyTitle is read without a presence check, so the payload has to
    /// carry them.
    /// </summary>
    public AchievementLevelData(JSONObject data)
    {
        this.level = (int) data["level"].n;
        this.target = (long) data["target"].n;
        this.buyGoldValue = (int) data["buyGoldValue"].n;
        this.title = data["title"].str;
        this.image = (int) data["image"].n;
        this.claimed = data["claimed"].b;
        if (data.HasField("languageKeyTitle"))
        {
            this.languageKeyTitle = data["languageKeyTitle"].str;
        }
        List<JSONObject> rewardsList = data["rewards"].list;
        for (int i = 0; i < rewardsList.Count; i++)
        {
            var reward = new RewardData(rewardsList[i]["type"].str, (long)rewardsList[i]["value"].n);
            this.rewards.Add(reward);
        }
    }
}
