/*
 * Builds and drives the shop's side menu of category tabs. Start creates one ShopSideMenuButton
 * per area category, skipping the promo category when there are no promo items and the sale
 * category when nothing is on sale. StartSideBar only stores a tag id and a flag; a later Update
 * presses the first tab whose tags hold that id, or the first tab for -1. Every tab's ToggleButton
 * event is routed to ToggleButtons, which keeps exactly the pressed tab active and then notifies
 * OnMainCategoryPressed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopSideMenuComponent : MonoBehaviour
{
    public System.Action OnMainCategoryPressed;

    public UIGrid SideMenuGrid;
    public GameObject SideMenuButton;

    public UIWidget BgLeft;

    private List<ShopSideMenuButton> menuButtons = new List<ShopSideMenuButton>();

    private List<CategoryData> categoryList;
    private bool start;
    private int frameSkip;
    private int tagId;

    void Start()
    {
        categoryList = Singleton<ShopController>.Instance.GetAreaShopCategories();

        for (int i = 0; i < categoryList.Count; i++)
        {
            CategoryData tempData = categoryList[i];

            // Only the first tag decides whether a category is skipped; 55 marks promo categories
            // and 4 sale categories here.
            if (tempData.tags.Count > 0)
            {
                if (tempData.tags[0] == 55 && Singleton<PromoMessageController>.Instance.GetPromoShopList().Count == 0)
                {
                    continue;
                }

                if (tempData.tags[0] == 4 && Singleton<ShopController>.Instance.GetItemsOnSale().Count == 0)
                {
                    continue;
                }
            }

            GameObject temp = NGUITools.AddChild(SideMenuGrid.gameObject, SideMenuButton);
            ShopSideMenuButton tempButton = temp.GetComponent<ShopSideMenuButton>();
            // buttonId is the index in categoryList, not in menuButtons, so skipped categories
            // leave gaps; ToggleButtons matches by this id, not by list position.
            tempButton.buttonId = i;
            tempButton.orderId = tempData.order;
            tempButton.SetCatergoryData(tempData);
            tempButton.ToggleButton += ToggleButtons;
            menuButtons.Add(tempButton);
        }
    }

    public void StartSideBar(int _tagId)
    {
        // A tagId of -1 selects the first created tab.
        tagId = _tagId;
        start = true;
    }

    void Update()
    {
        if (start)
        {
            // The press is delayed: with StartSideBar called in one frame, the next Update raises
            // frameSkip from 0 to 1 and the Update after that presses the tab.
            if (frameSkip == 1)
            {
                start = false;
                frameSkip = 0;

                if (tagId == -1)
                {
                    // This assumes at least one tab was created in Start.
                    menuButtons[0].ButtonPressedInstant();
                }
                else
                {
                    // Tabs are searched in creation order and the first match wins; if no tab
                    // holds the tag, nothing is pressed.
                    foreach (ShopSideMenuButton temp in menuButtons)
                    {
                        if(temp.categoryData.tags != null)
                        {
                            for (int i = 0; i < temp.categoryData.tags.Count; i++)
                            {
                                if (temp.categoryData.tags[i] == tagId)
                                {
                                    temp.ButtonPressedInstant();
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                frameSkip++;
            }
        }
    }

    /// <summary>
    /// Activates only the tab with the given id if it is not already active and deactivates every
    /// other active tab, so at most one stays active; the listener is notified even when nothing
    /// changed.
    /// </summary>
    void ToggleButtons(int _activatedButtonId, bool _instant)
    {
        foreach (ShopSideMenuButton _button in menuButtons)
        {
            if (_button.buttonId == _activatedButtonId)
            {
                if (!_button.activated)
                {
                    _button.Activate(_instant);
                }
            }
            else
            {
                if (_button.activated)
                {
                    _button.Deactivate(_instant);
                }
            }
        }

        if(OnMainCategoryPressed != null)
        {
            OnMainCategoryPressed();
        }
    }

    void OnDestroy()
    {
        // Detaches this component from every tab it subscribed to in Start.
        foreach (ShopSideMenuButton _button in menuButtons)
        {
            _button.ToggleButton -= ToggleButtons;
        }
    }
}
