/*
 * Drives the daily bonus button: it counts down to the bonus end time, switches to a claim view,
 * sends the collect request and applies the server reply. Awake subscribes to the user service's
 * status and collect events and starts from the times stored in UserGameInfo. SetDailyBonus loads
 * a period and shows the countdown; Update ticks it and, once the end time has passed, shows the
 * claim view and sets collectable. OnClick sends a single collect request. ProcessCollectBonus
 * grants the stored amounts, stores the next period and amounts, restarts the countdown and
 * reschedules the reminder. The reminder setting is kept in PlayerPrefs under "pushReminder".
 */
using UnityEngine;
using com.norvira.gop_tt.communications.api;

public class DailyBonusButtonComponent : MonoBehaviour
{
    public UILabel TimeLabel;
    public UILabel AmountLabel;
    public GameObject ClaimButton;
    public GameObject TimeButton;
    public GameObject RemindMe;
	public GameObject check;
    public GameObject FreeText;

	private double startTime, currentTime, endTime, timeDifference, startTimeDifference;
    private int amountChips, amountGold;

	/// <summary>
	/// True while a countdown runs; SetDailyBonus ignores new periods while it is set, and Update
	/// clears it when time runs out.
	/// </summary>
	private bool isActive = false;

    /// <summary>
    /// Set when the countdown expires and cleared on click, so repeated taps send only one request.
    /// </summary>
    private bool collectable = false;

	void Awake()
	{
		Singleton<ExternalCommunicator>.Instance.userService.OnStatusCollectBonus += ProcessStatusCollectBonus;
		Singleton<ExternalCommunicator>.Instance.userService.OnCollectBonus += ProcessCollectBonus;

        SetDailyBonus(Singleton<UserGameInfo>.Instance.bonusStartTime, Singleton<UserGameInfo>.Instance.bonusEndTime);
        if (IsPushReminderEnabled())
        {
            NGUITools.SetActive(check, true);
        }
        else
        {
            NGUITools.SetActive(check, false);
        }
	}

	public bool IsPushReminderEnabled()
	{
		// A missing key counts as enabled; any stored value other than 1 counts as disabled.
		int result = 1;
		if (PlayerPrefs.HasKey("pushReminder"))
		{
			result = PlayerPrefs.GetInt("pushReminder");
		}

		if (result == 1)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public void SetDailyBonus(double _startTime, double _endTime)
	{
        // Status replies that arrive during a running countdown are dropped here, but the times
        // were already written to UserGameInfo by the caller.
        if (isActive)
            return;

        startTime = _startTime;
		// Uses serverTime here while Update uses getUnixTime; both are divided by 1000.
		currentTime = Singleton<TimeManager>.Instance.serverTime / 1000.0;
		endTime = _endTime;
        startTimeDifference = endTime - startTime;
		timeDifference = endTime - currentTime;
        amountChips = Singleton<UserGameInfo>.Instance.bonusChips;
        amountGold = Singleton<UserGameInfo>.Instance.bonusGold;

        // Gold takes precedence on the label; chips appear only when the gold amount is 0.
        if (amountGold != 0)
        {
            AmountLabel.text = amountGold.ToString();
        }
        else
        {
            AmountLabel.text = UITools.StringFormatCurrencyWithoutSymbol(amountChips);
        }

        // Puts the button in countdown view; Update switches it to claim view when the time is up.
        NGUITools.SetActive(ClaimButton.gameObject, false);
        NGUITools.SetActive(FreeText.gameObject, false);
		NGUITools.SetActive(RemindMe.gameObject, true);
        NGUITools.SetActive(TimeButton.gameObject, true);

		isActive = true;
	}
	
	void Update()
	{
		if(isActive)
		{
			currentTime = Singleton<TimeManager>.Instance.getUnixTime() / 1000.0;
			timeDifference = endTime - currentTime;

			// Strictly below zero: with end 5000.0, now 5000.2 gives -0.2 and flips to claim view,
			// while exactly 0 shows one more countdown frame.
			if(timeDifference < 0){
				isActive = false;
                collectable = true;
				NGUITools.SetActive(ClaimButton.gameObject, true);
                NGUITools.SetActive(FreeText.gameObject, true);
				NGUITools.SetActive(RemindMe.gameObject, false);
				NGUITools.SetActive(TimeButton.gameObject, false);
			}
			else{
				TimeLabel.text = UITools.FormatTimeSeconds(timeDifference);
			}
		}
	}

	public void OnRemindMe()
	{
        // Flips the setting: on turns off and clears pending notifications; off turns on and
        // schedules one for the remaining time.
        if (IsPushReminderEnabled())
		{
			PlayerPrefs.SetInt("pushReminder", 0);
			Pushwoosh.Instance.ClearLocalNotifications();
		}
		else
		{
			PlayerPrefs.SetInt("pushReminder", 1);
			string message = Localization.Get("localpush_bonuscollect");
			message = message.Replace("[amount]", Singleton<UserGameInfo>.Instance.bonusChips.ToString());
			Pushwoosh.Instance.ClearLocalNotifications();
			// timeDifference holds the seconds left as of the last Update or SetDailyBonus; the
			// cast cuts 12.9 to 12.
			Pushwoosh.Instance.ScheduleLocalNotification(message, (int)timeDifference);
		}

		// Writes the preference to disk right away instead of waiting for application exit.
		PlayerPrefs.Save();

        if (IsPushReminderEnabled())
        {
            NGUITools.SetActive(check, true);
        }
        else
        {
            NGUITools.SetActive(check, false);
        }
	}
	
	public void OnClick()
	{
        if (collectable)
        {
            Singleton<ExternalCommunicator>.Instance.userService.CollectBonus((int)Singleton<UserGameInfo>.Instance.userId);
            // Cleared right after sending; only a later countdown expiring in Update sets it
            // again.
            collectable = false;
        }
	}
	
	void ProcessCollectBonus(JSONObject obj)
	{
        // Order matters: the amounts granted below are the ones still stored in UserGameInfo, i.e.
        // the bonus being collected. They are replaced by the reply's next amounts only after the
        // grant.
        CollectBonus collectBonus = new CollectBonus(obj);

        Singleton<UserGameInfo>.Instance.bonusStartTime = collectBonus.startTime;
        Singleton<UserGameInfo>.Instance.bonusEndTime = collectBonus.endTime;

		Vector3 particlePos = transform.position;
		// Particle origin sits 0.3 right of and 0.5 above the button, converted to viewport space
		// in the grant call.
		particlePos.x += 0.3f;
		particlePos.y += 0.5f;

        if (Singleton<UserGameInfo>.Instance.bonusGold > 0)
        {
            Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("PREMIUM_GRIND", "bonus_collect", Singleton<UserGameInfo>.Instance.bonusGold);
        }

        if (Singleton<UserGameInfo>.Instance.bonusChips > 0)
        {
            Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("GRIND", "bonus_collect", Singleton<UserGameInfo>.Instance.bonusChips);
        }

        Singleton<UserGameInfo>.Instance.AddGolChipsXp(Singleton<UserGameInfo>.Instance.bonusGold, Singleton<UserGameInfo>.Instance.bonusChips, 0, null, NGUITools.FindCameraForLayer(gameObject.layer).WorldToViewportPoint(particlePos), string.Empty, string.Empty, string.Empty, true, false);

        // The stored amounts now describe the next bonus, which the reminder text below uses.
        Singleton<UserGameInfo>.Instance.bonusChips = collectBonus.bonusChips;
        Singleton<UserGameInfo>.Instance.bonusGold = collectBonus.bonusGold;

        // Goes through because isActive was cleared when the previous countdown expired.
        SetDailyBonus(collectBonus.startTime, collectBonus.endTime);

        // The reminder fires after one full period: start 1000 and end 87400 give 86400.
        int time = (int)(collectBonus.endTime - collectBonus.startTime);

        // Schedule new local push
        if (IsPushReminderEnabled())
        {
            string message = Localization.Get("localpush_bonuscollect");
            message = message.Replace("[amount]", Singleton<UserGameInfo>.Instance.bonusChips.ToString());
            Pushwoosh.Instance.ClearLocalNotifications();
            Pushwoosh.Instance.ScheduleLocalNotification(message, time);
        }
	}

	void ProcessStatusCollectBonus(JSONObject obj)
	{
        var statusCollectBonus = new StatusCollectBonus(obj);

        // Only times are updated; bonus amounts stay as they were.
        Singleton<UserGameInfo>.Instance.bonusStartTime = statusCollectBonus.startTime;
		Singleton<UserGameInfo>.Instance.bonusEndTime = statusCollectBonus.endTime;
		
        SetDailyBonus(statusCollectBonus.startTime, statusCollectBonus.endTime);
	}

    void OnDestroy()
    {
		// The communicator may already be gone at shutdown, so handlers are removed only when it
		// exists.
		if(Singleton<ExternalCommunicator>.HasInstance())
		{
			Singleton<ExternalCommunicator>.Instance.userService.OnStatusCollectBonus -= ProcessStatusCollectBonus;
			Singleton<ExternalCommunicator>.Instance.userService.OnCollectBonus -= ProcessCollectBonus;
		}
    }
	
	void OnApplicationPause()
	{
	}
}
