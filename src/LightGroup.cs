using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Light group knows all about the strips. What type of animation loops they have. Etc
/// Handles all the strips and the play/stop of their animation.
/// </summary>
public class LightGroup : MonoBehaviour
{
	public string UID;

	public enum AnimationType
	{
		ONE_BY_ONE,
		TRAVEL_REPEAT,
		TRAVEL_OPPOSITE,
		BLINK_ALTERNATING,
	}
	public AnimationType AType;
	public bool Randomize;

	private LightStrip[] mLightStrips;
	private int mLongestStrip = 0;

	private bool mIsPlaying = false;
	private IEnumerator mPlayRoutine;

	// Hack to give the lights a larger/smaller amount to simulate based off of the indexed strip length.
	// This allows for not having to worry about each group's light strip lengths.
	private Dictionary<int, int> mStripLengthPerIndex = new Dictionary<int, int>();

	/// <summary>
	/// Initializes this object.
	/// </summary>
	public void Init()
	{
		// Includes inactive children, so strips that are hidden at start are still set up.
		mLightStrips = gameObject.GetComponentsInChildren<LightStrip>(true);
		for(int i = 0; i < mLightStrips.Length; i++)
		{
			mLightStrips[i].Init();

			// Amount of points available. Store the longest and shortest strip amounts for this type of strip via index.
			if(!mStripLengthPerIndex.ContainsKey(mLightStrips[i].Index))
			{
				mStripLengthPerIndex.Add(mLightStrips[i].Index, mLightStrips[i].TotalLights());
				if(mLightStrips[i].TotalLights() > mLongestStrip)
					mLongestStrip = mLightStrips[i].TotalLights();
			}
			else
			{
				// Double check that it's bigger than the current saved one.
				if(mLightStrips[i].TotalLights() > mStripLengthPerIndex[mLightStrips[i].Index])
				{
					mStripLengthPerIndex[mLightStrips[i].Index] = mLightStrips[i].TotalLights();
					if(mLightStrips[i].TotalLights() > mLongestStrip)
						mLongestStrip = mLightStrips[i].TotalLights();
				}
			}
		}

		gameObject.name = "Group_" + UID;
	}

	/// <summary>
	/// Plays the whole animation for this group.
	/// </summary>
	public void Play()
	{
		if(mIsPlaying)
			return;

		mIsPlaying = true;

		// The routine is rebuilt each time; an IEnumerator can't be restarted.
		if(mPlayRoutine != null)
			StopCoroutine(mPlayRoutine);
		mPlayRoutine = PlayAnim();
		StartCoroutine(mPlayRoutine);
	}

	/// <summary>
	/// Play the whole animation for this group. Cycles through the animation types if randomizing is set to on.
	/// </summary>
	/// <returns>coroutine</returns>
	private IEnumerator PlayAnim()
	{
		// This check is made allow for cycling animations in the lights groups.
		// Only the starting type will be selected & the others are played in turn afterwards, if set to true.
		if(Randomize)
		{
			int animationTypeIndex = (int)AType;
			while(true)
			{
				playLights((AnimationType)animationTypeIndex);

				// Cycle
				animationTypeIndex++;
				// Wraps back to the first enum value, e.g. starting at BLINK_ALTERNATING, the next
				// is ONE_BY_ONE.
				if(animationTypeIndex >= Enum.GetNames(typeof(AnimationType)).Length)
					animationTypeIndex = 0;

				// Every 6 seconds each strip is restarted with the next type; LightStrip.Play
				// stops its previous routine first.
				yield return new WaitForSeconds(6.0f);
			}
		}
		else
		{
			// Without cycling, the strip coroutines loop on their own, so this routine ends here.
			playLights(AType);
		}

		yield break;
	}

	/// <summary>
	/// Stops this animation.
	/// </summary>
	public void Stop()
	{
		mIsPlaying = false;

		if(mPlayRoutine != null)
		{
			StopCoroutine(mPlayRoutine);
			mPlayRoutine = null;
		}

		// Requires Init first, since mLightStrips is null until then.
		for(int i = 0; i < mLightStrips.Length; i++)
		{
			mLightStrips[i].Stop();
		}
	}

	/// <summary>
	/// Plays the lights. Particular to the type, provided.
	/// </summary>
	/// <param name="_type">_type.</param>
	private void playLights(AnimationType _type)
	{
		for(int i = 0; i < mLightStrips.Length; i++)
		{
			mLightStrips[i].Play(mStripLengthPerIndex[mLightStrips[i].Index], _type);
		}
	}

	private void OnDisable()
	{
		Stop();
	}
}
