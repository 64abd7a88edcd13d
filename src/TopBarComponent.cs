/*
 * Drives the lobby's top bar: its currency, XP, achievement, message and inventory buttons, the
 * shop, the popups, the reward effects and the general navigation buttons. Awake finds the child
 * objects. Start then instantiates the popup prefabs under the Popups holder and hands them to
 * PopupManager. StartTopBar subscribes to controller and user-info events, fills in the button
 * values and builds the shop, effect and achievement objects. From then on, controller events
 * drive what is shown: a game start hides the general buttons and shows the connection bar, all
 * sessions ending reverses this, and reward effects settle reserved gold and chips when their
 * animations finish. OnDestroy removes every handler method of this component from the
 * controllers, each guarded by HasInstance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.norvira.utility;
using com.norvira.gop_tt.client.worldnav.model;

using com.norvira.gop_tt.client.worldnav.controller;

/// <summary>
/// Handle interactions with the top bar.
/// </summary>
public class TopBarComponent : MonoBehaviour
{
    public delegate void SelectBuyinDelegate();
    public event SelectBuyinDelegate SelectBuyinEvent; // tell controllers to open the selectBuyin popup
    public delegate void GenericDelegate();
    public event GenericDelegate CancelBuyinEvent; // tell controllers to cancel the join tournament/continue 1v1

    /// <summary>
    /// Holds the popup prefabs. Start instantiates each non-null entry and registers the copies
    /// with PopupManager.
    /// </summary>
    public System.Collections.Generic.List<PopupBase> PopupList = new System.Collections.Generic.List<PopupBase>();

    public UICamera uiCamera;

    public GameObject debugButton;
    public Transform ChipsButton;
    public Transform GoldButton;
    public Transform XpButton;
    public Transform AchievementButton;
    public Transform InventoryButton;
    public Transform MessageButton;
    public Transform BuddyButton;
    public UIWidget Background;

    public GameObject ShopScreen;
    public GameObject AchievmentPopup;
    public GameObject TableSwitchButtons;
    public GameObject SaleIndicator;
    public GameObject GoldChipsXpEffectGameObject;
    public GameObject StatusEffectGameObject;

    public ShopButton ShopButton;
    public GameObject BackButton;
    public GameObject SpinButton;
    public GameObject PlayNowButton;
    public GameObject PlaySitNGoButton;
    public GameObject ConnectionBar;
    public GameObject QuickNavButton;
    public GameObject LeaderboardButton;
    public GameObject FreeCurrencyButton;
    public UISprite background;

    /// <summary>
    /// mShopScreen, mAchievementPopup, mGoldChipsXpEffect and mStatusEffect hold the instances
    /// built from the public prefabs during StartTopBar. The handlers below work on these copies,
    /// not on the prefabs.
    /// </summary>
    private GameObject mShopScreen;
    private GameObject mAchievementPopup;
    private GameObject mSaleIndicator;
    private GameObject mGoldChipsXpEffect;
    private GameObject mStatusEffect;
    private GameObject mChatMessageDialog;

    private Vector3 topBarPos;
    private Vector3 topBarOriPos;
    /// <summary>
    /// Holds the top bar's local scale, read in Start and again in StartTopBar. InitAchievmentPopup
    /// divides world coordinates by it.
    /// </summary>
    private Vector3 scaling;

    private GameObject mPopupHolder;
    private FacebookInviteFriendsBlocker FacebookInviteBlocker;

    #region INIT

    void Awake()
    {
        // Both children must exist under these names, or FindChild returns null and the following
        // lines throw. The loading blocker starts hidden.
        FacebookInviteBlocker = transform.FindChild("FacebookInviteBlocker").gameObject.GetComponent<FacebookInviteFriendsBlocker>();
        FacebookInviteBlocker.ShowLoading(false);
        mPopupHolder = transform.FindChild("Popups").gameObject;
    }

    // Use this for initialization - various info calculated, and most popup menus instantiated immediately as they are not time/resource intensive.
    void Start ()
    {
        scaling = transform.localScale;

        // The general buttons are hidden first. HandleTopBarReady shows them again later unless a
        // tutorial is active.
        InitGeneralUI();

        List<GameObject> popups = new List<GameObject>();

        foreach (PopupBase popupBase in PopupList)
        {
            // Empty slots in PopupList are skipped, so one missing prefab does not stop the others
            // from loading.
            if (popupBase == null)
            {
                continue;
            }

            // Each copy is parented to the Popups holder, reset to scale 1, moved recursively to
            // this object's layer and deactivated. PopupManager receives all the copies together
            // in one call below.
            GameObject temp = NGUITools.AddChild(mPopupHolder, popupBase.gameObject);
            temp.transform.localScale = new Vector3(1, 1, 1);
            UITools.SetLayerRecursively(temp, gameObject.layer);
            NGUITools.SetActive(temp, false);
            popups.Add(temp);
        }

        Singleton<PopupManager>.Instance.AddPopups(popups);

        // Hiding the connection bar also resets the table switch buttons, so the bar starts in its
        // no-game state.
        HideConnectionBar();
    }

    // enable top bar once registered in PopupManager
    public void StartTopBar()
    {
        // OnDestroy removes these subscriptions. Because C# events keep duplicates, calling
        // StartTopBar twice would run each handler twice.
        Singleton<TopBarController>.Instance.OnNotificationUpdateEvent += UpdateMessageButton;
        Singleton<TopBarController>.Instance.OnAchievementUpdateEvent += UpdateAchievementButton;
        Singleton<TopBarController>.Instance.OnShowSaleIndicatorEvent += ShowSaleIndicator;
        Singleton<TopBarController>.Instance.OnInventoryOpenedEvent += HideInventoryIndicator;
        Singleton<TopBarController>.Instance.OnShowQuickNavButtonEvent += ShowQuickNavButton;

        Singleton<UserGameInfo>.Instance.OnGoldChipsXpChanged += ShowGoldChipsXpEffect;
        Singleton<UserGameInfo>.Instance.OnShowEffect += ShowEffect;

        Singleton<ShopController>.Instance.OnOpenShop += OpenShop;
        Singleton<ShopController>.Instance.OnOpenShopWithCatTag += OpenShopWithCatTag;
        Singleton<ShopController>.Instance.OnBuyItemCompleteEvent += ShowInventoryIndicator;

        Singleton<PokerGamesController>.Instance.OnPokerStarted += ShowConnectionBar;
        Singleton<PokerGamesController>.Instance.OnAllGameSessionsEnded += HideConnectionBar;

        Singleton<BlackjackGamesController>.Instance.OnBlackjackStarted += ShowConnectionBar;
        Singleton<BlackjackGamesController>.Instance.OnAllGameSessionsEnded += HideConnectionBar;

        // A table hides the general buttons; back on the map they show again.
        Singleton<PokerGamesController>.Instance.OnPokerStarted += HideGeneralUIButtons;
        // When poker sessions end, the buttons come back only if no poker games remain. When
        // blackjack ends, they always come back.
        Singleton<PokerGamesController>.Instance.OnAllGameSessionsEnded += ShowGeneralUIButtonsWithoutPokerGames;
        Singleton<BlackjackGamesController>.Instance.OnBlackjackStarted += HideGeneralUIButtons;
        Singleton<BlackjackGamesController>.Instance.OnAllGameSessionsEnded += ShowGeneralUIButtonsAfterBlackjack;

        // scaling is read again here because InitAchievmentPopup below depends on it.
        scaling = transform.localScale;

        SetTopBarValues();

		InitShopMenu();

        InitGoldChipXpEffect();

        InitStatusEffect();

        InitAchievmentPopup();

        XpButton.GetComponent<XpButtonComponent>().SetIcon(Singleton<UserGameInfo>.Instance.facebookId);

        HandleTopBarReady();
    }

    /// <summary>
    /// The sale indicator is always shown here, and the debug button is hidden for non-developers.
    /// The five general buttons are shown only outside a tutorial, so the back, quick-nav and table
    /// switch buttons stay hidden from InitGeneralUI.
    /// </summary>
    private void HandleTopBarReady()
    {
        ShowSaleIndicator(true);
        if (!Singleton<UserGameInfo>.Instance.isDeveloper)
        {
            NGUITools.SetActive(debugButton, false);
        }

        if (!Singleton<HintsController>.Instance.IsTutorialActive())
        {
            ShowShopButton(true);
            ShowSpinButton(true);
            ShowFreeCurrencyButton(true);
            ShowLeaderboardButton(true);
            ShowPlayNowButton(true);
        }
    }

    private void InitShopMenu()
    {
        // The shop instance lives under its own holder object, which is parented to the bar. The
        // holder's scale is reset after the child is added.
        GameObject agoObject = new GameObject("Menu - Shop");
        agoObject.layer = 15;
        agoObject.transform.parent = transform;
        mShopScreen = NGUITools.AddChild(agoObject, ShopScreen);
        Vector3 menuPosition = mShopScreen.transform.position;
        mShopScreen.transform.position = menuPosition;
        agoObject.transform.localScale = Vector3.one;

        // Closing the shop dialogue notifies ShopController through its OnShopClosed handler.
        mShopScreen.GetComponent<ShopDialogueContainerComponent>().OnCloseMenu += Singleton<ShopController>.Instance.OnShopClosed;

        // The shop is built inactive. OpenShop and OpenShopWithCatTag queue it with PopupManager
        // to show it.
        NGUITools.SetActive(mShopScreen, false);
    }
    
    private void InitAchievmentPopup()
    {   
        GameObject agoObject = new GameObject("Popup - Achievement");
        agoObject.layer = 15;
        agoObject.transform.parent = transform;

        mAchievementPopup = NGUITools.AddChild(agoObject, AchievmentPopup);
        Vector3 newPosition = mAchievementPopup.transform.position;

    	// The position starts at the UI camera's top-right viewport corner (1,1) in world space.
    	// It is divided by the bar's scale and then shifted 320 right and 200 down. With a corner
    	// of (2, 1.5) and a scaling of (0.5, 0.5), x = 4 + 320 = 324 and y = 3 - 200 = -197.
    	newPosition = uiCamera.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(1, 1, 0));

		newPosition.x /= scaling.x;
        newPosition.y /= scaling.y;

        newPosition.x += 320;
        newPosition.y -= 200;

        mAchievementPopup.transform.position = newPosition;
        agoObject.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Hides every general button and the table switch buttons. The shop button is a component, so
    /// its gameObject is the one toggled.
    /// </summary>
    private void InitGeneralUI()
    {
        NGUITools.SetActive(ShopButton.gameObject, false);
        NGUITools.SetActive(BackButton, false);
        NGUITools.SetActive(PlayNowButton, false);
        NGUITools.SetActive(PlaySitNGoButton, false);
        NGUITools.SetActive(SpinButton, false);
        NGUITools.SetActive(QuickNavButton, false);
        NGUITools.SetActive(LeaderboardButton, false);
        NGUITools.SetActive(FreeCurrencyButton, false);
        NGUITools.SetActive(TableSwitchButtons, false);
    }
    
    private void InitStatusEffect()
    {
        GameObject agoObject = new GameObject("Effect - StatusEffect");
        agoObject.layer = 15;
        agoObject.transform.parent = transform;
        mStatusEffect = NGUITools.AddChild(agoObject, StatusEffectGameObject);

        agoObject.transform.localScale = Vector3.one;
    }

    private void InitGoldChipXpEffect()
    {
        GameObject agoObject = new GameObject("Effect - GoldChipXp");
        agoObject.layer = 15;
        agoObject.transform.parent = transform;

        mGoldChipsXpEffect = NGUITools.AddChild(agoObject, GoldChipsXpEffectGameObject);
        Vector3 newPosition = mGoldChipsXpEffect.transform.position;
        mGoldChipsXpEffect.transform.position = newPosition;

        agoObject.transform.localScale = Vector3.one;

        // These positions are Vector3 values copied at this moment, so the effect keeps targeting
        // these spots even if the buttons move later.
        Vector3 goldPos = GoldButton.transform.position;
        Vector3 chipsPos = ChipsButton.transform.position;
        Vector3 xpPos = XpButton.transform.position;
        Vector3 itemPos = InventoryButton.transform.position;

        mGoldChipsXpEffect.GetComponent<GoldChipsXpEffect>().Init(goldPos, chipsPos, xpPos, itemPos);
        // The completion callbacks settle the amounts: gold and chips lower their button reserves,
        // XP is added to the XP button, and items set the inventory marker.
        mGoldChipsXpEffect.GetComponent<GoldChipsXpEffect>().OnGoldEffectComplete += OnGoldEffectComplete;
        mGoldChipsXpEffect.GetComponent<GoldChipsXpEffect>().OnChipsEffectComplete += OnChipsEffectComplete;
        mGoldChipsXpEffect.GetComponent<GoldChipsXpEffect>().OnXpEffectComplete += OnXpEffectComplete;
        mGoldChipsXpEffect.GetComponent<GoldChipsXpEffect>().OnItemEffectComplete += OnItemEffectComplete;

        mGoldChipsXpEffect.GetComponent<GoldChipsXpEffect>().PreInitEffectIcons();
    }

    // top bar: set all icons and numbers based on the user's current info.
    private void SetTopBarValues()
    {
  		// Each button receives the current value first and then subscribes to later changes, so it
  		// shows the right value before the first change event arrives.
  		ChipsButton.GetComponent<ChipsButtonComponent>().SetAmount(Singleton<UserGameInfo>.Instance.chips);
        Singleton<UserGameInfo>.Instance.OnChipsChanged += ChipsButton.GetComponent<ChipsButtonComponent>().SetAmount;
  		GoldButton.GetComponent<GoldButtonComponent>().SetAmount(Singleton<UserGameInfo>.Instance.gold);
        Singleton<UserGameInfo>.Instance.OnGoldChanged += GoldButton.GetComponent<GoldButtonComponent>().SetAmount;
  		XpButton.GetComponent<XpButtonComponent>().SetAmountLevel(Singleton<UserGameInfo>.Instance.level);
        Singleton<UserGameInfo>.Instance.OnLevelChanged += XpButton.GetComponent<XpButtonComponent>().SetAmountLevel;

        // Reserve events add to the gold or chips button. OnGoldEffectComplete and
        // OnChipsEffectComplete later pass the negated effect amount back to AddReserve.
        Singleton<TopBarController>.Instance.OnReserveValueEvent += OnReserveValueUpdate;

        // The achievement and message counts are seeded from their controllers here. Later changes
        // arrive through the TopBarController events subscribed in StartTopBar.
        UpdateAchievementButton(Singleton<AchievementsController>.Instance.GetAmountClaimAchievements());
        UpdateMessageButton(Singleton<NotificationsController>.Instance.totalMessages());
    }
    #endregion

    #region TOP BAR UPDATE EVENTS
    public void OnReserveValueUpdate(string type, long value)
    {
        // Only the exact strings "gold" and "chips" are handled. Any other type is ignored.
        switch (type)
        {
            case "gold":
                GoldButton.GetComponent<GoldButtonComponent>().AddReserve(value);
                break;
            case "chips":
                ChipsButton.GetComponent<ChipsButtonComponent>().AddReserve(value);
                break;
            default:
                break;
        }
    }

    public void UpdateAchievementButton(
            int amount)
    {
        AchievementButton.GetComponent<AchievementButtonComponent>().SetAmount(amount);
    }

    public void UpdateMessageButton(
            int amount)
    {
        MessageButton.GetComponent<MessageButtonComponent>().SetAmount(amount);
    }

    public void ShowInventoryIndicator(int _callId, int _itemId)
    {
        // Bought items of the "xp_doubler" consumable type do not set the inventory's new marker.
        // Every other item does.
        if (Singleton<ShopController>.Instance.GetItem(_itemId).timedConsumableType == "xp_doubler")
        {
            return;
        }
        InventoryButton.GetComponent<InventoryButtonComponent>().ToggleNew(true);
    }

    public void HideInventoryIndicator()
    {
        InventoryButton.GetComponent<InventoryButtonComponent>().ToggleNew(false);
    }

    public void ShowSaleIndicator(bool show)
    {
        // The indicator component's SetActive runs even when show is false, before the object
        // itself is toggled.
        SaleIndicator.GetComponent<SaleIndicatorComponent>().SetActive();
        SaleIndicator.SetActive(show);
    }

    public void ShowShopButton(bool show)
    {
        NGUITools.SetActive(ShopButton.gameObject, show);
    }

    public void ShowFreeCurrencyButton(bool show)
    {
        NGUITools.SetActive(FreeCurrencyButton, show);
    }

	public void ShowLeaderboardButton(bool show)
	{
		NGUITools.SetActive(LeaderboardButton, show);
	}
	
    public void ShowBackButton(bool show)
    {
        NGUITools.SetActive(BackButton, show);
    }

    public void ShowPlayNowButton(bool show)
    {
        NGUITools.SetActive(PlayNowButton, show);
        NGUITools.SetActive(PlaySitNGoButton, show);

        // Play Now and Sit-n-Go are toggled together. The Sit-n-Go button picks its tournament
        // only when it is being shown.
        if (show)
        {
            PlaySitNGoButton.GetComponent<PlayNowButtonComponent>().setTournamentToPlay();
        }
    }

    public void ShowSpinButton(bool show)
    {
        NGUITools.SetActive(SpinButton, show);
    }

    public void ShowQuickNavButton(bool _show, bool _leftArrow = false, bool _rightArrow = false, Area _area = null)
    {
        NGUITools.SetActive(QuickNavButton, _show);
        
        // The arrows and area are applied only when showing. Hiding ignores them.
        if (_show)
        {
            QuickNavButton.GetComponent<QuickNavButtonComponent>().SetupNavButton(_leftArrow, _rightArrow, _area);
        }
    }

    public void ShowConnectionBar()
    {
        // On the "facebook" build platform the bar is never shown.
        if (Singleton<YConfig>.Instance.Config.buildPlatform != "facebook")
        {
            NGUITools.SetActive(ConnectionBar, true);
        }
    }

    public void ShowTableSwitchButtons(bool _toggle, int _tableLimit = 1)
    {
        NGUITools.SetActive(TableSwitchButtons, _toggle);
        // Showing initialises the switcher with the table limit, which defaults to 1. Hiding
        // resets it.
        if(_toggle)
        {
            TableSwitchButtons.GetComponent<TablesSwitchComponent>().Init(_tableLimit);
        }
        else
        {
            TableSwitchButtons.GetComponent<TablesSwitchComponent>().Reset();
        }
    }
    
    /*
     * Buttons
    */
    public void OpenGoldShopMenu()
    {
        Singleton<SoundEngine>.Instance.PlayAudioFromResource("plop");
        // The gold and chips entry points differ only in the argument passed with CurrencyShop (1
        // here, 2 for chips) and in the analytics label.
        Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", 1);

        Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("OpenShop", "OpenShopClick", "GoldShop", "TopBarMenu");
    }

    public void OpenChipsShopMenu()
    {
        Singleton<SoundEngine>.Instance.PlayAudioFromResource("plop");
        Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", 2);

        Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("OpenShop", "OpenShopClick", "ChipsShop", "TopBarMenu");
    }
    
    public void OpenSettingsMenu()
    {
        Singleton<PopupManager>.Instance.AddToQueue("SettingsMenu");
    }
    
    public void OpenMyProfileMenu()
    {
        // Opens the profile popup for the local user, with its stored userId converted to int.
        Singleton<TopBarController>.Instance.OpenProfilePopup(Convert.ToInt32(Singleton<UserGameInfo>.Instance.userId));
    }

    public void HideConnectionBar()
    {
        NGUITools.SetActive(ConnectionBar, false);
        // The table switch buttons are hidden and reset together with the bar.
        ShowTableSwitchButtons(false);
    }

    public void ShowSpecialOfferDebugPopup()
    {
        Singleton<PopupManager>.Instance.AddToQueue("DebugOffer");
    }
    #endregion

    void HideGeneralUIButtons() { ShowGeneralUIButtons(false); }

    /// <summary>
    /// If poker games are still listed, the buttons are hidden rather than shown.
    /// </summary>
    void ShowGeneralUIButtonsWithoutPokerGames() { ShowGeneralUIButtons(Singleton<PokerGamesController>.Instance.pokerGames.Count == 0); }

    void ShowGeneralUIButtonsAfterBlackjack() { ShowGeneralUIButtons(true); }

    public void ShowGeneralUIButtons(bool show)
    {
        // During a tutorial nothing changes in either direction, so the buttons keep whatever
        // state they already had.
        if (Singleton<HintsController>.Instance.IsTutorialActive())
        {
            return;
        }

        ShowSpinButton(show);
        ShowBackButton(show);
        ShowShopButton(show);
        ShowFreeCurrencyButton(show);
        ShowLeaderboardButton(show);
        ShowPlayNowButton(show);

        // The quick-nav button is only ever hidden here. Showing it again is left to
        // OnShowQuickNavButtonEvent.
        if (!show)
        {
            ShowQuickNavButton(show);
        }

        // Each time the general buttons are shown, the rate-game popup is tried.
        if (show)
        {
            TryShowingRateGame();
        }
    }

    private void TryShowingRateGame()
    {
        if (Singleton<ApplicationManager>.Instance.RatePopupAllowed())
        {
            // The popup is queued with a null argument and false, and only when ApplicationManager
            // allows it.
            Singleton<PopupManager>.Instance.AddToQueue("RateGamePopup", null, false);
        }
    }

    public void ShowGoldChipsXpEffect(long goldAmount, long chipsAmount, long xpAmount, List<int> itemIds, Vector3 viewPostPos, string infoTitle = "", string infoMessage = "", string infoIcon = "", bool splashEffect = true, bool skipAnimation = false)
    {
        // Forwards every argument, plus uiCamera, to the effect instance. Its completion events
        // feed the On...EffectComplete handlers below.
        mGoldChipsXpEffect.GetComponent<GoldChipsXpEffect>().ShowEffect(goldAmount, chipsAmount, xpAmount, itemIds, viewPostPos, uiCamera, infoTitle, infoMessage, infoIcon, splashEffect, skipAnimation);
    }

    public void ShowEffect(string _spriteName, Vector3 viewPostPos, Vector3 _targetPos, bool splashEffect = true)
    {
        mGoldChipsXpEffect.GetComponent<GoldChipsXpEffect>().ShowEffect(_spriteName, viewPostPos, _targetPos, uiCamera, splashEffect);
    }

    public void OnGoldEffectComplete(long amount)
    {
        Singleton<SoundEngine>.Instance.PlayAudioFromResource("collect");
        // Negating the amount offsets an earlier reservation. A reserve of 500 from
        // OnReserveValueUpdate is cancelled when a 500 completion calls AddReserve(-500).
        GoldButton.GetComponent<GoldButtonComponent>().AddReserve(-amount);
    }

    public void OnChipsEffectComplete(long amount)
    {
        Singleton<SoundEngine>.Instance.PlayAudioFromResource("collect");
        ChipsButton.GetComponent<ChipsButtonComponent>().AddReserve(-amount);
    }

    public void OnXpEffectComplete(long amount)
    {
        Singleton<SoundEngine>.Instance.PlayAudioFromResource("pling");
        // XP has no reserve, so the completed amount is added directly.
        XpButton.GetComponent<XpButtonComponent>().AddAmount(amount);
    }

    public void OnItemEffectComplete(long itemId)
    {
        Singleton<SoundEngine>.Instance.PlayAudioFromResource("plop");
        // itemId is not used. Any completed item effect simply sets the inventory's new marker.
        InventoryButton.GetComponent<InventoryButtonComponent>().ToggleNew(true);
    }

    #region TOP BAR EVENTS

    private void OpenShop(
        List<ItemData> _itemList,
        List<CategoryData> _categorylist,
        List<PackageData> _packageList,
        List<PromoMessageData> _promoList)
    {
        // The shop is queued before its content is set. Only the first non-null list is used,
        // checked in the order items, categories, packages, promos. If all four are null, the shop
        // is queued without new content.
        Singleton<PopupManager>.Instance.AddToQueue(mShopScreen);

        if (_itemList != null)
        {
            mShopScreen.GetComponent<ShopDialogueContainerComponent>().OpenShop(_itemList, 24);
        }
        else if (_categorylist != null)
        {
            mShopScreen.GetComponent<ShopDialogueContainerComponent>().OpenShop(_categorylist);
        }
        else if (_packageList != null)
        {
            mShopScreen.GetComponent<ShopDialogueContainerComponent>().OpenShop(_packageList);
        }
        else if (_promoList != null)
        {
            mShopScreen.GetComponent<ShopDialogueContainerComponent>().OpenShop(_promoList);
        }
    }

    private void OpenShopWithCatTag(int _tagId)
    {
        Singleton<PopupManager>.Instance.AddToQueue(mShopScreen);
        mShopScreen.GetComponent<ShopDialogueContainerComponent>().OpenShopWithCatTag(_tagId);
    }

    public void HandleShopPressed()
    {
        // This routes through ShopController with tag 2 instead of opening mShopScreen directly,
        // and logs the click as coming from the left top shop button.
        Singleton<ShopController>.Instance.OpenShopWithCatTag(2);

        Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("OpenShop", "OpenShopClick", "ChipsShop", "LeftTopShopButton");
    }

    public void HandleBackPressed()
    {
        Singleton<PlayerNavigationController>.Instance.HandleOnAreaMapBackButtonPressed();
    }

    public void ShowBlocker(bool show)
    {
        // Toggles the blocker found in Awake, which starts hidden.
        FacebookInviteBlocker.ShowLoading(show);
    }

    #endregion

    public void HandLeaderboardPressed()
    {
        Singleton<TopBarController>.Instance.OpenLeaderboard();
    }

    void OnDestroy()
    {
        // Each controller is checked with HasInstance before unsubscribing. Every handler method
        // of this component added in StartTopBar and SetTopBarValues is removed here.
        if (Singleton<TopBarController>.HasInstance())
        {
            Singleton<TopBarController>.Instance.OnNotificationUpdateEvent -= UpdateMessageButton;
            Singleton<TopBarController>.Instance.OnAchievementUpdateEvent -= UpdateAchievementButton;
            Singleton<TopBarController>.Instance.OnReserveValueEvent -= OnReserveValueUpdate;
            Singleton<TopBarController>.Instance.OnShowSaleIndicatorEvent -= ShowSaleIndicator;
            Singleton<TopBarController>.Instance.OnInventoryOpenedEvent -= HideInventoryIndicator;
            Singleton<TopBarController>.Instance.OnShowQuickNavButtonEvent -= ShowQuickNavButton;
        }

        if (Singleton<UserGameInfo>.HasInstance())
        {
            Singleton<UserGameInfo>.Instance.OnGoldChipsXpChanged -= ShowGoldChipsXpEffect;
            Singleton<UserGameInfo>.Instance.OnShowEffect -= ShowEffect;
        }

        if (Singleton<ShopController>.HasInstance())
        {
            Singleton<ShopController>.Instance.OnOpenShop -= OpenShop;
            Singleton<ShopController>.Instance.OnOpenShopWithCatTag -= OpenShopWithCatTag;
            Singleton<ShopController>.Instance.OnBuyItemCompleteEvent -= ShowInventoryIndicator;
        }

        if (Singleton<PokerGamesController>.HasInstance())
        {
            Singleton<PokerGamesController>.Instance.OnPokerStarted -= ShowConnectionBar;
            Singleton<PokerGamesController>.Instance.OnAllGameSessionsEnded -= HideConnectionBar;
            Singleton<PokerGamesController>.Instance.OnPokerStarted -= HideGeneralUIButtons;
            Singleton<PokerGamesController>.Instance.OnAllGameSessionsEnded -= ShowGeneralUIButtonsWithoutPokerGames;
        }

        if (Singleton<BlackjackGamesController>.HasInstance())
        {
            Singleton<BlackjackGamesController>.Instance.OnBlackjackStarted -= ShowConnectionBar;
            Singleton<BlackjackGamesController>.Instance.OnAllGameSessionsEnded -= HideConnectionBar;
            Singleton<BlackjackGamesController>.Instance.OnBlackjackStarted -= HideGeneralUIButtons;
            Singleton<BlackjackGamesController>.Instance.OnAllGameSessionsEnded -= ShowGeneralUIButtonsAfterBlackjack;
        }
    }

}
