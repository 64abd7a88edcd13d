/*
 * Shop popup that holds three scroll views (items, currency and promos), a side bar, a bottom bar
 * and one shared drag collider and scroll bar. Each OpenShop overload first calls shopOpened. That
 * call clears all three views and hides the scroll bar, and it starts the side bar only when
 * isOpen is false. The overload then activates one view, points the drag collider at it and fills
 * it, dropping entries whose texture cannot be found in the asset bundles. Close clears isOpen
 * both here and on ShopController. Awake subscribes to the controller's purchase-complete and
 * close events, and OnDestroy removes those subscriptions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.norvira.unity.assets;

public class ShopDialogueContainerComponent : PopupBase
{
    public delegate void DialogueEventDelegate();
    /// <summary>
    /// Invoked by ClosePressed before the popup closes.
    /// </summary>
    public DialogueEventDelegate OnCloseMenu;
    
    public UIScrollView ScrollViewItems;
    public UIScrollView ScrollViewCurrency;
    public UIScrollView ScrollViewPromos;
    public Transform CloseButton;
    public Transform DragCollider;
    public GameObject ScrollBar;
    public ShopSideMenuComponent sideBarScript;
    public ShopBottomMenuComponent bottomBarScript;
    private bool tutorialActive = false;
	/// <summary>
	/// Makes the side bar start once per open session. Close clears it, and so does
	/// OpenShopWithCatTag, which forces a restart.
	/// </summary>
	private bool isOpen = false;
    private Camera mCamera;

    void Awake()
    {
        Singleton<ShopController>.Instance.OnBuyItemCompleteEvent += OnBuyItemComplete;
		Singleton<ShopController>.Instance.OnCloseShop += ClosePressed;
        sideBarScript.OnMainCategoryPressed += bottomBarScript.HideButtons;
        mCamera = NGUITools.FindCameraForLayer(this.gameObject.layer);
        // The close button's child "Button" is pinned to the camera. Right and top edges use the
        // absolute offsets. Left and bottom use relative 1.0, which ties them to the camera's
        // right and top sides.
        UIWidget closeButtonAnchor = CloseButton.transform.FindChild("Button").GetComponent<UIWidget>();
        closeButtonAnchor.rightAnchor.target = mCamera.transform;
        closeButtonAnchor.rightAnchor.absolute = -164;
        closeButtonAnchor.topAnchor.target = mCamera.transform;
        closeButtonAnchor.topAnchor.absolute = -373;
        closeButtonAnchor.leftAnchor.target = mCamera.transform;
        closeButtonAnchor.leftAnchor.relative = 1.0f;
        closeButtonAnchor.bottomAnchor.target = mCamera.transform;
        closeButtonAnchor.bottomAnchor.relative = 1.0f;
    }

    public void OnBuyItemComplete(int _callId, int itemId)
    {
        tutorialActive = false;
    }

    public void OpenShop(List<PackageData> _packageList)
    {
        // Packages are sorted ascending by displayOrder, and their items are gathered in that
        // order.
        _packageList = _packageList.OrderBy(o => o.displayOrder).ToList();

        List<ItemData> itemList = new List<ItemData>();
        
        for (int index = 0; index < _packageList.Count; index++)
        {
            PackageData package = _packageList[index];
            List<ItemData> items = Singleton<ShopController>.Instance.GetItems(package.items);
            
            for (int i = 0; i < items.Count; i++)
			{
                // Each item gets a link back to its package, which openShopWithCurrency reads for
                // imageId.
                items[i].packageData = package;
            }
            itemList.AddRange(items);
        }

        shopOpened();
        bottomBarScript.HideButtons();
        NGUITools.SetActive(ScrollViewCurrency.gameObject, true);
        // Drags on the shared collider now scroll the currency view.
        setDragCollider(ScrollViewCurrency);
        // openShopWithCurrency sorts again by amount. OrderByDescending is stable, so items with
        // equal amounts keep their package order.
        openShopWithCurrency(itemList);
    }

    public void OpenShop(List<ItemData> _itemList, int _tagId)
    {
        // The tag reaches the side bar only if the shop was not already open.
        shopOpened(_tagId);
        NGUITools.SetActive(ScrollViewItems.gameObject, true);
        NGUITools.SetActive(ScrollBar, true);
        setDragCollider(ScrollViewItems);
        openShopWithItems(_itemList, null);
    }

    /// <summary>
    /// This overload fills no item list. Only the bottom bar buttons and the scroll bar state
    /// change, and the drag collider keeps its previous target.
    /// </summary>
    public void OpenShop(List<CategoryData> _categoryList)
    {
        shopOpened();
        NGUITools.SetActive(ScrollViewItems.gameObject, true);
        openShopWithItems(null, _categoryList);
    }

    public void OpenShop(List<PromoMessageData> _promoList)
    {
        shopOpened();

        bottomBarScript.HideButtons();

        NGUITools.SetActive(ScrollBar, true);
        NGUITools.SetActive(ScrollViewPromos.gameObject, true);
        setDragCollider(ScrollViewPromos);
        openShopWithPromos(_promoList);
    }

	public void OpenShopWithCatTag(int _tagId)
	{
		// Clearing isOpen first makes shopOpened restart the side bar with this tag. The screen is
		// also reset, which leaves all three views hidden.
		isOpen = false;
		shopOpened(_tagId);
	}
    
    private void shopOpened(int _tagId = -1)
    {
        // Runs even when already open, so switching from one overload to another clears the
        // previous view.
        ResetScreen();
        if (isOpen)
            return;
        isOpen = true;
        sideBarScript.StartSideBar(_tagId);
    }
    
    private void openShopWithCurrency(List<ItemData> _itemList)
    {
        var items = _itemList;
        items = items.OrderByDescending(o => o.amount).ToList();
        // Items whose package image is missing from the currency path are dropped. For example,
        // three items with one missing texture leave two in the view.
        items.RemoveAll(elem => AssetBundleController.GetAsset<Texture>(elem.packageData.imageId.ToString(), "ex_assets/CurrencyShop/") == null);
        ScrollViewCurrency.GetComponent<ScrollViewCurrency>().OpenView(items);
    }
    
    private void openShopWithItems(List<ItemData> _itemList, List<CategoryData> _categoryList)
    {
        if (_categoryList != null)
        {
            bottomBarScript.ShowButtons(_categoryList);
        }

        if (_itemList != null)
        {
            var items = _itemList;
            // items is the same reference as the caller's list, so RemoveAll removes entries from
            // the caller's list too.
            items.RemoveAll(elem => AssetBundleController.GetAsset<Texture>(elem.image.ToString(), "ex_assets/Hats/", "ex_assets/Buttons/", "ex_assets/Shirts/", "ex_assets/ClientChests/") == null);
            ScrollViewItems.GetComponent<ScrollViewItem>().OpenView(items);
        }
		
        // The scroll bar is shown only when the items view reports it needs horizontal scrolling.
        NGUITools.SetActive(ScrollBar, ScrollViewItems.shouldMoveHorizontally);
        ScrollBar.GetComponent<UISlider>().value = 0.001f;
    }

    private void openShopWithPromos(List<PromoMessageData> _promoList)
    {
        var promo = _promoList;
        // The promos are sorted into a new list, highest priority first. The count check below
        // uses the original list, which has the same length.
        promo = promo.OrderByDescending(o => o.priority).ToList();
        ScrollViewPromos.GetComponent<ScrollViewPromos>().OpenView(promo);
        // With zero or one promo the scroll bar is hidden. Otherwise it stays active from OpenShop
        // and its value is set to 0.001.
        if (_promoList.Count < 2)
        {
            NGUITools.SetActive(ScrollBar, false);
        }
        else
        {
            ScrollBar.GetComponent<UISlider>().value = 0.001f;
        }
    }
    
    /// <summary>
    /// Stretches the drag collider to the scroll view's edges and routes drags on it to that view.
    /// </summary>
    private void setDragCollider(UIScrollView _scrollView)
    {
        UIWidget dragCollider = DragCollider.GetComponent<UIWidget>();
        dragCollider.rightAnchor.target = _scrollView.transform;
        dragCollider.rightAnchor.absolute = 0;
        dragCollider.topAnchor.target = _scrollView.transform;
        dragCollider.topAnchor.absolute = 0;
        dragCollider.leftAnchor.target = _scrollView.transform;
        dragCollider.leftAnchor.absolute = 0;
        dragCollider.bottomAnchor.target = _scrollView.transform;
        dragCollider.bottomAnchor.absolute = 0;
        DragCollider.GetComponent<UIDragScrollView>().scrollView = _scrollView;
    }
    
    private void ResetScreen()
    {
        // Each view empties its content before it is deactivated.
        ScrollViewItems.GetComponent<ScrollViewItem>().CloseView();
        NGUITools.SetActive(ScrollViewItems.gameObject, false);

        ScrollViewCurrency.GetComponent<ScrollViewCurrency>().CloseView();
        NGUITools.SetActive(ScrollViewCurrency.gameObject, false);

        ScrollViewPromos.GetComponent<ScrollViewPromos>().CloseView();
        NGUITools.SetActive(ScrollViewPromos.gameObject, false);

        NGUITools.SetActive(ScrollBar, false);
    }

	public void ClosePressed()
	{
        if (OnCloseMenu != null)
        {
            OnCloseMenu();
        }

		// Passing true asks the base popup to check for the next queued popup.
		this.Close(true);
	}

    public override void Close(bool _checkForNextPopup = false, bool _forceClosed = false)
	{
		isOpen = false;
		// Also clears the controller's flag, so it is reset even when Close is called directly
		// rather than through ClosePressed.
		Singleton<ShopController>.Instance.isOpen = false;
		base.Close(_checkForNextPopup);
	}

	void OnDestroy()
	{
        if (Singleton<ShopController>.HasInstance())
        {
            Singleton<ShopController>.Instance.OnBuyItemCompleteEvent -= OnBuyItemComplete;
            Singleton<ShopController>.Instance.OnCloseShop -= ClosePressed;
        }
	}
}
