using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Light strip handles an individual array of lights.
/// It also stores basic information about how fast these lights are moving across the strip.
/// </summary>
public class LightStrip : MonoBehaviour
{
	public int Index;

	// Animation Data
	public float MoveSpeed;

	private List<LightPoint> mLightPoints = new List<LightPoint>();

	private LightGroup.AnimationType mAType;

	private int mSimulateLightsAmount;
	private bool mAlternatingToggle;

	/// <summary>
	/// Initializes this object.
	/// </summary>
	public void Init()
	{
		LightPoint[] lightPoints = gameObject.GetComponentsInChildren<LightPoint>(true);
		for(int i = 0; i < lightPoints.Length; i++)
		{
			lightPoints[i].Init();
			// Index follows the order GetComponentsInChildren returns, which also sets the sort
			// below.
			lightPoints[i].Index = i;

			mLightPoints.Add(lightPoints[i]);
		}

		gameObject.name = "Strip_" + Index;

		// Force reorder on list as the way Unity will grab the components is not guaranteed to be the child order.
		mLightPoints = mLightPoints.OrderBy(o => o.Index).ToList();
	}

	/// <summary>
	/// Plays the lights.
	/// </summary>
	/// <param name="_simulateLightsAmount">_simulate lights amount.</param>
	/// <param name="_aType">_a type.</param>
	public void Play(int _simulateLightsAmount, LightGroup.AnimationType _aType)
	{
		mAType = _aType;

		// Only one animation coroutine runs per strip; the recursive loops below are stopped here
		// too.
		StopAllCoroutines();
		reset();

		mSimulateLightsAmount = _simulateLightsAmount;

		switch(mAType)
		{
			case LightGroup.AnimationType.ONE_BY_ONE:
				StartCoroutine(PlayOneByOne());
			break;
			case LightGroup.AnimationType.TRAVEL_REPEAT:
				StartCoroutine(PlayTravelRepeat());
			break;
			case LightGroup.AnimationType.TRAVEL_OPPOSITE:
				StartCoroutine(PlayTravelOpposite());
			break;
			case LightGroup.AnimationType.BLINK_ALTERNATING:
				StartCoroutine(PlayBlinkAlternating());
			break;
		}
	}

	/// <summary>
	/// Stops this animation.
	/// </summary>
	public void Stop()
	{
		StopAllCoroutines();
		reset();
	}

	/// <summary>
	/// Returns how many light points exist on this strip.
	/// </summary>
	public int TotalLights()
	{
		return mLightPoints.Count;
	}

	#region Anim

	/// <summary>
	/// Plays one point by one while disabling the previous points.
	/// No delays for repeat.
	/// </summary>
	/// <returns>coroutine</returns>
	private IEnumerator PlayOneByOne()
	{
		// Steps to the group's longest length for this Index, so shorter strips idle for the
		// missing steps, keeping timing equal across strips.
		for(int i = 0; i < mSimulateLightsAmount; i++)
		{
			if(i < mLightPoints.Count)
				mLightPoints[i].Toggle(true);

			yield return new WaitForSeconds(MoveSpeed / 2.0f);
		}

		for(int i = 0; i < mSimulateLightsAmount; i++)
		{
			if(i < mLightPoints.Count)
				mLightPoints[i].Toggle(false);

			yield return new WaitForSeconds(MoveSpeed / 2.0f);
		}

		// Loops by nesting a new coroutine each cycle, so the nesting depth grows while it plays.
		yield return StartCoroutine(PlayOneByOne());
	}

	/// <summary>
	/// Plays a light travel.
	/// </summary>
	/// <returns>coroutine</returns>
	private IEnumerator PlayTravelRepeat()
	{
		// A window of 5 lit points; with 8 steps the loop runs 13 times, lighting 0 to 7 and then
		// turning off 0 to 7 five steps behind.
		int maxLights = 5;
		for(int i = 0; i < mSimulateLightsAmount + maxLights; i++)
		{
			if(i < maxLights)
			{
				if(i < mLightPoints.Count)
					mLightPoints[i].Toggle(true);
			}
			else
			{
				if(i < mLightPoints.Count)
				{
					mLightPoints[i].Toggle(true);

					if(i - maxLights >= 0)
						mLightPoints[i - maxLights].Toggle(false);
				}
				else
				{
					if(i - maxLights < mLightPoints.Count)
						mLightPoints[i - maxLights].Toggle(false);
				}
			}

			yield return new WaitForSeconds(MoveSpeed / 2.0f);
		}

		yield return StartCoroutine(PlayTravelRepeat());
	}

	/// <summary>
	/// Plays two light travels, where one of them goes the opposite direction.
	/// </summary>
	/// <returns>coroutine</returns>
	private IEnumerator PlayTravelOpposite()
	{
		// Rounded up to even so both halves match, e.g. 7 becomes 8 and lastIndex 4.
		if(mSimulateLightsAmount % 2 != 0)
			mSimulateLightsAmount++;

		int lastIndex = Mathf.RoundToInt(mSimulateLightsAmount/2);
		for(int i = 0; i < lastIndex; i++)
		{
			// Lights spread outward from centre point lastIndex-1, one to the left and one to the
			// right per step; the second pass toggles them back off.
			int targetIndex = lastIndex - 1;

			// Calculate targets
			int targetLeftIndex = targetIndex - i;
			int targetRightIndex = targetIndex + i;

			// Go from the inside out, toggling each light
			if(targetLeftIndex >= 0 && targetLeftIndex < mLightPoints.Count)
				mLightPoints[targetIndex - i].Toggle(!mLightPoints[targetIndex - i].IsEnabled);

			// At i 0 both sides are the centre, so it is toggled only once.
			if(targetRightIndex != targetLeftIndex && targetRightIndex < mLightPoints.Count)
				mLightPoints[targetIndex + i].Toggle(!mLightPoints[targetIndex + i].IsEnabled);

			yield return new WaitForSeconds(MoveSpeed);
		}

		yield return StartCoroutine(PlayTravelOpposite());
	}

	/// <summary>
	/// Plays a light blink from alternate sides.
	/// </summary>
	/// <returns>coroutine</returns>
	private IEnumerator PlayBlinkAlternating()
	{
		for(int i = 0; i < mLightPoints.Count; i++)
		{
			if(mAlternatingToggle)
			{
				// Odd and even points toggle on alternate passes.
				if(i % 2 != 0)
					mLightPoints[i].Toggle(!mLightPoints[i].IsEnabled);
			}
			else
			{
				if(i % 2 == 0)
					mLightPoints[i].Toggle(!mLightPoints[i].IsEnabled);
			}
		}
		mAlternatingToggle = !mAlternatingToggle;

		yield return new WaitForSeconds(MoveSpeed);
		yield return StartCoroutine(PlayBlinkAlternating());
	}

	#endregion

	/// <summary>
	/// Toggles off all light points.
	/// </summary>
	private void reset()
	{
		for(int i = 0; i < mLightPoints.Count; i++)
		{
			mLightPoints[i].Toggle(false);
		}
	}
}
