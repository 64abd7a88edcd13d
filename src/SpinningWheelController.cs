/*
 * Holds the player's bonus spin state from the server and relays wheel events. Init requests spin
 * info once; OnSpinDataReceived stores it, marks the wheel available and fires OnInitialized,
 * after which the getters read the stored data. The wheel component replaces that data through
 * UpdateData after each spin and calls WheelFinished when done, while RemindMeToggle keeps a local
 * reminder notification in step with a saved preference.
 */
using UnityEngine;
using System;
using com.norvira.gop_tt.communications.api;


public class SpinningWheelController : Singleton<SpinningWheelController>
{
    public enum Type
    {
        FREE_SPIN,
        DAILY_BONUS_SPIN,
        NONE
    }

    public Action OnInitialized;
    public Action OnStartSpinningWheel;
    public Action OnSpinningWheelFinished;
    public Action OnRewardReceived;

    private bool mToggleRemindMe = false;
    /// <summary>
    /// Reading this property has side effects: it loads the saved flag, defaulting to true when
    /// none is stored, and schedules or clears the reminder each time. Both accessors reach spin
    /// data through setLocalNotifications, so data must already be loaded.
    /// </summary>
    public bool RemindMeToggle
    {
        get
        {
            if (PlayerPrefs.HasKey("RemindMe_BonusSpin"))
                mToggleRemindMe = PlayerPrefs.GetInt("RemindMe_BonusSpin") == 1 ? true : false;
            else
                mToggleRemindMe = true;

            setLocalNotifications(mToggleRemindMe);
            return mToggleRemindMe;
        }
        set
        {
            mToggleRemindMe = value;

            // Stored as 1 or 0 under the same key the getter reads.
            int toggle = mToggleRemindMe ? 1 : 0;

            setLocalNotifications(mToggleRemindMe);
            PlayerPrefs.SetInt("RemindMe_BonusSpin", toggle);
        }
    }
    
    private BonusSpinData mSpinData;
    private bool mIsInited;
    private bool mIsAvailable;

    /// <summary>
    /// Runs once; it subscribes before requesting so the reply is not missed.
    /// </summary>
    public void Init()
    {
        if (mIsInited)
            return;

        mIsInited = true;

        Singleton<ExternalCommunicator>.Instance.bonusSpinService.OnSpinDataReceived += OnSpinDataReceived;
        Singleton<ExternalCommunicator>.Instance.bonusSpinService.GetSpinInfo();
    }
    
    private void setLocalNotifications(bool _toggle)
    {
        string timeLeftText = Localization.Get("spinningwheel_remind_push");

        if (IsJackpotSpin())
            timeLeftText = Localization.Get("spinningwheel_remind_push_jackpot");

        if (_toggle)
        {
            string msg = timeLeftText;
            // The reminder fires after the seconds left until the next spin, with jackpot text
            // when the current data counts as a jackpot.
            Pushwoosh.Instance.ScheduleLocalNotification(msg, GetSecondsTillNextSpin());
        }
        else
        {
            Pushwoosh.Instance.ClearLocalNotifications();
        }
    }

    public void OpenWheel(Type _type = Type.NONE)
    {
        // The type travels as the popup argument, and SpinningWheelComponent.CustomStart casts it
        // back.
        Singleton<PopupManager>.Instance.AddToQueue("SpinningWheel", _type, true, "default");
    }

    public bool IsAvailable()
    {
        return mIsAvailable;
    }

    public int GetBonusProgress()
    {
        return mSpinData.SpinProgress;
    }

    public int GetRequiredSpinsForJackpot()
    {
        return mSpinData.SpinsRequired;
    }

    public int GetJackpotMultiplier()
    {
        return mSpinData.JackpotMultiplier;
    }

    public double GetCurrentCooldown()
    {
        return mSpinData.EndTime;
    }

    public double GetStartTime()
    {
        return mSpinData.StartTime;
    }

    public double GetPreviousJackpotTime()
    {
        return mSpinData.JackpotPreviousTime;
    }

    /// <summary>
    /// Clamped at zero and truncated: an EndTime of 1000.7 with the clock at 900 gives 100.
    /// </summary>
    public int GetSecondsTillNextSpin()
    {
        double secondsLeft = mSpinData.EndTime - Singleton<TimeManager>.Instance.getUnixTimeSeconds();
        if (secondsLeft < 0)
            secondsLeft = 0;

        return (int)secondsLeft;
    }

    /// <summary>
    /// A jackpot once progress reaches the required count, for example 10 of 10.
    /// </summary>
    public bool IsJackpotSpin()
    {
        return mSpinData.SpinProgress >= mSpinData.SpinsRequired ? true : false;
    }

    public void UpdateData(BonusSpinData _data)
    {
        mSpinData = _data;
    }

    public void StartWheel()
    {
        if (OnStartSpinningWheel != null)
            OnStartSpinningWheel();
    }

    public void RewardReceived()
    {
        if (OnRewardReceived != null)
            OnRewardReceived();
    }

    public void WheelFinished()
    {
        if (OnSpinningWheelFinished != null)
            OnSpinningWheelFinished();
    }

    public void OnSpinDataReceived(JSONObject _data)
    {
        mSpinData = new BonusSpinData(_data);
        mIsAvailable = true;

        if (OnInitialized != null)
            OnInitialized();
    }
        
    public override void OnDestroy()
    {
        if (Singleton<ExternalCommunicator>.HasInstance())
        {
            Singleton<ExternalCommunicator>.Instance.bonusSpinService.OnSpinDataReceived -= OnSpinDataReceived;
        }

        base.OnDestroy();
    }
}
