/*
 * Renders one achievement row: title, progress text, icon, border, and either a progress bar or a
 * claim button, all taken from the first level of the bound AchievementData. The row redraws on
 * each progress change through the data's OnUpdate hook. Pressing claim hides the button and
 * raises OnClaimAchievement. When AchievementsController later reports a claim for this id, the
 * row grants the rewards, notifies its container and records analytics events. While a claim is
 * pending, UpdateInfo ignores incoming data.
 */
using System.Collections.Generic;
using UnityEngine;
using com.norvira.unity.assets;
using DeltaDNA;

public class AchievementInfoComponent : MonoBehaviour
{
    public delegate void AchievementInfoEventDelegate(int _achievementId);

    public AchievementInfoEventDelegate OnClaimAchievement;

    public AchievementInfoEventDelegate OnAchievementClaimed;

    public UILabel TitleLabel;

    public UILabel RewardLabel;

    public GameObject ClaimButton;

    public GameObject ProgressBar;

    public GameObject SocialBackground;

    public UITexture icon;

    public UISprite border;

    AchievementData achievementData;

    AchievementProgressBarComponent progressBarScript;

    /// <summary>
    /// The OnUpdate hook is attached only once, to the first data passed in; hookedData keeps that
    /// instance so OnDestroy detaches from the same object.
    /// </summary>
    bool updateHook = false;
    AchievementData hookedData;
    /// <summary>
    /// Set by the claim press and cleared when the controller reports the claim; while it is true,
    /// UpdateInfo returns at once.
    /// </summary>
    bool isClaimingAchievement = false;

    bool isSocial;

    void Awake()
    {
        progressBarScript = ProgressBar.GetComponent<AchievementProgressBarComponent>();

        // Every row subscribes to the same controller event, so OnClaimedAchievement filters by
        // id.
        AchievementsController.Instance.OnClaimedAchievement += OnClaimedAchievement;
    }

    /// <summary>
    /// Picks one of three states from the first level. If progress is at or past the target and the
    /// level is unclaimed, it shows the claim button: progress 120 with target 100 is an example. A
    /// claimed level hides both bar and button and shows the all-levels-completed text. Anything
    /// else shows the progress bar.
    /// </summary>
    public void UpdateInfo(AchievementData _ad)
    {
        if (isClaimingAchievement)
        {
            return;
        }

        achievementData = _ad;

        NGUITools.SetActive(this.SocialBackground, false);

        this.isSocial = achievementData.type == "social";
        if (isSocial)
        {
            NGUITools.SetActive(this.SocialBackground, true);
        }

        TitleLabel.text = Localization.Get(this.achievementData.levels[0].languageKeyTitle);

        SetTargetInfo();

        if (!updateHook)
        {
            achievementData.OnUpdate += UpdateInfo;
            hookedData = achievementData;
            updateHook = true;
        }
        // A non-zero level image number is used as the asset name; otherwise the achievement's own
        // image string is used.
        if (achievementData.levels[0].image != 0)
        {
            SetIcon(achievementData.levels[0].image.ToString());
        }
        else
        {
            SetIcon(_ad.image);
        }

        if (_ad.progress >= _ad.levels[0].target && !_ad.levels[0].claimed)
        {
            ToggleClaimButton(true);
        }
        else if (_ad.levels[0].claimed == true)
        {
            NGUITools.SetActive(this.ProgressBar, false);
            NGUITools.SetActive(this.ClaimButton, false);

            RewardLabel.text = Localization.Get("achievements_alllevelscompleted");
        }
        else
        {
            ToggleProgressBar(true);
        }
    }

    /// <summary>
    /// The text is the completed label once progress reaches the target, and otherwise
    /// "progress/target", such as "30/120".
    /// </summary>
    void SetTargetInfo()
    {
        string label = string.Empty;

        long currentProgress = achievementData.progress;
        long target = this.achievementData.levels[0].target;
        if (currentProgress >= target)
        {
            label = Localization.Get("achievements_completed");
        }
        else
        {
            label = currentProgress + "/" + target;
        }

        // Only rows without a level image get a level-based border from the controller; the others
        // have their border cleared.
        if (achievementData.levels[0].image == 0)
        {
            border.spriteName = Singleton<AchievementsController>.Instance.GetAchievementBorderImage(achievementData.levels[0].level);
        }
        else
        {
            border.spriteName = string.Empty;
        }

        RewardLabel.text = label;
    }

    void ToggleClaimButton(bool _toggle)
    {
        if (_toggle)
        {
            NGUITools.SetActive(ClaimButton, true);
            NGUITools.SetActive(ProgressBar, false);
        }
        else
        {
            NGUITools.SetActive(ClaimButton, false);
            NGUITools.SetActive(ProgressBar, true);
        }

    }

    /// <summary>
    /// When targetIsProgress is set, the bar is drawn full by passing the target as both amount and
    /// total. Both values are cast to int before they reach the bar.
    /// </summary>
    void ToggleProgressBar(bool _toggle,bool targetIsProgress = false)
    {
        NGUITools.SetActive(ProgressBar, _toggle);
        NGUITools.SetActive(ClaimButton, !_toggle);

        if(targetIsProgress)
        {
            progressBarScript.SetType(achievementData.levels[0], (int)achievementData.levels[0].target, (int)achievementData.levels[0].target, null, isSocial);
        }
        else
        {
            progressBarScript.SetType(achievementData.levels[0], (int)achievementData.progress, (int)achievementData.levels[0].target, null, isSocial);
        }
    }

    void ToggleClaimedSprite(bool _toggle)
    {
        NGUITools.SetActive(ClaimButton, !_toggle);
        NGUITools.SetActive(ProgressBar, !_toggle);
    }

    void SetIcon(string _iconId)
    {
        icon.mainTexture = AssetBundleController.GetAsset<Texture>(_iconId,
        new []{ "ex_assets/Achievements/" });
    }

    /// <summary>
    /// isClaimingAchievement is cleared before OnAchievementClaimed fires. That event makes the
    /// container call UpdateInfo on this row, and that call would otherwise be skipped.
    /// </summary>
    public void OnClaimedAchievement(int achievementId)
    {
        if (achievementId != achievementData.achievementId)
            return;

        isClaimingAchievement = false;

        Camera cam = NGUITools.FindCameraForLayer(gameObject.layer);
        // Viewport position for the reward effect: the screen centre by default, or the row's own
        // viewport point shifted 0.2 to the right when a camera renders its layer.
        Vector3 pos = new Vector3(0.5f, 0.5f, 1);
        if (cam != null)
        {
            pos = cam.GetComponent<Camera>().WorldToViewportPoint(transform.position);
            pos.x += 0.2f;
        }

        UserGameInfo.Instance.achievementRewardChips += (int) achievementData.GetReward("chips");
        UserGameInfo.Instance.achievementRewardGold += (int)achievementData.GetReward("gold");
        UserGameInfo.Instance.achievementRewardXp += (int)achievementData.GetReward("xp");

        UserGameInfo.Instance.AddGolChipsXp(achievementData.GetReward("gold"), achievementData.GetReward("chips"), achievementData.GetReward("xp"), achievementData.GetItemRewards(), pos, string.Empty, string.Empty, string.Empty, true);

        if (OnAchievementClaimed != null)
        {
            OnAchievementClaimed(achievementId);
        }

        // Gold and chips enter the analytics product list only when positive. Items enter only
        // when the shop resolves their id, and unresolved ids are neither added to the inventory
        // nor reported.
        ProductBuilder builder = new ProductBuilder();
        if (achievementData.GetReward("gold") > 0)
        {
            builder.AddVirtualCurrency(AnalyticsHandler.GOLD_CURRENCY_NAME, "PREMIUM_GRIND",
                (int)achievementData.GetReward("gold"));
        }
        if (achievementData.GetReward("chips") > 0)
        {
            builder.AddVirtualCurrency(AnalyticsHandler.CHIPS_CURRENCY_NAME, "GRIND",
                (int)achievementData.GetReward("chips"));
        }
        
        if (achievementData.GetItemRewards().Count > 0)
        {
            List<int> rewards = achievementData.GetItemRewards();

            for (int i = 0; i < rewards.Count; i++)
            {
                var item = ShopController.Instance.GetItem(rewards[i]);

                if (item != null)
                {
                    ShopController.Instance.AddItemToInventory(item.itemId);

                    ShopController.Instance.RegisterItemCollected("achievement", item, null, 0, "none", "GRIND");
                    builder.AddItem(item.name, item.type, 1);
                }
            }
        }

        // The achievement event nests the reward products under "reward", alongside the
        // achievement name, the first level's name and the id as a string.
        var eventParam = new EventBuilder();
        eventParam.AddParam("reward",new EventBuilder().AddParam("rewardProducts",builder).AddParam("rewardName","achievementCompleted"));
        eventParam.AddParam("achievementName",achievementData.name);
        eventParam.AddParam("achievementLevelName",achievementData.GetLevelName());
        eventParam.AddParam("achievementID",achievementData.achievementId.ToString());
        DDNA.Instance.RecordEvent("achievement", eventParam);

        if (achievementData.GetReward("gold") > 0)
        {
            Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("PREMIUM_GRIND", "achievement_reward", (int)achievementData.GetReward("gold"));
        }
        if (achievementData.GetReward("chips") > 0)
        {
            Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("GRIND", "achievement_reward", (int)achievementData.GetReward("chips"));
        }
    }

    /// <summary>
    /// The button is hidden at once, before the controller answers, and the row stays in the
    /// claiming state until OnClaimedAchievement arrives for this id.
    /// </summary>
    public void ClaimAchievementPressed()
    {
        NGUITools.SetActive(ClaimButton, false);

        isClaimingAchievement = true;

        if (OnClaimAchievement != null)
        {
            OnClaimAchievement(achievementData.achievementId);
        }
    }

    void OnDestroy()
    {
        // The controller subscription is detached only when the controller still exists.
        if (AchievementsController.HasInstance())
        {
            AchievementsController.Instance.OnClaimedAchievement -= OnClaimedAchievement;
        }

        if (updateHook && hookedData != null)
        {
            hookedData.OnUpdate -= UpdateInfo;
        }
    }
}
