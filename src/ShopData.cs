/*
 * Holds the shop's catalog state: shop type ids, package tag names, and lists of items, discounts,
 * inventory, categories and packages. Each list is filled from a list of JSON objects by building
 * one data object per entry. Most Update methods clear their list first, so a call replaces the
 * contents rather than adding to them.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopData
{
	/// <summary>
	/// Shop type ids that the popup, the tiles and the toggle button switch on.
	/// </summary>
	public const int CHIPS = 2;
	public const int GOLD = 1;

	/// <summary>
	/// Tag strings for package lookups; the popup passes the same literal values.
	/// </summary>
	public const string CHIPS_SHOP_PACKAGES = "chipsShopPackage";
	public const string GOLD_SHOP_PACKAGES = "goldShopPackage";
	public const string REVENGE_PACKAGES = "revengePackage";

	public List<ItemData> itemList = new List<ItemData>();
	public List<InventoryData> inventoryList = new List<InventoryData>();
	public List<DiscountData> discountList = new List<DiscountData>();
	public List<CategoryData> categoryList = new List<CategoryData>();
	public List<PackageData> packageList = new List<PackageData>();
	public List<PackageData> packageBaseList = new List<PackageData>();
	
	/// <summary>
	/// Returns the same list instance, which now includes the added entry.
	/// </summary>
	public List<InventoryData> UpdatedInventoryListWithItem(InventoryData _id)
	{
		AddItemToInventory(_id);
		
		return inventoryList;
	}
	
	public void AddItemToInventory(InventoryData _id)
	{
		inventoryList.Add(_id);
	}
	
	public void UpdateItemList(List<JSONObject> data)
	{
		itemList.Clear();
		
		foreach (JSONObject jsonObject in data)
		{
			ItemData itemData = new ItemData(jsonObject);
			
			itemList.Add(itemData);
		}
	}
	
	public void UpdateDiscountList(List<JSONObject> data)
	{
		discountList.Clear();
		
		foreach (JSONObject jsonObject in data)
		{
			DiscountData discountData = new DiscountData(jsonObject);
			
			discountList.Add(discountData);
		}
	}
	
	public void UpdateInventoryList(List<JSONObject> data)
	{
		inventoryList.Clear();
		
		foreach (JSONObject jsonObject in data)
		{
			InventoryData inventoryData = new InventoryData(jsonObject);
			
			inventoryList.Add(inventoryData);
		}
	}

	public void UpdatePackageList(List<JSONObject> data)
	{
		// Unlike the other Update methods, this one appends without clearing, so repeated calls
		// keep the earlier packages.
		foreach (JSONObject jsonObject in data)
		{
			PackageData packageData = new PackageData(jsonObject);
			
			packageList.Add(packageData);
		}
	}

	public void UpdatePackageBaseList(List<JSONObject> data)
	{
		packageBaseList.Clear();
		
		foreach (JSONObject jsonObject in data)
		{
			PackageData packageData = new PackageData(jsonObject);
			
			packageBaseList.Add(packageData);
		}
	}
	
	public void UpdateCategoryList(List<JSONObject> data)
	{
		categoryList.Clear();
		
		foreach (JSONObject jsonObject in data)
		{
			CategoryData categoryData = new CategoryData(jsonObject);
			
			categoryList.Add(categoryData);
		}
	}
}
