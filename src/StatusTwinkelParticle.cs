/*
 * Keeps the object hidden, then at random intervals pops it to full size and back to zero with two
 * scale tweens.
 */
using UnityEngine;
using Holoville.HOTween;

public class StatusTwinkelParticle : MonoBehaviour {

	private bool animating;

	private float inactiveTimer;
	private float animatingTimer;

	public float minSize = 0.5f;
	public float maxSize = 0.3f; 

	public float minInactiveTime = 1;
	public float maxInactiveTime = 9;

	private Vector3 randomSize = Vector3.zero;

	void Update() {
		if(!animating) {
			inactiveTimer -= Time.deltaTime;
			if (inactiveTimer <= 0) {
				AnimateParticle();
			}
		} else {
			animatingTimer -= Time.deltaTime;
			if(animatingTimer <= 0) {
				animating = false;
				inactiveTimer = Random.Range(minInactiveTime, maxInactiveTime);
			}
		}
	}

	void Awake() {

		float size = maxSize;
		// Both x and y use maxSize, and z stays zero.
		randomSize = new Vector3(size, size, 0);
		
		transform.localScale = Vector3.zero;

		inactiveTimer = Random.Range(minInactiveTime, maxInactiveTime);
	}

	private void AnimateParticle() {
		float time = 0.65f;
		
		animating = true;
		HOTween.To(transform, time, "localScale", randomSize,false, EaseType.EaseOutBack, 0);
		// The shrink starts 0.1 s before the grow ends, at 0.55 s, and the 1.3 s timer lets both
		// tweens finish before the next random wait.
		HOTween.To(transform, time, "localScale", Vector3.zero,false, EaseType.EaseOutCubic, time-0.1f);
		
		animatingTimer = time * 2;
	}
}
