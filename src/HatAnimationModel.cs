using System;
using UnityEngine;

[Serializable]

public class HatAnimationModel
{
	/// <summary>
	/// Must match an animation name in the skeleton data.
	/// </summary>
	public string animationState;				// The animation state present in our .json file
	public float animationSpeed = 1f;			// The speed that this animation should play at - idle should always be 1
	public AudioClip soundEffect;				// Any audio clip to be played with this animation state
	/// <summary>
	/// Seconds passed to AudioSource.PlayDelayed.
	/// </summary>
	public float soundDelay;					// We need an ability to delay some specific sounds - ie - fireworks, sparkles 
	public ParticleSystem[] particleEffect;		// We may need to play more than 1 system for each animation state
}
