/*
 * Shows the achievements list popup, rebuilding one row per visible achievement from
 * AchievementsController data each time it is enabled and after every claim. Rows are kept in
 * achievements by id. A row is reused and refreshed while it is alive and recreated once
 * destroyed, then named by list position and sorted alphabetically in the grid. A row's claim
 * press is forwarded to the controller, and its claimed event triggers a full rebuild. The
 * Facebook button label and action depend on whether a Facebook provider connection exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementDialogueContainerComponent : PopupBase
{
    public delegate void DialogueEventDelegate();

    public DialogueEventDelegate OnCloseMenu;

    public GameObject AchievementInfo;

    public UIScrollView AchievementScrollView;

    public UIGrid AchievementGrid;

    public UILabel TotalAchievementsLabel;

    public UILabel FacebookLabel;

    public GameObject facebookButton;

    /// <summary>
    /// Rows created so far, matched by achievementId; entries persist between openings so rows are
    /// reused.
    /// </summary>
    List<AchievementInfo> achievements = new List<AchievementInfo>();

    int totalAchievements = 0;

    List<AchievementData> achievementList;

    /// <summary>
    /// Set after a rebuild so LateUpdate refreshes the scrollbars once.
    /// </summary>
    bool updateScroll;

    void Awake()
    {
        // Config can hide the Facebook button entirely; this is checked once, when the component
        // wakes.
        if (YConfig.Instance.Config.disableFacebookButtons)
        {
            facebookButton.SetActive(false);
        }
    }

    void OnEnable()
    {
        UpdateAchievementInfo();
        UpdateFacebookButton();
    }

    void UpdateAchievementInfo()
    {
        achievementList = AchievementsController.Instance.GetAchievementData();
        totalAchievements = achievementList.Count;
        UpdateTotalAchievementsLabel();

        bool found;

        for (int i = 0; i < achievementList.Count; i++)
        {
            // On standalone and steam builds the Facebook connect achievement is skipped.
            if ((YConfig.Instance.Config.buildPlatform == "standalone" ||
                 YConfig.Instance.Config.buildPlatform == "steam") && (achievementList[i].type == "social" && achievementList[i].keyword == "fbConnect"))
            {
                continue;
            }

            // Other social achievements are listed only when the user's connect provider is
            // facebook; the fbConnect achievement is not affected by this check.
            if (UserGameInfo.Instance.socialConnectProvider != "facebook" &&
                achievementList[i].type == "social" && achievementList[i].keyword != "fbConnect")
            {
                continue;
            }

            found = false;
            for (int j = 0; j < achievements.Count; j++)
            {

                if (achievements[j].achievementId == achievementList[i].achievementId)
                {
                    //Check if the object is still alive
                    if (achievements[j].achievementObject == null)
                    {
                        // The row object has been destroyed, so its entry is dropped. A new row
                        // is created for it below.
                        achievements.RemoveAt(j);
                        break;
                    }
                    else
                    {
                        achievements[j].achievementObject.GetComponent<AchievementInfoComponent>()
                            .UpdateInfo(achievementList[i]);
                    }

                    // The name comes from the achievement's index in the controller list. Because
                    // the grid sorts alphabetically, this name rather than creation order sets the
                    // row's place.
                    achievements[j].achievementObject.GetComponent<AchievementInfoComponent>().name =
                        UITools.GetOrderId(i);
                    found = true;
                    break;
                }
            }

            if (found)
            {
                continue;
            }

            // Reached for achievements with no live row: new ones, and those whose row was
            // destroyed.
            var achievementInfo = new AchievementInfo();
            achievementInfo.achievementId = achievementList[i].achievementId;
            achievementInfo.achievementObject = NGUITools.AddChild(AchievementGrid.gameObject, AchievementInfo);
            achievementInfo.achievementObject.GetComponent<AchievementInfoComponent>().UpdateInfo(achievementList[i]);

            achievementInfo.achievementObject.GetComponent<AchievementInfoComponent>().name = UITools.GetOrderId(i);

            // Each new row reports claim presses and finished claims back to this popup; reused
            // rows keep the handlers they got when they were created.
            achievementInfo.achievementObject.GetComponent<AchievementInfoComponent>().OnClaimAchievement +=
                new AchievementInfoComponent.AchievementInfoEventDelegate(ClaimAchievement);
            achievementInfo.achievementObject.GetComponent<AchievementInfoComponent>().OnAchievementClaimed +=
                new AchievementInfoComponent.AchievementInfoEventDelegate(OnAchievementClaimed);

            achievements.Add(achievementInfo);
        }

        AchievementGrid.sorting = UIGrid.Sorting.Alphabetic;
        AchievementGrid.Reposition();

        updateScroll = true;
    }

    void LateUpdate()
    {
        if (updateScroll)
        {
            updateScroll = false;
            // Deferred to LateUpdate so the scrollbars are refreshed after the grid's Reposition,
            // not during the rebuild.
            AchievementScrollView.UpdateScrollbars(true);
        }
    }

    void UpdateTotalAchievementsLabel()
    {
        TotalAchievementsLabel.text = AchievementsController.Instance.GetAmountClaimAchievements().ToString(); 
    }

    /// <summary>
    /// A claim can change what the rows show, so the whole list is rebuilt.
    /// </summary>
    void OnAchievementClaimed(int _achievementId)
    {
        UpdateAchievementInfo();
    }

    void ClaimAchievement(int _achievementId)
    {
        AchievementsController.Instance.ClaimAchievements(_achievementId);
    }

    void OnFacebookAuthenticationComplete()
    {
        // Unsubscribes itself first, so it handles one completion only. The rebuild then shows or
        // hides social achievements for the new connection state.
        UserFacebookAuthentication.Instance.OnComplete -= OnFacebookAuthenticationComplete;
        UpdateAchievementInfo();
        UpdateFacebookButton();
    }

    void UpdateFacebookButton()
    {
        if (ConnectProviderController.Instance.IsProviderProviderConnected("facebook"))
        {
            FacebookLabel.text = Localization.Get("achievements_fbinvite");
        }
        else
        {
            FacebookLabel.text = Localization.Get("achievements_fbconnect");
        }

        NGUITools.SetActive(FacebookLabel.gameObject, true);
    }

    void ConnectFacebook()
    {
        AnalyticsHandler.Instance.DeltaUIEvent("ConnectToFacebook", "ConnectToFacebook", "SocialEngagement", "AchievementsMenu");

        ConnectAccountController.Instance.ConnectFacebook();
    }

    public void ClosePressed()
    {
        Close(true, false);
    }

    /// <summary>
    /// When Facebook is already connected, the button opens the friend selector; otherwise it logs
    /// an analytics event and starts the connect flow.
    /// </summary>
    public void FacebookButtonPressed()
    {
        if (ConnectProviderController.Instance.IsProviderProviderConnected("facebook"))
        {
            SocialManager.Instance.OpenFriendsSelector(string.Empty);
        }
        else
        {
            ConnectFacebook();
        }
    }
}
