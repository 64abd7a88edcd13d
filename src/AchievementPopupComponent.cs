/*
 * Shows one achievement or notification popup at a time. It slides the popup in from its resting
 * position, holds it for three seconds or until clicked, then slides it back. Incoming entries
 * queue in two lists, and achievements are shown before notifications. When the slide-out
 * finishes, ShowDoneNotification drops the shown entry and starts the next one.
 * NotificationsController can put the queue on hold, and releasing the hold resumes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AchievementPopupComponent : MonoBehaviour
{
    public UILabel TitleLabel;

    public UISprite icon;

    /// <summary>
    /// mPlaying stops a second popup from starting while one is on screen; mOnHold pauses the
    /// queue.
    /// </summary>
    bool mPlaying = false;
    bool mOnHold = false;

    bool mIsAchievement = false;
    bool combineMessages = false;

    Vector3 targetPos;
    Vector3 idlePos;

    bool mWaitDone = false;
    float mWaitTime = 3f;

    System.Action callBack;

    List<AchievementData> achievementData = new List<AchievementData>();
    List<Notification> notificationData = new List<Notification>();

    void Start()
    {
        idlePos = transform.position;
        targetPos = idlePos;
        // The shown position is 2.7 units left of where the popup rests at start.
        targetPos.x -= 2.7f;

        AchievementsController.Instance.OnShowPopup += ShowAchievement;
        NotificationsController.Instance.OnShowPopup += ShowNotification;
        NotificationsController.Instance.OnHoldPopup += onHoldPopup;
    }

    public void ShowAchievement(AchievementData _ad)
    {
        achievementData.Add(_ad);

        com.norvira.utility.SoundEngine.Instance.PlayAudioFromResource("unlocked");

        ShowPopup();
    }

    public void ShowNotification(Notification _n)
    {
        notificationData.Add(_n);

        com.norvira.utility.SoundEngine.Instance.PlayAudioFromResource("plop");

        ShowPopup();
    }

    void onHoldPopup(bool _hold)
    {
        mOnHold = _hold;
        if (!mOnHold)
        {
            ShowPopup();
        }
    }

    void ShowPopup()
    {
        // Achievements are checked first, so queued notifications wait until the achievement list
        // is empty; with both lists empty, nothing moves.
        if (!mOnHold && !mPlaying)
        {
            if (achievementData.Count > 0)
            {
                callBack = TopBarController.Instance.OpenAchievementMenu;
                SetIcon(achievementData[0].type);
                SetTitle(achievementData[0].levels[0].languageKeyTitle);
                // Tells ShowDoneNotification which list the shown entry came from.
                mIsAchievement = true;
                mPlaying = true;
            }
            else if (notificationData.Count > 0)
            {
                callBack = TopBarController.Instance.OpenNotificationMenu;
                SetTitle(notificationData[0].languageKeyTitle, notificationData[0].paramValues);
                mPlaying = true;
            }

            if (mPlaying)
            {
                iTween.MoveTo(gameObject,
                    iTween.Hash("position", targetPos, "time", 0.5f, "easetype", "linear"));
                StartCoroutine(waitForClose());
            }
        }
    }

    IEnumerator waitForClose()
    {
        float timer = 0f;

        // Unscaled time keeps the countdown running while the game's time scale is zero, and a
        // click sets mWaitDone to end the wait early.
        while (mWaitDone == false)
        {
            if (timer < mWaitTime)
            {
                timer += Time.unscaledDeltaTime;
            }
            else
            {
                mWaitDone = true;
            }

            yield return false;
        }

        timer = 0f;
        // Reset so the next popup waits the full time again.
        mWaitDone = false;

        // The slide-out calls ShowDoneNotification on this object when it completes, which
        // advances the queue.
        iTween.MoveTo(gameObject,
        iTween.Hash("position", idlePos, "time", 0.5f, "easetype", "linear", "oncomplete", "ShowDoneNotification", "oncompletetarget", gameObject));
    }

    void SetIcon(string _iconId)
    {
    }

    void SetTitle(string _title, List<string> paramValues = null)
    {
        TitleLabel.text = Singleton<LocalizationController>.Instance.Localize(TitleLabel, _title, paramValues);
    }

    void ShowDoneNotification()
    {
        if (mIsAchievement)
        {
            achievementData.RemoveAt(0);
        }
        else if (combineMessages)
        {
            combineMessages = false;
            notificationData.Clear();
        }
        else
        {
            notificationData.RemoveAt(0);
        }

        mPlaying = false;
        mIsAchievement = false;
        callBack = null;

        ShowPopup();
    }

    /// <summary>
    /// Opens the achievement or notification menu and ends the display wait. It also clears the
    /// callback, so further clicks do nothing until the next popup.
    /// </summary>
    public void OnClicked()
    {
        if (callBack != null)
        {
            callBack();
            mWaitDone = true;
            callBack = null;
        }
    }

    void OnDestroy()
    {
        if (AchievementsController.HasInstance())
        {
            AchievementsController.Instance.OnShowPopup -= ShowAchievement;
        }
        if (NotificationsController.HasInstance())
        {
            NotificationsController.Instance.OnShowPopup -= ShowNotification;
            NotificationsController.Instance.OnHoldPopup -= onHoldPopup;
        }
    }
}
