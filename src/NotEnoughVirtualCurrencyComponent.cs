/*
 * Popup telling the player they lack chips or gold. CustomStart unpacks the popup data into a
 * currency type and a subtitle localization key, and Init switches icons and texts for that type.
 * The buttons queue the currency shop on the matching tab, open the free-currency dialog, or
 * close. Every close path in this class notifies ShopController before calling
 * PopupBase.Close(true).
 */
using System;
using UnityEngine;

public class NotEnoughVirtualCurrencyComponent : PopupBase
{
    public const string TYPE_GOLD = "gold";
    public const string TYPE_CHIPS = "chips";

    /// <summary>
    /// Localization keys that callers pass as the subtitle, naming what the currency was needed
    /// for.
    /// </summary>
    public static string NOT_ENOUGE_CHIPS_FOR_ITEM = "notenough_contentchipsitem";
    public static string NOT_ENOUGE_GOLD_FOR_ITEM = "notenough_contentgolditem";

    public static string NOT_ENOUGE_CHIPS_FOR_REBUY = "notenough_contentchipsrebuy";
    public static string NOT_ENOUGE_GOLD_FOR_REBUY = "notenough_contentgoldrebuy";

    public static string NOT_ENOUGE_CHIPS_BUYIN = "notenough_contentchipsbuyin";
    public static string NOT_ENOUGE_CHIPS_FOR_BET = "notenough_contentchipsbet";
    public static string NOT_ENOUGE_CHIPS_FOR_DOUBLE = "notenough_contentchipsdouble";
    public static string NOT_ENOUGE_CHIPS_FOR_SPLIT = "notenough_contentchipssplit";

    public static string NOT_ENOUGE_GOLD_FOR_UNLOCK = "notenough_contentchipsunlock";
    public static string NOT_ENOUGE_GOLD_FOR_CHALLENGE_FEE = "notenough_contentchallengefee";

    public UISprite button1Chip;

    public UISprite button1Gold;

    public UILabel button1Label;

    public UISprite button2Chip;

    public UISprite button2Gold;

    public UILabel button2Label;

    public GameObject freeCurrency;
    public GameObject getCurrency;

    public UIGrid btnGrid;

    public UILabel title;

    public UILabel subtitle;

    public UILabel subsubtitle;

    public System.Action OnClosePressedEvent;

    private string type = TYPE_GOLD;
    private string subtitletext = string.Empty;

    public override void CustomStart(object _object = null)
    {
        // Expects an object[] whose first item is the type ("gold" or "chips") and whose second is
        // a subtitle key; data of another shape fails these casts.
        object[] datas = (object[])_object;

        Init((string)datas[0], (string)datas[1]);
    }

    private void Init(string _type, string _subtitletext = "")
    {
        type = _type;
        // A type other than TYPE_CHIPS or TYPE_GOLD leaves icons and texts as they were, but the
        // type is still stored and reported to analytics.
        switch (type)
        {
            case TYPE_CHIPS:
                button1Chip.enabled = true;
                button1Gold.enabled = false;

                button2Chip.enabled = true;
                button2Gold.enabled = false;

                title.text = Localization.Get("notenough_titlechips");
                button1Label.text = Localization.Get("notenough_getchips");
                button2Label.text = Localization.Get("notenough_freechips");
                subsubtitle.text = Localization.Get("notenough_subcontentchips");
                break;

            case TYPE_GOLD:

                button1Chip.enabled = false;
                button1Gold.enabled = true;

                button2Chip.enabled = false;
                button2Gold.enabled = true;

                title.text = Localization.Get("notenough_titlegold");
                button1Label.text = Localization.Get("notenough_getgold");
                button2Label.text = Localization.Get("notenough_freegold");
                subsubtitle.text = Localization.Get("notenough_subcontentgold");

                break;
        }

        // Players above level 11 lose the free-currency button unless their userSegment is 4, and
        // Reposition closes the gap in the grid. Example: level 12 in segment 4 keeps the button,
        // while level 12 in any other segment loses it.
        if (Singleton<UserGameInfo>.Instance.userSegment != 4)
        {
            //if the player level is higher than 11 the free bonus button should be removed for balance purposes
            if (Singleton<UserGameInfo>.Instance.level > 11)
            {
                freeCurrency.SetActive(false);
                btnGrid.Reposition();
            }
        }

        subtitletext = _subtitletext;
        subtitle.text = Localization.Get(subtitletext);

        Singleton<AnalyticsHandler>.Instance.DeltaScreenEvent("NotEnoughVirtualCurrency", type);
    }

    public void GetCurrency()
    {
        // Chips open CurrencyShop with argument 2 and gold with 1; an unknown type queues nothing
        // but still closes.
        switch (type)
        {
            case TYPE_CHIPS:

                Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", 2);
                Singleton<AnalyticsHandler>.Instance.DeltaNotEnoughVCUIEvent("OpenShop", "OpenShopClick", "ChipsShop", "NotEnoughGoldPopup", subtitletext);

                break;

            case TYPE_GOLD:

                Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", 1);
                Singleton<AnalyticsHandler>.Instance.DeltaNotEnoughVCUIEvent("OpenShop", "OpenShopClick", "GoldShop", "NotEnoughChipsPopup", subtitletext);

                break;
        }

        // This is the class's own Close, so the ShopController notification is sent here too.
        Close();
    }

    public void OpenFreeChipsMenu()
    {
        Singleton<FreeCurrencyController>.Instance.OpenDialog();
        Close();
    }

    public void ClosePressed()
    {
        Singleton<ShopController>.Instance.OnNotEnougeVirtualCurrencyDialogClosed();
        base.Close(true);
    }

    /// <summary>
    /// Declared with new rather than override, so a call made through a PopupBase reference runs
    /// the base Close and skips the ShopController notification.
    /// </summary>
    public new void Close()
    {
        Singleton<ShopController>.Instance.OnNotEnougeVirtualCurrencyDialogClosed();
        base.Close(true);
    }
}
