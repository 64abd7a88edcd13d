/*
 * Shows the buy-in, blinds and either a play or an unlock button for one location. Init fills the
 * value labels and subscribes to the unlock reply once. UnlockPressed sends the purchase, and
 * UnlockBought deducts the gold and calls Init again to redraw. Close, which OnDisable also runs,
 * unsubscribes and hides the object, while Start localizes the two row titles once.
 */
using UnityEngine;
using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.gop_tt.communications.api;
using com.norvira.utility;

public class SaloonInfoPushAndFoldPopup : MonoBehaviour
{
    public UILabel BuyinLabel;
    public UILabel BlindsLabel;
    public UILabel BuyinAmountLabel;
    public UILabel BlindsAmountLabel;
    public UILabel UnlockPriceLabel;

    public GameObject LockIcon;
    public GameObject PlayButton;
    public GameObject UnlockButton;

    /// <summary>
    /// True while UnlockBought is subscribed; Init sets it and Close clears it, so a re-entrant
    /// Init does not subscribe twice.
    /// </summary>
    private bool mListenerSet = false;
    private Location mLocation;
    private LoadingIndicator mLoadingIndicator;

    private void Awake()
    {
        // The loading indicator holds the pending unlock call id until the reply arrives.
        mLoadingIndicator = GetComponent<LoadingIndicator>();
    }

    void Start()
    {
        // Start runs once, so later Init calls only rewrite the values, not these titles.
        BuyinLabel.text = Singleton<LocalizationController>.Instance.Localize(BuyinLabel, "pokerenter_buyin") + ":";
        BlindsLabel.text = Singleton<LocalizationController>.Instance.Localize(BlindsLabel, "pokerenter_blinds") + ":";
    }

    public void Init(Location _loc)
    {
        mLocation = _loc;

        if (!mListenerSet)
        {
            Singleton<ExternalCommunicator>.Instance.userService.OnBuyUnlock += UnlockBought;
            mListenerSet = true;
        }

        NGUITools.SetActive(gameObject, true);

        // BuyIn
        if (mLocation.fee > 0)
        {
            // Buy-in text without a dollar sign: max plus fee when a fee exists, one amount when
            // the limits match, otherwise min - max.
            BuyinAmountLabel.text = UITools.ShortFormatNumber(mLocation.maxBuyin, 1000) + " + " + UITools.ShortFormatNumber(mLocation.fee, 1000);
        }
        else if (mLocation.minBuyin == mLocation.maxBuyin)
        {
            BuyinAmountLabel.text = UITools.ShortFormatNumber(mLocation.minBuyin, 1000);
        }
        else
        {
            BuyinAmountLabel.text = UITools.ShortFormatNumber(mLocation.minBuyin, 1000) + " - " + UITools.ShortFormatNumber(mLocation.maxBuyin, 1000);
        }

        // Blinds
        string bigViewBlind = UITools.ShortFormatNumber(mLocation.getBlindByTypeAndLevel(1, 0).amount, 1000).ToString();
        // Level 0 blinds, shown as small/big with type 0 first and type 1 second.
        string smallViewBlind = UITools.ShortFormatNumber(mLocation.getBlindByTypeAndLevel(0, 0).amount, 1000).ToString();
        BlindsAmountLabel.text = smallViewBlind + "/" + bigViewBlind;

        //Unlock price
        if (mLocation.accessFlag != Location.ACCESS_FLAG.FULL_ACCESS)
        {
            // Without full access, the unlock button, price and lock icon replace the play button;
            // full access shows the reverse, so a redraw after unlocking swaps them.
            UnlockPriceLabel.text = mLocation.unlockPrice.ToString();
            NGUITools.SetActive(PlayButton, false);
            NGUITools.SetActive(UnlockButton, true);
            NGUITools.SetActive(LockIcon, true);
        }
        else
        {
            NGUITools.SetActive(PlayButton, true);
            NGUITools.SetActive(UnlockButton, false);
            NGUITools.SetActive(LockIcon, false);
        }
    }

    private void UnlockBought(int _callId, JSONObject data)
    {
        // Ends loading for the reply's call id, charges the price to local gold, and then calls
        // Init to redraw with the current access flag.
        mLoadingIndicator.FinishLoading(_callId);
        Singleton<SoundEngine>.Instance.PlayAudioFromResource("level_up", 1.0f);
        Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("PREMIUM_GRIND", "unlock_location", -mLocation.unlockPrice);

        Singleton<UserGameInfo>.Instance.gold -= mLocation.unlockPrice;
        Init(mLocation);

        Singleton<AnalyticsHandler>.Instance.DeltaUnlockSaloonEvent(mLocation.type.ToString(), mLocation.name, mLocation.uid);
    }

    #region Public interface
    public void PlayPressed()
    {
        Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).SaloonInfoPopupClosed("play");
        Close();
    }

    public void UnlockPressed()
    {
        if (mLoadingIndicator.IsLoading)
            return;

        // Gold equal to the price is enough; gold is only deducted when UnlockBought handles the
        // reply.
        if (mLocation.unlockPrice <= Singleton<UserGameInfo>.Instance.gold)
        {
            int callId = Singleton<ExternalCommunicator>.Instance.userService.BuyUnlock((int)Singleton<UserGameInfo>.Instance.userId, mLocation.saloonId, mLocation.unlockPrice);
            mLoadingIndicator.StartLoading(callId);
        }
        else
        {
            Singleton<ShopController>.Instance.OpenNotEnoughVirtualCurrency("gold", NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_GOLD_FOR_UNLOCK);
        }
    }
    #endregion

    private void OnDisable()
    {
        // Any deactivation runs Close, so the unlock subscription does not outlive the visible
        // popup; the flag makes a repeated Close skip the unsubscribe.
        Close();
    }

    private void Close()
    {
		Debug.LogError ("Close");
        if (mListenerSet)
        {
            Singleton<ExternalCommunicator>.Instance.userService.OnBuyUnlock -= UnlockBought;
            mListenerSet = false;
        }

        NGUITools.SetActive(gameObject, false);
    }
}
