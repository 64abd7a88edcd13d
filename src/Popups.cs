/*
 * Collects string constants whose values name menus, popups, notifications and similar screens, so
 * other code can refer to them as Popups.NAME instead of repeating the literal text. The class
 * holds nothing else, so it keeps no state and runs no code of its own.
 */
using UnityEngine;

/// <summary>
/// Inheriting MonoBehaviour lets it sit on a GameObject, but const members are static by nature, so
/// reading them never needs an instance.
/// </summary>
public class Popups : MonoBehaviour
{
    /// <summary>
    /// Being const, each value is copied into the code that reads it at compile time, so changing a
    /// value here requires rebuilding every assembly that uses it.
    /// </summary>
    public const string FRIENDS_MENU = "FriendsMenu";
    public const string REQUEST_TABLE_POPUP = "RequestTablePopup";
    public const string SELECT_LANGUAGE_POPUP = "SelectLanguagePopup";
    public const string CHOOSE_ACCOUNT_POPUP = "ChooseAccountPopup";
    public const string ACHIEVEMENT_MENU = "AchievementMenu";
    public const string INVENTORY_MENU = "InventoryMenu";
    public const string NOTIFICATION_MENU = "NotificationMenu";
    public const string SETTINGS_MENU = "SettingsMenu";
    public const string HANDRANK_MENU = "HandRankMenu";
    public const string QUITGAME_POPUP = "QuitGamePopup";
    public const string FREECURRENCY_MENU = "FreeCurrencyMenu";
    public const string PROFILE_MENU = "ProfileMenu";
    public const string ENTERNAME_POPUP = "EnterNamePopup";
    public const string BADUSERNAME_POPUP = "BadUserNamePopup";
    public const string RATEGAME_POPUP = "RateGamePopup";
    public const string REPORTNAME_POPUP = "ReportNamePopup";
    public const string CONNECTTOFACEBOOK_POPUP = "ConnectToFacebookPopup";
    public const string CONNECTEMAIL_POPUP = "ConnectEmailPopup";
    public const string INVITEFRIENDS_POPUP = "InviteFriendsPopup";
    public const string NOTENOUGHVIRTUALCURRENCY_POPUP = "NotEnoughVirtualCurrencyPopup";
    public const string SHAREIMAGE_POPUP = "ShareImagePopup";
    public const string SELECTBUYIN_POPUP = "SelectBuyinPopup";
    public const string SALOONINFO_POPUP = "SaloonInfoPopup";
    public const string SITNGORESULT_POPUP = "SitNGoResultPopup";
    public const string ITEMBOUGHT_POPUP = "ItemBoughtPopup";
    public const string SALOONCLOSED_POPUP = "SaloonClosedPopup";
    public const string HATSELECTION_POPUP = "HatSelectionPopup";
    public const string LEADERBOARDRESULTS_POPUP = "LeaderboardResultsPopup";
    public const string LEADERBOARD_MENU = "LeaderboardMenu";
    public const string LEADERBOARDBW_POPUP = "LeaderboardBwPopup";
    public const string POKERCHAT_MENU = "PokerChatMenu";
    public const string BIGWINCOOLDOWN_POPUP = "BigWinCoolDownPopup";
    public const string EXITSALOON_POPUP = "ExitSaloonPopup";
    public const string SHOP_MENU = "ShopMenu";
    public const string UNLOCKEDFEATURE_POPUP = "UnlockedFeaturePopup";
    public const string BLACKJACKINFO_POPUP = "BlackjackInfoPopup";
    public const string PAYMENTINFO_POPUP = "PaymentInfoPopup";
    /// <summary>
    /// Unlike its neighbours, this value has no Popup ending, so any code matching on text must use
    /// the value as written rather than the constant's name.
    /// </summary>
    public const string CURRENCYSHOP_POPUP = "CurrencyShop";
    /// <summary>
    /// The constant says CREATE while its value says Register; only the value is what reading code
    /// receives.
    /// </summary>
    public const string LOGIN_OR_CREATE_POPUP = "LoginOrRegisterPopup";
    public const string NEW_CHOOSE_ACCOUNT_POPUP = "NewChooseAccountPopup";
    public const string CHOOSE_ACCOUNT_CONFIRM = "ChooseAccountConfirm";
    public const string CONFIRM_JOINGAME = "ConfirmJoinGame";
    public const string REFERRAL_MENU = "ReferralMenu";
    public const string REFER_FRIEND_MENU = "ReferFriendMenu";
    /// <summary>
    /// Both of these constant names use the SPNNING spelling, which callers must type exactly,
    /// while their values spell out Spinning.
    /// </summary>
    public const string SPNNING_WHEEL_POPUP = "SpinningWheel";
    public const string SPNNING_BONUS_POPUP = "SpinningBonus";
    public const string REVENGE_POPUP = "RevengePopup";
    public const string CONFIRMATION_POPUP = "ConfirmationPopup";
    public const string CLAIM_COUPON = "ClaimCouponPopup";
    public const string ADD_FRIEND_POPUP = "AddFriendPopup";
    public const string SALOON_SELECT_POPUP = "SaloonSelectPopup";
    public const string TOP_SCREEN_NOTIFICATION = "TopScreenNotification";
    public const string CHEST_ANIMATION_REWARD = "ChestAnimationReward";
    /// <summary>
    /// Nothing in this class limits this constant to debug builds; it is compiled like all the
    /// others.
    /// </summary>
    public const string DEBUG_OFFER = "DebugOffer";
}
