/*
 * Names notification kinds as string constants; because they are const, C# copies each value into
 * the code that uses it when compiling, so changing one means rebuilding that code.
 */
using UnityEngine;

public class NotificationTypes
{
	public const string REQUEST				= "req";

	public const string INFO				= "info";

	/// <summary>
	/// Values mix spaced phrases, joined words and underscores, so each must be spelled exactly as
	/// written.
	/// </summary>
	public const string BIG_WIN				= "big win";
	public const string NICKNAME_OFFENSIVE	= "nickname offensive";
	public const string GIFT                = "gift";
	public const string FREEGIFT            = "freegift";
	public const string FRIENDREQUEST       = "friendreq";
	public const string GAMEINVITE          = "gameinvite";
	public const string GAME_INVITE_REQUEST = "gameinviterequest";
	public const string BIGWIN_ALMOST_WON   = "big win almost won";

	public const string FB_MIGRATION_REWARD = "facebook migration reward";

	public const string AREA_LEADERBOARD_REWARD = "area leader board reward";

	public const string ELITE_STATUS_GIFT	= "elite_status_gift";


}
