/*
 * Menu button that turns its CategoryData into a shop action when pressed. Both press methods go
 * through HandleButtonPressed and differ only in the instant flag passed to ToggleButton. If the
 * first tag is 7 or 6, the button queues the currency shop popup and returns without toggling.
 * Otherwise it reports the toggle and then opens, in order of precedence, the child categories,
 * promos, sale items or tag-matched items. A category with no children and no tags falls back to
 * currency container 2.
 */
using UnityEngine;

public class ShopMenuButtonBase : MonoBehaviour
{
    [HideInInspector]
    public int buttonId;
    [HideInInspector]
    public int orderId;
    [HideInInspector]
    public bool activated;
    /// <summary>
    /// Receives buttonId and the instant flag. It is called only on paths that reach the category
    /// logic.
    /// </summary>
    public System.Action<int, bool> ToggleButton;
    public CategoryData categoryData;

    public virtual void ButtonPressedInstant()
    {
        HandleButtonPressed(true);
    }
    public virtual void ButtonPressed()
    {
        HandleButtonPressed(false);
    }

    private void HandleButtonPressed(bool _instant)
    {
        // Only the first tag is checked, both here and below.
        if (categoryData.tags.Count > 0)
        {
            if (categoryData.tags[0] == 7)
            {
                OpenCurrencyShop(2);
                return;
            }
            if (categoryData.tags[0] == 6)
            {
                OpenCurrencyShop(1);
                return;
            }
        }

		if (ToggleButton != null)
        {
            ToggleButton(buttonId, _instant);
        }
        
        // Children take precedence over any tags.
        if(categoryData.children.Count > 0)
        {
            Singleton<ShopController>.Instance.OpenShop(categoryData.children);
        }
        else if (categoryData.tags.Count > 0) 
        {
            if (categoryData.tags[0] == 55)
            {
                Singleton<ShopController>.Instance.OpenShop(Singleton<PromoMessageController>.Instance.GetPromoShopList());
            }
            else if (categoryData.tags[0] == 4)
            {
                Singleton<ShopController>.Instance.OpenShop(Singleton<ShopController>.Instance.GetItemsOnSale());
            }
            else
            {
                // lastOpenCatData is recorded only on the tag-filtered path.
                Singleton<ShopController>.Instance.lastOpenCatData = categoryData;
                Singleton<ShopController>.Instance.OpenShop(Singleton<ShopController>.Instance.GetItemsWithTags(categoryData.tags));
            }
        }
        else
        {            
            OpenCurrencyShop(2);
        }
    }

    private void OpenCurrencyShop(int _containerId)
    {
        // With no packageContainers nothing is queued. For tags 7 and 6 the press then has no
        // effect at all.
        if (categoryData.packageContainers.Count > 0)
        {
            Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", _containerId, true, "default");
        }
    }
}
