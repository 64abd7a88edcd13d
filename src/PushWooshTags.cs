/*
 * Holds string names for user tags such as player level, currencies and username; the values are
 * the keys exactly as spelled, with both spaced and camel-case forms.
 */
using UnityEngine;

public class PushWooshTags 
{
	// User Tags
	public static string PLAYER_LEVEL = "Player Level";
	public static string GENDER = "Gender";
	public static string HARD_CURRENCY = "Hard Currency";
	public static string SHOP_ITEMS_BOUGHT = "Shop items bought";
	public static string SOFT_CURRENCY = "Soft Currency";
	public static string TOTAL_AMOUNT_OF_HARD_CURRENCY_BOUGHT = "Total Amount of Hard Currency Bought";
	public static string TOTAL_AMOUNT_OF_SOFT_CURRENCY_BOUGHT = "Total Amount of Soft Currency Bought";
	public static string USERNAME = "userName";
	public static string USER_SEGMENT = "userSegment";
	public static string FC_CONNECT = "HasFbConnected";
	public static string XP_PERCENTAGE = "xpPercentage";
}
