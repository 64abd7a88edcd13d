/*
 * Runs the buy-in popup shown before sitting down or rebuying. init fills the labels from the
 * limits it is given, picks either the fixed-amount or the slider layout, and sets the overlay
 * height through showSettings. For a range, setDefaultBuyin places the slider at a remembered
 * amount, lowered to fit the player's chips. UpdateValue turns the slider position into
 * selectedBuyin and swaps Play for Get Chips when that amount exceeds the balance; it also reruns
 * on every chip change. OnPlay and OnRebuy pass the amount and privacy level to the poker events
 * of this root, and OnPlay stores the amount for next time.
 */
using UnityEngine;
using System;

public class SelectBuyinDialogComponent : MonoBehaviour
{

    public UILabel title;
    public UILabel blinds;
    public UILabel minBuyinLabel;
    public UILabel maxBuyinLabel;
    public UILabel selectedBuyinLabel;
    public UILabel Message;
    public UILabel smallPopupSubtitle;
	public UILabel rebuyBuyinLabel;

    public UISprite rebuyChipIcon;
    public UISprite Overlay;

    public Transform playBtn;
    public Transform getChipsBtn;
    public GameObject variableBuyinHolder;
    public GameObject buyinHolder;
    public GameObject HolderSettings;
    public UISlider slider;
    public SelectBuyinSettingsComponent Settings;

    /// <summary>
    /// Keys the remembered buy-in as the user-data field "buyin_" + uid, which setDefaultBuyin
    /// reads and OnPlay writes.
    /// </summary>
    string uid = string.Empty;
    double minBuyinValue = 0;
    double maxBuyinValue = 0;


    /// <summary>
    /// Overlay heights for the slider and fixed layouts, each with and without the settings row;
    /// showSettings picks among them.
    /// </summary>
    int heightVarBuyin = 720;
    int heightVarBuyinNoSettings = 610;
    int heightBuyin = 600;
    int heightBuyinNoSettings = 500;

    double selectedBuyin = 0;

    bool VarBuyin = true;

    bool isRebuy = false;


    /// <summary>
    /// Sent with every play request; PrivateGame sets it to 1 for true and 0 for false.
    /// </summary>
    int mPrivacyLevel = 0;
    int rebuyCost = 0;

    private void Start()
    {
        // Subscribed here and removed in OnDestroy, so chip changes update the button and label
        // state even while the popup is inactive.
        Singleton<UserGameInfo>.Instance.OnChipsChanged += OnChipsChanged;
    }

    private void Awake()
    {

    }

    private void OnChipsChanged( long chips )
    {
        UpdateValue();
    }

    public void init( double _minBuyin, double _maxBuyin, double _bigBlind, string _uid,
					bool _isRebuy = false, int _rebuyCost = 0, int privateGameOption = 0, bool settingsEnabled = false, int _viewId = 1 )
	{
		NGUITools.SetActive( this.gameObject, true );
		
        minBuyinValue = _minBuyin;
        maxBuyinValue = _maxBuyin;

		uid = _uid;

		isRebuy = _isRebuy;
		rebuyCost = _rebuyCost;

        // Clears the checkmarks so options from the previous opening do not carry over.
        Settings.ResetSettings();

        minBuyinLabel.text = UITools.StringFormatCurrency( minBuyinValue );
        maxBuyinLabel.text = UITools.StringFormatCurrency( maxBuyinValue );

        // The small blind is shown as half the big blind, so 200 gives 100 / 200.
        blinds.text = UITools.StringFormatCurrency( _bigBlind * 0.5 ) + " / " + UITools.StringFormatCurrency( _bigBlind );

        double diffBuyIn = maxBuyinValue - minBuyinValue;
        // One step per 100 chips plus the start: min 1000 and max 5000 give floor(4000 / 100) + 1
        // = 41 steps, and equal limits give 1.
        slider.numberOfSteps = (int)Math.Floor ( diffBuyIn / 100 ) + 1;
        Overlay.height = heightVarBuyin;

        bool settingsVisible = false;

        if (isRebuy)
        {
			title.text = Singleton<LocalizationController>.Instance.Localize( title, "pokerenter_titlebuyin" );
			// For a ranged buy-in, the UpdateValue call reached through setDefaultBuyin replaces
			// this Message text.
			Message.text = Singleton<LocalizationController>.Instance.Localize( Message, "pokerenter_contentbuyin" );
			smallPopupSubtitle.text = Singleton<LocalizationController>.Instance.Localize( smallPopupSubtitle, "pokerenter_subcontentbuyin" );
            settingsVisible = false;
        }
        else
        {
            title.text = Singleton<LocalizationController>.Instance.Localize(title, "pokerenter_titlebuyin2");
            Message.text = string.Empty;
            smallPopupSubtitle.text = string.Empty;

			// Only option 1 shows the settings row, and rebuys never show it.
			switch ( privateGameOption ) 
			{
			case 1:
				settingsVisible = true;
				break;
			default:
				settingsVisible = false;
				break;
			}
        }

        // With equal limits there is nothing to choose, so the fixed-amount holder replaces the
        // slider and no slider position is set.
        if (minBuyinValue == maxBuyinValue)
        {
            VarBuyin = true;
            Overlay.height = heightBuyinNoSettings;
            NGUITools.SetActive(variableBuyinHolder, false);
            NGUITools.SetActive(buyinHolder, true);
			rebuyBuyinLabel.text = UITools.StringFormatCurrency( maxBuyinValue );
        }
        else
        {
            NGUITools.SetActive(variableBuyinHolder, true);
            NGUITools.SetActive(buyinHolder, false);
            setDefaultBuyin();
        }
        // Runs last, so its overlay height replaces the ones assigned earlier in init.
        showSettings( settingsVisible );
    }

    private void showSettings( bool _toggle )
    {
        NGUITools.SetActive( HolderSettings, _toggle );

        if (_toggle)
        {
            if (!VarBuyin)
                Overlay.height = heightBuyin;
            else
                Overlay.height = heightVarBuyin;

        }
        else
        {
            if (!VarBuyin)
                Overlay.height = heightBuyinNoSettings;
            else
                Overlay.height = heightVarBuyinNoSettings;
        }
    }

    private void setDefaultBuyin()
    {
        double defaultValue = maxBuyinValue;

        // Starts from the maximum and uses the remembered amount only if it still lies within the
        // current limits.
        if (Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString()).HasField("buyin_" + uid))
        {
            double customBuyin = (double)Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString())["buyin_" + uid].n;

            if (customBuyin >= minBuyinValue && customBuyin <= maxBuyinValue)
            {
                defaultValue = customBuyin;
            }
        }

        // Steps down by 100 until the amount fits the balance, so 5000 with 3250 chips becomes
        // 3200; with chips below the minimum the loop is skipped and the amount stays
        // unaffordable.
        while (defaultValue > Singleton<UserGameInfo>.Instance.chips && Singleton<UserGameInfo>.Instance.chips >= minBuyinValue)
        {
            defaultValue -= 100;
        }


        // Turns the amount into a slider position: (3200 - 1000) / 100 = 22 of 40 steps gives
        // 0.55.
        slider.value = (float)(1d / (slider.numberOfSteps - 1) * ((defaultValue - minBuyinValue) / 100));

        UpdateValue();
    }


    public void UpdateValue()
    {
        double diffBuyIn = maxBuyinValue - minBuyinValue;
        // Reverses the mapping: 0.55 * 40 = 22 steps, with step size round(4000 / 40) = 100, gives
        // 1000 + 22 * 100 = 3200. With a single step the size is 0 and the result is the minimum.
        double getValue = slider.value * (slider.numberOfSteps - 1);

        double stepSize = slider.numberOfSteps > 1 ? System.Math.Round((diffBuyIn / (slider.numberOfSteps - 1))) : 0;
        selectedBuyin = (float)(minBuyinValue + getValue * stepSize);

        selectedBuyinLabel.text = UITools.StringFormatCurrency(selectedBuyin);


        // An amount above the balance hides Play, shows Get Chips and greys the label.
        if (selectedBuyin > Singleton<UserGameInfo>.Instance.chips )
        {
            getChipsBtn.gameObject.SetActive(true);
            playBtn.gameObject.SetActive(false);
            Message.text = Singleton<LocalizationController>.Instance.Localize(Message, "pokerenter_notenough");
            selectedBuyinLabel.color = new Color32(0xa1, 0xa1, 0xa1, 0xff);
        }
        else
        {
            getChipsBtn.gameObject.SetActive(false);
            playBtn.gameObject.SetActive(true);
            Message.text = string.Empty;
            selectedBuyinLabel.color = new Color32(0xff, 0xf6, 0xd5, 0xff);
        }
    }

    public void OnExitFunction()
    {
        Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnSelectBuyinPopupClosed();

        Close();
    }

	public void OnGetChips() 
	{
		Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", 2);

		Singleton<AnalyticsHandler>.Instance.DeltaNotEnoughVCUIEvent( "OpenShop", "OpenShopClick", "ChipsShop", "SelectBuyinComponent", "SelectingBuyin" );
	}

	public void OnRebuy() 
	{
        // A rebuy plays with the maximum buy-in, so the balance is checked against the maximum and
        // not against the slider.
        if (Singleton<UserGameInfo>.Instance.chips < maxBuyinValue)
        {
            Singleton<AnalyticsHandler>.Instance.DeltaNotEnoughVCUIEvent("OpenShop", "OpenShopClick", "ChipsShop", "RebuyMenu", "Rebuy");
            Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", 2);
        }
        else
        {
            Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnSelectBuyinPopupPlay((int)maxBuyinValue, mPrivacyLevel);
            Close();
        }
	}

    public void OnPlay()
    {
			Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnSelectBuyinPopupPlay((int)selectedBuyin, mPrivacyLevel);

			// Saved after the play event, so the next opening for this uid starts at this amount
			// if it passes the range check in setDefaultBuyin.
			Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString()).AddField("buyin_" + uid, (int)selectedBuyin);
			Singleton<UserGameInfo>.Instance.savePlayerData(Singleton<UserGameInfo>.Instance.userId.ToString());

            Close();
    }

    void PrivateGame( bool _status )
    {
        if (_status == true)
            mPrivacyLevel = 1;
        else
            mPrivacyLevel = 0;
    }

    void HandleClosedEvent()
    {
        Close();
    }

    public void Close()
    {
        NGUITools.SetActive(this.gameObject, false);	
    }

    private void OnDestroy()
    {
        // Unsubscribes only while the UserGameInfo singleton still exists.
        if ( Singleton<UserGameInfo>.HasInstance() == true )
        	Singleton<UserGameInfo>.Instance.OnChipsChanged -= OnChipsChanged;
    }
}
