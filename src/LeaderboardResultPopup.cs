/*
 * Popup that shows either the big-win or the normal result view for a leaderboard notification,
 * and closes itself when a reward claim reply comes back. CustomStart expects an object array
 * holding the notification and a big-win flag. Claim sends the request and starts a loading state
 * keyed by the call id. The claimed-reward event finishes that loading state and closes the popup.
 */
using com.norvira.gop_tt.communications.api;
using UnityEngine;

public class LeaderboardResultPopup : PopupBase {
    public UILabel Name;
    public UILabel SubTitle;
    public LbResultNormal lbResultNormal;
    public LbResultBigWin lbResultBigWin;
    public UIWidget borderSprite;

    private Notification mNotification;
    private LoadingIndicator mLoadingIndicator;

    private int fullSizeY = 748;
    private int collapseSizeY = 658;
    

    private void Awake() {
        mLoadingIndicator = GetComponent<LoadingIndicator>();
        Singleton<ExternalCommunicator>.Instance.notificationService.OnNotficationRewardClaimed += onRewardClaimed;
    }

    public override void CustomStart(object _object = null) {
        // param[0] must be a Notification and param[1] a bool; otherwise the casts throw.
        object[] param = (object[])_object;
        SetContent((Notification)param[0], (bool)param[1]);
    }

    private void SetContent(Notification _notification, bool _isBigWin) {
        // Both views are hidden before one is chosen, so only the matching view stays visible.
        NGUITools.SetActive(lbResultNormal.gameObject, false);
        NGUITools.SetActive(lbResultBigWin.gameObject, false);
        mNotification = _notification;

        if (_isBigWin) {
            // Big-win titles use the location name key, while normal titles join the area name and
            // game type name with " - ".
            Name.text = Singleton<LocalizationController>.Instance.Localize(Name, _notification.languageKeyLocationName);
            NGUITools.SetActive(lbResultBigWin.gameObject, true);
            lbResultBigWin.SetResults(_notification);
        } else {
            Name.text = Localization.Get(_notification.languageKeyAreaName) + " - " + Localization.Get(_notification.languageKeyGameType);
            NGUITools.SetActive(lbResultNormal.gameObject, true);
            lbResultNormal.SetResults(_notification);
        }
    }

    #region Buttons

    public void ButtonOkPressed() {
        base.Close(true, false);
    }

    public void ButtonClaimPressed() {
        // While a claim is in progress, further presses do nothing.
        if (mLoadingIndicator.IsLoading) {
            return;
        }

        // The local notification is removed before the claim request goes out, and the returned
        // call id ties the loading state to this request.
        Singleton<NotificationsController>.Instance.RemoveLocalNotification(mNotification.notificationId);
        int callId = Singleton<ExternalCommunicator>.Instance.notificationService.ClaimReward(mNotification.notificationId);
        mLoadingIndicator.StartLoading(callId);
    }

    #endregion

    /// <summary>
    /// Closes on every claimed-reward reply it receives, after finishing the loading state for that
    /// reply's call id.
    /// </summary>
    private void onRewardClaimed(int _callId, JSONObject jsonObject) {
        mLoadingIndicator.FinishLoading(_callId);
        base.Close(true, false);
    }

    void OnDestroy () {
        if (Singleton<ExternalCommunicator>.HasInstance()) {
            Singleton<ExternalCommunicator>.Instance.notificationService.OnNotficationRewardClaimed -= onRewardClaimed;
        }
    }
}
