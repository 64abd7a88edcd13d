/*
 * Quick-start button for a cash game or a sit-and-go, chosen per instance by type. For cash games
 * PressedPlayNow sends a PlayNow request and blocks further presses until the OnPlayGameNow reply
 * clears playNow. For sit-and-go, setTournamentToPlay must run first. It picks fittingLocation,
 * the accessible tournament not in overlay or maintenance with the highest max buy-in the player's
 * chips can cover. It then shows that location's badge, or hides the button when none fits.
 */
using UnityEngine;
using System.Collections.Generic;
using com.norvira.gop_tt.communications.api;
using com.norvira.gop_tt.client.worldnav.controller;
using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.unity.assets;

public class PlayNowButtonComponent : MonoBehaviour
{
    public enum PlayNowType
    {
        SITNGO,
        CASHGAME
    }

    public PlayNowType type = PlayNowType.CASHGAME;

    /// <summary>
    /// Set while a cash-game request is pending so double taps send only one request.
    /// </summary>
    private bool playNow = false;

    public UITexture badgeTexture;

    private Location fittingLocation;

    void Awake()
    {
        Singleton<ExternalCommunicator>.Instance.pokerService.OnPlayGameNow += StartPokerNow;
    }

    public void setTournamentToPlay()
    {
        if (type == PlayNowType.SITNGO)
        {
            List<Location> locationList = Singleton<PlayerNavigationController>.Instance.GetLocationsByType(Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON);
            fittingLocation = null;

            // Walks the list from last to first; with the strict comparison below, ties on
            // maxBuyInValue keep the one nearer the end of the list.
            for (int i = locationList.Count; i-- > 0; )
            {
                var location = locationList[i];

                if (!location.accessible)
                    continue;

                if (location.locationState != null)
                {
                    if (location.locationState.state == LocationState.StateTypes.PLAY_OVERLAY)
                    {
                        continue;
                    }

                    if (location.locationState.state == LocationState.StateTypes.MAINTENANCE)
                    {
                        continue;
                    }
                }

                // With 5000 chips, a location whose playNowBrLow is 2000 qualifies and one at 6000
                // does not.
                if (Singleton<UserGameInfo>.Instance.chips >= location.pokerTemplate.playNowBrLow)
                {
                    if (fittingLocation == null || location.pokerTemplate.maxBuyInValue > fittingLocation.pokerTemplate.maxBuyInValue)
                    {
                        fittingLocation = location;
                    }
                }
            }           

            if (fittingLocation == null)
            {
                // Hides the whole button; nothing in this component shows it again.
                NGUITools.SetActive(gameObject, false);
            }
            else
            {
                int currentBadge = Singleton<BadgeController>.Instance.getCurrentBadgeLevelPerType(fittingLocation.pokerTemplate.badge);
                int badgeImageID = Singleton<BadgeController>.Instance.getImageIdForBadgeByTypeAndLevel(fittingLocation.pokerTemplate.badge, currentBadge);
                // The asset is looked up by the image id as a string under the badges folder.
                Texture badge = AssetBundleController.GetAsset<Texture>(badgeImageID + string.Empty, "ex_assets/Badges/");
                badgeTexture.mainTexture = badge;
            }
        }
    }

    public void PressedPlayNow()
    {
        if (playNow)
            return;

        playNow = true;

        switch (type)
        {
            case PlayNowType.CASHGAME:
                // With all saloons unlocked, level 1000 is sent instead of the player's real
                // level.
                int playerLevel = (Singleton<UserGameInfo>.Instance.AllSaloonsUnlocked ? 1000 : Singleton<UserGameInfo>.Instance.level);
                Singleton<ExternalCommunicator>.Instance.pokerService.PlayNow(Singleton<UserGameInfo>.Instance.chips, playerLevel, 0);
                break;
            case PlayNowType.SITNGO:
            {
                // No reply is awaited for sit-and-go, so the flag is cleared at once; without a
                // chosen location the press does nothing.
                playNow = false;
                if (fittingLocation == null)
                    return;

                Singleton<PlayerNavigationController>.Instance.PreSelectGameAndLoadPoker(fittingLocation.saloonId);
                break;
            }
        }
    }

    void StartPokerNow(JSONObject data)
    {
        // The reply's data is not used; it only allows presses again.
        playNow = false;
    }

    void OnDestroy()
    {
        if (Singleton<ExternalCommunicator>.HasInstance())
        {
            // Removes the handler only when the communicator still exists at teardown.
            Singleton<ExternalCommunicator>.Instance.pokerService.OnPlayGameNow -= StartPokerNow;
        }
    }
}
