/*
 * Turns one promotion from server JSON into plain fields, with its targeting rules in a nested
 * ConditionsData. Every key is optional: a missing key leaves the field's initializer or C#
 * default, so bounds read as 0 and strings as empty or null. Localized images are gathered per
 * language key, and panel type and action are parsed from their enum names.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Bounds for player targeting. checkConditions uses each lt/gt pair as a range that only applies
/// when the lt value is nonzero.
/// </summary>
public class ConditionsData {
	public int ltLevel;
	public int gtLevel;
	public long ltChips;
	public long gtChips;
	public int ltGold;
	public int gtGold;
	public int ltSegment;
	public int gtSegment;
	
	/// <summary>
	/// An empty string means the message has no group; the queue check and SaveMessageSeen both
	/// skip empty groups.
	/// </summary>
	public string groupId = string.Empty;
	
	public double ltComfortPrice;
	public double gtComfortPrice;

	public double gtHighestPricePoint;
	public double ltHighestPricePoint;
	
	public bool showInPoker; // Show in Poker Games

	public ConditionsData(JSONObject data)
	{
		// JSON numbers are read from .n and cast, which drops any fraction; for example, 12.9
		// becomes 12.
		if (data.HasField("ltLevel"))
			ltLevel = (int)data["ltLevel"].n;
		if (data.HasField("gtLevel"))
			gtLevel = (int)data["gtLevel"].n;
		if (data.HasField("ltChips"))
			ltChips = (long)data["ltChips"].n;
		if (data.HasField("gtChips"))
			gtChips = (long)data["gtChips"].n;
		if (data.HasField("ltGold"))
			ltGold = (int)data["ltGold"].n;
		if (data.HasField("gtGold"))
			gtGold = (int)data["gtGold"].n;
		if (data.HasField("ltSegment"))
			ltSegment = (int)data["ltSegment"].n;
		if (data.HasField("gtSegment"))
			gtSegment = (int)data["gtSegment"].n;
		if (data.HasField("ltComfortPrice"))
			ltComfortPrice = data["ltComfortPrice"].n;
		if (data.HasField("gtComfortPrice"))
			gtComfortPrice = data["gtComfortPrice"].n;
		if (data.HasField("gtHighestPricePoint"))
			gtHighestPricePoint = data["gtHighestPricePoint"].n;
		if (data.HasField("ltHighestPricePoint"))
			ltHighestPricePoint = data["ltHighestPricePoint"].n;
		if (data.HasField("groupId"))
			groupId = data["groupId"].str;
		
		if (data.HasField("showInPoker"))
			showInPoker = data["showInPoker"].b;
	}
}

/// <summary>
/// One promo as delivered by the server. The same instance is shared by the controller's list and
/// the popup queue.
/// </summary>
public class PromoMessageData {
	
	/// <summary>
	/// The image variant for one language, keyed by languageKey in the two dictionaries below.
	/// </summary>
	public class PromoLocalized
	{
		public string languageKey;
		public int imgId;
		public string url;
	}
	
	public int locationId;
	public int promoImageId;
	public string promoImageUrl = string.Empty;
	public int dealsImageId;
	public string dealsImageUrl = string.Empty;
	public string url;
	public string title;
	public long startTime;
	public long endTime;
	/// <summary>
	/// Length in seconds of a timed offer, counted from startCooldown. A value of 0 makes the promo
	/// untimed in the controller's checks.
	/// </summary>
	public long duration;

	public long _timerStarted;
	public long timerStarted { get { return _timerStarted; } set{_timerStarted = value;} }
	/// <summary>
	/// Start of the timed window in server seconds, or 0 if the window has not started.
	/// </summary>
	public long startCooldown;

	public int messageId;
	/// <summary>
	/// Higher values sort earlier in the controller's list and win in GetPromoMessageWithDuration.
	/// </summary>
	public int priority;
	public string label = string.Empty;
	public bool showDynamically;

	/// <summary>
	/// Stays MESSAGE_PROMO when the JSON has no panelType.
	/// </summary>
	public PanelType panelType = PanelType.MESSAGE_PROMO;
	public MessageAction action = MessageAction.NONE;
	
	public List<string> packages;

	public ConditionsData conditions;

	public string buttonText;
	public string languageKeyButtonText = string.Empty;
	
	public string languageKeyLabel = string.Empty;

	public Dictionary<string, PromoLocalized> imgsPromoLocalized = new Dictionary<string, PromoLocalized>();
	public Dictionary<string, PromoLocalized> imgsDealsLocalized = new Dictionary<string, PromoLocalized>();

	public string couponCode = string.Empty;

	public string discountEngagementLink;
	public string engagementGroup;

	/// <summary>
	/// BOTH serves as a filter value in getPromoMessage, where it matches either of the other
	/// types.
	/// </summary>
	public enum PanelType
	{
		DIRECT_PURCHASE,
		MESSAGE_PROMO,
		BOTH
	}
	public enum MessageAction
	{
		OPEN_SHOP,
		OPEN_SHOP_WITH_GOLD,
		OPEN_SHOP_WITH_CHIPS,
		OPEN_SHOP_WITH_DEALS,
		OPEN_SHOP_WITH_BUNDLES,
		OPEN_SHOP_WITH_HATS,
		OPEN_SHOP_WITH_PINS,
		OPEN_FREE_CURRENCY_MENU,
		OPEN_ACHIEVEMENT_MENU,
		OPEN_FRIENDS_MENU,
		OPEN_POKER_SALOON,
		OPEN_URL,
		OPEN_NOTIFICATION_MENU,
		CLAIM_COUPON_CODE,
		NONE
	}
	
	public PromoMessageData(JSONObject data)
    {
        if (data.HasField("promoImageId"))
            promoImageId = (int)data["promoImageId"].n;
        if (data.HasField("dealsImageId"))
            dealsImageId = (int)data["dealsImageId"].n;
        if (data.HasField("title"))
			title = data["title"].str;
		if (data.HasField("label"))
			label = data["label"].str;
		if (data.HasField("buttonText"))
			buttonText = data["buttonText"].str;
		if (data.HasField("startTime"))
			startTime = (long)data["startTime"].n;
		if (data.HasField("endTime"))
			endTime = (long)data["endTime"].n;
		if (data.HasField("duration"))
			duration = (long)data["duration"].n;
		if (data.HasField("messageId"))
			messageId = (int)data["messageId"].n;
		if (data.HasField("showDynamically"))
			showDynamically = data["showDynamically"].b;
		// Backslashes are stripped from URLs, so an escaped \/ becomes /.
		if (data.HasField("promoImageURL"))
			promoImageUrl = data["promoImageURL"].str.Replace("\\", string.Empty);
		if (data.HasField("dealsImageURL"))
			dealsImageUrl = data["dealsImageURL"].str.Replace("\\", string.Empty);
		if (data.HasField("url"))
			url = data["url"].str.Replace("\\", string.Empty);
		if (data.HasField("locationId"))
			locationId = (int)data["locationId"].n;
		if (data.HasField("couponCode"))
			couponCode = data["couponCode"].str;
		if (data.HasField("languageKeyButtonText"))
			languageKeyButtonText = data["languageKeyButtonText"].str;
		if (data.HasField("languageKeyLabel"))
			languageKeyLabel = data["languageKeyLabel"].str;
		
		// Every entry needs lang, imgid and url. Dictionary.Add throws ArgumentException when two
		// entries share a language key.
		if (data.HasField("promoMultiLangImage") && data ["promoMultiLangImage"].list != null)
		{
			for (int i = 0; i < data ["promoMultiLangImage"].list.Count; i++)
			{
				PromoLocalized promoLocalized = new PromoLocalized();
				promoLocalized.languageKey = data ["promoMultiLangImage"].list [i] ["lang"].str;
				promoLocalized.imgId 		= (int)data ["promoMultiLangImage"].list [i] ["imgid"].n;
				promoLocalized.url 	 		= data ["promoMultiLangImage"].list [i] ["url"].str.Replace ("\\", string.Empty);
				imgsPromoLocalized.Add (promoLocalized.languageKey, promoLocalized);
			}
		}
		
		if (data.HasField("dealsMultiLangImage") && data["dealsMultiLangImage"].list != null)
		{
			for (int i = 0; i < data["dealsMultiLangImage"].list.Count; i++)
			{
				PromoLocalized dealsLocalized = new PromoLocalized();
				dealsLocalized.languageKey = data ["dealsMultiLangImage"].list [i] ["lang"].str;
				dealsLocalized.imgId 		= (int)data ["dealsMultiLangImage"].list [i] ["imgid"].n;
				dealsLocalized.url 	 		= data ["dealsMultiLangImage"].list [i] ["url"].str.Replace ("\\", string.Empty);
				imgsDealsLocalized.Add(dealsLocalized.languageKey, dealsLocalized);
			}
		}
		
		if (data.HasField("engagementGroup"))
			engagementGroup = data["engagementGroup"].str;
		
		if (data.HasField("discountEngagementLink"))
			discountEngagementLink = data["discountEngagementLink"].str;

		// Enum.Parse is case-sensitive here and throws ArgumentException for a name outside the
		// enum.
		if (data.HasField("panelType"))
			panelType = (PanelType) System.Enum.Parse(typeof(PanelType), data ["panelType"].str);
		if (data.HasField("action"))
            action = (MessageAction)System.Enum.Parse(typeof(MessageAction), data["action"].str);
        
        // packages becomes an empty list when the key holds no array, and stays null when the key
        // is absent.
        if (data.HasField("packages"))
        {
            packages = new List<string>();

            List<JSONObject> list = data["packages"].list;
            for (int i = 0; list != null && i < list.Count; i++)
            {
                string tmp = list[i].str;
                packages.Add(tmp);
            }
        }
		
		// conditions stays null when the key is absent. The controller's checks read its fields
		// directly, so every message is expected to carry a conditions object.
		if (data.HasField("conditions"))
		{
			conditions = new ConditionsData(data["conditions"]);
		}
		
		if (data.HasField("priority"))
			priority = (int)data["priority"].n;
		
		// The JSON key is cooldown, but its value is stored in startCooldown, which the controller
		// reads as the start of the timed window.
		if (data.HasField("cooldown"))
			startCooldown = (long)data["cooldown"].n;		
    }
}
