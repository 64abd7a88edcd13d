using System;
using UnityEngine;

/// <summary>
/// Light point is a single light inside a strip. It has the sprite texture that gets enabled or disabled.
/// The enable/disable state is to nicely allow for other static potential points inside the stip, using the Invisible flag.
/// So in case other animations get created for the light groups, for example, there doesn't need to be so much custom code.
/// </summary>
public class LightPoint : MonoBehaviour
{
	public bool Invisible;

	[HideInInspector]
	public int Index; // Order from left to right.
	[HideInInspector]
	public bool IsEnabled = false;

	private SpriteRenderer mSprite;

	public void Init()
	{
		mSprite = GetComponent<SpriteRenderer>();
		mSprite.enabled = false;

		gameObject.name = "Light_" + Index;
	}

	/// <summary>
	/// Toggles the sprite component on/off.
	/// </summary>
	/// <param name="_on">If set to <c>true</c> on.</param>
	public void Toggle(bool _on)
	{
		// Invisible points never light and keep IsEnabled false, which the toggle-based animations
		// read.
		if(Invisible)
			return;

		IsEnabled = _on;
		mSprite.enabled = IsEnabled;
	}
}
