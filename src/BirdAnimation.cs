using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BirdAnimation : MonoBehaviour {
	/// <summary>
	/// The map points
	/// </summary>
	[SerializeField]
	private Transform[] points;
	/// <summary>
	/// The paths the bird can take
	/// </summary>
	[SerializeField]
	private DoubleInt[] paths;

	/// <summary>
	/// The bird
	/// </summary>
	[SerializeField]
	private Transform bird;

	/// <summary>
	/// The target the bird will fly towards.
	/// </summary>
	private Transform target;

	/// <summary>
	/// Whether the bird is waiting before its next flight.
	/// </summary>
	private bool onDelay;

	/// <summary>
	/// The bird delay.
	/// </summary>
	private int[] delayTimes = {5, 6, 7};

	/// <summary>
	/// Called on start.
	/// </summary>
	void Start () {
		// One coroutine waits, places the bird and sets a target; Update then moves it and starts
		// the next one on arrival.
		StartCoroutine("BirdCoroutine");
	}

	void OnEnable()
	{
		// Coroutines stop when the object is disabled, so a wait cut short is restarted here.
		if(onDelay)
			StartCoroutine("BirdCoroutine");
	}

	/// <summary>
	/// Called every frame
	/// </summary>
	void Update () {
	
		if(target != null)
		{
			// Moves one world unit per second toward the target.
			bird.transform.position = Vector3.MoveTowards(bird.transform.position, target.position, 1f * Time.deltaTime);

			// Vector3 equality is approximate, and MoveTowards lands exactly on the target, so
			// this fires on arrival.
			if(bird.transform.position == target.transform.position)
			{
				StartCoroutine("BirdCoroutine");
				target = null;
			}
		}
	}

	/// <summary>
	/// Main logic for the bird flight path
	/// </summary>
	private IEnumerator BirdCoroutine()
   {
	   onDelay = true;
	   // Integer Range excludes the maximum, so the wait is 5 or 6 seconds.
	   yield return new WaitForSeconds(UnityEngine.Random.Range(5, 7));
	   onDelay = false;
	   DoubleInt path = paths[UnityEngine.Random.Range(0, paths.Length)];
	   // Path values a and b are indexes into points: start and end.
	   bird.transform.position = points[path.a].position;
	   target = points[path.b];
	   FlipSprite(target.position.x - bird.transform.position.x);
   }

	/// <summary>
	/// Flips the sprite depending on direction
	/// </summary>
	/// <param name="difference">Difference.</param>
	private void FlipSprite(float difference)
	{
		if(difference >= 0)
		{
			// A positive x scale faces the sprite left, so flying right uses a negative x; the
			// size of 65 is fixed.
			bird.transform.localScale = new Vector3(-65, 65, 1);
		}
		else
		{
			bird.transform.localScale = new Vector3(65, 65, 1);
		}
	}

	/// <summary>
	/// Double integer class
	/// stores two integers
	/// </summary>
	[Serializable] public class DoubleInt{
		public int a;
		public int b;
	}
}
