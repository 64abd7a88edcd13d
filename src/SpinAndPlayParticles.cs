/*
 * Creates a pool of particles when the object awakes. It makes TotalParticles clones of the prefab
 * as children with zero local position and unit scale, and stores each clone's
 * SpinAndPlayParticle.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpinAndPlayParticles : MonoBehaviour
{
	public GameObject Particle;
	public int TotalParticles = 39;
	[HideInInspector]
	public List<SpinAndPlayParticle> ParticleList = new List<SpinAndPlayParticle>();

	// Use this for initialization
	void Awake ()
	{
		for (int i = 0; i < TotalParticles; ++i)
		{
			GameObject particle = (GameObject)Instantiate (Particle);
			particle.transform.parent = gameObject.transform;
			particle.transform.localPosition = Vector3.zero;
			particle.transform.localScale = Vector3.one;
			// Each pooled particle stays still until something calls its Init.
			ParticleList.Add (particle.GetComponent<SpinAndPlayParticle> ());
		}
	}
}
