/*
 * Switches the shop button between a normal look and an "update" look in response to
 * ShopController events. Awake subscribes and shows the normal look, and OnDestroy unsubscribes. A
 * triggered special offer shows the update holder and the label. An offer ending, the shop closing
 * or a press on this button returns the normal look, but the label stays until CloseLabel hides
 * it.
 */
using UnityEngine;

public class ShopButton : MonoBehaviour 
{
    public GameObject baloon;
    public GameObject updateHolder;
    public GameObject normalHolder;
    public UISprite fill;
    public GameObject label;

    void Awake()
    {
        // Removed in OnDestroy.
        Singleton<ShopController>.Instance.OnSpecialOfferTriggered += ShopUpdateDisplay;
        Singleton<ShopController>.Instance.OnSpecialOfferEnded += ShowNormalShopButton;
        Singleton<ShopController>.Instance.OnShopClosedEvent += ShowNormalShopButton;

        // Always starts in the normal look, even if an offer is already running.
        ShowNormalShopButton();
    }

    void OnDestroy()
    {
        // HasInstance is checked so teardown does not reach for the controller once it no longer
        // exists.
        if (Singleton<ShopController>.HasInstance())
        {
            Singleton<ShopController>.Instance.OnSpecialOfferTriggered -= ShopUpdateDisplay;
            Singleton<ShopController>.Instance.OnSpecialOfferEnded -= ShowNormalShopButton;
            Singleton<ShopController>.Instance.OnShopClosedEvent -= ShowNormalShopButton;
        }
    }

    public void CloseLabel()
    {
        NGUITools.SetActive(label, false);
    }

    public void OpenShop()
    {
        SpecialOfferData soData = Singleton<ShopController>.Instance.specialOfferData;
        // A null offer or an offer without a "chips" tab opens container 1 and logs "GoldShop".
        if (soData != null && soData.HasShopTab("chips"))
        {
            Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", 2, true, "default");
            Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("OpenShop", "OpenShopClick", "ChipsShop", "ShopUpdate");
        }
        else
        {
            Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", 1, true, "default");
            Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("OpenShop", "OpenShopClick", "GoldShop", "ShopUpdate");
        }
        ShowNormalShopButton();
    }

    /// <summary>
    /// Both arguments are ignored; any triggered offer gives the same display.
    /// </summary>
    private void ShopUpdateDisplay(SpecialOfferData data, bool startUp)
    {
        NGUITools.SetActive(normalHolder, false);
        NGUITools.SetActive(updateHolder, true);
        NGUITools.SetActive(label, true);
    }

    /// <summary>
    /// The label is not touched here, so it can stay visible next to the normal look.
    /// </summary>
    private void ShowNormalShopButton()
    {
        NGUITools.SetActive(normalHolder, true);
        NGUITools.SetActive(updateHolder, false);
    }
}
