/*
 * Drives the spinning-wheel bonus popup, showing progress marks, a cooldown countdown, a loader
 * and an optional jackpot look. CustomStart runs init once, which subscribes to the controller's
 * reward event, and then setContent, which redraws everything from the controller's current state.
 * setContent runs again on each reward. Update turns the loader until the wheel becomes available
 * and refreshes the countdown text every frame, swapping the buttons when the time runs out.
 * OnDestroy removes the reward subscription that init added.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class SpinningBonusComponent : PopupBase
{
    public GameObject HolderContent;
    public GameObject HolderCheckBox;
    public GameObject HolderSparkles;

    public UILabel TitleLabel;
    public UILabel MessageLabel;
    public UILabel CooldownMessage;

    public UISprite HeaderSprite;
    public UISprite LoadingSprite;

    public List<SpinningBonusCheck> CheckMarks = new List<SpinningBonusCheck>();
    public SpinningBonusCheck CheckJackpot = null;
    public CheckMarkComponent CheckRemindMe = null;

    public GameObject ButtonSpin = null;
    public GameObject ButtonGotIt = null;

    /// <summary>
    /// mLoaderRotation builds up the loader's angle, mOrgCooldownPosition is the label position
    /// saved in init, and mTargetTime is the Unix second when the cooldown ends.
    /// </summary>
    private Vector3 mLoaderRotation = new Vector3();
    private Vector3 mOrgCooldownPosition = new Vector3();
    private double mTargetTime = 0;

    private bool mInited = false;
    private bool mLoading = false;
    private bool mCooldown = false;
    private bool mAnimate = false;

    /// <summary>
    /// Runs once per component: a repeat CustomStart skips it, so the reward handler is not added
    /// twice.
    /// </summary>
    private void init()
    {
        if (mInited)
            return;

        mOrgCooldownPosition = CooldownMessage.transform.localPosition;
        mInited = true;
        Singleton<SpinningWheelController>.Instance.OnRewardReceived += OnRewardReceived;
    }

    void Update()
    {
        if (mLoading)
        {
            LoadingSprite.transform.localEulerAngles = mLoaderRotation;
            // The loader turns 45 degrees per frame, so its speed follows the frame rate; it stops
            // once the wheel reports available.
            mLoaderRotation.z -= 45;

            if (Singleton<SpinningWheelController>.Instance.IsAvailable())
            {
                mLoading = false;
                toggleLoader(false);
            }
        }

        if (mCooldown)
        {
            // Until the target passes, the label is rewritten each frame with the remaining time;
            // after that, toggleCooldown(false) brings back the spin button.
            if (Singleton<TimeManager>.Instance.getUnixTimeSeconds() >= mTargetTime)
            {
                toggleCooldown(false);
            }
            else
            {
                List<string> arr = new List<string>();
                arr.Add(UITools.FormatTimeSeconds(mTargetTime - Singleton<TimeManager>.Instance.getUnixTimeSeconds()));
                CooldownMessage.text = Singleton<LocalizationController>.Instance.Localize(CooldownMessage, "spinningwheel_bonus_timer", arr);
            }
        }
    }

    /// <summary>
    /// _object, when given, must be a boxed bool, because the cast below throws for any other type;
    /// true selects the animated reveal of the marks.
    /// </summary>
    public override void CustomStart(object _object = null)
    {
        init();
        mAnimate = false;
        if (_object != null)
        {
            mAnimate = (bool)_object;
        }
        setContent();
    }

    private void setContent()
    {
        // Clearing first matters because setContent also runs on each reward, so marks and jackpot
        // styling from the last showing must be wiped before the redraw.
        reset();
        StartCoroutine(setChecks(Singleton<SpinningWheelController>.Instance.GetBonusProgress()));
        setCooldown(Singleton<SpinningWheelController>.Instance.GetCurrentCooldown());

        CheckRemindMe.status = Singleton<SpinningWheelController>.Instance.RemindMeToggle;

        TitleLabel.text = Singleton<LocalizationController>.Instance.Localize(CooldownMessage, "spinningwheel_bonus_title");
        MessageLabel.text = Singleton<LocalizationController>.Instance.Localize(CooldownMessage, "spinningwheel_bonus_message");

        if (!Singleton<SpinningWheelController>.Instance.IsAvailable())
        {
            toggleLoader(true);
        }
        else
        {
            toggleLoader(false);
        }

        // The remind-me box is always shown here, which puts the cooldown label back at its saved
        // position.
        toggleRemindMe(true);

        if (Singleton<SpinningWheelController>.Instance.IsJackpotSpin())
        {
            makeJackpot();
        }
    }

    /// <summary>
    /// Lights the first _checkAmount marks, capped at the number of marks, so a progress of 7 with
    /// 5 marks lights 5. In animated mode the reveal waits 0.2 s, then waits a further 0.05 times n
    /// before mark n. The waits add up, so marks light at 0.2, 0.25, 0.35 and 0.5 s.
    /// </summary>
    private IEnumerator setChecks(int _checkAmount)
    {
        int amount = _checkAmount;

        if (amount > CheckMarks.Count)
        {
            amount = CheckMarks.Count;
        }

        if (mAnimate)
        {
            yield return new WaitForSeconds(0.2f);
        }
        else
        {
            yield return new WaitForSeconds(0f);
        }

        float delay = 0.05f;

        for (int n = 0; n < amount; n++)
        {
            if (mAnimate)
            {
                yield return new WaitForSeconds(delay * n);
                CheckMarks[n].Toggle(true);
                // The two tweens overlap: the first scales up to 1.25 over 0.2 s, and the second
                // starts 0.1 s in and eases back to 1.
                HOTween.To(CheckMarks[n].transform, 0.2f, new TweenParms().Prop("localScale", Vector3.one * 1.25f).Ease(EaseType.EaseOutCirc));
                HOTween.To(CheckMarks[n].transform, 0.2f, new TweenParms().Delay(0.1f).Prop("localScale", Vector3.one).Ease(EaseType.EaseOutCirc));
            }
            else
            {
                CheckMarks[n].Toggle(true);
            }
        }

        if (Singleton<SpinningWheelController>.Instance.IsJackpotSpin())
        {
            // This wait uses _checkAmount before the cap and also runs without animation, so the
            // jackpot mark lights 0.05 s per progress step after the last wait.
            yield return new WaitForSeconds(delay * _checkAmount);
            CheckJackpot.Toggle(true);
            HOTween.To(CheckJackpot.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.one * 1.25f).Ease(EaseType.EaseOutCirc));
            HOTween.To(CheckJackpot.transform, 0.2f, new TweenParms().Delay(0.1f).Prop("localScale", Vector3.one).Ease(EaseType.EaseOutCirc));
        }
    }

    /// <summary>
    /// An end time still in the future turns the cooldown on; a past or current one turns it off.
    /// </summary>
    private void setCooldown(double _endTime)
    {
        mTargetTime = _endTime;

        if (Singleton<TimeManager>.Instance.getUnixTimeSeconds() < mTargetTime)
        {
            toggleCooldown(true);
        }
        else
        {
            toggleCooldown(false);
        }
    }

    /// <summary>
    /// Hiding the box moves the cooldown label to x = 0 and keeps its saved y and z.
    /// </summary>
    private void toggleRemindMe(bool _toggle)
    {
        NGUITools.SetActive(HolderCheckBox, _toggle);

        if (_toggle)
        {
            CooldownMessage.transform.localPosition = mOrgCooldownPosition;
        }
        else
        {
            Vector3 newPos = mOrgCooldownPosition;
            newPos.x = 0;
            CooldownMessage.transform.localPosition = newPos;
        }
    }

    /// <summary>
    /// Exactly one button is visible: Got It while cooling down, Spin otherwise.
    /// </summary>
    private void toggleCooldown(bool _toggle)
    {
        mCooldown = _toggle;
        NGUITools.SetActive(CooldownMessage.gameObject, mCooldown);
        NGUITools.SetActive(ButtonSpin, !mCooldown);
        NGUITools.SetActive(ButtonGotIt, mCooldown);
    }

    /// <summary>
    /// Must run after reset, since it replaces the header tint and sparkles that reset sets.
    /// </summary>
    private void makeJackpot()
    {
        TitleLabel.text = Singleton<LocalizationController>.Instance.Localize(CooldownMessage, "spinningwheel_bonus_title_jackpot");
        MessageLabel.text = Singleton<LocalizationController>.Instance.Localize(CooldownMessage, "spinningwheel_bonus_message_jackpot");
        HeaderSprite.color = new Color32(104, 67, 160, 255);

        NGUITools.SetActive(HolderSparkles, true);
    }

    private void reset()
    {
        for (int n = 0; n < CheckMarks.Count; n++)
        {
            CheckMarks[n].Toggle(false);
        }

        CheckJackpot.Toggle(false);
        NGUITools.SetActive(HolderSparkles, false);
        HeaderSprite.color = new Color32(254, 176, 35, 255);
    }

    /// <summary>
    /// While loading, the content is hidden and only the spinner shows.
    /// </summary>
    private void toggleLoader(bool _toggle)
    {
        mLoading = _toggle;
        NGUITools.SetActive(LoadingSprite.gameObject, mLoading);
        NGUITools.SetActive(HolderContent, !mLoading);
    }

    #region Callbacks

    void OnRewardReceived()
    {
        setContent();
    }

    /// <summary>
    /// Stores the remind-me choice on the controller, which setContent reads back into the
    /// checkbox.
    /// </summary>
    void OnCheckRemindMe(bool _toggle)
    {
        Singleton<SpinningWheelController>.Instance.RemindMeToggle = _toggle;
    }

    public void OnClickSpin()
    {
        Singleton<SpinningWheelController>.Instance.OpenWheel(SpinningWheelController.Type.FREE_SPIN);
        Close();
    }

    #endregion

    public override void Close(bool _checkForNextPopup = true, bool _forceClosed = false)
    {
        base.Close(_checkForNextPopup, _forceClosed);
    }

    /// <summary>
    /// The controller is touched only if it still exists when this popup is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (Singleton<SpinningWheelController>.HasInstance())
        {
            Singleton<SpinningWheelController>.Instance.OnRewardReceived -= OnRewardReceived;
        }
    }
}
