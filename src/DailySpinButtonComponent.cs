/*
 * Animates the daily spin button: while the free spin is on cooldown it shows a countdown;
 * otherwise it plays a short spin-up and spin-down flourish every few seconds. The
 * SpinningWheelController calls setContent after initialising and after each wheel finish.
 * setContent resets the visuals, applies the cooldown and the jackpot background, and turns
 * animation on through mActive. ButtonPressed either queues the bonus popup during cooldown, or
 * stops the animation and opens the wheel; animation stays off until the controller signals that
 * the wheel has finished.
 */
using UnityEngine;

public class DailySpinButtonComponent : MonoBehaviour 
{
	public SpinningWheelFlippers WheelFlippers;
	public SpinningWheelBlur WheelBlur;
	public UISprite Background;
	public UILabel TimeLabel;
	public UILabel TitleLabel;
	public UILabel AmountLabelTop;
	public UILabel AmountLabelBottom;

	private float mStartSpeed = 0.0f;
	private float mTopSpeed = 0.7f;
	private float mSpinTime = 1.0f;
	private float mIntervalTime = 6.0f;
	private float mIntervalTimer = 0.0f;

	private float mPrevSpeed = 0.0f;
	private float mCurrentSpeed = 0.0f;

	private double mTargetTime = 0.0;
	private Color mBlurColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	private bool mSpinUp = false;
	private bool mSpinDown = false;
	private bool mSpin = false;
	private bool mCooldown = false;

	private bool mActive = false;
	private bool mJackpotSpin = false;
	/// <summary>
	/// Handlers are attached before Init is called, so setContent runs if Init raises
	/// OnInitialized.
	/// </summary>
	void Awake () 
	{
		mBlurColor.a = 0.0f;
		WheelBlur.SetColor(mBlurColor);
		mCurrentSpeed = mStartSpeed;
		Singleton<SpinningWheelController>.Instance.OnInitialized += setContent;
		Singleton<SpinningWheelController>.Instance.OnSpinningWheelFinished += setContent;
		Singleton<SpinningWheelController>.Instance.Init();
	}
	
	void setContent()
	{
		reset();
		setCooldown(Singleton<SpinningWheelController>.Instance.GetCurrentCooldown());
		mJackpotSpin = Singleton<SpinningWheelController>.Instance.IsJackpotSpin();
		if(mJackpotSpin)
		{
			Background.spriteName = "spin_wheel_purple";
		}
		// Both amounts are fixed values, not read from the controller.
		AmountLabelTop.text = UITools.StringFormatCurrencyWithoutSymbol(50000L);
		AmountLabelBottom.text = UITools.StringFormatCurrencyWithoutSymbol(3000L);
		mActive = true;
	}

	void Update()
	{
		if(mCooldown)
		{
			if(Singleton<TimeManager>.Instance.getUnixTimeSeconds() >= mTargetTime)
			{
				toggleCooldown(false);
				// When the cooldown ends, a flourish starts right away instead of waiting for the
				// interval.
				mSpin = true;
			}
			else
			{
				TimeLabel.text = UITools.FormatTimeSeconds(mTargetTime - Singleton<TimeManager>.Instance.getUnixTimeSeconds());
			}
		}
		else if(mActive)
		{
			if(mSpin)
			{
				// PingPong over Time.time moves between 0 and mSpinTime, so speed rises and then
				// falls, which gives one spin-up and spin-down.
				mCurrentSpeed = Mathf.PingPong(Time.time, mSpinTime);
				if(mCurrentSpeed > mPrevSpeed)
				{
					mSpinUp = true;
				}
				if(mCurrentSpeed < mPrevSpeed)
				{
					mSpinDown = true;
				}
				// The cycle ends when speed starts rising again after both a rise and a fall were
				// seen. This stops it after exactly one up-and-down instead of looping.
				if(mSpinUp && mSpinDown && mCurrentSpeed > mPrevSpeed)
				{
					mCurrentSpeed = mStartSpeed;
					mSpinUp = false;
					mSpinDown = false;
					mPrevSpeed = 0.0f;
					mSpin = false;
				}
				
				// PingPong can reach 1.0, so speed is capped at 0.8.
				if(mCurrentSpeed > 0.8f)
				{
					mCurrentSpeed = 0.8f;
				}
				
				mPrevSpeed = mCurrentSpeed;
				// Progress is speed divided by 0.7: at speed 0.35 it is 0.5, the blur alpha is
				// 0.5, the title alpha is 0 and the amount alpha is 0, so the labels fade out as
				// blur fades in.
				float progress = (mCurrentSpeed - mStartSpeed) / (mTopSpeed - mStartSpeed);
				mBlurColor.a = progress;
				WheelFlippers.SetSpeed(mCurrentSpeed, 1, true);
				WheelBlur.SetColor(mBlurColor);
				WheelBlur.Move(mCurrentSpeed);
				mBlurColor.a = 1.0f - progress * 2.0f;
				TitleLabel.color = mBlurColor;
				mBlurColor.a = 1.0f - progress * 2.0f;
				mBlurColor.a = mBlurColor.a * 0.6f;
				AmountLabelTop.color = mBlurColor;
				AmountLabelBottom.color = mBlurColor;
			}
			else {
				// The wait between flourishes uses unscaled time, so it is not affected by
				// Time.timeScale; it needs just over 6 s.
				if(mIntervalTimer > mIntervalTime)
				{
					mIntervalTimer = 0.0f;
					mSpin = true;
				} else {
					mIntervalTimer+=Time.unscaledDeltaTime;
				}
			}
		}
	}

	void setCooldown(double _endTime)
	{
		mTargetTime = _endTime;
		// Cooldown is on only while now is before the target; a target already in the past starts
		// the idle animation at once.
		if(Singleton<TimeManager>.Instance.getUnixTimeSeconds() < mTargetTime)
		{
			toggleCooldown(true);
		}
		else {
			toggleCooldown(false);
		}
	}

	void toggleCooldown(bool _toggle)
	{
		mCooldown = _toggle;
		NGUITools.SetActive(TimeLabel.gameObject, _toggle);
		NGUITools.SetActive(AmountLabelBottom.gameObject, !_toggle);
		// Turning cooldown off also sets mSpin, so the flourish begins on the next active frame.
		mSpin = !_toggle;
	}

	void reset()
	{
		mBlurColor.a = 0.0f;
		WheelFlippers.SetSpeed(0.0f, 1, true);
		WheelBlur.SetColor(mBlurColor);
		WheelBlur.Move(0.0f);
		mBlurColor.a = 1.0f;
		TitleLabel.color = mBlurColor;
		mBlurColor.a = 0.6f;
		AmountLabelTop.color = mBlurColor;
		AmountLabelBottom.color = mBlurColor;
		// Restores the orange background; setContent applies purple afterwards for a jackpot spin.
		Background.spriteName = "spin_wheel_orange";
	}

	public void ButtonPressed()
	{
		if(mCooldown)
		{
			Singleton<PopupManager>.Instance.AddToQueue("SpinningBonus");
			return;
		}
		// Stops the animation until setContent sets mActive again after the wheel finishes.
		mActive = false;
		reset();
		Singleton<SpinningWheelController>.Instance.OpenWheel(SpinningWheelController.Type.FREE_SPIN);
	}

	void OnDestroy()
	{
		if(Singleton<SpinningWheelController>.HasInstance())
		{
			Singleton<SpinningWheelController>.Instance.OnInitialized -= setContent;
			Singleton<SpinningWheelController>.Instance.OnSpinningWheelFinished -= setContent;
		}
	}
}
