/*
 * Holds one achievement parsed from a JSONObject, with its ordered levels and their rewards, and
 * raises OnUpdate whenever progress is assigned through its property. The constructor copies only
 * the keys that are present, so absent ones keep their defaults. Once levels are loaded it derives
 * progressPercentage from the first level. Reward lookups and the level message check walk all
 * levels, while the percentage and the level name look only at the first level.
 */
using System;
using System.Collections.Generic;

public class AchievementData
{
    /// <summary>
    /// Raised by the progress setter with this instance; the row component subscribes here to
    /// redraw itself.
    /// </summary>
    public Action<AchievementData> OnUpdate;

    public int achievementId;

    public string type;

    public string keyword;

    public string name;

    public string description;

    /// <summary>
    /// Backing store for progress; writing it directly does not raise OnUpdate.
    /// </summary>
    public long _progress;

    public string image;

    public float progressPercentage;

    public string languageKeyName;

    public string languageKeyDescription;

    public List<AchievementLevelData> levels = new List<AchievementLevelData>();

    public AchievementData()
    {
    }

    /// <summary>
    /// Numbers arrive as floats in n and are truncated by the casts.
    /// </summary>
    public AchievementData(JSONObject data)
    {
        if (data.HasField("achievementId"))
        {
            this.achievementId = (int)data["achievementId"].n;
        }
        if (data.HasField("type"))
        {
            this.type = data["type"].str;
        }
        if (data.HasField("keyword"))
        {
            this.keyword = data["keyword"].str;
        }
        if (data.HasField("name"))
        {
            this.name = data["name"].str;
        }
        if (data.HasField("description"))
        {
            this.description = data["description"].str;
        }
        if (data.HasField("languageKeyName"))
        {
            this.languageKeyName = data["languageKeyName"].str;
        }
        if (data.HasField("languageKeyDescription"))
        {
            this.languageKeyDescription = data["languageKeyDescription"].str;
        }

        if (data.HasField("image"))
        {
            this.image = data["image"].str;
        }
        if (data.HasField("progress"))
        {
            // Goes through the setter, but no handler can be attached while the constructor is
            // still running.
            this.progress = (long)data["progress"].n;
        }
        if (data.HasField("levels"))
        {
            var dataLevels = data["levels"].list;

            foreach (JSONObject jsonObject in dataLevels)
            {
                var achivementLevel = new AchievementLevelData(jsonObject);
                levels.Add(achivementLevel);
            }

            // Computed only when a levels array was given, since it reads levels[0]; otherwise
            // progressPercentage stays 0.
            SetProgressPercentage();
        }
    }

    public long progress
    {
        get { return this._progress; }
        set
        {
            this._progress = value;
            if (this.OnUpdate != null)
            {
                this.OnUpdate(this);
            }
        }
    }

    /// <summary>
    /// Ratio of progress to the first level's target, not clamped: progress 30 with target 120
    /// gives 0.25, and progress 150 gives 1.25. A non-positive target or progress gives 0.
    /// </summary>
    public void SetProgressPercentage()
    {
        this.progressPercentage = levels[0].target <= 0 || progress <= 0 ? 0f : (float) progress/levels[0].target;
    }

    /// <summary>
    /// Returns the value of the first reward of the given type, scanning levels and then rewards in
    /// order, so later matches are ignored; 0 when nothing matches.
    /// </summary>
    public long GetReward(string type)
    {
        for (int i = 0; i < levels.Count; i++)
        {
            AchievementLevelData achievementLevel = levels[i];

            for (int j = 0; j < achievementLevel.rewards.Count; j++)
            {
                RewardData rewardData = achievementLevel.rewards[j];
                if (rewardData.type == type)
                {
                    return rewardData.value;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Unlike GetReward, collects every "item" reward across all levels, duplicates included; the
    /// list is empty when there are none.
    /// </summary>
    public List<int> GetItemRewards()
    {
        List<int> itemIds = new List<int>();

        for (int i = 0; i < levels.Count; i++)
        {
            AchievementLevelData achievementLevel = levels[i];

            for (int j = 0; j < achievementLevel.rewards.Count; j++)
            {
                RewardData rewardData = achievementLevel.rewards[j];
                if (rewardData.type == "item")
                {
                    itemIds.Add((int) rewardData.value);
                }
            }
        }

        return itemIds;
    }

    /// <summary>
    /// Marks at most one level per call: the first level that is unclaimed, not yet announced and
    /// whose target progress has reached. It then returns true, and it returns false once no such
    /// level is left.
    /// </summary>
    public bool checkLevelMessageShown()
    {
        for (int i = 0; i < levels.Count; i++)
        {
            AchievementLevelData achievementLevel = levels[i];

            if (!achievementLevel.claimed && !achievementLevel.msgShown && achievementLevel.target <= this.progress)
            {
                achievementLevel.msgShown = true;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Title of the first level, or an empty string when there are no levels.
    /// </summary>
    public string GetLevelName()
    {
        if (this.levels.Count > 0)
        {
            return this.levels[0].title;
        }

        return string.Empty;
    }
}
