/*
 * One hat tile in a selection grid. It shows the hat texture, localized name and price, and
 * switches between get, wear and selected states. InitBox applies any shop discount to unowned
 * items before SetPrize, so the price shown is the discounted one. Selecting an owned tile raises
 * OnSelected with its item id, and the get button raises OnBuyItem; OnItemBought marks the tile
 * owned and selects it.
 */
using UnityEngine;
using System;
using com.norvira.unity.assets;

public class HatSelectionBox : MonoBehaviour
{
	public UITexture item;
	public UILabel prize;
	public UILabel itemNameLabel;
	public UISprite prizeIcon;
	public Transform getButton;
	public Transform wearButton;
	public Transform check;
	public UISprite outline;
	public Transform discountObject;

	public Action<int> OnSelected;
	public Action<int, int, int> OnBuyItem; // itemId, itemPrice, currencyId

	private bool _select;
	private int _shopPrize;
	private UILabel _discountLabel;

	private ItemData _itemData;
	private DiscountData _discountData;

	void Awake()
	{
		// The discount text is a child named Label under discountObject, so the prefab must
		// contain it.
		_discountLabel = discountObject.FindChild("Label").GetComponent<UILabel>();
	}

	public void InitBox(ItemData itemData)
	{
		_itemData = itemData;
		// Hidden first so a reused tile does not keep a previous item's discount badge.
		NGUITools.SetActive(discountObject.gameObject, false);
		_shopPrize = itemData.shopPriceValue;

		_discountData = Singleton<ShopController>.Instance.GetDiscountData(itemData.itemId);
		if(_discountData != null && !_itemData.userOwns)
		{
			SetDiscount();
		}
		SetImage();
		SetName();
		SetPrize();
		Select(false);
	}

	public void OnItemBought()
	{
		_itemData.userOwns = true;
		SetPrize();
		Select(true);
	}

	public int ItemId
	{
		get
		{
			return _itemData.itemId;
		}
	}
	
	private void SetImage()
	{
		// The texture asset is named by the item's image id under the Hats folder.
		item.mainTexture = AssetBundleController.GetAsset<Texture>(_itemData.image.ToString(), "ex_assets/Hats/");
		item.MakePixelPerfect();
	}
	
	private void SetName()
	{
		itemNameLabel.text = Singleton<LocalizationController>.Instance.Localize(itemNameLabel, _itemData.languageKeyName, null);
	}
	
	private void SetPrize()
	{
		if(_itemData.userOwns)
		{
			prize.gameObject.SetActive(false);
			prizeIcon.gameObject.SetActive(false);
			getButton.gameObject.SetActive(false);
		}
		else
		{
			prize.gameObject.SetActive(true);
			prizeIcon.gameObject.SetActive(true);
			getButton.gameObject.SetActive(true);
			// Price type 1 is gold; every other value is shown as chips.
			if(_itemData.shopPriceType == 1) // gold
			{
				prize.text = _shopPrize.ToString();
				prizeIcon.spriteName = "int_BIGWIN_gold_icon_dialogue";
			}
			else // chips
			{
				prize.text = _shopPrize.ToString();
				prizeIcon.spriteName = "int_BIGWIN_chips_icon_dialogue";
			}
		}
	}

	private void SetDiscount()
	{
		NGUITools.SetActive(discountObject.gameObject, true);
		_shopPrize = _discountData.newPrice;
		_discountLabel.text = _discountData.discountIndicator;
	}


	public void OnBoxPressed()
	{
		// Only owned tiles that are not already selected respond; unowned items go through the get
		// button instead.
		if(!_itemData.userOwns ||_select)
		{
			return;
		}
		Select(true);
	}

	public void OnWearPressed()
	{
		OnBoxPressed();
	}

	/// <summary>
	/// Selected hides both buttons and shows the check; unselected shows wear if owned and get
	/// otherwise. Only selecting raises OnSelected.
	/// </summary>
	public void Select(bool select)
	{
		_select = select;

		if(_select)
		{
			outline.color = new Color(1,1,1,1);
			check.gameObject.SetActive(true);
			wearButton.gameObject.SetActive(false);
			getButton.gameObject.SetActive(false);
			
			if(OnSelected != null)
			{
				OnSelected(_itemData.itemId);
			}
		}
		else
		{
			outline.color = new Color(1,1,1,0.3f);
			check.gameObject.SetActive(false);

			if(_itemData.userOwns)
			{
				wearButton.gameObject.SetActive(true);
				getButton.gameObject.SetActive(false);
			}
			else
			{
				wearButton.gameObject.SetActive(false);
				getButton.gameObject.SetActive(true);
			}
		}
	}

	public void OnGetPressed()
	{
		if(OnBuyItem != null)
		{
			// Arguments follow the order noted on OnBuyItem: item id, price, currency type.
			OnBuyItem(_itemData.itemId, _itemData.shopPriceValue, _itemData.shopPriceType);
		}
	}
}
