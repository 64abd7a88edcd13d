/*
 * Listens for level changes and queues an unlock popup for each newly accessible location at the
 * new level. Init must be called to subscribe. LevelUpCheck refreshes access data before reading
 * the accessible flags, then reports the count of all locations unlocked at that level as a stat.
 */
using com.norvira.gop_tt.client.worldnav.controller;
using com.norvira.gop_tt.client.worldnav.model;
using System.Collections.Generic;


public class UnlockedFeatureController : Singleton<UnlockedFeatureController>
{

	public UnlockedFeatureController()
	{
	}
	
	public void Init()
	{
		Singleton<UserGameInfo>.Instance.OnLevelChanged += LevelUpCheck;
	}
	
	private void LevelUpCheck(int level)
	{
		NavData navData = PlayerNavigationController.data;
		if (navData == null) {
			return;
		}
		
		// Runs before the accessible checks below so that they read refreshed access data.
		navData.UpdateAllAccessData();

		List<Location> locationsUnlockedAtLevel = navData.GetLocationsUnlockedAtLevel(level);
		
		for (int i = 0; i < locationsUnlockedAtLevel.Count; i++) {

			Location location = locationsUnlockedAtLevel[i];

			// Locations already in the user's unlock list are skipped so their popup is not shown
			// again.
			if (Singleton<UserGameInfo>.Instance.IsLocationInUnlockList(location.saloonId))
			{
				continue;
			}

			if (location.accessible)
			{
				// Any queued popup with this tag is removed first, so when several locations
				// unlock in one level-up, only the last one stays queued.
				Singleton<PopupManager>.Instance.RemoveFromQByTag("unlockPopup");
				Singleton<PopupManager>.Instance.TriggerAction("UnlockedFeaturePopup", location);
				Singleton<PopupManager>.Instance.AddToQueue("UnlockedFeaturePopup", location, false, "unlockPopup");
			}
		}
		
		List<Location> allLocationsUnlockedAtLevel = navData.GetAllLocationsUnlockedAtLevel(level);
		Singleton<SteamAchievementManager>.Instance.setStat("unlock_location", allLocationsUnlockedAtLevel.Count);
	}
}
