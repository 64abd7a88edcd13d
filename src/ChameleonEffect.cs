/*
 * Colour-shifting, blinking chameleon hat on a Spine skeleton. Start takes the atlas's first
 * material and the HueShift shader, then starts two endless coroutines. ColorSwitch picks a new
 * target hue every 15 s, and FixedUpdate eases the material's _HueShift toward it. During the win
 * animation, FixedUpdate instead spins the target upward and wraps it. Blink swaps the eye
 * attachment at random intervals.
 */
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ChameleonEffect : MonoBehaviour {

	[SerializeField]
	private bool isShifting;

	[SerializeField]
	private float speedValue;

	[SerializeField]
	private string eyeSlot;
	[SerializeField]
	private string[] eyeAttachments;

	[SerializeField]
	private int[] colorValues;

	private SkeletonAnimation skeletonAnimation;
	private HatComponent hatComponent;

	private string onwinAnimationName;

	private float currentvalue;

	private Material mat;
	private Shader targetShader;

	void Awake()
	{
		hatComponent = GetComponent<HatComponent>();
		// Index 1 is the model that HatComponent.PlayWinAnimation plays, so this name marks the
		// win state.
		onwinAnimationName = hatComponent.GetAnimationStateName(1);
		skeletonAnimation = GetComponent<SkeletonAnimation>();
	}

	void Start () {
		// This edits the atlas material itself, so any renderer sharing it shows the same shift.
		mat = skeletonAnimation.skeletonDataAsset.atlasAssets[0].materials[0];
		targetShader = Resources.Load("shaders/HueShift", typeof(Shader)) as Shader;
		StartCoroutine("Blink");
		StartCoroutine("ColorSwitch");
	}

	void FixedUpdate()
	{
		if(skeletonAnimation.AnimationName == onwinAnimationName)
		{
			// During the win animation the target rises by 10 per physics step. 72 steps take it
			// from 0 to 720, where the wrap below resets it.
			currentvalue += 10f;
		}

		// The first step only installs the shader and zeroes the shift, so easing begins on the
		// next step.
		if(mat.shader != targetShader)
		{
			mat.shader = targetShader;
			mat.SetFloat("_HueShift", 0f);
		}
		else
		{
			if(isShifting)
				mat.SetFloat("_HueShift", Mathf.Lerp(mat.GetFloat("_HueShift"), currentvalue, Time.deltaTime * speedValue));
		}
		
		if(currentvalue >= 720f)
		{
			currentvalue = 0f;
		}
	}

	void OnApplicationQuit()
	{
		mat.SetFloat("_HueShift", 0f);
	}

	IEnumerator ColorSwitch()
	{
		while(true)
		{
			yield return new WaitForSeconds(15f);
			List<int> nums = new List<int>();

			for(int i = 0; i < colorValues.Length; i++)
			{
				// The current target is excluded so a switch always changes the hue. If every
				// value equals it, nums stays empty and nothing changes.
				if(colorValues[i] != currentvalue)
				{
					nums.Add(colorValues[i]);
				}
			}

			// Skipped during the win animation, where FixedUpdate drives the value instead.
			if(skeletonAnimation.AnimationName != onwinAnimationName && nums.Count > 0)
				currentvalue = nums[UnityEngine.Random.Range(0, nums.Count)];
		}
	}

	IEnumerator Blink()
	{
		while(true)
		{
			yield return new WaitForSeconds(UnityEngine.Random.Range(.25f, 1.5f));

			string attachmentType = eyeAttachments[UnityEngine.Random.Range(0, eyeAttachments.Length)];
			skeletonAnimation.skeleton.SetAttachment(eyeSlot, attachmentType);

			// A wink reverts to the first attachment after 0.1–0.15 s, then holds 1.15–1.30 s
			// before the next pick.
			if(attachmentType == "chameleon_wink")
			{
				yield return new WaitForSeconds(UnityEngine.Random.Range(.1f, .15f));
				skeletonAnimation.skeleton.SetAttachment(eyeSlot, eyeAttachments[0]);
				yield return new WaitForSeconds(UnityEngine.Random.Range(1.15f, 1.30f));
			}
		}
	}

}
