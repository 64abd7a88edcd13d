/*
 * Fills an unlock popup for a newly unlocked location and reports button presses to a listener.
 * SetContent logs an analytics event, starts loading the banner image, stores the location, and
 * builds localised title, name and description text by location type. Close and ActionPressed
 * route through TriggerPopupEvent, which raises OnPopupEvent with the chosen action and this
 * component. The listener can then read currentLocation from the component.
 */
using com.norvira.gop_tt.client.worldnav.model;
using System;
using UnityEngine;

public class UnlockDefaultSaloonComponent : MonoBehaviour
{
	public UILabel txtTitle;
	public UILabel txtName;
	public UILabel txtDesciption;
	public UITexture textureBanner;
	public Location currentLocation;

	public enum PopupActions 
	{
		Close,
		PlayPoker,
		TravelToArea
	}

	public event Action<PopupActions, UnlockDefaultSaloonComponent> OnPopupEvent;

	private void Start() {
	}
	
	private void Update() {
	}
	
	public virtual void SetContent(Location location) {

		Singleton<AnalyticsHandler>.Instance.DeltaFeatureUnlocked("SHOWPOPUP",location.type.ToString(), location.name, location.uid);
		// Clears the old banner so a previous location's image does not show while the new one
		// loads.
		textureBanner.mainTexture = null;
		string url = location.pokerTemplate.unlockImageUrl;
		Singleton<ExternalImageLoader>.Instance.LoadImageFromWWWOrCache(url, delegate(Texture tex) {
			// The callback may arrive after this component is destroyed; Unity's overloaded null
			// check then stops the texture write.
			if(this == null) {
				return;
			}
			textureBanner.mainTexture = tex;
		}, string.Empty, false);
		currentLocation = location;
		txtName.text = Localization.Get(location.languageKeyName).ToUpper();
		txtTitle.text = Localization.Get(location.pokerTemplate.languageKeyDescription);
		// Location types not listed here leave the description text from the previous SetContent
		// call unchanged.
		switch(location.type)
		{
		case Location.LocationType.ROYAL_POKER_SALOON:
				txtDesciption.text = Localization.Get("unlockedsaloon_buyin")+":"+UITools.ShortFormatNumber(location.minBuyin, 1000) + "\n" + Localization.Get("unlockedsaloon_royalpokerdesc");
				break;
		case Location.LocationType.PUSH_OR_FOLD_SALOON:
				txtDesciption.text = Localization.Get("unlockedsaloon_buyin")+":"+UITools.ShortFormatNumber(location.minBuyin, 1000) + "\n" + Localization.Get("unlockedsaloon_pushfolddesc");
				break;
		case Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON:
				// Shows the buy-in and the first entry of the prize distribution as the
				// first-place prize, so the template needs at least one prize entry.
				txtDesciption.text = Localization.Get("unlockedsaloon_buyin") + 
						":" + 
						UITools.ShortFormatNumber(location.minBuyin, 1000) + 
						"  -  " + 
						Localization.Get("sitngoenter_firstplaceheader") + 
						": "+UITools.ShortFormatNumber((int)location.pokerTemplate.prizeDistribution[0].prize, 1000) + 
						"\n" + Localization.Get("unlockedsaloon_sitngodesc");
				break;
		case Location.LocationType.BIG_WIN_SALOON:
				txtDesciption.text = Localization.Get("unlockedsaloon_buyin")+":"+UITools.ShortFormatNumber(location.minBuyin, 1000) + "\n" + Localization.Get("unlockedsaloon_bigwindesc");
				break;
		case Location.LocationType.CASHGAME_SALOON:
				// When minimum and maximum buy-in differ, both are shown separated by a dash;
				// otherwise only the minimum is shown.
				if(location.minBuyin != location.maxBuyin)
					txtDesciption.text = Localization.Get("unlockedsaloon_buyin")+":"+UITools.ShortFormatNumber(location.minBuyin, 1000) + " - " + UITools.ShortFormatNumber(location.maxBuyin, 1000) + "\n" + Localization.Get("unlockedsaloon_cashgamedesc");
				else
					txtDesciption.text = Localization.Get("unlockedsaloon_buyin")+":"+UITools.ShortFormatNumber(location.minBuyin, 1000) + "\n" + Localization.Get("unlockedsaloon_cashgamedesc");
				break;
		}
	
		transform.localScale = Vector3.one;
	}

	public void Close() 
	{
		TriggerPopupEvent(PopupActions.Close);
	}

	public virtual void ActionPressed() 
	{
		TriggerPopupEvent(PopupActions.PlayPoker);
	}

	public virtual void TriggerPopupEvent(PopupActions action) 
	{
		// Invoked without a null check, so OnPopupEvent needs a subscriber before any button is
		// pressed.
		OnPopupEvent(action, this);
	}
}
