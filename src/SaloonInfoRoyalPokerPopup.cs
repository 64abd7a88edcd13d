/*
 * Shows the buy-in, blinds and either a play or an unlock button for one location. Init writes the
 * values and subscribes once to the unlock reply. UnlockPressed sends the purchase, and
 * UnlockBought deducts the gold and calls Init again so the layout switches. Close, also run from
 * OnDisable, drops the subscription and hides the object, while Start localizes the row titles
 * once.
 */
using UnityEngine;
using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.gop_tt.communications.api;
using com.norvira.utility;

public class SaloonInfoRoyalPokerPopup : MonoBehaviour 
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
    /// Tracks whether UnlockBought is subscribed; Init sets it, and Close clears it after
    /// unsubscribing.
    /// </summary>
    private bool mListenerSet = false;
    private Location mLocation;
    private LoadingIndicator mLoadingIndicator;

    private void Awake()
    {
        // The loading indicator keeps the pending unlock call id between the press and the reply.
        mLoadingIndicator = GetComponent<LoadingIndicator>();
    }

    void Start()
    {
        // Localized once in Start; Init never touches these title labels.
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
            // A fee gives max plus fee, equal limits give a single amount, and otherwise the text
            // is a min - max range.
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
        // Both blinds come from level 0, with type 0 placed before the slash and type 1 after it.
        string smallViewBlind = UITools.ShortFormatNumber(mLocation.getBlindByTypeAndLevel(0, 0).amount, 1000).ToString();
        BlindsAmountLabel.text = smallViewBlind + "/" + bigViewBlind;

        //Unlock price
        if (mLocation.accessFlag != Location.ACCESS_FLAG.FULL_ACCESS)
        {
            // Locked layout hides play and shows the unlock button, price and lock icon; full
            // access shows only play.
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
        // Finishes loading for this call id, subtracts the unlock price from local gold, then
        // re-runs Init so the buttons follow the access flag.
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

        // Gold equal to the price passes; without enough gold the not-enough-gold shop dialog
        // opens instead of sending the call.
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
        // Deactivation from any route runs Close, so the unlock handler is removed whenever the
        // popup goes away.
        Close();
    }

    private void Close()
    {
        // The flag guard means only the first Close unsubscribes; later ones only hide the object
        // again.
        if (mListenerSet)
        {
            Singleton<ExternalCommunicator>.Instance.userService.OnBuyUnlock -= UnlockBought;
            mListenerSet = false;
        }

        NGUITools.SetActive(gameObject, false);
    }

}
