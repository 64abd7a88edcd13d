/*
 * Plain shop records for items, packages, discounts, tags, inventory entries, categories and
 * special offers, built from parsed JSON. Each JSON constructor copies only the keys present, so
 * missing keys leave defaults such as -1, "UNKNOWN" or empty strings in place. Numbers are cast
 * from the JSON value, truncating any fraction. PackageData's helpers turn its item ids into
 * ItemData through ShopController to compute price values. CategoryData parses its nested children
 * recursively.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

using com.norvira.gop_tt.communications.api;
using com.norvira.gop_tt.communications;



/// <summary>
/// One shop item. The JSON constructor never sets onSale, mostSold, packageData, userOwns or
/// userOwnsAmount, so these keep their defaults unless assigned after construction.
/// </summary>
public class ItemData
{
	public enum ConsumableType
	{
		xp_doubler,
		bust_booster,
		rebuy,
	}

	public bool   shopActive      = false;
	public bool   isPackage       = false;
	public bool   onSale          = false;
	public bool   canBeGifted     = false;
	public bool   isFreeGift      = false;
	public bool   mostSold        = false;
	public bool   bestValue       = false;
	public int    fakePercentage  = 0;
	public int    fakeAmount      = 0;

	public PackageData packageData = null;

	public bool userOwns          = false;
	public int  userOwnsAmount    = 0;

	// Item Identifiers
	public string appearanceType          = "UNKNOWN";
	public string currencyType            = "UNKNOWN";

	public string consumableType          = "UNKNOWN";
	public string timedConsumableType     = "UNKNOWN";

	/// <summary>
	/// -1 here and in the other int fields marks a value the JSON did not supply.
	/// </summary>
	public int    itemId                  = -1;
    public int    amount                  = -1;

	public int    baseItemId              = -1;

	public string name                    = "UNKNOWN";
	public string description             = "UNKNOWN";
	public string gender                  = "UNKNOWN";

	public int    level                   = -1;

	public List<int> tags                 = new List<int>();

	public int    shopPriceValue          = -1;
	public int    shopPriceType           = -1;

	public int    image                   = -1;
	public int    offerImageId            = -1;
	public string imageUrl                = string.Empty;
	public string offerImageUrl           = string.Empty;

	public string type                    = "UNKNOWN";

	public int    unlockPriceValue        = -1;
	public int    unlockPriceType         = -1;

	public Dictionary<int,int> priority   = new Dictionary<int,int>();

	public string languageKeyName         = string.Empty;
	public string languageKeyDescription  = string.Empty;

	public string animatedAssetIdentifier = "UNKNOWN";

	/// <summary>
	/// Stays fully transparent unless a non-empty shirtColor string is parsed, which yields an
	/// opaque color.
	/// </summary>
	public Color shirtColor = new Color(0,0,0,0);

	public ItemData(){}
	
	/// <summary>
	/// Assumes each present key has the JSON type its field reads: .str for text, .n for numbers,
	/// .b for flags and .list for arrays.
	/// </summary>
	public ItemData(JSONObject _data)
	{
		if(_data.HasField("appearanceType"))
			appearanceType = _data["appearanceType"].str;

		if(_data.HasField("currencyType"))
			currencyType = _data["currencyType"].str;

		if(_data.HasField("timedConsumableType"))
			timedConsumableType = _data["timedConsumableType"].str;

		if(_data.HasField("consumableType"))
			consumableType = _data["consumableType"].str;

		// The cast truncates toward zero, so 12.9 becomes 12.
		if(_data.HasField("itemId"))
			itemId = (int)_data["itemId"].n;

		if(_data.HasField("amount"))
			amount = (int)_data["amount"].n;

		if(_data.HasField("baseItemId"))
			baseItemId = (int)_data["baseItemId"].n;

		if(_data.HasField("name"))
			name = _data["name"].str;

		if(_data.HasField("description"))
			description = _data["description"].str;

		if(_data.HasField("gender"))
			gender = _data["gender"].str;

		if(_data.HasField("level"))
			level = (int)_data["level"].n;

		if(_data.HasField("shopActive"))
			shopActive = _data["shopActive"].b;

		if(_data.HasField("shopPriceValue"))
			shopPriceValue = (int)_data["shopPriceValue"].n;

		if(_data.HasField("shopPriceType"))
			shopPriceType = (int)_data["shopPriceType"].n;

		if(_data.HasField("image"))
			image = (int)_data["image"].n;

		if(_data.HasField("offerImageId"))
			offerImageId = (int)_data["offerImageId"].n;

		// Backslashes are stripped, so an escaped path such as a\/b.png is stored as a/b.png.
		if(_data.HasField("imageUrl"))
			imageUrl = _data["imageUrl"].str.Replace("\\", string.Empty);

		if(_data.HasField("offerImageUrl"))
			offerImageUrl = _data["offerImageUrl"].str.Replace("\\", string.Empty);

		if(_data.HasField("type"))
			type = _data["type"].str;

		if(_data.HasField("unlockPriceValue"))
			unlockPriceValue = (int)_data["unlockPriceValue"].n;

		if(_data.HasField("unlockPriceType"))
			unlockPriceType = (int)_data["unlockPriceType"].n;

		if(_data.HasField("bestValue"))
			bestValue = _data["bestValue"].b;

		if(_data.HasField("isPackage"))
			isPackage = _data["isPackage"].b;

		if(_data.HasField("canBeGifted"))
			canBeGifted = _data["canBeGifted"].b;

		if(_data.HasField("isFreeGift"))
			isFreeGift = _data["isFreeGift"].b;

		if(_data.HasField("animatedAssetIdentifier"))
			animatedAssetIdentifier = _data["animatedAssetIdentifier"].str;

		if(_data.HasField("fakePercentage"))
			fakePercentage = (int)_data["fakePercentage"].n;

		if(_data.HasField("fakeAmount"))
			fakeAmount = (int)_data["fakeAmount"].n;

		if(_data.HasField("languageKeyName"))
			languageKeyName = _data["languageKeyName"].str;

		if(_data.HasField("languageKeyDescription"))
			languageKeyDescription = _data["languageKeyDescription"].str;

		if(_data.HasField("shirtColor"))
		{
			string hexColor = _data["shirtColor"].str;
			// An empty color string is skipped rather than passed to HexToColor, whose Substring
			// calls need at least six characters.
			if(!string.IsNullOrEmpty(hexColor))
				shirtColor = HexToColor(hexColor);
		}

		if(_data.HasField("tags"))
		{
			List<JSONObject> tagList = _data["tags"].list;

			for (int i=0; i<tagList.Count; i++) 
				tags.Add((int)tagList[i].n);
		}

		if (_data.HasField("priority"))
		{
			// ToDictionary yields string pairs, and each side is parsed with int.Parse, which
			// throws on non-numeric text. Dictionary.Add throws if two keys parse to the same
			// number, as "1" and "01" would.
			Dictionary<string, string> priorityMap = _data["priority"].ToDictionary();
			if(priorityMap != null)
			 	foreach (KeyValuePair<string, string> pair in priorityMap)
			 		priority.Add(int.Parse(pair.Key), int.Parse(pair.Value));
		}
	}

	/// <summary>
	/// Reads the first six characters as three hexadecimal pairs for red, green and blue, and sets
	/// alpha to 255. For example, "FF8000" gives (255, 128, 0). Shorter strings make Substring
	/// throw.
	/// </summary>
	Color HexToColor(string hex)
	{
		byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
		return new Color32(r,g,b, 255);
	}
}

/// <summary>
/// A purchasable package: its own price, texts and artwork, plus the ids of the items it contains,
/// which the helper methods resolve through ShopController.
/// </summary>
public class PackageData {

	public int packageId 				= 0;
	public string name 					= null;
	public string description 			= null;
	/// <summary>
	/// Backing field for sku; the JSON constructor writes it through the sku setter.
	/// </summary>
	public string _sku 					= null;
	public int displayOrder				= 0;

	public string dollarPrice			= null;
	public int discountPercentage		= 0;

	public List<int> items 				= new List<int>();
	public List<int> packageContainers 	= new List<int>();

	public int imageId 					= -1;

	public string   currency 			= string.Empty;
	public string   currencyPrice 		= string.Empty;

	public List<string> tags 			= new List<string>();
	public List<int> userSegmentIds 	= new List<int>();

	public PackageData() { }

	public PackageData(JSONObject _data) {
		if (_data.HasField("packageId"))
			packageId = (int)_data["packageId"].n;

		if(_data.HasField("displayOrder"))
			displayOrder = ((int)_data["displayOrder"].n);

		if (_data.HasField("name"))
			name = _data["name"].str;

		if (_data.HasField("description"))
			description = _data["description"].str;

		if(_data.HasField("sku"))
			sku = _data["sku"].str;

		if (_data.HasField("dollarPrice"))
			dollarPrice = _data["dollarPrice"].str;

		if(_data.HasField("discountPercentage"))
			discountPercentage = ((int)_data["discountPercentage"].n);

		if(_data.HasField("imageId"))
			imageId = ((int)_data["imageId"].n);

		if(_data.HasField("currency"))
			currency = _data["currency"].str;

		if(_data.HasField("currencyPrice"))
			currencyPrice = _data["currencyPrice"].str;

		// The JSON key itemList fills items with item ids.
		if(_data.HasField("itemList"))
		{
			List<JSONObject> itemList = _data["itemList"].list;
			for (int i=0; i<itemList.Count; i++)
				items.Add((int)itemList[i].n);
		}

		if(_data.HasField("tags"))
		{
			List<JSONObject> tagList = _data["tags"].list;
			for (int i=0; i<tagList.Count; i++)
				tags.Add(tagList[i].str);
		}

		if(_data.HasField("userSegmentIds"))
		{
			List<JSONObject> packageUserSegmentIds = _data["userSegmentIds"].list;
			for (int i=0; i<packageUserSegmentIds.Count; i++)
				userSegmentIds.Add((int)packageUserSegmentIds[i].n);
		}
		
		// The JSON key packageContainerList fills packageContainers with container ids.
		if(_data.HasField("packageContainerList"))
		{
			List<JSONObject> containerList = _data["packageContainerList"].list;
			for (int i=0; i<containerList.Count; i++)
				packageContainers.Add((int)containerList[i].n);
		}
	}

	/// <summary>
	/// Returns the stored value with backslashes removed, but only when it contains "http"; any
	/// other value is returned as is. Expects a value to have been set, since Contains is called on
	/// it.
	/// </summary>
	public string sku{
		get{
			if (_sku.Contains ("http")) {
				return _sku.Replace ("\\", string.Empty);
			} else {
				return _sku;
			}
		}
		set {
			_sku = value;
		}
	}
	
	/// <summary>
	/// Resolves the contained item ids through ShopController and returns the first result; an
	/// empty result makes the index throw.
	/// </summary>
	public ItemData GetFirstItem()
	{
		List<ItemData> itemList = new List<ItemData>();
		itemList = ShopController.Instance.GetItems(items);

		ItemData item = itemList[0];

		return item;
	}
	
	/// <summary>
	/// Turns the dollar price text into cents by deleting the decimal point, so "4.99" gives 499.
	/// This holds only when the text has exactly two decimals. The int result is returned as a
	/// float.
	/// </summary>
	public float GetDolarValueInCents()
	{
		return Convert.ToInt32(dollarPrice.Replace (".", string.Empty));
	}
	
	/// <summary>
	/// Chips per cent for the first contained item. With amount 50000 and dollarPrice "4.99", the
	/// result is 50000 / 499.0 ≈ 100.2, in floating point because the divisor is a float. Returns 0
	/// when the first item's currencyType is still "UNKNOWN".
	/// </summary>
	public float GetChipsPerCentValue()
	{
		List<ItemData> itemList = new List<ItemData>();
		float chipsValue = 0;
		
		itemList = ShopController.Instance.GetItems(items);
		
		ItemData item = itemList[0];
		if (item.currencyType != "UNKNOWN") 
		{
			chipsValue = item.amount / GetDolarValueInCents ();
		}
		
		return chipsValue;
	}
	
	/// <summary>
	/// Uses the same lookup and currency check as GetChipsPerCentValue, but returns the first
	/// item's raw amount.
	/// </summary>
	public float GetChipsValue()
	{
		List<ItemData> itemList = new List<ItemData>();
		float chipsValue = 0;
		
		itemList = ShopController.Instance.GetItems(items);
		
		ItemData item = itemList[0];
		if (item.currencyType != "UNKNOWN") 
		{
			chipsValue = item.amount;
		}
		
		return chipsValue;
	}
}

/// <summary>
/// A discount on one item, with its original and new price, start and end values, and the user
/// segments it targets.
/// </summary>
public class DiscountData {
	
		public int    percentage 	  = 0;
		public int	  newAmount  	  = 0;

		public bool   bestDeal 		  = false;
		/// <summary>
		/// Null only after the parameterless constructor; the JSON constructor always assigns a
		/// list, which is empty if userSegments is absent.
		/// </summary>
		public List<int> userSegments = null;
		
		public int    itemId 		  = -1;
		public string desc 			  = "UNKNOWN";
		public string discountIndicator 	= "UNKNOWN";
		
		public int    orgPrice 		= -1;
		public int    newPrice 		= -1;
		public long   startDate	 		= -1;
		public long   endDate 			= -1;

		public string engagementGroup = "NONE";
		
		public DiscountData() {
		
		}
		
		public DiscountData(JSONObject _data) {
				if(_data.HasField("itemId"))
						itemId = ((int)_data["itemId"].n);
				if(_data.HasField("desc"))
						desc = _data["desc"].str;
				if(_data.HasField("discountIndicator"))
						discountIndicator = _data["discountIndicator"].str;

				if(_data.HasField("orgPrice"))
						orgPrice = ((int)_data["orgPrice"].n);
				if(_data.HasField("newPrice"))
						newPrice = ((int)_data["newPrice"].n);
				// Read as long from the numeric value; keeps -1 when absent.
				if(_data.HasField("startDate"))
						startDate = ((long)_data["startDate"].n);
				if(_data.HasField("endDate"))
						endDate = ((long)_data["endDate"].n);

				if(_data.HasField("percentage"))
						percentage = ((int)_data["percentage"].n);
				if(_data.HasField("newAmount"))
						newAmount = ((int)_data["newAmount"].n);

				if(_data.HasField("bestDeal"))
						bestDeal = _data["bestDeal"].b;
				if(_data.HasField("engagementGroup"))
						engagementGroup = _data["engagementGroup"].str;

				userSegments = new List<int>();
				if(_data.HasField("userSegments"))
				{
						List<JSONObject> userSegmentList = _data["userSegments"].list;
						for (int i=0; i<userSegmentList.Count; i++)
								userSegments.Add((int)userSegmentList[i].n);
				}
		}
}

/// <summary>
/// Tag record; absent keys keep -1 and "UNKNOWN".
/// </summary>
public class TagData {
	public int 		tagId 		 = -1;
	public string 	name  		 = "UNKNOWN";
	public string 	description  = "UNKNOWN";
	public int 		image 		 = -1;
	
	public TagData() {
		
	}
	
	public TagData(JSONObject _data) {
		if(_data.HasField("tagId"))
			tagId = ((int)_data["tagId"].n);
		if(_data.HasField("name"))
			name = _data["name"].str;
		if(_data.HasField("description"))
			description = _data["description"].str;
		if(_data.HasField("image"))
			image = ((int)_data["image"].n);
	}
}

/// <summary>
/// How many of an item a user holds; each field is -1 when absent.
/// </summary>
public class InventoryData {
		public int userId 		= -1;
		public int itemId 		= -1;
		public int amount 		= -1;

		public InventoryData() {
		}

		public InventoryData(JSONObject _data) {
				if(_data.HasField("userId"))
						userId = ((int)_data["userId"].n);
				if(_data.HasField("itemId"))
						itemId = ((int)_data["itemId"].n);
				if(_data.HasField("amount"))
						amount = ((int)_data["amount"].n);
		}
}

/// <summary>
/// A shop category node with display colors, tag and package container ids, and nested child
/// categories.
/// </summary>
public class CategoryData {
	public int 		catId 		 = -1;
	public string 	name  		 = "UNKNOWN";
	public string 	description  = "UNKNOWN";
	public int 		image 		 = -1;
	public int 		order	 	= 0;
	
	public string type = "UNKNOWN";
	
	public List<int> tags  = new List<int>();
	public List<int> packageContainers  = new List<int>();
	public List<CategoryData> children = new List<CategoryData>();
	
	/// <summary>
	/// The three colors default to opaque white and change only for non-empty hex strings.
	/// </summary>
	public Color  headerColor = new Color(1,1,1,1);
	public Color  buttonColor = new Color(1,1,1,1);
	public Color  backdropColor = new Color(1,1,1,1);

	public int 		parentId 	 = -1;

	public string   languageKeyLabel = string.Empty;
	
	
	public CategoryData() {
		
	}
	
	public CategoryData(JSONObject _data) {
		if(_data.HasField("catId"))
			catId = ((int)_data["catId"].n);
		// The JSON key label fills name.
		if(_data.HasField("label"))
			name = _data["label"].str;
		if(_data.HasField("description"))
			description = _data["description"].str;
		if(_data.HasField("image"))
			image = ((int)_data["image"].n);
		if(_data.HasField("order"))
			order = ((int)_data["order"].n);
		
		if(_data.HasField("headerColor"))
		{
			string hexColor = _data["headerColor"].str;
			if(!string.IsNullOrEmpty(hexColor))
				headerColor = HexToColor(hexColor);
		}

		if(_data.HasField("buttonColor"))
		{
			string hexColor = _data["buttonColor"].str;
			if(!string.IsNullOrEmpty(hexColor))
				buttonColor = HexToColor(hexColor);
		}

		if(_data.HasField("backdropColor"))
		{
			string hexColor = _data["backdropColor"].str;
			if(!string.IsNullOrEmpty(hexColor))
				backdropColor = HexToColor(hexColor);
		}
		
		if(_data.HasField("tags"))
		{
			List<JSONObject> tagList = _data["tags"].list;
			
			for (int i=0; i<tagList.Count; i++) 
				tags.Add((int)tagList[i].n);
		}
		
		// Each child is parsed with this same constructor, so the whole subtree is built eagerly.
		// parentId is read from the JSON, not set from this nesting.
		if(_data.HasField("children")) 
		{
			List<JSONObject> childList = _data["children"].list;
			for (int i=0; i<childList.Count; i++) 
			{
				CategoryData child = new CategoryData(childList[i]);
				children.Add(child);
			}
		}
		
		if (_data.HasField("packageContainers")) 
		{
			List<JSONObject> containerList = _data["packageContainers"].list;
			for (int i=0; i<containerList.Count; i++) 
			{
				packageContainers.Add((int)containerList[i].n);
			}
		}
		
		if (_data.HasField("parentId")) 
			parentId = ((int)_data["parentId"].n);

		if(_data.HasField("languageKeyLabel"))
			languageKeyLabel = _data["languageKeyLabel"].str;
	}

	/// <summary>
	/// Same conversion as ItemData.HexToColor: the first six characters become the RGB pairs, with
	/// alpha 255.
	/// </summary>
	Color HexToColor(string hex)
	{
		byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
		return new Color32(r,g,b, 255);
	}
}

/// <summary>
/// A timed special offer: display texts with their localization keys, image paths, an optional
/// nested PackageData, duration fields and the shop tabs it appears on.
/// </summary>
public class SpecialOfferData
{	
	public long duration         = 0;
	public double durationStartTime     = 0;

	public PackageData packageData      = null;

	public long offerId 		= 0;
	public string referenceName = string.Empty;
	public string offerType     = string.Empty;

	public string title         = string.Empty;
	public string titleLangKey  = string.Empty;

	public string subTitle      = string.Empty;
	public string subTitleLangKey = string.Empty;

	public string value         = string.Empty;
	public string valueLangKey  = string.Empty;

	public string dealsText     = string.Empty;
	public string dealsTextLangKey   = string.Empty;

	/// <summary>
	/// Colors are kept as the raw strings from JSON and are not converted to Color here.
	/// </summary>
	public string titleColor    = string.Empty;
	public string subTitleColor = string.Empty;
	public string valueColor    = string.Empty;
	/// <summary>
	/// Has a non-empty default, unlike the other colors; the JSON key durationColor overrides it.
	/// </summary>
	public string timerTxtColor = "34302f";

	public string topGradientColor = string.Empty;
	public string bottomGradientColor = string.Empty;
	
	public string buttonLeftColor = string.Empty;
	public string buttonRightColor = string.Empty;

	public string imageUrl      = string.Empty;
	public string dealsImageUrl = string.Empty;

	public string dealsBackgroundColor = string.Empty;
	public string dealsStripeColor = string.Empty;
	public string dealsTextColor = string.Empty;

	public string topLineNotification = string.Empty;
	public string topLineNotificationLangKey = string.Empty;

	public List<string> shopTabs = new List<string>();

	public SpecialOfferData() { }

	public SpecialOfferData(JSONObject data)
	{
		Debug.LogError("data:" + data.ToString());
		if(data.HasField("type"))
		{
			offerType = data["type"].str;
		}
		// The JSON key referenceText fills referenceName, just as type fills offerType.
		if (data.HasField("referenceText"))
		{
			referenceName = data["referenceText"].str;
		}
		if (data.HasField("title"))
		{
			title = data["title"].str;
		}
		if (data.HasField("titleLangKey"))
		{
			titleLangKey = data["titleLangKey"].str;
		}
		if (data.HasField("subTitle"))
		{
			subTitle = data["subTitle"].str;
		}
		if (data.HasField("subTitleLangKey"))
		{
			subTitleLangKey = data["subTitleLangKey"].str;
		}
		if (data.HasField("value"))
		{
			value = data["value"].str;
		}
		if (data.HasField("valueLangKey"))
		{
			valueLangKey = data["valueLangKey"].str;
		}

		if (data.HasField("dealsStripeColor"))
		{
			dealsStripeColor = data["dealsStripeColor"].str;
		}
		if (data.HasField("dealsBackgroundColor"))
		{
			dealsBackgroundColor = data["dealsBackgroundColor"].str;
		}
		if (data.HasField("dealsTextColor"))
		{
			dealsTextColor = data["dealsTextColor"].str;
		}
		if (data.HasField("dealsTextLangKey"))
		{
			dealsTextLangKey = data["dealsTextLangKey"].str;
		}
		if (data.HasField("dealsText"))
		{
			dealsText = data["dealsText"].str;
		}
		if (data.HasField("dealsImageUrl"))
		{
			dealsImageUrl = data["dealsImageUrl"].str.Replace("\\", string.Empty);
		}

		if (data.HasField("imageUrl"))
		{
			imageUrl = data["imageUrl"].str.Replace("\\", string.Empty);
		}

		if(data.HasField("topLineNotification"))
		{
			topLineNotification = data["topLineNotification"].str;
		}
		if(data.HasField("topLineNotificationLangKey"))
		{
			topLineNotificationLangKey = data["topLineNotificationLangKey"].str;
		}

		if (data.HasField("durationColor"))
		{
			timerTxtColor = data["durationColor"].str;
		}
		if (data.HasField("valueColor"))
		{
			valueColor = data["valueColor"].str;
		}
		if (data.HasField("titleColor"))
		{
			titleColor = data["titleColor"].str;
		}
		if (data.HasField("subTitleColor"))
		{
			subTitleColor = data["subTitleColor"].str;
		}
		if (data.HasField("topGradientColor"))
		{
			topGradientColor = data["topGradientColor"].str;
		}
		if (data.HasField("bottomGradientColor"))
		{
			bottomGradientColor = data["bottomGradientColor"].str;
		}
		if (data.HasField("buttonLeftColor"))
		{
			buttonLeftColor = data["buttonLeftColor"].str;
		}
		if (data.HasField("buttonRightColor"))
		{
			buttonRightColor = data["buttonRightColor"].str;
		}

		// Parsed with the PackageData JSON constructor, so all its defaults and rules apply.
		if (data.HasField("packageData"))
		{
			packageData = new PackageData(data["packageData"]);
		}
		if(data.HasField("duration"))
		{
			duration = (long)data["duration"].n;
		}
		if(data.HasField("durationStartTime"))
		{
			// Cast to long before being stored in the double field, so any fraction is dropped.
			durationStartTime = (long)data["durationStartTime"].n;
		}
		if (data.HasField("offerId"))	{
			offerId = (long)data["offerId"].n;
		}
		
		if(data.HasField("shopTab"))
		{
			// The JSON key is shopTab, and each entry is lowercased before it is stored.
			List<JSONObject> shopTabJson = data["shopTab"].list;
			for (int i = 0; i < shopTabJson.Count; i++) 
			{
				shopTabs.Add(shopTabJson[i].str.ToLower());
			}
		}
	}

	/// <summary>
	/// Exact, case-sensitive match against the lowercased names, so "Chips" never matches while
	/// "chips" can.
	/// </summary>
	public bool HasShopTab(string tab)
	{
		return shopTabs.IndexOf(tab) != -1;
	}
}
