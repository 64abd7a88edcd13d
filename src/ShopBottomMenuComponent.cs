/*
 * Builds the shop's bottom row of category tabs from a list of categories and keeps exactly one
 * tab active. ShowButtons sorts the categories by order. It skips entries whose parentId equals
 * their catId and categories with no items for their tags. It takes pooled buttons from getButton,
 * sizes them and subscribes to their toggle event. Update presses the active button with the
 * lowest orderId. The first time, this happens on the second Update after ShowButtons. frameSkip
 * is never reset, so later calls act on the next Update. HideButtons unsubscribes, resets and
 * parks every pooled button in InactiveContainer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ShopBottomMenuComponent : MonoBehaviour
{
	public UIGrid BottomMenuGrid;
	public GameObject BottomMenuButton;
	public GameObject InactiveContainer;
	
	private int totalMenuWidth = 1220;
	private List<ShopBottomMenuButton> menuButtons = new List<ShopBottomMenuButton>();
	private List<CategoryData> categoryList;

	private bool start;
	private int frameSkip;
	
	public void ShowButtons(List<CategoryData> _categoryList)
	{
		categoryList = _categoryList;	
		
		// Sorts ascending by each category's order value; every later index refers to this sorted
		// list.
		categoryList = (from o in categoryList
			orderby o.order
			select o).ToList();
		
		//Add Buttons
		for (int i = 0; i < categoryList.Count; i++) 
		{
			if (categoryList[i].parentId == categoryList[i].catId) 
			{
				continue;
			}
			
			if (ShopController.Instance.GetItemsWithTags(categoryList[i].tags).Count == 0)
			{
				continue;
			}
			
			CategoryData categoryData = categoryList[i];
			
			ShopBottomMenuButton button = getButton();
			NGUITools.SetActive(button.gameObject, true);
			
			// buttonId is the index in the sorted list, skipped categories included, so ids can
			// have gaps; ToggleButtons matches buttons by this id.
			button.buttonId = i;
			button.orderId = categoryData.order;
			
			
			button.SetCatergoryData(categoryData);
			// Width divides by the full category count, skipped ones included; for example, 1220
			// across 5 categories gives 244 per button and a grid cell of 248.
			button.SetWidth(totalMenuWidth / (categoryList.Count));
			
			button.ToggleButton += ToggleButtons;
		}
		
		BottomMenuGrid.cellWidth = totalMenuWidth / (categoryList.Count) + 4;
		BottomMenuGrid.Reposition();
		
		start = true;
	}
	
	
	ShopBottomMenuButton getButton()
	{
		
		
		foreach (ShopBottomMenuButton button in menuButtons) 
		{
			if (!NGUITools.GetActive(button.gameObject))
			{
				// A reused button is moved back under the grid, because HideButtons reparented it
				// to InactiveContainer.
				button.transform.parent = BottomMenuGrid.transform;
				return button;
			}
		}
		
		GameObject go = NGUITools.AddChild(BottomMenuGrid.gameObject, BottomMenuButton);
		ShopBottomMenuButton menuButton = go.GetComponent<ShopBottomMenuButton>();
		menuButtons.Add(menuButton);
		
		return menuButton;
	}
	
	
	void Update()
	{
		if (start)
		{
			if (frameSkip == 1)
			{
				start = false;
				ShopBottomMenuButton activateButton = null;
				// orgMax tracks the smallest orderId among active buttons, so the tab with the
				// lowest order is the one pressed.
				int orderMax = int.MaxValue;

				foreach (ShopBottomMenuButton button in menuButtons) 
				{
					if (NGUITools.GetActive(button.gameObject) && button.orderId < orderMax)
					{
						orderMax = button.orderId;
						activateButton = button;
					}
				}

				if (activateButton == null)
				{
					Debug.LogWarning("There is no button with orderId bigger than " + orderMax);
					return;
				}
				activateButton.ButtonPressedInstant();
			}
			else
			{
				frameSkip++;
			}
		}
	}
	
	
	public void HideButtons()
	{
		foreach (ShopBottomMenuButton button in menuButtons) 
		{
			button.ToggleButton -= ToggleButtons;
			button.transform.parent = InactiveContainer.transform;
			button.Deactivate(true);
			NGUITools.SetActive(button.gameObject, false);
		}
	}
	
	
	void ToggleButtons(int _activatedButtonId, bool _instant) 
	{
		// Activates the button whose id matches and deactivates every other one, calling each only
		// when its state actually changes.
		foreach (ShopBottomMenuButton button in menuButtons) 
		{
			if (button.buttonId == _activatedButtonId) 
			{
				if (!button.activated)
				{
					button.Activate(_instant);
				}
			} 
			else 
			{
				if (button.activated)
				{
					button.Deactivate(_instant);
				}
			}
		}
	}
	
	
	void OnDestroy()
	{
		foreach (ShopBottomMenuButton button in menuButtons) 
		{
			button.ToggleButton -= ToggleButtons;
		}
	}
	
}
