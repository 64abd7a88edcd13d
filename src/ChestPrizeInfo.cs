/*
 * Fills a challenge prize info panel from reward data, sizes its background to fit the rows it
 * shows, and shows the panel with a scale-in tween or hides it. Init hides the panel and all four
 * rows. It then turns on the hat chance row and one row for each known reward type whose minimum
 * is above zero, adding 75 to the height for each. Init always leaves the panel hidden, so
 * ShowInfo must be called afterward to display it.
 */
using Holoville.HOTween;
using UnityEngine;

public class ChestPrizeInfo : MonoBehaviour
{
    public UILabel chipsValue;
    public UILabel hatChance;
    public UILabel goldValue;
    public UILabel leaderboardPointsValue;
    public UISprite background;

    public void Init(ChallengeRewarInfodData data)
    {
        // The panel stays hidden here and only appears when ShowInfo runs.
        NGUITools.SetActive(gameObject, false);
        // The base height before any rows are shown. For example, hat chance plus chips and gold
        // gives 130 + 3 × 75 = 355.
        int height = 130;

        // Each row is toggled through its label's parent object. Every row is turned off first so
        // rows from an earlier Init call do not stay visible.
        NGUITools.SetActive(chipsValue.transform.parent.gameObject, false);
        NGUITools.SetActive(hatChance.transform.parent.gameObject, false);
        NGUITools.SetActive(goldValue.transform.parent.gameObject, false);
        NGUITools.SetActive(leaderboardPointsValue.transform.parent.gameObject, false);

        if (data.hatWinChance <= 0)
        {
            NGUITools.SetActive(hatChance.transform.parent.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(hatChance.transform.parent.gameObject, true);
            string hatString = Localization.Get("challenge_prizeinfo_chance");
            // The "*" in the localized text is replaced by the chance number.
            hatString = hatString.Replace("*", data.hatWinChance.ToString());
            hatChance.text = hatString;
            height += 75;
        }

        for (int i = 0; i < data.rewards.Count; i++)
        {
            RewardData rew = data.rewards[i];

            // A reward whose type is not one of these three strings adds no row and no height.
            switch (rew.type)
            {
                case "chips":
                    if (rew.minValue <= 0)
                    {
                        NGUITools.SetActive(chipsValue.transform.parent.gameObject, false);
                    }
                    else
                    {
                        NGUITools.SetActive(chipsValue.transform.parent.gameObject, true);
                        // Chips are shown as a dollar range from minValue to maxValue, each passed
                        // through UITools.ShortFormatNumber with 1000.
                        chipsValue.text = "$" + UITools.ShortFormatNumber(rew.minValue, 1000) + " - $" + UITools.ShortFormatNumber(rew.maxValue, 1000);
                        height += 75;
                    }
                    break;
                case "gold":
                    if (rew.minValue <= 0)
                    {
                        NGUITools.SetActive(goldValue.transform.parent.gameObject, false);
                    }
                    else
                    {
                        NGUITools.SetActive(goldValue.transform.parent.gameObject, true);
                        goldValue.text = rew.minValue + " - " + rew.maxValue;
                        height += 75;
                    }
                    break;
                case "leader_board_points":
                    if (rew.minValue <= 0)
                    {
                        NGUITools.SetActive(leaderboardPointsValue.transform.parent.gameObject, false);
                    }
                    else
                    {
                        NGUITools.SetActive(leaderboardPointsValue.transform.parent.gameObject, true);
                        // Only the minimum is shown for leaderboard points, not a range.
                        leaderboardPointsValue.text = rew.minValue.ToString();
                        height += 75;
                    }
                    break;
            }
        }

        background.height = height;
    }

    void Update()
    {

    }

    public void ShowInfo()
    {
        NGUITools.SetActive(gameObject, true);
        // Activates the panel first, because the tween animates its scale up from zero to the
        // current scale over 0.25 seconds.
        HOTween.From(transform, 0.25f, "localScale", Vector3.zero);
    }

    public void CloseInfo()
    {
        NGUITools.SetActive(gameObject, false);
    }
}
