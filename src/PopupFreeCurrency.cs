/*
 * Runs the free-currency popup, which holds a grid of one-time offer buttons plus two reward-video
 * buttons. Awake gathers the offers from the grid's children and attaches loader handlers to
 * FreeCurrencyController events. CustomStart then refreshes the video buttons and drops offers
 * that are used up or don't apply, and any offer that later reports completion is removed too.
 * When the last offer goes, the window folds its lower part into the footer: animated after a
 * completion, snapped to the end state when the grid is already empty on open. Each
 * WatchVideoComponent locks or unlocks itself from claimed counts and ad availability, and grants
 * its reward when a verified view of its type is reported.
 */
using UnityEngine;
using com.norvira.gop_tt.communications.api;
using System;
using System.Collections.Generic;
using System.Collections;

public class FreeCurrencyDialogComponent : PopupBase
{

	public UIGrid grid;

	[SerializeField]
	private UISprite backdropSprite;
	[SerializeField]
	private UISprite footerSprite;
	[SerializeField]
	private TweenAlpha footerAlpha;

	public WatchVideoComponent watchGoldVideo;
	public WatchVideoComponent watchChipsVideo;

	private LoadingIndicator mLoadingIndicator;

	List<FreeCurrencyOneTimeOffer> buttons = new List<FreeCurrencyOneTimeOffer>();

	private bool offersCompleted;

	public override void CustomStart(object _object = null)
	{
		Init();
	}

	private void Init()
	{

		// Smooth grid animation is switched off while the offers are checked and removed, then
		// switched back on.
		grid.animateSmoothly = false;
		watchChipsVideo.checkStatus();
		watchGoldVideo.checkStatus();
		CheckOneTimeOffers();
		grid.animateSmoothly = true;

		// Opened with no offers left: jump to the folded layout without animating.
		if (offersCompleted)
			SnapWindowToFolded();
	}

	void Awake()
	{
		//get references to one time buttons
		buttons = new List<FreeCurrencyOneTimeOffer>();
		// Each grid child must carry a FreeCurrencyOneTimeOffer, since its completion event is
		// subscribed right away.
		for (int i = 0; i < grid.gameObject.transform.childCount; i++)
		{
			Transform ad = grid.gameObject.transform.GetChild(i);
			FreeCurrencyOneTimeOffer offerType = ad.GetComponent<FreeCurrencyOneTimeOffer>();
			offerType.onActionComplete += OnOneTimeActionCompleted;
			buttons.Add(offerType);
		}
		mLoadingIndicator = GetComponent<LoadingIndicator>();

		Singleton<FreeCurrencyController>.Instance.OnShowVideo += showLoader;
		Singleton<FreeCurrencyController>.Instance.OnFetchFailed += cancelLoader;
		Singleton<FreeCurrencyController>.Instance.OnAvailable += finishLoader;
		Singleton<FreeCurrencyController>.Instance.OnIncentivizedResultIncomplete += cancelLoader;
		Singleton<FreeCurrencyController>.Instance.OnCallClaim += showLoader;
		Singleton<FreeCurrencyController>.Instance.OnClaimed += finishLoader;
	}

	public void CheckOneTimeOffers()
	{
		// Walks backwards because RemoveObjectFromGrid takes entries out of buttons during the
		// loop.
		for (int i = buttons.Count - 1; i >= 0; i--)
		{
			FreeCurrencyOneTimeOffer da = buttons[i];
			int claimedAlready = 0;
			// Claim counts are keyed by the offer type's enum name; an absent key counts as 0
			// claims.
			if (Singleton<UserGameInfo>.Instance.claimedFreeCurrency.HasField(da.type + string.Empty))
			{
				claimedAlready = (int)Singleton<UserGameInfo>.Instance.claimedFreeCurrency[da.type + string.Empty].n;

			}

			// Example: rewardMax 1 and one recorded claim gives 1 >= 1, so the offer is removed.
			if (claimedAlready >= da.rewardMax)//finished claiming, remove
			{
				RemoveObjectFromGrid(da.type, da, false, false);

			}
			else
			{
				switch (da.type)
				{
				case FreeCurrencyOneTimeOffer.FreeType.SHARE_POST_REWARD:
					// Sharing needs a connected Facebook provider, while the connect reward is
					// only offered before that connection exists.
					if (!Singleton<ConnectProviderController>.Instance.IsProviderProviderConnectedAndInitiated("facebook"))
						RemoveObjectFromGrid(da.type, da, false, false);
					break;

				case FreeCurrencyOneTimeOffer.FreeType.FACEBOOK_REWARD:
					if (Singleton<ConnectProviderController>.Instance.IsProviderProviderConnectedAndInitiated("facebook"))
						RemoveObjectFromGrid(da.type, da, false, false);
					break;

				case FreeCurrencyOneTimeOffer.FreeType.RATEUS_REWARD:
					//remove rateus, not supported
					RemoveObjectFromGrid(da.type, da, false, true);
					break;

				case FreeCurrencyOneTimeOffer.FreeType.SEND_EMAIL_REWARD:
					break;
				case FreeCurrencyOneTimeOffer.FreeType.LIKEUS_REWARD:
					break;


				default:
					break;
				}
			}
		}
		// The removals above skip repositioning, so the grid is laid out once, at the end of the
		// frame.
		CheckGrid(false);
		StartCoroutine("RepositionGrid");
	}

	public void OnOneTimeActionCompleted(FreeCurrencyOneTimeOffer.FreeType type, FreeCurrencyOneTimeOffer t)
	{
		RemoveObjectFromGrid(type, t);
	}

	/// <summary>
	/// Drops the offer from the grid, the list and the scene, then lets CheckGrid fold the window
	/// if it was the last one.
	/// </summary>
	private void RemoveObjectFromGrid(FreeCurrencyOneTimeOffer.FreeType type, FreeCurrencyOneTimeOffer t, bool reposition = true, bool animating = true)
	{
		grid.RemoveChild(t.transform);
		buttons.Remove(t);
		Destroy(t.gameObject);

		CheckGrid(animating);
		if (reposition)
			StartCoroutine("RepositionGrid");

	}

	IEnumerator RepositionGrid()
	{
		// Waits until after rendering, by which time objects passed to Destroy this frame are
		// gone.
		yield return new WaitForEndOfFrame();
		grid.Reposition();
	}

	private void CheckGrid(bool animating = true)
	{
		//All orders done close dialog
		if (buttons.Count == 0)
		{
			offersCompleted = true;
			if (animating)
				AnimateFolding();
		}
	}

	//fold bottom into footer
	private void AnimateFolding()
	{
		footerAlpha.enabled = true;
		// Three 0.5-second eased tweens run together: backdrop height 840 to 465, window y 0 to
		// -139, and footer height 347 to 0. iTween calls the named onUpdate methods on this object
		// at each step, so those method names must match.
		iTween.ValueTo(gameObject, iTween.Hash(new object[]{
			"from",840,
			"to",465,		
			"time",0.5f,
			"onUpdate","TweenedHeight",
			"easeType",iTween.EaseType.easeInSine
		}));
		iTween.ValueTo(gameObject, iTween.Hash(new object[]{
			"from",0,
			"to",-139,		
			"time",0.5f,
		 "onUpdate","TweenedPosition",
			"easeType",iTween.EaseType.easeInSine
		}));
		iTween.ValueTo(gameObject, iTween.Hash(new object[]{
			"from",347,
			"to",0,		
			"time",0.5f,
			"onUpdate","TweenedFooter",
			"easeType",iTween.EaseType.easeInSine
		}));

	}

	public void TweenedHeight(float val)
	{
		backdropSprite.height = (int)val;
	}

	public void TweenedPosition(float val)
	{
		gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, val, gameObject.transform.localPosition.z);
	}

	public void TweenedFooter(float val)
	{
		footerSprite.height = (int)val;
	}

	/// <summary>
	/// Applies the end values of AnimateFolding at once, plus a zero footer alpha; keep the two in
	/// step if the layout changes.
	/// </summary>
	private void SnapWindowToFolded()
	{
		footerSprite.height = 0;
		footerSprite.alpha = 0f;
		gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, -139, gameObject.transform.localPosition.z);
		backdropSprite.height = 465;

	}

	public void OnWindowClosed()
	{
		Close();
	}

	public void getMoreChips()
	{
		NGUITools.SetActive(gameObject, false);
		Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", 2, true, "default");
		Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("OpenShop", "OpenShopClick", "ChipsShop", "FreeCurrencyDialog");
	}

	private void showLoader()
	{
		mLoadingIndicator.StartLoading(-1);
	}

	private void cancelLoader()
	{
		mLoadingIndicator.CancelLoading();
	}

	private void finishLoader()
	{	
		mLoadingIndicator.FinishLoading(-1);
	}

	void OnDestroy()
	{
		if(Singleton<FreeCurrencyController>.HasInstance())
		{
			Singleton<FreeCurrencyController>.Instance.OnShowVideo -= showLoader;
	        Singleton<FreeCurrencyController>.Instance.OnFetchFailed -= cancelLoader;
	        Singleton<FreeCurrencyController>.Instance.OnAvailable -= finishLoader;
	        Singleton<FreeCurrencyController>.Instance.OnIncentivizedResultIncomplete -= cancelLoader;
	        Singleton<FreeCurrencyController>.Instance.OnCallClaim -= showLoader;
	        Singleton<FreeCurrencyController>.Instance.OnClaimed -= finishLoader;
		}
	}
}

public class WatchVideoComponent : MonoBehaviour
{

	public enum VideoType
	{
		VIDEOGOLD_REWARD,
		VIDEOCHIPS_REWARD
	}

	[SerializeField]
	public UILabel status;

	[SerializeField]
	public UILabel amountActive;

	[SerializeField]
	public UILabel amountInActive;

	[SerializeField]
	public Transform active;

	[SerializeField]
	public Transform inactive;

	[SerializeField]
	public VideoType type;

	/// <summary>
	/// Mirrors the shown state: it is set whenever the inactive view is visible, and watchVideo
	/// ignores presses while it is set.
	/// </summary>
	private bool locked = false;

	/// <summary>
	/// Reward amount read in Start from dataPairData under the type's enum name; it stays 0 when
	/// that key is absent.
	/// </summary>
	private int rewardValue;

	public void watchVideo()
	{
		if (locked)
			return;

		Singleton<FreeCurrencyController>.Instance.ShowVideo(type.ToString());
	}

	public void Init()
	{

	}

	public void checkStatus()
	{
		// Locks the button unless the list has an entry for this type, ads are available and fewer
		// than max rewards have been claimed. The limit comes from a string field named after the
		// type plus "_MAX", and if that field is absent max stays 0 and the button locks. Example:
		// max "3" with 3 claims locks; 1 claim with ads available unlocks.
		int max = 0;
		int prevClaimed = 0;
		if (Singleton<UserGameInfo>.Instance.freeCurrencyList.HasField(type.ToString()))
		{
			JSONObject currList = Singleton<UserGameInfo>.Instance.freeCurrencyList [type.ToString ()];
			if (currList.HasField(type + "_MAX"))
			{
				max = Convert.ToInt32(currList[type + "_MAX"].str);
			}
			if (Singleton<UserGameInfo>.Instance.claimedFreeCurrency.HasField(type.ToString())) {
				prevClaimed = (int)Singleton<UserGameInfo>.Instance.claimedFreeCurrency [type + string.Empty].n;
			}

			if (!Singleton<FreeCurrencyController>.Instance.adsAvailable || prevClaimed >= max){ //not available to watch video or reached limit watched
				ToggleStatus (false);
			} else {
				ToggleStatus (true);
			}
		}
		else
		{
			ToggleStatus(false);
		}
	}

	private void Start()
	{
		if (Singleton<UserGameInfo>.Instance.dataPairData.ContainsKey(type + string.Empty))
		{
			rewardValue = Convert.ToInt32(Singleton<UserGameInfo>.Instance.dataPairData[type + string.Empty]);
		}

		List<string> subs = new List<string> { rewardValue.ToString() };

		switch (type)
		{
		case VideoType.VIDEOCHIPS_REWARD:
			amountActive.text = Singleton<LocalizationController>.Instance.Localize(amountActive, "freechips_freechips", subs);
			amountInActive.text = Singleton<LocalizationController>.Instance.Localize(amountInActive, "freechips_freechips", subs);
			break;
		case VideoType.VIDEOGOLD_REWARD:
			amountActive.text = Singleton<LocalizationController>.Instance.Localize(amountActive, "freechips_freegold", subs);
			amountInActive.text = Singleton<LocalizationController>.Instance.Localize(amountInActive, "freechips_freegold", subs);
			break;
		}
		Singleton<FreeCurrencyController>.Instance.onAddWatchedAndVerified += OnWatchingComplete;
		Singleton<FreeCurrencyController>.Instance.onAdsAvailableStateChanged += checkStatus;
	}

	private void OnDestroy()
	{
		if (Singleton<FreeCurrencyController>.HasInstance())
		{
			Singleton<FreeCurrencyController>.Instance.onAddWatchedAndVerified -= OnWatchingComplete;
			Singleton<FreeCurrencyController>.Instance.onAdsAvailableStateChanged -= checkStatus;
		}
	}

	private void ToggleStatus(bool available)
	{
		if (available)
		{
			locked = false;
			NGUITools.SetActive(active.gameObject, true);
			NGUITools.SetActive(inactive.gameObject, false);
		}
		else
		{
			locked = true;
			NGUITools.SetActive(active.gameObject, false);
			NGUITools.SetActive(inactive.gameObject, true);
		}
	}

	/// <summary>
	/// Every video button receives each verified view, but only the one whose type name equals the
	/// tag grants rewardValue. All of them re-check their lock afterwards.
	/// </summary>
	private void OnWatchingComplete(string tag)
	{
		// currently we know that the tag is the video type, so a simple check of equality works
		if (type.ToString().Equals(tag))
		{
			Debug.Log("OnWatchingComplete");
			switch (type)
			{
			case VideoType.VIDEOCHIPS_REWARD:
				// The chips reward goes in the second amount argument and the gold reward below in
				// the first; the viewport point of this button is passed along with it.
				Singleton<UserGameInfo>.Instance.AddGolChipsXp(0,
					rewardValue,
					0,
					null,
					NGUITools.FindCameraForLayer(gameObject.layer).WorldToViewportPoint(transform.position),
					string.Empty,
					string.Empty,
					string.Empty);

				Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("GRIND", type.ToString().ToLower(), rewardValue);

				break;
			case VideoType.VIDEOGOLD_REWARD:
				Singleton<UserGameInfo>.Instance.AddGolChipsXp(rewardValue,
					0,
					0,
					null,
					NGUITools.FindCameraForLayer(gameObject.layer).WorldToViewportPoint(transform.position),
					string.Empty,
					string.Empty,
					string.Empty);
					Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("PREMIUM_GRIND", type.ToString().ToLower(), rewardValue);
				break;

			}
		}
		checkStatus();
	}

}
