using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// Light beams object handles the animation for the light beams in the lobby.
/// Specifically it animates the rotation for the light beams with different random speeds to make it feel less pattern'ish.
/// </summary>
public class LightBeams : MonoBehaviour
{
	public Transform[] LightBeam;

	private bool mIsActive = false;

	private Dictionary<Transform, Vector3> mOrgRotation = new Dictionary<Transform, Vector3>();
	/// <summary>
	/// Offsets in degrees, by beam index; beams past the third get 0 and so do not swing.
	/// </summary>
	private List<int> mMaxDistanceLights = new List<int>() { -20, 20, 30 }; // To make the rotation look less uniform since each light has a starting posiiton & rotation.

	public void Init()
	{
		// Called once; a second call would throw because the dictionary key already exists.
		for(int i = 0; i < LightBeam.Length; i++)
			// Store the starting rotation so it can be restored whenever the animation is reset.
			mOrgRotation.Add(LightBeam[i], LightBeam[i].localEulerAngles);
	}

	public void Play()
	{
		if(mIsActive)
			return;

		mIsActive = true;
		// Restores the stored rotations before computing targets, so every start swings from the
		// same pose.
		reset();


		for(int i = 0; i < LightBeam.Length; i++)
		{
			// Will cause the rotate to be a bit different on each light beam.
			float rotationOffset = 0;
			if(i < mMaxDistanceLights.Count)
				rotationOffset = mMaxDistanceLights[i];

			// Rotate the light a bit and randomize the time a bit too so everything won't be looking like it's uniform
			Vector3 newRotation = LightBeam[i].localEulerAngles;
			newRotation.z += rotationOffset;
			
			// Start delay of 0 to 1 second per beam so the beams fall out of step.
			float randomTime = UnityEngine.Random.Range(0.0f, 1.0f);

			// Setup tween object with custom parms object
			object[] parms = new object[] { LightBeam[i], rotationOffset };

			HOTween.To(LightBeam[i], 4.0f, new TweenParms().Prop("localEulerAngles", newRotation).Delay(randomTime).Ease(EaseType.EaseOutQuad).OnComplete(onStartTweenComplete, parms));
		}
	}

	/// <summary>
	/// Handles which object will actually start it's idle loop.
	/// </summary>
	/// <param name="_event">_event.</param>
	private void onStartTweenComplete(TweenEvent _event)
	{
		if ((object[])_event.parms != null)
		{
			Transform light = (Transform)((object[])_event.parms)[0];
			float rotationOffset = (float)((object[])_event.parms)[1];

			// Resume loop
			Vector3 newRotation = light.localEulerAngles;
			newRotation.z -= rotationOffset;
			// After the first swing out, loops forever between the offset pose and the original
			// pose, easing both ways.
			HOTween.To(light, 4.0f, new TweenParms()
				.Prop("localEulerAngles", newRotation)
				.Ease(EaseType.EaseInOutQuad)
				.Loops(-1, LoopType.Yoyo));
		}
	}

	private Vector3 getOriginalRotation(Transform _transform)
	{
		foreach(KeyValuePair<Transform, Vector3> pair in mOrgRotation)
		{
			if(pair.Key == _transform)
				return pair.Value;
		}

		// A beam missing from Init's record falls back to zero rotation.
		return Vector3.zero;
	}

	public void Stop()
	{
		mIsActive = false;
		reset();
	}

	private void reset()
	{
		for(int i = 0; i < LightBeam.Length; i++)
		{
			HOTween.Kill(LightBeam[i]);
			LightBeam[i].localEulerAngles = getOriginalRotation(LightBeam[i]);
		}
	}

	/// <summary>
	/// Restarts only beams that were playing; OnDisable's Stop clears mIsActive, so this runs only
	/// if Play was called while disabled.
	/// </summary>
	private void OnEnable()
	{
		if(mIsActive)
			Play();
	}

	private void OnDisable()
	{
		Stop();
	}
}
