/*
 * Builds a scrollable shop popup of currency packages for either chips or gold. setupShop clears
 * the previous grid and creates a fresh table from a template. It fills the table with one
 * ItemCurrency tile per item of each tagged package, can insert a special offer tile beside the
 * closest-priced package, and leaves the grid inactive. The next Update activates and repositions
 * the grid, resets the scroll view and reveals the icons. While open, the popup rebuilds after a
 * completed purchase if the user segment changed, and Close detaches that listener and notifies
 * ShopController.
 */
using UnityEngine;
using System.Collections.Generic;

// This popup is generic which you can shop. Could be both chips and gold.
public class PopupCurrencyShop : PopupBase
{
	public UITable Grid;
	public UIScrollView ScrollView;
	public Transform HolderInactive;
	
	public GameObject Blocker;
	public GameObject CurrencyInfoObject;
	public GameObject BonusCollectObject;
	public GameObject SpecialOfferObject;

	public ButtonSwitch ButtonSwitch;
	public BannerSide BannerSide;

	private List<PackageData> mPackageData;
    private List<GameObject> mItemList = new List<GameObject>();
	private int mShopType = ShopData.CHIPS;
	private int segmentInit = -1;

	private SpecialOfferComponent specialOffer;

	public UITable table;
	private bool bonusChipsSet;
	private GameObject bonusCollectObject;

	#region public functions
	/// <summary>
	/// _object must be a boxed int shop type. The popup is not built if the store has not loaded.
	/// </summary>
	public override void CustomStart(object _object = null)
	{
		if (!Singleton<PaymentVerificationManager>.Instance.storeLoaded)
		{
			Singleton<ExceptionManager>.Instance.ShowStoreKitCouldntInit();
			return;
		}

		mShopType = (int)_object;
		
		setupShop((int)_object);

		// set flag for the remote testing
		Singleton<ShopController>.Instance.isOpen = true;
	}

	public void RefreshShop(string packageId, bool isSale)
	{
		// Rebuilds only when the user segment changed since the last setup; other completed
		// purchases leave the list as it is.
		if (Singleton<UserGameInfo>.Instance.userSegment != segmentInit)
		{
			setupShop(mShopType);
		}
	}

	#endregion

	#region private functions
	void Awake()
	{
	}

	/// <summary>
	/// Detaches itself, so it handles at most one reposition per subscription.
	/// </summary>
	void OnReposition()
	{
		Grid.onReposition -= OnReposition;
	}

	void setupShop(int _shopType)
	{
		NGUITools.SetActive(ScrollView.verticalScrollBar.gameObject, false);
		// reset() also removes RefreshShop, so the subscription below never stacks up across
		// rebuilds.
		reset();
		reposition = false;

		Singleton<ShopController>.Instance.OnBuyRealCurrencyItemCompleteEvent += RefreshShop;

		segmentInit = Singleton<UserGameInfo>.Instance.userSegment;

		if (Grid != null)
		{
			// The old grid and the pooled items are destroyed and the pool list is emptied, so
			// every item is created again under the new grid.
			Destroy(Grid.gameObject);
			for (int i = 0; i < mItemList.Count; i++)
			{
				if (mItemList[i] != null)
				{
					Destroy(mItemList[i]);
				}
			}
			mItemList.Clear();
		}

		// The table template is cloned under the scroll view, and from here on Grid refers to that
		// new copy.
		GameObject gridObject = NGUITools.AddChild(ScrollView.gameObject, table.gameObject);

		Grid = gridObject.GetComponent<UITable>();

		ScrollView.ResetPosition();

		NGUITools.SetActive(Blocker, true);

		mShopType = _shopType;

		//bonus collect
		if (!bonusChipsSet)
		{
			bonusCollectObject = NGUITools.AddChild(Grid.gameObject, BonusCollectObject);
			// Named "Z" so alphabetic sorting places it after the lettered package tiles.
			bonusCollectObject.name = "Z";
			bonusCollectObject.SetActive(false);
		}

		SpecialOfferData specialOfferData = Singleton<ShopController>.Instance.specialOfferData;

		switch (mShopType)
		{
			case ShopData.CHIPS:
				// An offer not meant for this tab is dropped for this build only.
				if (specialOfferData != null && !specialOfferData.HasShopTab("chips"))
				{
					specialOfferData = null;
				}
				mPackageData = Singleton<ShopController>.Instance.GetPackagesWithTag(new List<string>(){"chipsShopPackage"}, true, true);
				// The bonus collect tile shows only in the chips shop.
				bonusCollectObject.SetActive(true);
				break;
			case ShopData.GOLD:
				if (specialOfferData != null && !specialOfferData.HasShopTab("gold"))
				{
					specialOfferData = null;
				}
				mPackageData = Singleton<ShopController>.Instance.GetPackagesWithTag(new List<string>(){"goldShopPackage"}, true, true);
				bonusCollectObject.SetActive(false);
				break;
		}

		ButtonSwitch.SetButton(mShopType);

		BannerSide.SetBanner(mShopType);

		// Sort keys for tiles: the first tile gets "P" and each following tile the previous
		// letter. With alphabetic sorting, later tiles therefore appear above earlier ones.
		string[] powersOfTens = { "A","B","C","D","E","F","G","H","I","J","K","L","M","N","O","P"};
		
		// Smallest dollar-cent gap found so far between a package and the special offer's package.
		float gapDelta = float.MaxValue;	
		if(specialOfferData != null)
		{
			specialOffer = getSpecialOfferObject();
			specialOffer.name = "xnone";

			// Initialized from ShopController's offer; the local copy above was only used to check
			// the tab.
			specialOffer.Init(Singleton<ShopController>.Instance.specialOfferData, mShopType);
			specialOffer.DisableImage();
		}

		List<ItemData> itemData = new List<ItemData>();
		int position = 0;
		int posName = powersOfTens.Length-1;

		foreach (PackageData packageData in mPackageData)
		{
			itemData = Singleton<ShopController>.Instance.GetItems(packageData.items);
			
			foreach (ItemData data in itemData)
			{
				GameObject go = getInfoObject();

				ItemCurrency itemCurrency = go.GetComponent<ItemCurrency>();
				// position counts tiles across all packages. Best value goes to the tile whose
				// position equals the last package index.
				itemCurrency.SetupButton(mShopType, position, data, packageData, 0.0f, position == mPackageData.Count-1);
				
				go.transform.parent = Grid.transform;
				
				go.name = powersOfTens[posName];

				// Icons stay hidden until Update calls EnableSprite after the layout.
				itemCurrency.DisableSprite();
				
				posName--;

				go.transform.localScale = Vector3.one;
                
				NGUITools.SetActive(go, true);
				
				if (specialOffer != null)
				{
					float delta = Mathf.Abs(packageData.GetDolarValueInCents() - specialOffer.offerData.packageData.GetDolarValueInCents()); 
					
					// A closer package renames the tile and the offer as a pair, so the offer
					// sorts directly before that tile. For example, tile "N" becomes "NB" and the
					// offer "NA". A later, closer package moves the offer again.
					if(delta < gapDelta)
					{
						gapDelta = delta;
						specialOffer.name = go.name + "A";
						go.name = go.name + "B";
					}
				}

				position++;
			}
		}
		
		Grid.sorting = UITable.Sorting.Alphabetic;

		reposition = true;
		updateActive = true;
		frameCount = 0;

		// Stays inactive until the next Update lays it out.
		NGUITools.SetActive(Grid.gameObject, false);
	}
    
	private bool reposition = false;
	private bool updateActive=false;
	private int frameCount = 0;

	void Update()
	{
		ScrollView.UpdateScrollbars();

        // Runs once per setupShop. It activates the grid, sorts and lays out the table, then
        // resets the scroll position to fit the new content.
        if (reposition)
		{ 
            NGUITools.SetActive(Grid.gameObject, true);
			Grid.Reposition();

			ScrollView.ResetPosition();
			
			ScrollView.UpdatePosition();

			if (specialOffer != null)
            {
                specialOffer.EnableImage();
            }


            // Only active tiles belong to the current list; inactive pooled tiles stay hidden.
            for (int i = 0; i < mItemList.Count;i++)
            {
                if (NGUITools.GetActive(mItemList[i]))
                {
                    mItemList[i].GetComponent<ItemCurrency>().EnableSprite();
                }
            }
            reposition = false;
		}
	}

	/// <summary>
	/// Reuses the first inactive pooled tile; otherwise it creates a new tile under the grid and
	/// adds it to the pool.
	/// </summary>
	private GameObject getInfoObject()
	{
		GameObject go = null;

        for (int i = 0; i < mItemList.Count; i++)
        {
            if (!NGUITools.GetActive(mItemList[i]))
            {
                return mItemList[i];
            }
        }

		go = NGUITools.AddChild(Grid.gameObject, CurrencyInfoObject);
		(mItemList).Add(go);

        return go;
	}

	GameObject specialOfferObj =null;
    /// <summary>
    /// Creates a new offer tile on each call; an earlier one goes away when its grid is destroyed.
    /// </summary>
    SpecialOfferComponent getSpecialOfferObject()
	{
        specialOfferObj = null;

        specialOfferObj = NGUITools.AddChild(Grid.gameObject, SpecialOfferObject);

        SpecialOfferComponent returnObj = specialOfferObj.GetComponent <SpecialOfferComponent>();

		return returnObj;
	}

	void reset()
	{
		Singleton<ShopController>.Instance.OnBuyRealCurrencyItemCompleteEvent -= RefreshShop;

        // Active tiles are hidden and moved under HolderInactive, where getInfoObject can reuse
        // them.
        for (int i = 0; i < mItemList.Count; i++)
        {
            if (NGUITools.GetActive(mItemList[i]))
            {
                NGUITools.SetActive(mItemList[i], false);
                mItemList[i].transform.parent = this.HolderInactive;
            }
        }
	}

	public override void Close(bool _checkForNextPopup = true, bool _forceClosed = false)
	{
		NGUITools.SetActive(Blocker, false);
		
		Singleton<ShopController>.Instance.isOpen = false;
		
		Singleton<ShopController>.Instance.OnBuyRealCurrencyItemCompleteEvent -= RefreshShop;
		Singleton<ShopController>.Instance.OnShopClosed();
		base.Close(_checkForNextPopup, _forceClosed);
	}

	/// <summary>
	/// Any value other than CHIPS switches to CHIPS.
	/// </summary>
	public void ButtonChipsGoldToggle()
	{
		if (mShopType == ShopData.CHIPS)
		{
			mShopType = ShopData.GOLD;
		}
		else
		{
			mShopType = ShopData.CHIPS;
		}

		ButtonSwitch.SetButton(mShopType);
		setupShop(mShopType);
	}

	#endregion
}
