/*
 * Represents one category tab in the shop side menu, sliding 50 units to the right when active and
 * back when inactive. Start records the resting position and the shifted target; Activate and
 * Deactivate stop any running tween, snap to the final position and, unless instant, animate from
 * the other one. SetCatergoryData stores the category, adds an extra tag for two category ids,
 * shows a sale badge when any item carrying the category's tags has a discount, and chooses the
 * icon sprite by category id. The activated flag, categoryData and the press handlers come from
 * ShopMenuButtonBase.
 */
using UnityEngine;
using System.Collections.Generic;

using Holoville.HOTween;
using Holoville.HOTween.Plugins;

public class ShopSideMenuButton : ShopMenuButtonBase
{
    public UILabel label;
    public UISprite icon;
    public GameObject saleLabel;

    private Vector3 orgPosition;
    private Vector3 targetPosition;

    void Start()
    {
        // Both positions are unset until Start runs, so Activate or Deactivate called earlier
        // would move the button to the origin.
        orgPosition = targetPosition = transform.localPosition;
        targetPosition.x += 50f;
    }

    public void Activate(bool _instant)
    {
        activated = true;

        // Running tweens are stopped first so an earlier slide cannot keep moving the button after
        // the snap.
        HOTween.Kill(transform);
        transform.localPosition = targetPosition;

        if (!_instant)
        {
            // From starts at the resting position and ends at the shifted one set just above, a
            // 0.5-second slide to the right.
            HOTween.From(transform, 0.5f, new TweenParms().Prop("localPosition", orgPosition));
        }
    }

    public void Deactivate(bool _instant)
    {
        activated = false;

        HOTween.Kill(transform);
        transform.localPosition = orgPosition;

        if (!_instant)
        {
            HOTween.From(transform, 0.5f, new TweenParms().Prop("localPosition", targetPosition));
        }
    }

    public void SetCatergoryData(CategoryData _categoryData)
    {
        categoryData = _categoryData;

        NGUITools.SetActive(label.gameObject, false);
        ToggleSaleLabel(false);

		if (categoryData.catId == 17)
		{        
			// Tag 7 is added to the category's tag list before the sale check, so items with that
			// tag are included in the lookup.
			categoryData.tags.Add(7);
			ToggleSaleLabel(checkIfAnyItemIsOnSale());
		}

		if (categoryData.catId == 18)
		{
			categoryData.tags.Add(6);
			ToggleSaleLabel(checkIfAnyItemIsOnSale());
		}

		// Only category 31 shows the text label; it was hidden at the start of this method.
		if (categoryData.catId == 31)
		{
			NGUITools.SetActive(label.gameObject, true);

		}

        SetImage();
    }

    private bool checkIfAnyItemIsOnSale()
    {
        // The lookup also records this category as the controller's lastOpenCatData.
        Singleton<ShopController>.Instance.lastOpenCatData = categoryData;
        List<ItemData> tempList = Singleton<ShopController>.Instance.GetItemsWithTags(categoryData.tags);

        // Stops at the first discounted item; an empty item list gives false and the badge stays
        // hidden.
        for (int i = 0; i < tempList.Count; i++)
        {
            DiscountData tempData = Singleton<ShopController>.Instance.GetDiscountData(tempList[i].itemId);
            if (tempData != null)
            {
                return true;
            }
        }
        return false;
    }

    private void ToggleSaleLabel(bool _toggle)
    {
        NGUITools.SetActive(saleLabel, _toggle);
    }

    private void SetImage()
    {
        // Category ids not listed here keep whatever sprite the icon already has.
        switch (categoryData.catId)
        {
            case 17:
                icon.spriteName = "Shop_maintab_CHIPS";
            break;

            case 18:
                icon.spriteName = "Shop_maintab_GOLD";
            break;

            case 19:
                icon.spriteName = "Shop_maintab_DEALS";
            break;

            case 24:
                icon.spriteName = "Shop_maintab_PINS";
            break;

            case 4:
                icon.spriteName = "Shop_maintab_HATS";
            break;

            case 31:
                icon.spriteName = "Shop_maintab_SPECIALOFFERS";
            break;
        }
    }

    public override void ButtonPressed()
    {
        base.ButtonPressed();
    }

    public override void ButtonPressedInstant()
    {
        base.ButtonPressedInstant();
    }
}
