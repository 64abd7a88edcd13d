/*
 * Inventory popup where the player previews and applies an outfit of hat, shirt and pin. On enable
 * it loads the worn ids from UserGameInfo, syncs three grids of item rows with the owned items the
 * shop reports, and dresses the on-screen character. A later Update recentres each grid on its
 * selected row. Row buttons report through InventoryController to HandleItemButtonPressedEvent,
 * which changes the pending ids. Apply sends those ids to the item service and writes them to
 * UserGameInfo when OnItemUsedEvent fires. Apply and Reset show only while pending ids differ from
 * worn ones. Pin id -1 is the no-pin row.
 */
using System;
using System.Collections.Generic;
using com.norvira.gop_tt.communications.api;
using UnityEngine;

public class InventoryDialogueContainerComponent : PopupBase
{
	public InventoryDialogueContainerComponent()
	{
	}

	private void Awake()
	{
		this.mLoadingIndicator = base.GetComponent<LoadingIndicator>();
		// The platform enum name is matched by substring, so editor and player builds of each OS
		// share factors; on any other platform both factors stay at zero.
		if (Application.platform.ToString().IndexOf("OSX") >= 0)
		{
			this.scrollWheelFactor = 2f;
			this.buttonScrollFactor = 1f;
		}
		else if (Application.platform.ToString().IndexOf("Windows") >= 0)
		{
			this.scrollWheelFactor = 10f;
			this.buttonScrollFactor = 0.1f;
		}
		this.HatScrollView.scrollWheelFactor = this.scrollWheelFactor;
		this.PinScrollView.scrollWheelFactor = this.scrollWheelFactor;
		this.ShirtScrollView.scrollWheelFactor = this.scrollWheelFactor;
		// Subscribed once here and removed only in OnDestroy, so the handler stays attached while
		// the popup is disabled.
		Singleton<InventoryController>.Instance.OnItemButtonPressedEvent += HandleItemButtonPressedEvent;
		this.mCamera = NGUITools.FindCameraForLayer(base.gameObject.layer);
		UIWidget panelWidget = this.PanelLooks.GetComponent<UIWidget>();
		// Anchors the looks panel to the UI camera, with its left edge offset by 409 units.
		panelWidget.leftAnchor.target = this.mCamera.transform;
		panelWidget.leftAnchor.absolute = 409;
		panelWidget.rightAnchor.target = this.mCamera.transform;
		panelWidget.rightAnchor.relative = 0f;
		NGUITools.SetActive(this.ArrowsHats, false);
		NGUITools.SetActive(this.ArrowsShirts, false);
		NGUITools.SetActive(this.ArrowsPins, false);
		NGUITools.SetActive(this.CharacterMale, false);
		NGUITools.SetActive(this.CharacterFemale, false);
		// Any gender value other than "female" selects the male character; OnEnable repeats this
		// choice each time the popup opens.
		if (Singleton<UserGameInfo>.Instance.gender == "female")
		{
			NGUITools.SetActive(this.CharacterFemale, true);
			this.character = this.CharacterFemale;
		}
		else
		{
			NGUITools.SetActive(this.CharacterMale, true);
			this.character = this.CharacterMale;
		}
		this.charComponent = this.character.GetComponent<InventoryCharacterComponent>();
	}

	private void OnEnable()
	{
		NGUITools.SetActive(this.CharacterMale, false);
		NGUITools.SetActive(this.CharacterFemale, false);
		if (Singleton<UserGameInfo>.Instance.gender == "female")
		{
			NGUITools.SetActive(this.CharacterFemale, true);
			this.character = this.CharacterFemale;
		}
		else
		{
			NGUITools.SetActive(this.CharacterMale, true);
			this.character = this.CharacterMale;
		}
		this.charComponent = this.character.GetComponent<InventoryCharacterComponent>();
		this.hatId = Singleton<UserGameInfo>.Instance.hatId;
		this.shirtId = Singleton<UserGameInfo>.Instance.shirtId;
		this.pinId = Singleton<UserGameInfo>.Instance.buttonId;
		// A worn button id of 0 becomes -1 so it matches the no-pin row.
		if (this.pinId == 0)
		{
			this.pinId = -1;
		}
		// The grids are synced before the character so selectedHat, selectedShirt and selectedPin
		// are set when refreshGrid triggers centring in Update.
		this.UpdateHats();
		this.UpdateShirts();
		this.UpdatePins();
		this.UpdateCharacter();
		this.refreshGrid = true;
		// Runs after UpdatePins, so the pin grid always ends with exactly one -1 row.
		this.addEmptyButton();
		this.HandleApplyButton();
		this.HandleResetButton();
		Singleton<TopBarController>.Instance.OnInventoryOpened();
		Singleton<ShopController>.Instance.ConsumeChestsInInventory();
	}

	private void Update()
	{
		if (this.refreshGrid)
		{
			// frameSkip goes from 0 to 1 on the first Update after refreshGrid is set; the grid
			// scroll positions and centring run on the following frame.
			if (this.frameSkip >= 1)
			{
				this.HatScrollView.UpdatePosition();
				this.ShirtScrollView.UpdatePosition();
				this.PinScrollView.UpdatePosition();
				this.refreshGrid = false;
				this.frameSkip = 0;
				// CenterOn is called while the spring strength is 1000, and the strength is then
				// restored to 8 for centring after user scrolling.
				this.HatGrid.GetComponent<UICenterOnChild>().springStrength = 1000f;
				if (this.selectedHat != null && this.selectedHat.itemObject != null)
				{
					this.HatGrid.GetComponent<UICenterOnChild>().CenterOn(this.selectedHat.itemObject.transform);
				}
				this.HatGrid.GetComponent<UICenterOnChild>().springStrength = 8f;
				this.ShirtGrid.GetComponent<UICenterOnChild>().springStrength = 1000f;
				if (this.selectedShirt != null && this.selectedShirt.itemObject != null)
				{
					this.ShirtGrid.GetComponent<UICenterOnChild>().CenterOn(this.selectedShirt.itemObject.transform);
				}
				this.ShirtGrid.GetComponent<UICenterOnChild>().springStrength = 8f;
				this.PinGrid.GetComponent<UICenterOnChild>().springStrength = 1000f;
				if (this.selectedPin != null && this.selectedPin.itemObject != null)
				{
					this.PinGrid.GetComponent<UICenterOnChild>().CenterOn(this.selectedPin.itemObject.transform);
				}
				this.PinGrid.GetComponent<UICenterOnChild>().springStrength = 8f;
			}
			else
			{
				this.frameSkip++;
			}
		}
	}

	private void UpdateCharacter()
	{
		this.charComponent.SetHat(this.hatId);
		this.charComponent.SetShirt(this.shirtId);
		this.charComponent.SetPin(this.pinId);
	}

	/// <summary>
	/// Two passes. The first destroys rows whose item is no longer owned. The second refreshes
	/// existing rows and creates rows for new items, marking the worn hat in use and storing it as
	/// selectedHat. For example, rows {3,5} and inventory {5,7} leave row 5 refreshed, row 3
	/// destroyed and row 7 created.
	/// </summary>
	private void UpdateHats()
	{
		this.hatInvList = Singleton<ShopController>.Instance.GetInventoryItemsWithTag(2);
		this.HatScrollView.ResetPosition();
		// Walks backwards so RemoveAt never shifts an entry that is still to be visited.
		for (int i = this.hats.Count - 1; i >= 0; i--)
		{
			bool stillOwned = false;
			for (int j = 0; j < this.hatInvList.Count; j++)
			{
				if (this.hatInvList[j].itemId == this.hats[i].itemId)
				{
					stillOwned = true;
					break;
				}
			}
			if (!stillOwned)
			{
				NGUITools.Destroy(this.hats[i].itemObject);
				this.hats.RemoveAt(i);
			}
		}
		for (int k = 0; k < this.hatInvList.Count; k++)
		{
			bool found = false;
			bool inUse = false;
			int l;
			for (l = this.hats.Count - 1; l >= 0; l--)
			{
				if (this.hatInvList[k].itemId == this.hats[l].itemId)
				{
					if (this.hats[l].itemId == this.hatId)
					{
						inUse = true;
						this.selectedHat = this.hats[l];
					}
					// A row whose object is already gone is dropped, but found is still set, so
					// that item gets a new row only on a later call.
					if (this.hats[l].itemObject == null)
					{
						this.hats.RemoveAt(l);
					}
					else
					{
						this.hats[l].itemObject.GetComponent<InventoryItemComponent>().UpdateInfo(this.hatInvList[k], inUse, null);
					}
					found = true;
				}
			}
			if (!found)
			{
				ItemInfo itemInfo = new ItemInfo();
				itemInfo.itemId = this.hatInvList[k].itemId;
				if (itemInfo.itemId == this.hatId)
				{
					inUse = true;
					this.selectedHat = itemInfo;
				}
				itemInfo.itemObject = NGUITools.AddChild(this.HatGrid.gameObject, this.HatInfo);
				itemInfo.itemObject.GetComponent<InventoryItemComponent>().UpdateInfo(this.hatInvList[k], inUse, null);
				this.hats.Add(itemInfo);
			}
		}
		// Lays out the added and removed children again.
		this.HatGrid.Reposition();
	}

	/// <summary>
	/// Same two-pass sync as UpdateHats, using inventory tag 0x11, the shirt grid and shirtId.
	/// </summary>
	private void UpdateShirts()
	{
		this.shirtInvList = Singleton<ShopController>.Instance.GetInventoryItemsWithTag(0x11);
		this.ShirtScrollView.ResetPosition();
		for (int i = this.shirts.Count - 1; i >= 0; i--)
		{
			bool stillOwned = false;
			for (int j = 0; j < this.shirtInvList.Count; j++)
			{
				if (this.shirtInvList[j].itemId == this.shirts[i].itemId)
				{
					stillOwned = true;
					break;
				}
			}
			if (!stillOwned)
			{
				NGUITools.Destroy(this.shirts[i].itemObject);
				this.shirts.RemoveAt(i);
			}
		}
		for (int k = 0; k < this.shirtInvList.Count; k++)
		{
			bool found = false;
			bool inUse = false;
			int l;
			for (l = this.shirts.Count - 1; l >= 0; l--)
			{
				if (this.shirtInvList[k].itemId == this.shirts[l].itemId)
				{
					if (this.shirts[l].itemId == this.shirtId)
					{
						inUse = true;
						this.selectedShirt = this.shirts[l];
					}
					if (this.shirts[l].itemObject == null)
					{
						this.shirts.RemoveAt(l);
					}
					else
					{
						this.shirts[l].itemObject.GetComponent<InventoryItemComponent>().UpdateInfo(this.shirtInvList[k], inUse, null);
					}
					found = true;
				}
			}
			if (!found)
			{
				ItemInfo itemInfo = new ItemInfo();
				itemInfo.itemId = this.shirtInvList[k].itemId;
				if (itemInfo.itemId == this.shirtId)
				{
					inUse = true;
					this.selectedShirt = itemInfo;
				}
				itemInfo.itemObject = NGUITools.AddChild(this.ShirtGrid.gameObject, this.ShirtInfo);
				itemInfo.itemObject.GetComponent<InventoryItemComponent>().UpdateInfo(this.shirtInvList[k], inUse, null);
				this.shirts.Add(itemInfo);
			}
		}
		this.ShirtGrid.Reposition();
	}

	private void UpdatePins()
	{
		this.pinInvList = Singleton<ShopController>.Instance.GetInventoryItemsWithTag(8);
		// Adding -1 to the owned list lets the no-pin row survive the removal pass and be
		// refreshed or created like any other item.
		this.pinInvList.Add(new ItemData
		{
			itemId = -1
		});
		this.PinScrollView.ResetPosition();
		for (int i = this.pins.Count - 1; i >= 0; i--)
		{
			// The -1 row is never removed here.
			if (this.pins[i].itemId != -1)
			{
				bool stillOwned = false;
				for (int j = 0; j < this.pinInvList.Count; j++)
				{
					if (this.pinInvList[j].itemId == this.pins[i].itemId)
					{
						stillOwned = true;
						break;
					}
				}
				if (!stillOwned)
				{
					NGUITools.Destroy(this.pins[i].itemObject);
					this.pins.RemoveAt(i);
				}
			}
		}
		for (int k = 0; k < this.pinInvList.Count; k++)
		{
			bool found = false;
			bool inUse = false;
			int l;
			for (l = this.pins.Count - 1; l >= 0; l--)
			{
				if (this.pinInvList[k].itemId == this.pins[l].itemId)
				{
					if (this.pins[l].itemId == this.pinId)
					{
						inUse = true;
						this.selectedPin = this.pins[l];
					}
					if (this.pins[l].itemObject == null)
					{
						this.pins.RemoveAt(l);
					}
					else if (this.pins[l].itemId == -1)
					{
						this.pins[l].itemObject.GetComponent<InventoryItemComponent>().SetNoButton(inUse);
					}
					else
					{
						this.pins[l].itemObject.GetComponent<InventoryItemComponent>().UpdateInfo(this.pinInvList[k], inUse, null);
					}
					found = true;
				}
			}
			if (!found)
			{
				ItemInfo itemInfo = new ItemInfo();
				itemInfo.itemId = this.pinInvList[k].itemId;
				if (itemInfo.itemId == this.pinId)
				{
					inUse = true;
					this.selectedPin = itemInfo;
				}
				itemInfo.itemObject = NGUITools.AddChild(this.PinGrid.gameObject, this.PinInfo);
				// This path can create the -1 row through SetNoButton;
				// addEmptyButton then finds it and adds no second one.
				if (itemInfo.itemId == -1)
				{
					itemInfo.itemObject.GetComponent<InventoryItemComponent>().SetNoButton(inUse);
				}
				else
				{
					itemInfo.itemObject.GetComponent<InventoryItemComponent>().UpdateInfo(this.pinInvList[k], inUse, null);
				}
				this.pins.Add(itemInfo);
			}
		}
		this.PinGrid.Reposition();
	}

	/// <summary>
	/// Adds the -1 row unmarked if no pass has created one; calling it again adds nothing.
	/// </summary>
	private void addEmptyButton()
	{
		for (int i = 0; i < this.pins.Count; i++)
		{
			if (this.pins[i].itemId == -1)
			{
				return;
			}
		}
		ItemInfo itemInfo = new ItemInfo();
		itemInfo.itemId = -1;
		itemInfo.itemObject = NGUITools.AddChild(this.PinGrid.gameObject, this.PinInfo);
		itemInfo.itemObject.GetComponent<InventoryItemComponent>().SetNoButton(false);
		this.pins.Add(itemInfo);
	}

	/// <summary>
	/// Only the category named by _type changes. Every row in that category is cleared, then the
	/// matching row is marked in use. An unrecognised type changes no id but still redraws the
	/// character and buttons.
	/// </summary>
	private void HandleItemButtonPressedEvent(string _type, int _itemId)
	{
		Debug.Log(string.Concat(new object[]
		{
			"Handle Button Pressed ",
			_type,
			" itemId: ",
			_itemId
		}));
		if (_type == "hat")
		{
			this.hatId = _itemId;
			for (int i = 0; i < this.hats.Count; i++)
			{
				this.hats[i].itemObject.GetComponent<InventoryItemComponent>().ToggleButtonInUse(false);
				if (this.hats[i].itemId == this.hatId)
				{
					this.hats[i].itemObject.GetComponent<InventoryItemComponent>().ToggleButtonInUse(true);
				}
			}
		}
		else if (_type == "shirt")
		{
			this.shirtId = _itemId;
			for (int j = 0; j < this.shirts.Count; j++)
			{
				this.shirts[j].itemObject.GetComponent<InventoryItemComponent>().ToggleButtonInUse(false);
				if (this.shirts[j].itemId == this.shirtId)
				{
					this.shirts[j].itemObject.GetComponent<InventoryItemComponent>().ToggleButtonInUse(true);
				}
			}
		}
		else if (_type == "pin")
		{
			this.pinId = _itemId;
			for (int k = 0; k < this.pins.Count; k++)
			{
				this.pins[k].itemObject.GetComponent<InventoryItemComponent>().ToggleButtonInUse(false);
				if (this.pins[k].itemId == this.pinId)
				{
					this.pins[k].itemObject.GetComponent<InventoryItemComponent>().ToggleButtonInUse(true);
				}
			}
		}
		this.UpdateCharacter();
		this.HandleApplyButton();
		this.HandleResetButton();
	}

	public void ApplyPressed()
	{
		// The JSON holds hat and shirt ids and, unless the pin is -1, the pin id.
		JSONObject itemIds = new JSONObject();
		itemIds.Add(this.hatId);
		itemIds.Add(this.shirtId);
		if (this.pinId != -1)
		{
			itemIds.Add(this.pinId);
		}
		// The returned call id keys the loading indicator that LoadingDone later finishes.
		int callId = Singleton<ExternalCommunicator>.Instance.itemService.UseItem(itemIds);
		// LoadingDone removes itself on the first OnItemUsedEvent it receives.
		Singleton<InventoryController>.Instance.OnItemUsedEvent += LoadingDone;
		if (this.pinId == -1)
		{
			// With no pin chosen, the pin slot is cleared by a separate unwear call made with the
			// user's id.
			Singleton<ExternalCommunicator>.Instance.itemService.UnwearItem("pin", (int)Singleton<UserGameInfo>.Instance.userId);
		}
		this.mLoadingIndicator.StartLoading(callId, true);
	}

	public void CancelPressed()
	{
		base.Close(true, false);
	}

	public void MoreHatsPressed()
	{
		// Opens the shop at category tag 2, then closes this popup.
		Singleton<ShopController>.Instance.OpenShopWithCatTag(2);
		this.ClosePressed();
	}

	public void MoreShirtsPressed()
	{
		Singleton<ShopController>.Instance.OpenShopWithCatTag(49);
		this.ClosePressed();
	}

	public void MorePinsPressed()
	{
		Singleton<ShopController>.Instance.OpenShopWithCatTag(49);
		this.ClosePressed();
	}

	/// <summary>
	/// Restores the pending ids to the worn ones and redraws every in-use mark, the character and
	/// the buttons. Unlike OnEnable, a button id of 0 is used as is.
	/// </summary>
	public void ResetPressed()
	{
		this.hatId = Singleton<UserGameInfo>.Instance.hatId;
		this.shirtId = Singleton<UserGameInfo>.Instance.shirtId;
		this.pinId = Singleton<UserGameInfo>.Instance.buttonId;
		for (int i = 0; i < this.hats.Count; i++)
		{
			this.hats[i].itemObject.GetComponent<InventoryItemComponent>().ToggleButtonInUse(false);
			if (this.hats[i].itemId == this.hatId)
			{
				this.hats[i].itemObject.GetComponent<InventoryItemComponent>().ToggleButtonInUse(true);
			}
		}
		for (int j = 0; j < this.shirts.Count; j++)
		{
			this.shirts[j].itemObject.GetComponent<InventoryItemComponent>().ToggleButtonInUse(false);
			if (this.shirts[j].itemId == this.shirtId)
			{
				this.shirts[j].itemObject.GetComponent<InventoryItemComponent>().ToggleButtonInUse(true);
			}
		}
		for (int k = 0; k < this.pins.Count; k++)
		{
			this.pins[k].itemObject.GetComponent<InventoryItemComponent>().ToggleButtonInUse(false);
			if (this.pins[k].itemId == this.pinId)
			{
				this.pins[k].itemObject.GetComponent<InventoryItemComponent>().ToggleButtonInUse(true);
			}
		}
		this.UpdateCharacter();
		this.HandleApplyButton();
		this.HandleResetButton();
	}

	/// <summary>
	/// Commits the pending ids as worn, so OutfitHasChanged turns false and Apply and Reset hide.
	/// </summary>
	private void LoadingDone(int _callId)
	{
		Singleton<InventoryController>.Instance.OnItemUsedEvent -= LoadingDone;
		Singleton<UserGameInfo>.Instance.hatId = this.hatId;
		Singleton<UserGameInfo>.Instance.shirtId = this.shirtId;
		Singleton<UserGameInfo>.Instance.buttonId = this.pinId;
		this.mLoadingIndicator.FinishLoading(_callId);
		this.HandleApplyButton();
		this.HandleResetButton();
	}

	private void HandleApplyButton()
	{
		NGUITools.SetActive(this.ButtonApply, this.OutfitHasChanged());
	}

	private void HandleResetButton()
	{
		NGUITools.SetActive(this.ButtonReset, this.OutfitHasChanged());
	}

	/// <summary>
	/// True when any pending id differs from the worn one. For example, worn hat 4 with pending hat
	/// 6 shows both buttons.
	/// </summary>
	private bool OutfitHasChanged()
	{
		return this.hatId != Singleton<UserGameInfo>.Instance.hatId || this.shirtId != Singleton<UserGameInfo>.Instance.shirtId || this.pinId != Singleton<UserGameInfo>.Instance.buttonId;
	}

	public void BackDropPressed()
	{
	}

	public void ClosePressed()
	{
		base.Close(true, false);
	}

	public void ScrollHatsRight()
	{
		// Positive amounts scroll right and negative ones left, by the platform factor set in
		// Awake.
		this.HatScrollView.Scroll(this.buttonScrollFactor);
	}

	public void ScrollHatsLeft()
	{
		this.HatScrollView.Scroll(-this.buttonScrollFactor);
	}

	public void ScrollShirtsRight()
	{
		this.ShirtScrollView.Scroll(this.buttonScrollFactor);
	}

	public void ScrollShirtsLeft()
	{
		this.ShirtScrollView.Scroll(-this.buttonScrollFactor);
	}

	public void ScrollPinsRight()
	{
		this.PinScrollView.Scroll(this.buttonScrollFactor);
	}

	public void ScrollPinsLeft()
	{
		this.PinScrollView.Scroll(-this.buttonScrollFactor);
	}

	private void OnDestroy()
	{
		// The handler is detached only when an InventoryController instance exists.
		if (Singleton<InventoryController>.HasInstance())
		{
			Singleton<InventoryController>.Instance.OnItemButtonPressedEvent -= HandleItemButtonPressedEvent;
		}
	}

	public GameObject PanelLooks;

	public GameObject ButtonClose;

	public GameObject ButtonStore;

	public GameObject ButtonApply;

	public GameObject ButtonReset;

	public GameObject CharacterMale;

	public GameObject CharacterFemale;

	public UIScrollView HatScrollView;

	public UIGrid HatGrid;

	public UIScrollView ShirtScrollView;

	public UIGrid ShirtGrid;

	public UIScrollView PinScrollView;

	public UIGrid PinGrid;

	public GameObject HatInfo;

	public GameObject ShirtInfo;

	public GameObject PinInfo;

	public GameObject ArrowsHats;

	public GameObject ArrowsShirts;

	public GameObject ArrowsPins;

	private InventoryCharacterComponent charComponent;

	private Camera mCamera;

	/// <summary>
	/// Pending hat id chosen in the popup; it becomes the worn id only in LoadingDone.
	/// </summary>
	private int hatId;

	private int shirtId;

	/// <summary>
	/// Pending pin id, with -1 meaning no pin.
	/// </summary>
	private int pinId;

	/// <summary>
	/// Set by OnEnable and cleared by Update after centring.
	/// </summary>
	private bool refreshGrid;

	private GameObject character;

	/// <summary>
	/// Row of the worn item found during the last sync; Update centres the grid on it.
	/// </summary>
	private ItemInfo selectedHat;

	private ItemInfo selectedShirt;

	private ItemInfo selectedPin;

	private float scrollWheelFactor;

	private float buttonScrollFactor;

	/// <summary>
	/// Owned items from the shop, rebuilt on every sync.
	/// </summary>
	private List<ItemData> hatInvList = new List<ItemData>();

	private List<ItemData> shirtInvList = new List<ItemData>();

	private List<ItemData> pinInvList = new List<ItemData>();

	/// <summary>
	/// Rows currently in the hat grid, each pairing an item id with its instantiated row object.
	/// </summary>
	private List<ItemInfo> hats = new List<ItemInfo>();

	private List<ItemInfo> shirts = new List<ItemInfo>();

	private List<ItemInfo> pins = new List<ItemInfo>();

	private LoadingIndicator mLoadingIndicator;

	/// <summary>
	/// Frames waited since refreshGrid was set, reset to 0 after centring.
	/// </summary>
	private int frameSkip;
}
