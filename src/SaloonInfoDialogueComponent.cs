/*
 * Builds a saloon info popup for one Location: Init picks the title, subtitle, header tint and
 * info rows by saloon type, then shows either the locked layout with an unlock button or the play
 * and more-info buttons. Init is the one refresh path and runs again after an unlock purchase
 * completes, after big win data changes and after the event countdown hits zero, the last two with
 * a one-second delay. listenerSet guards the service and controller subscriptions so repeated Init
 * calls do not stack handlers. Remove and OnDestroy take those subscriptions off, and Remove
 * clears the flag so the next Init subscribes again.
 */
using UnityEngine;
using System.Collections.Generic;
using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.gop_tt.communications.api;
using com.norvira.utility;
using System;
using System.Collections;

public class SaloonInfoDialogueComponent : MonoBehaviour
{
	/// <summary>
	/// Default local positions for the play and more-info buttons, restored at the start of every
	/// Init so a layout set by an earlier big win refresh does not carry over.
	/// </summary>
	private Vector3 playMidlePos = new Vector3(135.0f, -324.0f, 0.0f);

	private Vector3 moreInfoMidlePos = new Vector3(132.0f, -322.0f, 0.0f);

	/// <summary>
	/// Side-by-side positions, used only when a big win saloon has an event that is active, so both
	/// buttons fit together.
	/// </summary>
	private Vector3 playLeftPos = new Vector3(303.0f, -324.0f, 0.0f);

	private Vector3 moreInfoLeftPos = new Vector3(-42.0f, -322.0f, 0.0f);

	/// <summary>
	/// Header tints, assigned per saloon type in the first switch of Init.
	/// </summary>
	private Color32 mOrange = new Color32(226, 137, 71, 255);

	private Color32 mGreen = new Color32(164, 176, 57, 255);

	private Color32 mRed = new Color32(193, 45, 45, 255);

	private Color32 mPurple = new Color32(140, 69, 176, 255);

	private Color32 mBlack = new Color32(69, 69, 69, 255);

	private Color32 mBlue = new Color32(84, 137, 186, 255);

	public Location location;
	public UILabel titleLabel;
	public UILabel subtitleLabel;
	public UILabel unlockPrice;
	public GameObject content1;
	public GameObject content2;
	public GameObject moreInfoButton;
	public GameObject playButton;
	public GameObject unlockButton;
	public UISprite lockIcon;
	public UISprite header;
	public CheckMarkComponent dontShowAnymore;

	public UILabel content1InfoLabel1;
	public UILabel content1InfoLabel2;
	public UILabel content1InfoTitleLabel1;
	public UILabel content1InfoTitleLabel2;

	public UILabel content2InfoTitleLabel1;
	public UILabel content2InfoTitleLabel2;
	public UILabel content2InfoTitleLabel3;
	public UILabel content2InfoTitleLabel4;
	public UILabel content2InfoLabel1;
	public UILabel content2InfoLabel2;
	public UILabel content2InfoLabel3;
	public UILabel content2InfoLabel4;

	/// <summary>
	/// Big win event id for this saloon; -1 is treated as no event at all, which shows the
	/// to-be-announced rows and hides the play buttons.
	/// </summary>
	private int bigWinId = -1;

	/// <summary>
	/// Same location reference as location, stored at the end of Init; the unlock flow reads the
	/// price, ids and name from it.
	/// </summary>
	private Location mAreaLocation;

	/// <summary>
	/// True when the controller reports the big win event as not active; it switches the first row
	/// title to starts-in and keeps the buttons hidden.
	/// </summary>
	private bool lockedByTime;

	private LoadingIndicator mLoadingIndicator;

	/// <summary>
	/// Set after the first subscription so re-entrant Init calls skip subscribing; Remove resets it
	/// so a reopened popup subscribes again.
	/// </summary>
	private bool listenerSet = false;

	public event Action<string> OnClosed;

	private void ShowContent1()
	{
		content1.SetActive(true);
	}

	private void Awake()
	{
		// The loading indicator tracks the pending unlock call id between UnlockPressed and
		// UnlockBought.
		mLoadingIndicator = GetComponent<LoadingIndicator>();
	}

	public void Init(Location _location)
	{
		location = _location;

		// UnlockBought and DelayedUpdate both call Init again, so without this guard each refresh
		// would add another handler.
		if(!listenerSet)
		{
			IUserService userService = Singleton<ExternalCommunicator>.Instance.userService;	
			userService.OnBuyUnlock += UnlockBought;
			Singleton<BigWinEventController>.Instance.OnBigWinDataUpdated += OnBigWinDataUpdated;
			listenerSet = true;
		}

		NGUITools.SetActive(gameObject, true);

		// Runs before accessFlag is read further down in this method.
		location.checkLocationAccess();
		//Common variables
		playButton.transform.localPosition = playMidlePos;
		moreInfoButton.transform.localPosition = moreInfoMidlePos;
		// Hides every button, both content panels and the lock icon and shows the checkbox, so
		// each branch below only turns on what it needs even when Init re-runs over an earlier
		// layout.
		NGUITools.SetActive(unlockButton, false);
		NGUITools.SetActive(playButton, false);
		NGUITools.SetActive(moreInfoButton, false);
		NGUITools.SetActive(content1, false);
		NGUITools.SetActive(content2, false);
		NGUITools.SetActive(lockIcon.gameObject, false);
		NGUITools.SetActive(dontShowAnymore.gameObject, true);

		// Level 0 blinds: type 1 feeds the big-blind text and type 0 the small-blind text, and the
		// rows always print them as $small/$big.
		string bigViewBlind = UITools.ShortFormatNumber(location.getBlindByTypeAndLevel(1, 0).amount, 1000).ToString();
		string smallViewBlind = UITools.ShortFormatNumber(location.getBlindByTypeAndLevel(0, 0).amount, 1000).ToString();



		// Header text and tint by type; big win gets its subtitle in the next switch, and an
		// unlisted type keeps whatever the labels already hold.
		switch (location.type) 
		{
			case Location.LocationType.CASHGAME_SALOON:
				titleLabel.text = Singleton<LocalizationController>.Instance.Localize(titleLabel, "entersaloon_titlecg");
				subtitleLabel.text = Singleton<LocalizationController>.Instance.Localize(subtitleLabel, "entersaloon_contentcg");
				header.color = mOrange;
				break;
			case Location.LocationType.HEADS_UP_SALOON:				
				titleLabel.text = Singleton<LocalizationController>.Instance.Localize(titleLabel, "entersaloon_titlehu");
				subtitleLabel.text = Singleton<LocalizationController>.Instance.Localize(subtitleLabel, "entersaloon_contenthu");
				header.color = mGreen;
				break;
			case Location.LocationType.BLACKJACK_SALOON:
				titleLabel.text = Singleton<LocalizationController>.Instance.Localize(titleLabel, "entersaloon_titlebj");
				subtitleLabel.text = Singleton<LocalizationController>.Instance.Localize(subtitleLabel, "entersaloon_contentbj");
				header.color = mBlack;
				break;
			case Location.LocationType.BIG_WIN_SALOON:
				titleLabel.text = Singleton<LocalizationController>.Instance.Localize(titleLabel, "entersaloon_titlebw");
				header.color = mBlue;
				break;
			case Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON:
				titleLabel.text = Singleton<LocalizationController>.Instance.Localize(titleLabel, "entersaloon_titlesng");
				subtitleLabel.text = string.Empty;
				header.color = mGreen;
				break;
			default:
				break;
		}



		// Info rows: cash game, heads up and sit and go show buy-in and blinds in content1,
		// blackjack shows min and max bet in content1, and big win uses content2 with a timer row.
		switch (location.type) 
		{
			case Location.LocationType.CASHGAME_SALOON:
			case Location.LocationType.HEADS_UP_SALOON:
			case Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON:

				content1InfoTitleLabel1.text = Singleton<LocalizationController>.Instance.Localize(content1InfoTitleLabel1, "pokerenter_buyin") + ":";
				content1InfoTitleLabel2.text = Singleton<LocalizationController>.Instance.Localize(content1InfoTitleLabel2, "pokerenter_blinds") + ":";

				// Buy-in text: a fee shows max plus fee, equal limits show one amount, otherwise a
				// min - max range; e.g. fee 0 with min and max both 200 takes the single-amount
				// branch.
				if (location.fee > 0)
				{
					content1InfoLabel1.text = "$" + UITools.ShortFormatNumber(location.maxBuyin, 1000) + " + $" + UITools.ShortFormatNumber(location.fee, 1000);
				}
				else if (location.minBuyin == location.maxBuyin)
				{
					content1InfoLabel1.text = "$" + UITools.ShortFormatNumber(location.minBuyin, 1000);
				}
				else
				{
					content1InfoLabel1.text = "$" + UITools.ShortFormatNumber(location.minBuyin, 1000) + " - $" + UITools.ShortFormatNumber(location.maxBuyin, 1000);
				}

				content1InfoLabel2.text = "$" + smallViewBlind + "/$" + bigViewBlind;
				NGUITools.SetActive(content1, true);
			break;
	   	      
	        case Location.LocationType.BLACKJACK_SALOON:
				content1InfoTitleLabel1.text = Singleton<LocalizationController>.Instance.Localize(content1InfoTitleLabel1, "blackjack_minbet") + ":";
				content1InfoTitleLabel2.text = Singleton<LocalizationController>.Instance.Localize(content1InfoTitleLabel2, "blackjack_maxbet") + ":";
				
				content1InfoLabel1.text = "$" + UITools.ShortFormatNumber(location.minBet, 1000);
				content1InfoLabel2.text = "$" + UITools.ShortFormatNumber(location.maxBet, 1000);
				
                NGUITools.SetActive(content1, true);
			break;

	        case Location.LocationType.BIG_WIN_SALOON:	
				titleLabel.text = Singleton<LocalizationController>.Instance.Localize(titleLabel, "entersaloon_titlebw");
				header.color = mBlue;
				NGUITools.SetActive(content2, true);
				// Looked up on every Init, so a refresh picks up an event that has appeared or
				// ended since the popup opened.
				bigWinId = Singleton<BigWinEventController>.Instance.GetBigWinId(location.saloonId);	
				
				lockedByTime = Singleton<BigWinEventController>.Instance.GetBigWinActive(bigWinId) ? false : true;
				
				content2InfoTitleLabel1.text = (!lockedByTime) ? Singleton<LocalizationController>.Instance.Localize(content2InfoTitleLabel1, "bigwinenter_endsin") + " :" : Singleton<LocalizationController>.Instance.Localize(content2InfoTitleLabel1, "bigwinenter_startsin") + " :";
				content2InfoTitleLabel2.text = Singleton<LocalizationController>.Instance.Localize(content2InfoTitleLabel2, "bigwinenter_buyin");
				content2InfoTitleLabel3.text = Singleton<LocalizationController>.Instance.Localize(content2InfoTitleLabel3, "bigwinenter_blinds");
				content2InfoTitleLabel4.text = string.Empty;
	
				// No event: every value row reads to-be-announced, no timer starts, and the first
				// title loses its trailing colon because it is overwritten here.
				if(bigWinId == -1)
				{
					//"There's no tournament right now. We'll let you know as soon as possible when one is starting!";
					subtitleLabel.text = Singleton<LocalizationController>.Instance.Localize(subtitleLabel, "bigwinenter_notournament");
					
					content2InfoTitleLabel1.text = Singleton<LocalizationController>.Instance.Localize(content2InfoTitleLabel1, "bigwinenter_startsin");
					content2InfoLabel1.text = Singleton<LocalizationController>.Instance.Localize(content2InfoLabel1, "bigwinenter_tobeannounced");
					content2InfoLabel2.text = Singleton<LocalizationController>.Instance.Localize(content2InfoLabel2, "bigwinenter_tobeannounced");
					content2InfoLabel3.text = Singleton<LocalizationController>.Instance.Localize(content2InfoLabel3, "bigwinenter_tobeannounced");
					content2InfoLabel4.text = string.Empty;
				}
				else
				{
					//"A new tournament has just started. Buy-in for this event is shown below. Good luck and have fun!";
					subtitleLabel.text = Singleton<LocalizationController>.Instance.Localize(subtitleLabel, "bigwinenter_subtitle");
					
					// Removes any earlier OnTimeZero before adding it again, because Init runs
					// again after each data update.
					content2InfoLabel1.GetComponent<LocationTimer>().OnTimeZero -= OnTimeZero;
					content2InfoLabel1.GetComponent<LocationTimer>().OnTimeZero += OnTimeZero;
					// When the countdown reaches zero, OnTimeZero schedules a refresh that
					// re-reads whether the event is active, so the row title can flip from
					// starts-in to ends-in.
					content2InfoLabel1.GetComponent<LocationTimer>().StarTimer(Singleton<BigWinEventController>.Instance.GetBigWinTimeLeft(bigWinId));

					// Unlike the poker rows, no fee shows only the minimum buy-in, never a range.
					if (location.fee > 0)
					{
						content2InfoLabel2.text = "$" + UITools.ShortFormatNumber(location.maxBuyin, 1000) + " + $" + UITools.ShortFormatNumber(location.fee, 1000);
					}
					else
					{
						content2InfoLabel2.text = "$" + UITools.ShortFormatNumber(location.minBuyin, 1000);
					}
					
					content2InfoLabel3.text = "$" + smallViewBlind + "/$" + bigViewBlind;
					
					string dressCode = string.Empty;
					
					if(dressCode != string.Empty)
					{
						content2InfoLabel4.text = Singleton<BigWinEventController>.Instance.GetBigWinDresscode(bigWinId);
					}
					else
					{
						content2InfoTitleLabel4.text = string.Empty;
						content2InfoLabel4.text = string.Empty;
					}
				}
	        break;
        }

		if(location.accessFlag != Location.ACCESS_FLAG.FULL_ACCESS)
		{   
			//The level X required to play is the most consistent statement to describe "Locked" since there are also other reason for locking
			//such as low cash and the account is the user's responsibility.
			List<string> ltext = new List<string>();
			// The required level is the only substitution value passed to the localized locked
			// text.
			ltext.Add(location.reqLevel.ToString());
			subtitleLabel.text = Singleton<LocalizationController>.Instance.Localize(subtitleLabel, "pokerenter_locked", ltext);
			unlockPrice.text = location.unlockPrice.ToString();
			NGUITools.SetActive(unlockButton, true);
			NGUITools.SetActive(lockIcon.gameObject, true);
			NGUITools.SetActive(dontShowAnymore.gameObject, false);
			// Puts the lock icon just left of the title: x is the title centre minus half the
			// title width and half the icon width, e.g. title x 0, width 200 and icon width 40
			// give -120; y and z stay unchanged.
			lockIcon.transform.localPosition = new Vector3(titleLabel.transform.localPosition.x - (titleLabel.width * 0.5f + lockIcon.width * 0.5f), 
				lockIcon.transform.localPosition.y, lockIcon.transform.localPosition.z);
		}
		else
		{
			// Full access: poker and blackjack show only play, while big win shows more info and
			// play side by side only when an event exists and is active, and otherwise no button.
			switch (location.type) 
			{
				case Location.LocationType.CASHGAME_SALOON:
				case Location.LocationType.HEADS_UP_SALOON:	
				case Location.LocationType.BLACKJACK_SALOON:
				case Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON:
					NGUITools.SetActive(playButton, true);
				break;
				case Location.LocationType.BIG_WIN_SALOON:
					if(bigWinId != -1 && !lockedByTime)
					{
						NGUITools.SetActive(moreInfoButton, true);
						NGUITools.SetActive(playButton, true);
						moreInfoButton.transform.localPosition = moreInfoLeftPos;
						playButton.transform.localPosition = playLeftPos;
					}
				break;
			}
		}	

		// Stored last so the unlock flow works on the location this Init just displayed.
		mAreaLocation = location;
	}
	
	/// <summary>
	/// Reply to a BuyUnlock call: ends loading for that call id, plays the sound, logs the spend,
	/// deducts the price from local gold and rebuilds the popup with Init; the reply data is not
	/// read.
	/// </summary>
	private void UnlockBought(int _callId, JSONObject data)
	{
		mLoadingIndicator.FinishLoading(_callId);
		Singleton<SoundEngine>.Instance.PlayAudioFromResource("level_up", 1.0f);
		Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("PREMIUM_GRIND", "unlock_location", -mAreaLocation.unlockPrice);	
		
		// The price comes from mAreaLocation as it was before Init runs again below.
		Singleton<UserGameInfo>.Instance.gold -= mAreaLocation.unlockPrice;
		Init(location);
		
		Singleton<AnalyticsHandler>.Instance.DeltaUnlockSaloonEvent(mAreaLocation.type.ToString(), mAreaLocation.name, mAreaLocation.uid);
	}

	public void OnTimeZero()
	{
		// The countdown end and big win data updates both go through the same delayed refresh.
		StartCoroutine("DelayedUpdate");
	}

	private void OnBigWinDataUpdated()
	{
		StartCoroutine("DelayedUpdate");
	}

	/// <summary>
	/// Waits one second, then re-runs Init on the same location so the labels, timer and buttons
	/// reflect the latest big win state.
	/// </summary>
	private IEnumerator DelayedUpdate()
	{
		yield return new WaitForSeconds(1.0f);
		Init(location);
	}

	/// <summary>
	/// Ignores presses while a call is pending; gold equal to the price is enough, e.g. price 50
	/// with 50 gold sends BuyUnlock. Gold is only deducted when UnlockBought fires, and too little
	/// gold opens the not-enough-gold shop dialog instead.
	/// </summary>
	public void UnlockPressed()
	{
		if (mLoadingIndicator.IsLoading)
			return;

		if (mAreaLocation.unlockPrice <= Singleton<UserGameInfo>.Instance.gold)
		{
			int callId = Singleton<ExternalCommunicator>.Instance.userService.BuyUnlock((int)Singleton<UserGameInfo>.Instance.userId, mAreaLocation.saloonId, mAreaLocation.unlockPrice);
			mLoadingIndicator.StartLoading(callId);
		}
		else
		{
			Singleton<ShopController>.Instance.OpenNotEnoughVirtualCurrency("gold", NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_GOLD_FOR_UNLOCK);
		}
	}

	public void ClosePressed()
	{
		// Reports the close to the poker events registered for this popup's root object before
		// hiding it.
		Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).SaloonInfoPopupClosed("close");
		Close();
	}

	public void PlayPressed()
	{
		Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).SaloonInfoPopupClosed("play");

		// The seen flag is only saved on play, so closing the popup leaves it to show again next
		// time.
		if(dontShowAnymore.GetStatus())
		{
			SaveMessageSeen(location.uid);
		}

		Close();
	}

	/// <summary>
	/// Marks locationId as true under initSaloonPopupDontShow in the current user's data, creating
	/// that object first when it is missing.
	/// </summary>
	private void SaveMessageSeen(string locationId)
	{
		if(Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(), false).HasField("initSaloonPopupDontShow"))
		{
			Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(), false)["initSaloonPopupDontShow"].AddField(locationId, true);
		}
		else
		{
			Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(), false).AddField("initSaloonPopupDontShow", new JSONObject());
			Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString(), false)["initSaloonPopupDontShow"].AddField(locationId, true);
		}
	}

	/// <summary>
	/// Only hides the object and drops subscriptions, without destroying it, so a later Init can
	/// reopen it.
	/// </summary>
	public void Close()
	{
		Remove();
	}

	private void OnDestroy()
	{
		// The HasInstance checks keep destruction from touching a singleton that does not exist at
		// that point.
		if (Singleton<ExternalCommunicator>.HasInstance())
		{	
			IUserService userService = Singleton<ExternalCommunicator>.Instance.userService;
			userService.OnBuyUnlock -= UnlockBought;
		}

		if (Singleton<BigWinEventController>.HasInstance())
		{
			Singleton<BigWinEventController>.Instance.OnBigWinDataUpdated -= OnBigWinDataUpdated;	
		}
	}

	/// <summary>
	/// Unsubscribes both handlers and clears listenerSet so the next Init subscribes again; the
	/// OnTimeZero handler on the timer stays attached.
	/// </summary>
	private void Remove()
	{
		IUserService userService = Singleton<ExternalCommunicator>.Instance.userService;
		userService.OnBuyUnlock -= UnlockBought;
		Singleton<BigWinEventController>.Instance.OnBigWinDataUpdated -= OnBigWinDataUpdated;	
		NGUITools.SetActive(gameObject, false);

		listenerSet = false;
	}

	public void MoreInfo()
	{
		// Only big win saloons react, opening the leaderboard popup for the current bigWinId; any
		// other type does nothing.
		switch(location.type)
		{
			case Location.LocationType.BIG_WIN_SALOON:
				Singleton<TopBarController>.Instance.OnOpenLeaderBoardPopup(bigWinId, false, true, false, true);
			break;
		}
	}
}
