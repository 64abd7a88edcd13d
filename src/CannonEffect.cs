/*
 * Repeating cannon shot. OnEnable stops the particles, sets the skeleton to "none" and starts
 * WaitDelay. Each cycle waits, fires the animation, particles and sound for one second, then
 * schedules itself again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class CannonEffect : MonoBehaviour {

	[SerializeField]
	private ParticleSystem particles;

    private SkeletonAnimation animation;
	private AudioSource audioSource;

	void Awake()
	{
		audioSource = GetComponent<AudioSource>();
		animation = GetComponent<SkeletonAnimation>();
	}

	void OnEnable()
	{
		particles.Stop();
		animation.AnimationName = "none";
		StartCoroutine("WaitDelay");
	}

	IEnumerator WaitDelay()
	{
		// Integer Range excludes the upper bound, so the pause is a whole 10 to 19 seconds.
		yield return new WaitForSeconds(UnityEngine.Random.Range(10, 20));
		animation.AnimationName = "cannonfire";
		particles.Play();
		// The sound starts 0.7 s after the animation, inside its one-second fire window.
		audioSource.PlayDelayed(.7f);
		yield return new WaitForSeconds(1f);
		animation.AnimationName = "none";
		// Starts a new copy of this coroutine instead of looping, which keeps the cycle going.
		StartCoroutine("WaitDelay");
	}
}
