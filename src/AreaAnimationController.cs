/*
 * Singleton entry point for random character looks. Init loads the AreaAnimationDatas prefab from
 * Resources once, names it and parents it under this object, and keeps its AreaAnimationData. Both
 * getters forward to that data, so Init must run before either getter is called.
 */
using UnityEngine;

public class AreaAnimationController : Singleton<AreaAnimationController>
{
	private AreaAnimationData			areaAnimationData;
	private bool mInited;

	public void Init ()
	{
		if(!mInited)
		{
			GameObject go = Instantiate(Resources.Load("area_animation/AreaAnimationDatas", typeof(GameObject))) as GameObject;
			go.name = "AreaAnimationData";
			go.transform.parent = transform;
			areaAnimationData = go.GetComponent<AreaAnimationData>();

			mInited = true;
		}
	}

	public Sprite[] GetRandomHatSprites(MiniCharacterModel.Gender _gender)
	{
		return areaAnimationData.GetRandomHatSprites(_gender);
	}

	public Material GetRandomCharacterMaterial(MiniCharacterModel.Gender _gender)
	{
		return areaAnimationData.GetRandomCharacterMaterial(_gender);
	}
}
