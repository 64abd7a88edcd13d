/*
 * A MonoBehaviour whose constructor, Start and Update all do nothing.
 */
using UnityEngine;

public class WorldMapRegionEndComponent : MonoBehaviour
{
	public WorldMapRegionEndComponent ()
	{
	}
	
	private void Start()
	{
		
	}
	
	private void Update()
	{
		
	}
}
