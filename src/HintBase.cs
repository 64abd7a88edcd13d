/*
 * Base behaviour for tutorial hint popups. ShowHint captures the original transforms once, counts
 * the showing in PlayerPrefs, plays staggered enter tweens for the character, balloon and message,
 * starts a looping arrow bob and arms the auto-close timer that Update checks. The saved show
 * count and CustomValidation feed the hint view's validation. Closing through CloseHint tells
 * HintsController which hint closed, so the tutorial can advance, before the popup's base Close
 * runs.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// A named condition that passes when the stored hint-condition value for CheckName is at least
/// CheckValue.
/// </summary>
[System.Serializable]
public class CustomCheck
{
	public string CheckName;
	public int CheckValue;
}

public class HintBase : PopupBase
{
	[Tooltip("The name of the hint. This also links to the HintPosition name.")]
	public string Name;

	[Tooltip("How many times this hint can be triggered. 0 = Unlimited")]
	public int ShowAmount = 1;

	[Tooltip("Check if the hint should only be shown when IsTutorialActive = true")]
	public bool OnlyInTutorial;
	
	[Tooltip("Turn animations on or off (scale/bounce).")]
	public bool EnterAnimation = true;

	[Tooltip("Ease of the enter animations.")]
	public EaseType inAnimation = EaseType.EaseOutBack;

	[Tooltip("After this level, the hint won't be shown anymore. (0 = no cap)")]
	public int LevelCap = 7;

	[Tooltip("Time (in seconds) of how long the popup is shown before it will autoclose. (0 = Unlimited)")]
	public float ActiveTime;
	/// <summary>
	/// Every entry must pass for CustomValidation to succeed, and an empty list passes because 0
	/// passed is at least 0 entries.
	/// </summary>
	public List<CustomCheck> CustomCheckList = new List<CustomCheck>();
	public Transform PokerBabe, Message, TalkBalloon;

	private bool mInit;
	/// <summary>
	/// These are captured once in init, so each ShowHint restarts its tweens from the authored
	/// layout and not from a half-finished tween.
	/// </summary>
	private Vector3 mOrgMessageScale, mOrgTalkBalloonScale, mOrgBabePosition, mOrgArrowPosition;
	
	private Transform mArrow;

	private bool mIsActive;
	private float mTimer;

	/// <summary>
	/// Runs once per instance. The arrow is looked up as a child of Message, so a hint without a
	/// Message gets no arrow animation.
	/// </summary>
	private void init()
	{
		if (mInit)return;
		mInit = true;

		if (PokerBabe != null)
		{
			mOrgBabePosition 	= PokerBabe.localPosition;
		}

		if (Message != null)
		{
			mArrow = Message.FindChild("Sprite - Arrow");
			mOrgMessageScale = Message.localScale;
		}

		if (TalkBalloon != null)
		{
			mOrgTalkBalloonScale = TalkBalloon.localScale;
		}

		if (mArrow != null)
		{
			mOrgArrowPosition = mArrow.localPosition;
		}
	}

	public virtual void Update ()
	{
		if (!mIsActive)return;

		// Unscaled time keeps the countdown running while the time scale is zero. With ActiveTime
		// 3 the hint closes on the first frame after about three seconds. mIsActive is cleared
		// before closing so the close runs once.
		if (ActiveTime > 0)
		{
			if (mTimer >= ActiveTime)
			{
				mIsActive = false;
				CloseHint();
			}
			else
			{
				mTimer += Time.unscaledDeltaTime;
			}
		}
	}

	public virtual void ShowHint()
	{
		init();
		// Increments the count stored under PrefixSave + Name, which HintsView.validate compares
		// with ShowAmount.
		saveData();
		
		// The delays stagger the parts. The babe starts at 0.25 s, the balloon at 0.5 s when a
		// babe exists, and the message at 0.75 s when both exist or at 0.5 s with only one of
		// them.
		float lDelay = 0.25f;
		//poker babe
		if (PokerBabe != null)
		{
			NGUITools.SetActive(PokerBabe.gameObject, true);
			PokerBabe.localPosition = mOrgBabePosition;
			// The From tween slides the babe in from 800 units to the right of its original
			// position.
			if (EnterAnimation)
			{
				Vector3 lFrom = mOrgBabePosition;
				lFrom.x += 800;
				HOTween.From(PokerBabe, 0.15f, 
			          new TweenParms().Prop("localPosition", lFrom).Delay(lDelay).Ease(inAnimation));
			}
		}
		
		//talk balloon
		if (TalkBalloon != null)
		{
			if (PokerBabe != null)
			{
				lDelay += 0.25f;
			}

			// The scale is restored before tweening from zero, so a repeated show does not start
			// from a leftover scale.
			TalkBalloon.localScale = mOrgTalkBalloonScale;
			
			if (EnterAnimation)
			{
				Vector3 lScale = Vector3.zero;
				HOTween.From(TalkBalloon, 0.15f, 
			          new TweenParms().Prop("localScale", lScale).Delay(lDelay).Ease(inAnimation, 0));
			}
		}
		
		//message
		if (Message != null)
		{
			if (PokerBabe != null)
			{
				lDelay += 0.25f;
			}

			if (TalkBalloon != null)
			{
				lDelay += 0.25f;
			}

			Message.localScale = mOrgMessageScale;
			
			if (EnterAnimation)
			{
				Vector3 lScale = Vector3.zero;
				HOTween.From(Message, 0.15f, 
					new TweenParms().Prop("localScale", lScale).Delay(lDelay).Ease(inAnimation, 0));
			}
		}

		//arrow
		if (mArrow != null)
		{
			Vector3 lTo = mOrgArrowPosition;
			// The arrow bobs 25 units along its own up direction and yoyos back forever, since the
			// loop count is -1.
			lTo = lTo + (mArrow.up * 25);
			HOTween.To(mArrow, 
			          0.75f, 
			          new TweenParms().Prop("localPosition", lTo)
			          .Ease(EaseType.EaseInOutQuad)
			          .Loops(-1, LoopType.Yoyo));
		}

		mTimer = 0;
		mIsActive = true;
	}
	
	public virtual bool CustomValidation()
	{
		int lPassed = 0;
		for (int i = 0; i < CustomCheckList.Count; i++)
		{
			// Values are read through HintsController, so they use the per-user key prefix.
			int ccValue = Singleton<HintsController>.Instance.LoadHintConditionInt(CustomCheckList[i].CheckName);
			if (ccValue >= CustomCheckList[i].CheckValue)
			{
				lPassed++;
			}
		}
		if (lPassed >= CustomCheckList.Count)
		{
			return true;
		}

		return false;
	}

	private void saveData()
	{
		int lAmount = 0;
		if (PlayerPrefs.HasKey(Singleton<HintsController>.Instance.PrefixSave + Name))
		{
			lAmount = PlayerPrefs.GetInt(Singleton<HintsController>.Instance.PrefixSave + Name);
		}
		lAmount++;
		PlayerPrefs.SetInt(Singleton<HintsController>.Instance.PrefixSave + Name, lAmount);
	}
	
	public virtual void CloseHint(bool _checkForNextPopup = false)
	{
		// Only an active hint reports its close, so closing a hint that is already hidden does not
		// run a tutorial step.
		if (NGUITools.GetActive(gameObject))
		{
			Singleton<HintsController>.Instance.HintClosed(Name);
		}

		Close(_checkForNextPopup);
	}

	public override void Close(bool _checkForNextPopup = true, bool _forceClosed = false)
	{
		// BUTTON CONFIRM - Don't allow the button to close if the tutorial is active
		if (_forceClosed && ShowInTutorial)return;
		
		base.Close(_checkForNextPopup, _forceClosed);
	}
	
	public override void CustomStart (object _object = null)
	{
		ShowHint();
		// The argument is unboxed as a bool that decides whether HintsController turns the input
		// blocker on.
		bool lBlockUI = (bool)_object;
		Singleton<HintsController>.Instance.BlockUI(lBlockUI);
	}
}
