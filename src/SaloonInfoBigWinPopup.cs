/*
 * Drives a popup that shows a location's big-win tournament: status, countdown, buy-in, blinds or
 * current stack, and the matching action button. Init must run first with a Location. It resets
 * visibility, subscribes the unlock handler once, queries BigWinEventController by the saloon's
 * big-win id, and picks one of three states: locked location, not yet started, or playable. The
 * countdown reaching zero and a completed unlock purchase both call Init again with the stored
 * location, so the view refreshes itself. Close removes the unlock subscription and hides the
 * popup; disabling the object also triggers it.
 */
using System.Collections.Generic;
using UnityEngine;

using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.gop_tt.client.worldnav.controller;
using com.norvira.utility;

using com.norvira.gop_tt.communications.api;

public class SaloonInfoBigWinPopup : MonoBehaviour {

	public UILabel MessageLabel;
	public UILabel WarningLabel;

	public UILabel StartsLabel;
	public UILabel StartsTimeLabel;

	public UILabel BuyinLabel;
	public UILabel BuyinAmountLabel;

	public UILabel StackLabel;
	public UILabel StackAmountLabel;

	public UILabel BlindsLabel;
	public UILabel BlindsAmountLabel;

	public UILabel UnlockPriceLabel;

	public GameObject LockIcon;

	public GameObject PlayButton;
	public GameObject ContinueButton;
	public GameObject UnlockButton;

	public GameObject HolderInfo;

	/// <summary>
	/// mListenerSet lets Init add UnlockBought only once and lets Close remove it only if it was
	/// added. mLockedByTime is true while the tournament is not active.
	/// </summary>
	private bool mListenerSet,mLockedByTime;
	private int mBigWinId;
	private long mCurrentStack;

	private Location mLocation;

	private LoadingIndicator mLoadingIndicator;

	private BigWinEventData mBigWinData;

	void Awake()
	{
		// UnlockPressed and UnlockBought both use this indicator to track the pending BuyUnlock
		// call id.
		mLoadingIndicator = GetComponent<LoadingIndicator>();
	}

	void Start ()
	{
		BuyinLabel.text = Singleton<LocalizationController>.Instance.Localize(BuyinLabel,"pokerenter_buyin") + ":";
		BlindsLabel.text = Singleton<LocalizationController>.Instance.Localize(BlindsLabel,"pokerenter_blinds") + ":";
		StackLabel.text = Singleton<LocalizationController>.Instance.Localize(BlindsLabel,"pokerenter_stack") + ":";

	}

	public void Init(Location _loc)
	{
		// Resetting first clears stack, continue, play and warning visibility left over from a
		// previous Init.
		reset();
		mLocation = _loc;

		if(!mListenerSet)
		{
			Singleton<ExternalCommunicator>.Instance.userService.OnBuyUnlock += UnlockBought;
			mListenerSet = true;
		}
		NGUITools.SetActive(gameObject,true);
		mBigWinId = Singleton<BigWinEventController>.Instance.GetBigWinId(mLocation.saloonId);
		mLockedByTime = !Singleton<BigWinEventController>.Instance.GetBigWinActive(mBigWinId);
		if(!mLockedByTime)
		{
			StartsLabel.text = Singleton<LocalizationController>.Instance.Localize(StartsLabel,"bigwinenter_endsin") + " :" ;
		}
		else
		{
			StartsLabel.text = Singleton<LocalizationController>.Instance.Localize(StartsLabel,"bigwinenter_startsin") + " :" ;
		}

		// An id of -1 means no tournament for this saloon. Every tournament label is overwritten
		// with the to-be-announced text, and the starts-in label loses its colon.
		if(mBigWinId == -1)
		{
			MessageLabel.text = Singleton<LocalizationController>.Instance.Localize(MessageLabel,"bigwinenter_notournament");
			StartsLabel.text = Singleton<LocalizationController>.Instance.Localize(StartsLabel,"bigwinenter_startsin");
			StartsTimeLabel.text = Singleton<LocalizationController>.Instance.Localize(StartsTimeLabel,"bigwinenter_tobeannounced");
			BuyinAmountLabel.text = Singleton<LocalizationController>.Instance.Localize(BuyinAmountLabel,"bigwinenter_tobeannounced");
			BlindsAmountLabel.text = Singleton<LocalizationController>.Instance.Localize(BlindsAmountLabel,"bigwinenter_tobeannounced");
		}
		else
		{
			MessageLabel.text = Singleton<LocalizationController>.Instance.Localize(MessageLabel,"bigwinenter_subtitle_update");

			// The timer handler is removed before it is added, so repeated Init calls keep a
			// single OnTimeZero subscription.
			StartsTimeLabel.GetComponent<LocationTimer>().OnTimeZero -= OnTimeZero;
			StartsTimeLabel.GetComponent<LocationTimer>().OnTimeZero += OnTimeZero;
			// The countdown starts from the controller's remaining time; at zero, OnTimeZero runs
			// Init again so the labels match the new active state.
			StartsTimeLabel.GetComponent<LocationTimer>().StarTimer(Singleton<BigWinEventController>.Instance.GetBigWinTimeLeft(mBigWinId));
			// With a fee, the maximum buy-in and the fee are shown joined by " + "; without a fee,
			// only the minimum buy-in is shown.
			if(mLocation.fee > 0)
			{
				BuyinAmountLabel.text = UITools.ShortFormatNumber(mLocation.maxBuyin, 1000) + " + " + UITools.ShortFormatNumber(mLocation.fee, 1000);
			}
			else
			{
				BuyinAmountLabel.text = UITools.ShortFormatNumber(mLocation.minBuyin, 1000);

			}
			// Blinds shown are from level 0 and are displayed as small/big.
			string bigBlind = UITools.ShortFormatNumber(mLocation.getBlindByTypeAndLevel(Blind.TYPE_BIG_BLIND, 0).amount, 1000).ToString ();
			string smallBlind = UITools.ShortFormatNumber(mLocation.getBlindByTypeAndLevel(Blind.TYPE_SMALL_BLIND, 0).amount, 1000).ToString ();
			BlindsAmountLabel.text = smallBlind + "/" + bigBlind;
		}
		// Access is checked before the time lock. A location without full access shows the unlock
		// price and a message with the required level as its parameter.
		if(mLocation.accessFlag != Location.ACCESS_FLAG.FULL_ACCESS)
		{
			UnlockPriceLabel.text = mLocation.unlockPrice.ToString();
			List<string> locationReq = new List<string>();
			locationReq.Add(mLocation.reqLevel.ToString());
			MessageLabel.text = Singleton<LocalizationController>.Instance.Localize(MessageLabel,"pokerenter_locked",locationReq);

			NGUITools.SetActive(PlayButton,false);
			NGUITools.SetActive(UnlockButton,true);
			NGUITools.SetActive(LockIcon,true);
		}
		else if(mLockedByTime)
		{
			UnityEngine.Debug.LogError("WarningLabel: " + WarningLabel);
			// In the waiting state the warning is shown and Play stays hidden from reset.
			NGUITools.SetActive(WarningLabel.gameObject,true);
			if(mLocation.accessFlag == Location.ACCESS_FLAG.FULL_ACCESS)
			{
				NGUITools.SetActive(UnlockButton,false);
			}

		}
		else
		{
			// A positive stack swaps the buy-in row for the stack row and shows Continue; zero or
			// less shows Play instead.
			mCurrentStack = Singleton<BigWinEventController>.Instance.GetBigWinCurrentStack(mBigWinId);

			if(mCurrentStack > 0)
			{
				StackAmountLabel.text = UITools.StringFormatCurrency(mCurrentStack);

				NGUITools.SetActive(StackLabel.gameObject,true);
				NGUITools.SetActive(StackAmountLabel.gameObject ,true);

				NGUITools.SetActive(BuyinLabel.gameObject,false);
				NGUITools.SetActive(BuyinAmountLabel.gameObject ,false);

				NGUITools.SetActive(ContinueButton ,true);
			}
			else
			{
				NGUITools.SetActive(PlayButton,true);
			}

			NGUITools.SetActive(UnlockButton,false);
			NGUITools.SetActive(LockIcon,false);
		}
	}

	private void OnTimeZero()
	{
		Init(mLocation);
	}

	private void UnlockBought(int _callId, JSONObject data)
	{
		// Clears the pending call and charges the unlock price to the local gold balance, then
		// re-runs Init to re-evaluate the location's access.
		mLoadingIndicator.FinishLoading(_callId);
		Singleton<SoundEngine>.Instance.PlayAudioFromResource("level_up",1,0);
		Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("PREMIUM_GRIND","unlock_location",-mLocation.unlockPrice);
		Singleton<UserGameInfo>.Instance.gold -= mLocation.unlockPrice;

		Init(mLocation);

		Singleton<AnalyticsHandler>.Instance.DeltaUnlockSaloonEvent(mLocation.type.ToString(),mLocation.name,mLocation.uid);
	}

	public void PlayPressed()
	{
		// Reports "play" to the poker events keyed by this object's root instance id before
		// closing.
		Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).SaloonInfoPopupClosed("play");
		Close();
	}

	public void UnlockPressed()
	{
		// Ignored while a purchase request is pending, which prevents duplicate BuyUnlock calls.
		if(mLoadingIndicator.IsLoading)
			return;

		// With a price of 50 and 80 gold the purchase is requested; with 30 gold the shop's
		// not-enough-gold dialog opens instead.
		if(mLocation.unlockPrice <= Singleton<UserGameInfo>.Instance.gold )
		{
			int callId = Singleton<ExternalCommunicator>.Instance.userService.BuyUnlock((int)Singleton<UserGameInfo>.Instance.userId,mLocation.saloonId,mLocation.unlockPrice);
			mLoadingIndicator.StartLoading(callId);
		}
		else
		{
			Singleton<ShopController>.Instance.OpenNotEnoughVirtualCurrency("gold", NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_GOLD_FOR_UNLOCK);
		}

	}

	public void ContinuePressed()
	{

	}

	public void LearnMoreTogglePressed()
	{
		// Flips the info holder between shown and hidden; reset hides it on every Init.
		NGUITools.SetActive(HolderInfo,!NGUITools.GetActive(HolderInfo));
	}

	private void reset()
	{
		NGUITools.SetActive(HolderInfo,false);
		NGUITools.SetActive(WarningLabel.gameObject,false);
		NGUITools.SetActive(ContinueButton ,false);
		NGUITools.SetActive(PlayButton,false);
		NGUITools.SetActive(StackLabel.gameObject,false);
		NGUITools.SetActive(StackAmountLabel.gameObject ,false);
		NGUITools.SetActive(BuyinLabel.gameObject,true);
		NGUITools.SetActive(BuyinAmountLabel.gameObject ,true);
	}

	void OnDisable()
	{
		// Routing disable through Close ensures the unlock subscription is dropped however the
		// popup is hidden.
		Close();
	}

	private void Close()
	{
		if(mListenerSet)
		{
			Singleton<ExternalCommunicator>.Instance.userService.OnBuyUnlock -= UnlockBought;
			mListenerSet = false;
		}
		NGUITools.SetActive(gameObject,false);
	}
}
