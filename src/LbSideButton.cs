using System;
using UnityEngine;
using Holoville.HOTween;

public class LbSideButton : MonoBehaviour
{
	public UILabel NameLabel;
	public UISprite Background;
	public UISprite Stripes;
	public UISprite Overlay;

	[HideInInspector]
	public int CatId;

	private string mName;

	private bool mIsInited = false;
	private bool mToggle   = false;

	// For animation
	private Vector3 orgPosition;
	private Vector3 targetPosition;

	#region UI Triggers

	/// <summary>
	/// Inits the position information for animation.
	/// </summary>
	private void Init()
	{
		// The resting spot is the original position and the "on" spot is 50 units further along x;
		// both are captured once, on first toggle, so the button must be in its resting place at
		// that time.
		orgPosition = targetPosition = transform.localPosition;
		targetPosition.x += 50f;

		mIsInited = true;
		mToggle   = false;
	}

	public void ToggleButton(bool _on, bool _instant = false)
	{
		if(!mIsInited)
			Init();

		// Don't do anything if already in the same state
		if(mToggle == _on)
			return;

		if(_on)
		{
			// Toggle to left/on
			NameLabel.depth  = 9;
			Overlay.depth    = 8;
			Stripes.depth    = 7;
			Background.depth = 6;

			// The button is placed at its final spot first and HOTween.From animates in from the
			// other spot, so an instant toggle simply skips the tween.
			this.transform.localPosition = targetPosition;

			if(!_instant)
				HOTween.From(this.transform, 0.5f, new TweenParms().Prop("localPosition", orgPosition));
		}
		else
		{
			// Toggle to right/off
			NameLabel.depth = 5;
			Overlay.depth = 4;
			Stripes.depth = 3;
			Background.depth = 2;

			this.transform.localPosition = orgPosition;

			if(!_instant)
				HOTween.From(transform, 0.5f, new TweenParms().Prop("localPosition", targetPosition));
		}

		// Recorded last so the early return above compares against the state just applied.
		mToggle = _on;
	}
		
	/// <summary>
	/// Action for button directly triggered by UI.
	/// </summary>
	public void ButtonPressed()
	{
		// CatId is only meaningful after SetupButton has run.
		Singleton<LeaderboardController>.Instance.OpenCategory(CatId);
	}
		
	#endregion

	public void SetupButton(LbCatData _lbCatData)
	{
		// Save
		CatId = _lbCatData.areaId;
		mName = _lbCatData.languageKeyName;

		// Set Data
		NameLabel.text = Singleton<LocalizationController>.Instance.Localize(NameLabel, mName);
		Background.color = _lbCatData.color;

		// Handle Stripes
		NGUITools.SetActive(Stripes.gameObject, false); // Start false then only toggle on for special event instances
		if(_lbCatData.isSpecialEvent)
		{
			Stripes.color = _lbCatData.stripeColor;
			NGUITools.SetActive(Stripes.gameObject, true);
		}
	}
}
