/*
 * Popup that lets the player choose a hat matching a big win event's dress code. Init looks up the
 * event's hat tag, fetches tagged items sorted by price, and fills grid tiles for items the
 * player's level and gender allow, reusing existing tiles before creating new ones. Choosing a
 * tile stores its id and lights the done button. Done sends a use-item request, and OnItemUsed
 * applies the hat and closes. Shop purchases and item updates rebuild the grid through events
 * subscribed while the popup is enabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HatSelectionView : PopupBase
{
	public GameObject selectionBox;
	public Transform selectionBoxHolder;
	public UIGrid grid;
	public UISprite buttonBG;
	public UILabel buttonLabel;
	public UILabel dressCodeLabel;

	private int _boxCount;
	private int _itemToBuy;
	/// <summary>
	/// -1 means nothing chosen; DonePressed does nothing until a tile is selected.
	/// </summary>
	private int _itemSelected = -1;
	private int _bigWinId;

	private List<ItemData> _itemList;
	
	private LoadingIndicator mLoadingIndicator;

	void Awake()
	{
		mLoadingIndicator = GetComponent<LoadingIndicator>();
	}

	void OnEnable()
	{
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.itemService.OnItemUsed += OnItemUsed;
		Singleton<ShopController>.Instance.OnBuyItemCompleteEvent += OnBuyItemComplete;
		Singleton<ShopController>.Instance.OnItemsUpdated += OnItemsUpdated;
	}
	
	void OnDisable()
	{
		if(Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.HasInstance())
		{
			Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.itemService.OnItemUsed -= OnItemUsed;
		}

		if(Singleton<ShopController>.HasInstance())
		{
			Singleton<ShopController>.Instance.OnBuyItemCompleteEvent -= OnBuyItemComplete;
			Singleton<ShopController>.Instance.OnItemsUpdated -= OnItemsUpdated;
		}
	}
	
	void OnItemsUpdated()
	{
		// Skips rebuilding while the popup object is inactive.
		if(!gameObject.activeSelf)
		{
			return;
		}
		Init(_bigWinId);
	}

	public override void CustomStart(object _object = null)
	{
		// _object must be a boxed int holding the big win event id.
		Init((int)_object);
	}

	private void Init(int bigWinId)
	{
		_bigWinId = bigWinId;
		// Returns -1 when the event id is unknown.
		int tagId = Singleton<BigWinEventController>.Instance.GetHatTagIdByBigWinId(bigWinId);
		
		// The done button is drawn dimmed until OnBoxSelected restores full opacity.
		buttonBG.color = new Color(0.7f, 0.6f, 0.6f, 1f);
		buttonLabel.color = new Color(buttonLabel.color.r, buttonLabel.color.g, buttonLabel.color.b, 0.5f);
		
		List<string> param = new List<string>();
		param.Add(Singleton<BigWinEventController>.Instance.GetBigWinDresscode(bigWinId));
		dressCodeLabel.text = Singleton<LocalizationController>.Instance.Localize(dressCodeLabel, "bigwinhatselect_title", param);
		
		_boxCount = 0;
		_itemSelected = -1;

		// All tiles are deactivated here, and CreateBox reactivates them from index 0, so surplus
		// tiles from an earlier, longer list stay hidden.
		for(int i=0; i < grid.transform.childCount; ++i)
		{
			NGUITools.SetActive(grid.transform.GetChild(i).gameObject, false);
		}
	
		
		_itemList = Singleton<ShopController>.Instance.GetItemsWithTag(tagId);

		// OrderBy is a stable ascending sort, so items with equal prices keep the order
		// GetItemsWithTag returned.
		_itemList = _itemList.OrderBy(o => o.shopPriceValue).ToList(); //order items by price.	

		for(int i=0; i < _itemList.Count; ++i)
		{
			ItemData item = _itemList[i];

			// Items above the player's level are skipped, as are items for another gender unless
			// marked "both".
			if(item.level > Singleton<UserGameInfo>.Instance.level)
			{
				continue;
			}

			if(item.gender == Singleton<UserGameInfo>.Instance.gender || item.gender == "both")
			{
				CreateBox(item);
			}
		}
		grid.Reposition();
	}
	
	private void CreateBox(ItemData itemData)
	{
		// _boxCount counts the tiles filled in this rebuild. While it is below the child count, an
		// existing child is reused; otherwise a new one is instantiated from the prefab.
		// OnSelected is attached only at creation, so reuse never adds a second handler.
		int childAmount = grid.transform.childCount;
		if(_boxCount < childAmount)
		{
			NGUITools.SetActive(grid.transform.GetChild(_boxCount).gameObject, true);
			grid.transform.GetChild(_boxCount).GetComponent<ShopInfoItem>().UpdateButton(itemData, true);
		}
		else
		{
			GameObject newSelectionBox = NGUITools.AddChild(grid.gameObject, selectionBox);
			ShopInfoItem comp = newSelectionBox.GetComponent<ShopInfoItem>();
			comp.UpdateButton(itemData, true);
			comp.OnSelected += OnBoxSelected;
		}
		_boxCount++;
	}

	private void OnBoxSelected(int itemId)
	{
		_itemSelected = itemId;
		buttonBG.color = UITools.COLOR_BACKGROUND_PURPLE;
		buttonLabel.color = new Color(buttonLabel.color.r, buttonLabel.color.g, buttonLabel.color.b, 1);
		
		// Checks every child, active or not, and marks in use only the tile holding itemId.
		for(int i = 0; i < grid.transform.childCount; i++)
		{
			bool select = false;
			if(grid.transform.GetChild(i).GetComponent<ShopInfoItem>().itemData.itemId == itemId)
			{
				select = true;
			}
			grid.transform.GetChild(i).GetComponent<ShopInfoItem>().ToggleInUse(select);
		}
	}

	private void OnBuyItemComplete(int _callId, int _itemId)
	{
		// Rebuilds so the bought item shows as owned, then selects it, which also enables the done
		// button.
		mLoadingIndicator.FinishLoading(_callId);
		Init(_bigWinId);
		OnBoxSelected(_itemId);
	}
	
	public void ClosePressed()
	{
		Cancel();
	}
	
	public void DonePressed()
	{
		// Ignored while a request is pending, so a second tap cannot send a duplicate.
		if(mLoadingIndicator.IsLoading)
		{
			return;
		}
		
		if(_itemSelected == -1)
		{
			return;
		}

		// Sends a JSON array holding the selected id; the returned call id links the loading
		// indicator to this request.
		JSONObject data = new JSONObject();
		data.Add(_itemSelected);
		int callId = Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.itemService.UseItem(data);
		mLoadingIndicator.StartLoading(callId, true);
	}

	public void OnItemUsed(int _callId, JSONObject jsonObject)
	{
		// The hat is recorded locally only after the server reply arrives.
		Singleton<UserGameInfo>.Instance.hatId = _itemSelected;
		mLoadingIndicator.FinishLoading(_callId);
		Singleton<TopBarController>.Instance.OnAppliedHatSelectionPopup();
		Hide();
	}

	public void Hide()
	{
		Close(true, false);
	}

	public void Cancel()
	{
		// Unlike OnItemUsed, which reports an applied hat, this reports a dismissed popup before
		// closing.
		Singleton<TopBarController>.Instance.OnClosedHatSelectionPopup();
		Hide();
	}
}
