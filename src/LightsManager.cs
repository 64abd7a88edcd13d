using System;
using UnityEngine;

/// <summary>
/// Lights manager handles the lights objects in the lobby.
/// It handles the lights visuals that are placed around lobby to create the illusion of movement.
/// Due to needing to animate many lights, there's a few sub-objects that help to organize these: LightsManager => LightGroup => LightStrip => LightPoint.
/// </summary>
public class LightsManager : MonoBehaviour
{
	private LightGroup[] mLightGroups;
	private LightBeams[] mLightBeams;

	private bool mHasLights = false;
	private bool mHasBeams = false;

	private void Awake()
	{
		mLightGroups = gameObject.GetComponentsInChildren<LightGroup>(true);
		// Init runs here once, so groups and beams added later are not managed.
		if(mLightGroups != null && mLightGroups.Length > 0)
		{
			for(int i = 0; i < mLightGroups.Length; i++)
			{
				mLightGroups[i].Init();
			}

			mHasLights = true;
		}

		mLightBeams = gameObject.GetComponentsInChildren<LightBeams>(true);
		if(mLightBeams != null && mLightBeams.Length > 0)
		{
			for(int i = 0; i < mLightBeams.Length; i++)
			{
				mLightBeams[i].Init();
			}

			mHasBeams = true;
		}
	}

	public void PlayLights(string _groupId = "")
	{
		if(!mHasLights)
			return;
		
		for(int i = 0; i < mLightGroups.Length; i++)
		{
			// Groups with an empty UID always play, whatever id is passed.
			if(mLightGroups[i].UID.Equals(_groupId) || mLightGroups[i].UID.Equals(string.Empty))
				mLightGroups[i].Play();
		}
	}

	public void StopLights(string _groupId = "")
	{
		if(!mHasLights)
			return;

		for(int i = 0; i < mLightGroups.Length; i++)
		{
			// Here an empty id stops every group instead, unlike PlayLights.
			if(mLightGroups[i].UID.Equals(_groupId) || _groupId.Equals(string.Empty))
				mLightGroups[i].Stop();
		}
	}

	public void PlayBeams()
	{
		if(!mHasBeams)
			return;

		for(int i = 0; i < mLightBeams.Length; i++)
		{
			mLightBeams[i].Play();
		}
	}

	public void StopBeams()
	{
		if(!mHasBeams)
			return;

		for(int i = 0; i < mLightBeams.Length; i++)
		{
			mLightBeams[i].Stop();
		}
	}
}
