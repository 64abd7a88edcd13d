/*
 * Once at Start, copies the SpriteRenderer's sorting layer and order onto the particle system's
 * Renderer.
 */
using UnityEngine;

public class ParticleSorter : MonoBehaviour {
	void Start () 
	{
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerID = spriteRenderer.sortingLayerID;
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingOrder = spriteRenderer.sortingOrder;
	}
}
