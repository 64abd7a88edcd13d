/*
 * Shows a location's title and required level in two labels and rebuilds them with the stored
 * location whenever the user's language changes. Assigning the location property fills the labels.
 * The handler subscribed in Start is removed in OnDestroy only while the UserGameInfo singleton
 * still exists.
 */
using UnityEngine;

using com.norvira.gop_tt.client.worldnav.model;

public class LocationLockedComponent : MonoBehaviour {
    public UILabel txtLevelReq;
    public UILabel txtTitle;

    private Location mLocation;

    void Start () {
        Singleton<UserGameInfo>.Instance.OnLanguageChanged += updateLanguage;
    }

    public void Enable () {

    }

    public void Disable () {

    }

    private void SetLocation (Location location) {
        mLocation = location;

        switch(location.type)
        {
            // For a cash game the title is built from the seat count plus two localized strings on
            // two lines; for example, a seat count of 6 gives "6 " followed by the players text, a
            // newline, then the cash game text.
            case Location.LocationType.CASHGAME_SALOON:
                txtTitle.text = location.pokerTemplate.seatCount + " " + Localization.Get("area_playerscaps") + "\n" + Localization.Get("area_cashgame");
                break;

            default:
                txtTitle.text = Localization.Get(location.pokerTemplate.languageKeyDescription).ToUpper();
                break;
        }

        txtLevelReq.text = Localization.Get("area_level") + " " + location.reqLevel;
    }

    private void updateLanguage () {
        // While inactive the labels keep their old-language text until location is assigned again.
        if(!NGUITools.GetActive(gameObject)) return;
        SetLocation(mLocation);
    }

    void OnDestroy () {
        if(Singleton<UserGameInfo>.HasInstance()) {
            Singleton<UserGameInfo>.Instance.OnLanguageChanged -= updateLanguage;
        }
    }

    public Location location {
        get { return mLocation; }
        set { SetLocation(value); }
    }
}
