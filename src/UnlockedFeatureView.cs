/*
 * Popup that shows a newly unlocked location and acts on its buttons. TriggeredAction bumps hint
 * counters and preloads the banner image, and CustomStart opens the saloon window for the location
 * passed in. HandlePopupEvent, wired in Awake to both windows, logs the action, then travels or
 * loads poker and closes the popup. currentLocation is set on open and cleared on close.
 */
using UnityEngine;
using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.gop_tt.client.worldnav.controller;

public class UnlockedFeatureView : PopupBase {

	[SerializeField]
	private UnlockDefaultSaloonComponent saloonWindow;
	[SerializeField]
	private UnlockDefaultSaloonComponent areaWindow;
	[SerializeField]
	private GameObject backdrop;

	public Location currentLocation;
	private void Awake() {
		saloonWindow.OnPopupEvent += HandlePopupEvent;
		areaWindow.OnPopupEvent += HandlePopupEvent;
		// Both windows and the backdrop start hidden; OpenPopup shows only the saloon window.
		NGUITools.SetActive(backdrop, false);
		NGUITools.SetActive(saloonWindow.gameObject, false);
		NGUITools.SetActive(areaWindow.gameObject, false);
	}
	
	public override void CustomStart (object _object = null)
	{
		NGUITools.SetActive(saloonWindow.gameObject, false);
		NGUITools.SetActive(areaWindow.gameObject, false);

		// The argument is cast with as, so a non-Location object reaches OpenPopup as null.
		OpenPopup(_object as Location);
	}
	
	public void HandlePopupEvent(UnlockDefaultSaloonComponent.PopupActions action, UnlockDefaultSaloonComponent popup) {
		// Analytics is skipped when currentLocation has been cleared, for example by CloseWindow.
		if(currentLocation != null)
			Singleton<AnalyticsHandler>.Instance.DeltaFeatureUnlocked(action.ToString().ToUpper(),currentLocation.type.ToString(), currentLocation.name, currentLocation.uid);
		switch (action)
		{
			case UnlockDefaultSaloonComponent.PopupActions.TravelToArea:
				// Uses the location stored on the component that raised the event, not this view's
				// currentLocation.
				Area area = PlayerNavigationController.data.GetAreaByLocationuUid(popup.currentLocation.uid);
				Singleton<PlayerNavigationController>.Instance.HandleRegionAreaSelected(area);
				CloseWindow();
				break;

			case UnlockDefaultSaloonComponent.PopupActions.PlayPoker:
				Singleton<PlayerNavigationController>.Instance.PreSelectGameAndLoadPoker(popup.currentLocation.saloonId, string.Empty);
				CloseWindow();
				break;

			case UnlockDefaultSaloonComponent.PopupActions.Close:
				CloseWindow();
				break;
		}

		// Runs after every action, including Close, to release assets no longer referenced.
		Resources.UnloadUnusedAssets();
	}

	public override void TriggeredAction (object _object = null)
	{
		// A direct cast, so the argument must be a Location.
		Location location = (Location)_object;

		Singleton<HintsController>.Instance.IncrementHintConditionInt("CheckSaloonsUnlocked");
		Singleton<HintsController>.Instance.ShowHint("UnlockedSaloon", false);
		Singleton<HintsController>.Instance.ShowHint("UnlockedSitandgo", false);
		
		if(location.pokerTemplate == null) {
			return;
		}
		// The preload is skipped when there is no template or the URL is empty; it passes no
		// callback, so nothing is displayed here.
		if(location.pokerTemplate.unlockImageUrl == string.Empty) {
			return;
		}
		Singleton<ExternalImageLoader>.Instance.LoadImageFromWWWOrCache(location.pokerTemplate.unlockImageUrl, null, string.Empty, false);
	}

	void OpenPopup(Location location)
	{
		NGUITools.SetActive(backdrop, true);
		currentLocation = location;
		NGUITools.SetActive(saloonWindow.gameObject, true);
		saloonWindow.SetContent(location);
	}
	

	
	public void CloseWindow()
	{
		// Cleared so that a later event without a fresh OpenPopup logs no analytics.
		currentLocation = null;
		NGUITools.SetActive(backdrop, false);
		Close(true, false);
	}
	
	//---------------------------------------
	// Handlers
	//---------------------------------------
	
	public void HandleAction()
	{	
	}
}
