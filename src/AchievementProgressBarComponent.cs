/*
 * Draws an achievement level's progress bar and its reward slots. Awake caches each slot's amount
 * label, currency sprite, item texture and XP label by child name, along with the slot's start
 * position. SetType resets every slot, sizes the overlay from amount and total, tints it for
 * social achievements, and fills one slot per reward in order.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementProgressBarComponent : MonoBehaviour
{
    public UISprite progressOverlay;

    public Transform[] RewardLabels;

    /// <summary>
    /// Parallel to RewardLabels: entry i holds the cached children of slot i.
    /// </summary>
    List<RewardInfo> rewardInfo = new List<RewardInfo>();
    /// <summary>
    /// Starting local positions of the slots, restored by Reset.
    /// </summary>
    List<Vector3> orgStartPos = new List<Vector3>();

    UILabel amountLabel;

    UISprite currencyIcon;

    UITexture itemIcon;

    public UILabel AddSymbol;

    Vector3 amountLabelStartPos = new Vector3(-138, 0, 0);
    Vector3 rewardCurrecyStartPos = new Vector3(-74, 0, 0);
    Vector3 addSymbolStartPos = new Vector3(-6, 0, 0);
    Vector3 rewardItemStartPos = new Vector3(92, 0, 0);

    Color32 defaultColor = new Color32((byte)216, (byte)202, (byte)211, (byte)255);
    Color32 socialColor = new Color32((byte)87, (byte)140, (byte)196, (byte)255);

    int maxWidth = 438;

    AchievementLevelData achLvlData;

    bool multipleRewards = false;

    void Awake()
    {
        for (int i = 0; i < RewardLabels.Length; i++)
        {
            var ri = new RewardInfo();
            ri.AmountLabel = RewardLabels[i].FindChild("Label - Amount").GetComponent<UILabel>();
            ri.RewardCurrency = RewardLabels[i].FindChild("Sprite - Gold").GetComponent<UISprite>();
            ri.RewardItem = RewardLabels[i].FindChild("Sprite - Item").GetComponent<UITexture>();
            ri.XPLabel = RewardLabels[i].FindChild("Label - XP").GetComponent<UILabel>();

            rewardInfo.Add(ri);

            orgStartPos.Add(RewardLabels[i].localPosition);
        }
    }

    /// <summary>
    /// Each reward index is used as a slot index, so a level must not have more rewards than
    /// RewardLabels holds.
    /// </summary>
    public void SetType(AchievementLevelData _ald, int _amount, long _total, List<int> _itemIds = null,bool _isSocial = false)
    {
        Reset();
        achLvlData = _ald;

        if (achLvlData.rewards.Count > 1)
        {
            multipleRewards = true;
        }

        setProgressBar(_amount, _total);

        if (_isSocial)
        {
            progressOverlay.color = socialColor;
        }

        for (int i = 0; i < achLvlData.rewards.Count; i++)
        {
            setReward(i, achLvlData.rewards[i]);
        }
    }

    void setReward(int orderId, RewardData _rwd)
    {
        // With several rewards the plus sign is shown between slots; a single reward is moved to
        // the centre instead.
        if (multipleRewards)
        {
            NGUITools.SetActive(AddSymbol.gameObject, true);
        }
        else
        {
            RewardLabels[orderId].localPosition = Vector3.zero;
        }

        // The scale is reset on every call, so an item enlarged earlier does not carry its size
        // over.
        rewardInfo[orderId].RewardItem.transform.parent.localScale = Vector3.one;
        Texture tex;

        switch (_rwd.type)
        {
            case "xp":
                NGUITools.SetActive(rewardInfo[orderId].XPLabel.gameObject, true);
                rewardInfo[orderId].XPLabel.text = _rwd.value + " " + Localization.Get("levelup_xp");
                break;

            case "gold":
                NGUITools.SetActive(rewardInfo[orderId].AmountLabel.gameObject, true);
                NGUITools.SetActive(rewardInfo[orderId].RewardCurrency.gameObject, true);
                rewardInfo[orderId].AmountLabel.text = _rwd.value.ToString();
                rewardInfo[orderId].RewardCurrency.spriteName = "int_top_menu_gold";
                break;

            case "chips":
                NGUITools.SetActive(rewardInfo[orderId].AmountLabel.gameObject, true);
                NGUITools.SetActive(rewardInfo[orderId].RewardCurrency.gameObject, true);
                // Chips use the short number format, while gold shows its full value.
                rewardInfo[orderId].AmountLabel.text = UITools.ShortFormatNumber((int)_rwd.value);
                rewardInfo[orderId].RewardCurrency.spriteName = "int_top_menu_chips";
                break;

            case "item":

                // The item's image id is looked up across several asset folders.
                tex = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>(Singleton<ShopController>.Instance.GetItem((int)_rwd.value).image.ToString(),
                    new[] { "ex_assets/Buttons/", "ex_assets/Shirts/", "ex_assets/ClientChests/", "ex_assets/Hats/", "ex_assets/AnimatedHats/" });

                rewardInfo[orderId].RewardItem.mainTexture = tex;

                if (tex != null)
                {
                    NGUITools.SetActive(rewardInfo[orderId].RewardItem.gameObject, true);

                    rewardInfo[orderId].RewardItem.mainTexture = tex;

                    // Textures wider than 256 have the slot's parent scaled by 2 on x and y.
                    if(rewardInfo[orderId].RewardItem.mainTexture.width > 256)
                    {
                        rewardInfo[orderId].RewardItem.transform.parent.localScale = new Vector3(2.0f,2.0f,1f);
                    }
                }
                else
                {
                    // Without a texture, the item slot stays empty and the plus sign is hidden.
                    NGUITools.SetActive(AddSymbol.gameObject, false);
                }
                break;
        }
    }

    /// <summary>
    /// The overlay covers the unfilled part, so it shrinks as progress grows. With amount 30 and
    /// total 120, progress is 0.25 and the width is 438 minus 109, which is 329.
    /// </summary>
    void setProgressBar(long _amount, long _total)
    {
        float progress = (float)_amount / (float)_total;
        progressOverlay.width = maxWidth - ((int)(maxWidth * progress));
    }

    /// <summary>
    /// Hides every slot child, returns the slots and the plus sign to their start positions, and
    /// restores the default overlay colour.
    /// </summary>
    void Reset()
    {
        for (int i = 0; i < RewardLabels.Length; i++)
        {
            NGUITools.SetActive(rewardInfo[i].AmountLabel.gameObject, false);
            NGUITools.SetActive(rewardInfo[i].RewardCurrency.gameObject, false);
            NGUITools.SetActive(rewardInfo[i].RewardItem.gameObject, false);
            NGUITools.SetActive(rewardInfo[i].XPLabel.gameObject, false);

            RewardLabels[i].localPosition = orgStartPos[i];
        }

        NGUITools.SetActive(AddSymbol.gameObject, false);
        AddSymbol.transform.localPosition = addSymbolStartPos;
        progressOverlay.color = defaultColor;
    }
}
