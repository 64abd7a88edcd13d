/*
 * Inspector-filled tables of hat sprite sheets and character materials, kept per gender. Both
 * methods pick one entry uniformly at random. Female uses the female arrays and any other gender
 * uses the male arrays. Each array needs at least one entry, because an empty one leaves index 0
 * out of range.
 */
using UnityEngine;
using System;

public class AreaAnimationData : MonoBehaviour
{
	[Serializable]
	public class HatSheet
	{
		public string		name;
		public Sprite[]		hatSprites;
	}

	public HatSheet[]       maleHatSprites;
	public HatSheet[]       femaleHatSprites;
	public Material[]		femaleCharacterMaterials;
	public Material[]		maleCharacterMaterials;

	public Sprite[] GetRandomHatSprites(MiniCharacterModel.Gender gender)
	{
		if(gender == MiniCharacterModel.Gender.Female)
		{
			// The integer overload of Random.Range excludes its upper bound, so with 3 sheets the
			// index is 0, 1 or 2. The whole sprite array of that sheet is returned.
			return femaleHatSprites[UnityEngine.Random.Range(0, femaleHatSprites.Length)].hatSprites;
		}
		else
		{
			return maleHatSprites[UnityEngine.Random.Range(0, maleHatSprites.Length)].hatSprites;
		}
	}

	public Material GetRandomCharacterMaterial(MiniCharacterModel.Gender gender)
	{
		if(gender == MiniCharacterModel.Gender.Female)
		{
			// Same draw as the hat sheets, but it returns a single material instead of an array.
			return femaleCharacterMaterials[UnityEngine.Random.Range(0, femaleCharacterMaterials.Length)];

		}
		else
		{
			return maleCharacterMaterials[UnityEngine.Random.Range(0, maleCharacterMaterials.Length)];
		}
	}
}
