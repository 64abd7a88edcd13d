/*
 * Draws one shop or inventory tile from an ItemData and reacts to its buttons. UpdateButton first
 * hides every badge and button, then shows the header, lock, sale, owned, in-use, preview and
 * price widgets that fit the item, the player's level and any discount from ShopController, and
 * sets the icon last. onSale, locked, isCollectable, inventoryMode and discountData are written
 * there and read later by the buy, equip and toggle handlers, so UpdateButton must run before any
 * of them. While enabled, the tile listens to ShopController for finished purchases, which redraw
 * the tile when the bought item is its own, and for opened descriptions, which close its
 * description panel.
 */
using com.norvira.unity.assets;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using System.Collections.Generic;
using UnityEngine;
using com.norvira.utility;
public class ShopInfoItem : MonoBehaviour
{
    public UITexture ItemSprite;
    public UITexture ItemSpriteShadow;
    public UILabel TitleLabel;
    public UILabel subText;
    public Transform Lock;
    public GameObject headerFillLegendary;
    public GameObject headerFillCommon;
    public GameObject headerFillEpic;

    public GameObject buttonFillBuy;
    public GameObject buttonFillInUseOwned;

    public Transform Discount;
    public Transform Collectable;
    public Transform MostSold;

    public Transform DescriptionInfo;
    public UILabel DescriptionInfoLabel;

    public Transform ButtonOwned;
    public Transform ButtonBuyWithChips;
    public Transform ButtonBuyWithChipsSale;
    public Transform ButtonBuyWithGold;
    public Transform ButtonBuyWithGoldSale;
    public Transform ButtonPreview;
    public Transform previewIcon;

    /// <summary>
    /// Raised with the item id by EquipItemPressed, and only while the tile is in inventory mode.
    /// </summary>
    public System.Action<int> OnSelected;

    [HideInInspector]
    public ItemData itemData;
    public ItemPreview itemPreviewWindow;

    /// <summary>
    /// Taken from the same GameObject in Awake; BuyItemComplete ends the matching load with the
    /// call id it receives.
    /// </summary>
    private LoadingIndicator mLoadingIndicator;

    private Color resetColor = new Color(1f, 1f, 1f, 1f);

    private Color32 headerColor = new Color32(131, 76, 162, 255);
    private Color32 headerSaleColor = new Color32(131, 76, 162, 255);

    private bool onSale = false;
    /// <summary>
    /// resetInfo does not clear this flag; UpdateButton reassigns it from the level check before
    /// SetImage reads it to dim the icon.
    /// </summary>
    private bool locked = false;
    private bool isCollectable = false;
    private bool inventoryMode = false;

	/// <summary>
	/// Raised with the item id after a purchase of this tile's item has completed and the tile has
	/// been redrawn.
	/// </summary>
	public System.Action<int> OnItemUsed;

    /// <summary>
    /// Null when the item has no discount; while onSale is true the buy handlers charge its
    /// newPrice instead of shopPriceValue.
    /// </summary>
    public DiscountData discountData;

    void Awake()
    {
        mLoadingIndicator = GetComponent<LoadingIndicator>();
    }

    private void OnEnable()
    {

        // Handlers are attached on enable and removed in OnDisable, so a disabled tile neither
        // redraws on purchases nor closes its description.
        Singleton<ShopController>.Instance.OnBuyItemCompleteEvent += BuyItemComplete;
        Singleton<ShopController>.Instance.OnItemDescriptionOpened += CloseDescription;
    }

    private void OnDisable()
    {
        // The handlers are only removed while a ShopController instance still exists.
        if (Singleton<ShopController>.HasInstance())
        {
            Singleton<ShopController>.Instance.OnBuyItemCompleteEvent -= BuyItemComplete;
            Singleton<ShopController>.Instance.OnItemDescriptionOpened -= CloseDescription;
        }
    }

    /// <summary>
    /// Redraws the whole tile; omitting _inventoryMode switches inventory mode off, because
    /// resetInfo clears it and the argument is copied in right after.
    /// </summary>
    public void UpdateButton(ItemData _itemData, bool _inventoryMode = false)
    {
        resetInfo();
        itemData = _itemData;
        this.inventoryMode = _inventoryMode;

        if (itemData.mostSold)
        {
            NGUITools.SetActive(MostSold.gameObject, true);
            MostSold.FindChild("Label - Deal").GetComponent<UILabel>().text = Localization.Get("shop_mostpopular");
        }

        // The deal checks run in order and each one overwrites the same label, so bestValue
        // replaces mostSold and a discount marked bestDeal replaces both.
        if (itemData.bestValue)
        {
            NGUITools.SetActive(MostSold.gameObject, true);
            MostSold.FindChild("Label - Deal").GetComponent<UILabel>().text = Localization.Get("shop_bestvalue");
        }

        // A null result leaves onSale false, so the normal price buttons are used below.
        discountData = Singleton<ShopController>.Instance.GetDiscountData(itemData.itemId);

        if (discountData != null)
        {
            onSale = true;
            NGUITools.SetActive(Discount.gameObject, true);
            Discount.FindChild("Label - Discount").GetComponent<UILabel>().text = discountData.discountIndicator;

            if (discountData.bestDeal)
            {
                NGUITools.SetActive(MostSold.gameObject, true);
                MostSold.FindChild("Label - Deal").GetComponent<UILabel>().text = Localization.Get("shop_bestdeal");
            }
        }

        TitleLabel.text = Localization.Get(itemData.languageKeyName);

        bool legendary = Singleton<ShopController>.Instance.HasItemTag(itemData, ShopController.TAG_LEGENDARY);
        bool epic = Singleton<ShopController>.Instance.HasItemTag(itemData, ShopController.TAG_EPIC);
        isCollectable = Singleton<ShopController>.Instance.HasItemTag(itemData, ShopController.TAG_COLLECTABLE);

        // Legendary wins over epic when both tags are present; an item with neither tag gets the
        // common header.
        if (epic || legendary)
        {
            if (legendary)
            {
                NGUITools.SetActive(headerFillLegendary, true);
            }
            else if (epic)
            {
                NGUITools.SetActive(headerFillEpic, true);
            }
        }
        else
        {
            NGUITools.SetActive(headerFillCommon, true);
        }

        locked = false;
		// Only a strictly higher item level locks the tile: an item at level 10 is locked for a
		// level 9 player and open for a level 10 player.
		if (itemData.level > Singleton<UserGameInfo>.Instance.level)
        {
            locked = true;
        }

        if (!locked)
        {
            // Chests and items without an animated asset get no preview icon.
            if (itemData.type != "chest" && itemData.animatedAssetIdentifier != string.Empty)
            {
                NGUITools.SetActive(previewIcon.gameObject, true);
                TogglePreview(true);
            }

            // Matching any one of the three equipped ids marks the item as in use, and then no
            // price button is shown.
            if (itemData.itemId == Singleton<UserGameInfo>.Instance.hatId || itemData.itemId == Singleton<UserGameInfo>.Instance.shirtId || itemData.itemId == Singleton<UserGameInfo>.Instance.buttonId)
            {
                ToggleInUse(true);
            }
            else if (itemData.type != "chest" && itemData.userOwns)
            {
                ToggleOwned(true);
            }
            else
            {
                if (onSale)
                {
                    // Price type 0 shows chip buttons and 1 shows gold buttons; any other value
                    // leaves the tile with no buy button.
                    if (itemData.shopPriceType == 0)
                    {
                        NGUITools.SetActive(ButtonBuyWithChipsSale.gameObject, true);
                        // "{0:n0}" prints the number with group separators and no decimals, e.g.
                        // 12500 as "12,500" under an English culture.
                        ButtonBuyWithChipsSale.FindChild("Label - New").GetComponent<UILabel>().text = string.Format("{0:n0}", discountData.newPrice);
                        ButtonBuyWithChipsSale.FindChild("Label - Old").GetComponent<UILabel>().text = string.Format("{0:n0}", discountData.orgPrice);
                    }
                    else if (itemData.shopPriceType == 1)
                    {
                        NGUITools.SetActive(ButtonBuyWithGoldSale.gameObject, true);
                        ButtonBuyWithGoldSale.FindChild("Label - New").GetComponent<UILabel>().text = string.Format("{0:n0}", discountData.newPrice);
                        ButtonBuyWithGoldSale.FindChild("Label - Old").GetComponent<UILabel>().text = string.Format("{0:n0}", discountData.orgPrice);
                    }
                }
                else
                {
                    // A collectable with no positive price shows the collectable badge instead of
                    // a price, and its description text is loaded for the description panel.
                    if (itemData.shopPriceValue <= 0 && isCollectable)
                    {
                        NGUITools.SetActive(Collectable.gameObject, true);
                        DescriptionInfoLabel.text = Localization.Get(itemData.languageKeyDescription);
                    }
                    else
                    {
                        if (itemData.shopPriceType == 0)
                        {
                            NGUITools.SetActive(ButtonBuyWithChips.gameObject, true);
                            ButtonBuyWithChips.FindChild("Label").GetComponent<UILabel>().text = string.Format("{0:n0}", itemData.shopPriceValue);
                        }
                        else if (itemData.shopPriceType == 1)
                        {
                            NGUITools.SetActive(ButtonBuyWithGold.gameObject, true);
                            ButtonBuyWithGold.FindChild("Label").GetComponent<UILabel>().text = string.Format("{0:n0}", itemData.shopPriceValue);
                        }
                    }
                }
            }
        }
        else
        {
            NGUITools.SetActive(Lock.gameObject, true);
            // The lock label joins the localized prefix, a space and the level, e.g. the
            // "shop_level" text + " 12".
            Lock.FindChild("Label - Level").GetComponent<UILabel>().text = Localization.Get("shop_level") + " " + itemData.level;
        }

        // The icon is set last because SetImage reads the locked flag computed above to fade the
        // icon and hide its shadow.
        SetImage(ItemSprite, ItemSpriteShadow, itemData.image, new Vector2(0f, 0f));
    }

    /// <summary>
    /// ButtonOwned is switched on even when _on is false; turning in-use off for an owned item then
    /// hands over to ToggleOwned, which replaces the "equipped" text.
    /// </summary>
    public void ToggleInUse(bool _on)
    {
        NGUITools.SetActive(buttonFillInUseOwned, _on);
        NGUITools.SetActive(buttonFillBuy, !_on);

        NGUITools.SetActive(subText.gameObject, _on);
        NGUITools.SetActive(ButtonOwned.gameObject, true);

        subText.text = Localization.Get("shop_equipped");

        if (!_on && itemData.userOwns)
        {
            ToggleOwned(true);
        }

        if (_on)
        {
            NGUITools.SetActive(Discount.gameObject, false);
        }
    }

    public void ShowDescription()
    {
        // The controller is notified before this panel is activated, so any CloseDescription call
        // that notification leads to, including this tile's own, happens before the panel is
        // shown.
        Singleton<ShopController>.Instance.ItemDescriptionOpened();
        NGUITools.SetActive(DescriptionInfo.gameObject, true);

        // From tweens the panel from zero scale back to its current scale over 0.25 seconds.
        HOTween.From(DescriptionInfo.transform, 0.25f, "localScale", Vector3.zero);
    }

    public void CloseDescription()
    {
        NGUITools.SetActive(DescriptionInfo.gameObject, false);
    }

    /// <summary>
    /// The sub-text reads "collected" for collectables and "purchased" otherwise; in inventory mode
    /// an owned item shows the equip prompt instead.
    /// </summary>
    public void ToggleOwned(bool _on)
    {
        NGUITools.SetActive(buttonFillInUseOwned, _on);
        NGUITools.SetActive(buttonFillBuy, !_on);

        NGUITools.SetActive(subText.gameObject, _on);
        NGUITools.SetActive(ButtonOwned.gameObject, _on);

        if (isCollectable)
        {
            subText.text = Localization.Get("shop_collected");
        }
        else
        {
            subText.text = Localization.Get("shop_purchased");
        }

        if (_on && inventoryMode)
        {
            NGUITools.SetActive(ButtonOwned.gameObject, _on);
            subText.text = Localization.Get("shop_equip");
        }

        if (_on)
        {
            NGUITools.SetActive(Discount.gameObject, false);
        }
    }

    public void TogglePreview(bool _on)
    {
        NGUITools.SetActive(ButtonPreview.gameObject, _on);

        if (_on && inventoryMode)
        {
            NGUITools.SetActive(ButtonOwned.gameObject, _on);
        }

        // Any sub-text set earlier is cleared, whether the preview is switched on or off.
        subText.text = string.Empty;
    }

    /// <summary>
    /// The same image id is looked up in four asset folders for both the icon and its shadow. The
    /// icon is reset to white, tinted with shirtColor for shirt items, then given alpha 0.5 with
    /// the shadow hidden when locked, or alpha 1 with the shadow shown otherwise.
    /// </summary>
    void SetImage(UITexture _texture, UITexture _textureShadow, int _imageId, Vector2 _offSet,bool _locked = false) {
		_texture.mainTexture = AssetBundleController.GetAsset<Texture> (_imageId.ToString (), new string[] {"ex_assets/Hats/", "ex_assets/Buttons/", "ex_assets/Shirts/", "ex_assets/ClientChests/" });
        _texture.color = resetColor;
        _texture.color = new Color(1f,1f,1f,1f);

        if (itemData != null && itemData.appearanceType == "shirt")
        {
			_texture.color = itemData.shirtColor;
        }

        _texture.MakePixelPerfect();

		_textureShadow.mainTexture = AssetBundleController.GetAsset<Texture> (_imageId.ToString (), new string[] {"ex_assets/Hats/", "ex_assets/Buttons/", "ex_assets/Shirts/", "ex_assets/ClientChests/" });
        _textureShadow.MakePixelPerfect();

        if (locked)
        {
            Color newColor;
            newColor = _texture.color;
            newColor.a = 0.5f;
            _texture.color = newColor;
            NGUITools.SetActive(_textureShadow.gameObject, false);
        }
        else
        {
            Color newColor;
            newColor = _texture.color;
            newColor.a = 1f;
            _texture.color = newColor;
            NGUITools.SetActive(_textureShadow.gameObject, true);
        }

        // The offset is added to the current position rather than assigned, so non-zero offsets
        // would build up over repeated calls; UpdateButton passes zero.
        _texture.transform.localPosition += new Vector3(_offSet.x, _offSet.y, 0f);
    }

    /// <summary>
    /// Returns the tile to a neutral state: every badge and buy button hidden, the buy fill shown,
    /// and the sale, collectable and inventory flags and the discount cleared.
    /// </summary>
    void resetInfo()
    {
        onSale = false;
        isCollectable = false;
        inventoryMode = false;
        discountData = null;

        // header reset
        NGUITools.SetActive(headerFillCommon, false);
        NGUITools.SetActive(headerFillEpic, false);
        NGUITools.SetActive(headerFillLegendary, false);
        NGUITools.SetActive(Lock.gameObject, false);

        // button reset
        NGUITools.SetActive(Discount.gameObject, false);
        NGUITools.SetActive(Collectable.gameObject, false);
        NGUITools.SetActive(MostSold.gameObject, false);
        NGUITools.SetActive(DescriptionInfo.gameObject, false);

        NGUITools.SetActive(buttonFillInUseOwned, false);
        NGUITools.SetActive(buttonFillBuy, true);
        NGUITools.SetActive(subText.gameObject, false);
        NGUITools.SetActive(ButtonOwned.gameObject, false);
        NGUITools.SetActive(ButtonBuyWithChips.gameObject, false);
        NGUITools.SetActive(ButtonBuyWithChipsSale.gameObject, false);
        NGUITools.SetActive(ButtonBuyWithGold.gameObject, false);
        NGUITools.SetActive(ButtonBuyWithGoldSale.gameObject, false);
        NGUITools.SetActive(ButtonPreview.gameObject, false);

        NGUITools.SetActive(previewIcon.gameObject, false);
    }

    public void BuyWithChipsPressed()
    {

        // A discounted item costs newPrice: with newPrice 800 and 500 chips the not-enough-chips
        // flow opens, while 800 chips is enough because only a strictly greater price fails.
        int price = 0;

        if (onSale)
        {
            price = discountData.newPrice;
        }
        else
        {
            price = itemData.shopPriceValue;
        }

        if (price > Singleton<UserGameInfo>.Instance.chips)
        {
            Singleton<ShopController>.Instance.OpenNotEnoughVirtualCurrency("chips", NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_CHIPS_FOR_ITEM);
        }
        else
        {
            // The popup is given the same price that was checked.
            object[] arguments = new object[] { itemData.itemId, price, itemData.languageKeyName };
            Singleton<PopupManager>.Instance.AddToQueue("ConfirmationPopup", arguments, true, "default");
        }
    }

    public void BuyWithGoldPressed()
    {
        int price = 0;

        if (onSale)
        {
            price = discountData.newPrice;
        }
        else
        {
            price = itemData.shopPriceValue;
        }

        // Same rule as for chips, checked against the player's gold.
        if (price > Singleton<UserGameInfo>.Instance.gold)
        {
            Singleton<ShopController>.Instance.OpenNotEnoughVirtualCurrency("gold", NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_GOLD_FOR_ITEM);
        }
        else
        {
            object[] arguments = new object[] { itemData.itemId, price, itemData.languageKeyName };
            Singleton<PopupManager>.Instance.AddToQueue("ConfirmationPopup", arguments, true, "default");
        }
    }

    /// <summary>
    /// Outside inventory mode the equip button acts as the preview button.
    /// </summary>
    public void EquipItemPressed()
    {
        if (inventoryMode)
        {
            if (OnSelected != null)
            {
                OnSelected(itemData.itemId);
            }
        }
        else
        {
            PreviewItemPressed();
        }
    }

    public void PreviewItemPressed()
    {
        // Items without an animated asset open no preview.
        if(itemData.animatedAssetIdentifier != string.Empty)
        {
            OpenItemPreview();
        }
    }

    public void OpenItemPreview()
    {
        // The preview window receives this tile, the shadow texture and the tile's transform.
        itemPreviewWindow.OpenPreviewWindow(this, ItemSpriteShadow.mainTexture, this.transform);
    }

    /// <summary>
    /// Every enabled tile receives each purchase event, so the purchase sound and FinishLoading run
    /// on all of them, while only the tile showing the bought item reloads its data and redraws.
    /// </summary>
    void BuyItemComplete(int _callId, int _itemId)
    {
        Singleton<SoundEngine>.Instance.PlayAudioFromResource("purchase", 1f);

        if(itemData != null)
        {
            if (itemData.itemId == _itemId)
            {
                itemData = Singleton<ShopController>.Instance.GetItem(itemData.itemId);
                // UpdateButton is called without the inventory flag here, so the redrawn tile
                // leaves inventory mode.
                UpdateButton(itemData);

                List<int> temp = new List<int>();
                temp.Add(_itemId);

				// Passes three zeros, a list holding only the bought item id, and the tile's
				// viewport position from the camera that renders its layer.
				Singleton<UserGameInfo>.Instance.AddGolChipsXp(0,0,0, temp, NGUITools.FindCameraForLayer (gameObject.layer).WorldToViewportPoint (transform.position));

                if (OnItemUsed != null)
                {
                    OnItemUsed(itemData.itemId);
                }
            }
        }

        mLoadingIndicator.FinishLoading(_callId);
    }

    /// <summary>
    /// Only the purchase handler is removed here; both handlers are already removed in OnDisable.
    /// </summary>
    void OnDestroy()
    {
        if(Singleton<ShopController>.HasInstance())
            Singleton<ShopController>.Instance.OnBuyItemCompleteEvent -= BuyItemComplete;
    }
}
