/*
 * Drives the bet/raise control. SetRaise stores the call amount, minimum raise, stack, pot and
 * step base, builds sliderValues as a ladder of snap points from minRaise toward the stack, and
 * arms either an instant all-in, when the minimum raise covers the stack, or a normal raise. The
 * first ButtonPressed opens the slider, ChangeValue turns slider movement into raiseAmount and its
 * label, and the second press sends RAISE. The pot-fraction and all-in buttons set raiseAmount or
 * the slider and then go through ButtonPressed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GUIButtonRaise : MonoBehaviour
{
	public UISprite	Overlay;
	public UISprite	Background;
	public UILabel	Name;
	public UILabel	amountSlider;
	public GameObject SliderObject;
	public UISlider Slider;

	public GUIButtonRaiseToggles AllBet;
	public GUIButtonRaiseToggles PotBet;
	public GUIButtonRaiseToggles QuatersBet;
	public GUIButtonRaiseToggles HalfBet;

	private Color32	normalColor = new Color32 ( 193, 45, 45, 255 );
	private Color32	activateColor = new Color32 ( 164, 176, 57, 255 );
	private Color32	inactiveColor = new Color32 ( 77, 71, 75, 255 );
	private bool	open = false;
	private bool	instantAllIn = false;
	private bool	noBlind = false;
	private long 	minRaise = 0;
	private long 	chipAmount = 0;
	private long 	callAmount = 0;
	private long 	raiseAmount = 0;
	private long 	potAmount = 0;
	private int 	raiseSteps = 0;

	//holds our bet steps multipliers
	private List<int> stepMultipliers 	= new List<int>() {1, 2, 5, 10, 20, 50, 100, 200, 500, 1000, 2000, 5000, 10000, 20000, 50000, 100000, 200000, 500000, 1000000, 2000000, 5000000, 10000000, 20000000, 50000000};

	//holds the final steps on our slider according to our client keypad multiplier List.
	private List<int>  steps 			= new List<int>();

	//holds our slider values;
	private List<long> sliderValues		= new List<long>();

	void Awake()
	{
		hideSlider ();
	}

	/// <summary>
	/// Slider ends are fixed: 0 gives minRaise, at most the whole stack, and 1 gives the whole stack; between
	/// them the value snaps to a precomputed step.
	/// </summary>
	public void ChangeValue ()
	{
		if (Slider.value == 0) {
			raiseAmount = Math.Min(minRaise, chipAmount);
		} else if (Slider.value == 1) {
			raiseAmount = chipAmount;
		} else {
			raiseAmount = SetRaiseBarStep(Slider.value);
		}

		// Only an amount below the stack is shown as a number; exactly the stack reads as all-in,
		// and amounts of a million or more use the short format.
		if (raiseAmount != chipAmount) {
			if (raiseAmount >= 1000000) {
				amountSlider.text = UITools.ShortFormatNumber (raiseAmount, 1000000);
			}
			else{
				amountSlider.text = UITools.StringFormatCurrencyWithoutSymbol(raiseAmount);
			}
		} else {
			amountSlider.text = Localization.Get("poker_allin");
		}

	}

	public void SetRaise (long _callAmount, long _minRaise, long _chipAmount, long _potAmount, int _raiseSteps, bool _betPlaced)
	{				
		AllBet.ToggleButton(false); 
		PotBet.ToggleButton(false); 
		QuatersBet.ToggleButton(false); 
		HalfBet.ToggleButton(false); 

		Overlay.spriteName = "int_button_border_grey";

		instantAllIn = false;
		hideSlider ();

		callAmount = _callAmount;
		chipAmount = _chipAmount;
		potAmount = _potAmount;
		minRaise = _minRaise;
		raiseSteps = _raiseSteps;
		CreateSteps (_raiseSteps, minRaise, _chipAmount);

		if( minRaise >= chipAmount ) {
			makeAllIn ();
		} else {
			Name.text = Singleton<LocalizationController>.Instance.Localize(Name, "poker_raise");
			Background.color = normalColor;
			raiseAmount = 0;
		}

		// Without a prior bet the label reads bet instead of raise, and this also replaces an
		// all-in label set just above.
		if (!_betPlaced)
				Name.text = Singleton<LocalizationController>.Instance.Localize(Name, "poker_bet");
			
		ChangeValue ();
	}

	/// <summary>
	/// Pot-based raise: call plus factor times (call + pot), clamped to at least minRaise and at
	/// most the stack. Example: call 100, pot 300, factor 0.5 gives 100 + 0.5 × 400 = 300, kept as
	/// is with minRaise 200 and stack 1000.
	/// </summary>
	private int GetPotRaiseAmount(float factor) {
		return (int)Math.Min(Math.Max(Mathf.RoundToInt(callAmount + (factor * (callAmount + potAmount))), minRaise), chipAmount);
	}

	public void ButtonPressed()
	{
		// An instant all-in sends at once; otherwise the first press opens the slider at its low
		// end and the second sends raiseAmount.
		if (instantAllIn) {
			Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).PlayerAction(PAElementValues.Type.RAISE, raiseAmount);
			Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).HideCurrentGui();
		} else {
			if( !open) {
				NGUITools.SetActive(SliderObject, true);
				open = true;
				Name.text = Singleton<LocalizationController>.Instance.Localize(Name, "poker_confirm");
				Background.color = activateColor;
				Overlay.spriteName = "int_button_border";
				Slider.value = 0f;

			} else {
				hideSlider();
				Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).PlayerAction(PAElementValues.Type.RAISE, raiseAmount);
				Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).HideCurrentGui();
				open = false;
			}
		}
	}

	private void makeAllIn() {
		instantAllIn = true;
		Name.text = Singleton<LocalizationController>.Instance.Localize(Name, "poker_allin");
		Background.color = activateColor;
		raiseAmount = chipAmount;
	}

	private void hideSlider () {
		NGUITools.SetActive (SliderObject, false);
	}

	public void Reset () {
		open = false;
		instantAllIn = false;
		minRaise = 0;
		chipAmount = 0;
		potAmount = 0;
		raiseSteps = 0;
		raiseAmount = 0;
		hideSlider ();
	}

	/// <summary>
	/// Fills sliderValues from startValue: each step size (multiplier × BB) up to the one
	/// GetMaxStep picks is added round(setAmount / (i + 1)) times, stopping at endValue. Example:
	/// BB 10, minRaise 20, stack 1020 gives max step 100 and setAmount 16, so 16 steps of 10, 8 of
	/// 20, 5 of 50 and 4 of 100 run from 20 to 990 in 34 entries; the full stack comes from
	/// ChangeValue's slider end.
	/// </summary>
	private void CreateSteps(int BB, long startValue, long endValue)
	{
		long BR = endValue - startValue;
		
		steps.Clear();
		for (int i = 0; i < stepMultipliers.Count; i++) {
			steps.Add(stepMultipliers[i] * BB);
		}
		
		int stepAmount = GetMaxStep(BR, BB);
		
		int setAmount = (int)GetStepFactor(BR, stepAmount);
		int stepCount = 0;
		long value = startValue;
		sliderValues.Clear ();
		sliderValues.Add (value);
		
		for (int i = 0; i < steps.Count; i++) {
			if (steps[i] <= stepAmount) {
				float repeatValue = (float)setAmount / (i + 1);
				int timesToRepeat = Mathf.RoundToInt(repeatValue);
				stepCount += timesToRepeat;
				
				for (int m = 1; m <= timesToRepeat; m++) {
					value = sliderValues[sliderValues.Count - 1] + steps[i];
					
					if (value >= endValue) {
						sliderValues.Add (endValue);
						break;
					}
					
					sliderValues.Add (value);
				}
			} else {
				break;
			}
		}
	}
	
	/// <summary>
	/// Picks the step size nearest an average step that grows with the bankroll. For BB 10 and
	/// bankroll 1000: stakes 10000, avgSessions 30 / 10000^(1/8) ≈ 9.49, avgStep ≈ 105.4, which
	/// lies between 100 and 200 and is closer to 100. If avgStep exceeds every step, steps[0] is
	/// kept.
	/// </summary>
	private int GetMaxStep(float bankroll, float BB)
	{
		float stakes = (100/BB) * bankroll;
		float avgSessions = 30 / Mathf.Pow(stakes, 1f/8);
		float avgStep = (stakes / avgSessions) / (100/BB);
		
		int maxStep = steps[0];
		
		for (int i = 0; i < steps.Count; i++) {
			if (avgStep < steps[i] && i > 0) {
				
				if (steps[i] - avgStep < avgStep - steps[i - 1]) {
					maxStep = steps[i];
				} else {
					maxStep = steps[i - 1];
				}
				break;
			}
		}
		
		return maxStep;
	}
	
	/// <summary>
	/// Divides the bankroll by the sum of steps[i] / (i + 1) over the used sizes; with sizes 10,
	/// 20, 50, 100 the sum is about 61.7, so a bankroll of 1000 gives about 16.2.
	/// </summary>
	private float GetStepFactor(long BR, int maxStep)
	{
		float setAmount = 0;		
		
		for (int i = 0; i < steps.Count; i++) {
			
			if (steps[i] <= maxStep) {
				setAmount += (float)steps[i] / (i + 1);
			} else {
				break;
			}
		}
		
		return BR / setAmount;
	}

	long SetRaiseBarStep(float _multiplier)
	{
		// Maps slider position 0..1 onto an index of sliderValues; with 34 entries, 0.5 rounds
		// 16.5 to index 16.
		int currentStepValue = Mathf.RoundToInt (_multiplier * (sliderValues.Count - 1) );
		long sliderStepValue = sliderValues[ currentStepValue ];
		return sliderStepValue;
	}

	/// <summary>
	/// With the slider already open this sends the pot-based amount at once; with it closed the
	/// press opens the slider instead.
	/// </summary>
	void UpdateSliderForPotBet(float potFactor) {
		raiseAmount = GetPotRaiseAmount(potFactor);
		ButtonPressed ();
	}

	public void Button12Pressed() {
		AllBet.ToggleButton(false);
		PotBet.ToggleButton(false);
		QuatersBet.ToggleButton(false);
		HalfBet.ToggleButton(true);
		UpdateSliderForPotBet(0.5f);
	}
	public void Button34Pressed() {
		AllBet.ToggleButton(false);
		PotBet.ToggleButton(false);
		QuatersBet.ToggleButton(true);
		HalfBet.ToggleButton(false);
		UpdateSliderForPotBet(0.75f);
	}
	public void ButtonPotPressed() {
		AllBet.ToggleButton(false); 
		PotBet.ToggleButton(true); 
		QuatersBet.ToggleButton(false); 
		HalfBet.ToggleButton(false); 
		UpdateSliderForPotBet(1.0f);
	}
	
	public void ButtonAllInPressed() {
		AllBet.ToggleButton(true);
		PotBet.ToggleButton(false);
		QuatersBet.ToggleButton(false);
		HalfBet.ToggleButton(false);
		// Slider end 1 makes ChangeValue set raiseAmount to the whole stack before the press is
		// handled.
		Slider.value = 1f ;
		ChangeValue ();
		ButtonPressed ();
	}
}
