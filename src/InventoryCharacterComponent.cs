/*
 * Dresses an inventory character from shop item ids. SetHat either shows a flat texture hat or
 * instantiates an animated hat from an asset bundle. SetShirt tints both shirt sprites. SetPin
 * turns a pin texture into a sprite. PositionPin places that sprite on the default renderer or on
 * the animated hat's pin bone. Both SetHat and SetPin call PositionPin with the stored
 * hasAnimatedHat flag and pinSprite, so whichever ran last decides where the pin appears.
 */
using System;
using Spine.Unity;
using UnityEngine;
using com.norvira.unity.assets;

public class InventoryCharacterComponent : MonoBehaviour
{
	public InventoryCharacterComponent()
	{
	}

	/// <summary>
	/// The flat texture is hidden and any previous animated hat destroyed first, so only one hat
	/// shows. An empty animatedAssetIdentifier selects the flat hat path.
	/// </summary>
	public void SetHat(int _itemId)
	{
		this.HatTexture.enabled = false;
		if (this.animatedHatSlot != null)
		{
			UnityEngine.Object.Destroy(this.animatedHatSlot.gameObject);
		}
		ItemData item = Singleton<ShopController>.Instance.GetItem(_itemId);
		if (item != null)
		{
			if (item.animatedAssetIdentifier == string.Empty)
			{
				this.hasAnimatedHat = false;
				this.SetStandardHat(_itemId);
			}
			else
			{
				this.hasAnimatedHat = true;
				this.SetAnimatedHat(item.animatedAssetIdentifier);
			}
			// Re-places the last loaded pin sprite on the new hat; before any SetPin call that
			// sprite is still null.
			this.PositionPin(this.hasAnimatedHat, this.pinSprite);
		}
		else
		{
			// An unknown item id falls back to the standard hat with item id 0x59 and skips pin
			// placement, but clearing hasAnimatedHat makes the next SetPin use the default
			// renderer.
			this.hasAnimatedHat = false;
			this.SetStandardHat(0x59);
		}
	}

	private void SetAnimatedHat(string identifier)
	{
		this.defaultSpriteRenderer.enabled = false;
		// The hat prefab is loaded from the AnimatedHats folder, scaled by 1.3, parented to this
		// object at its position, and moved with all children onto the Top Bar layer.
		this.animatedHatSlot = UnityEngine.Object.Instantiate<Transform>(AssetBundleController.GetAsset<Transform>(identifier, new string[]
		{
			"ex_assets/AnimatedHats/"
		}));
		this.animatedHatSlot.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
		this.animatedHatSlot.transform.parent = base.transform;
		this.animatedHatSlot.transform.position = base.transform.position;
		UITools.SetLayerRecursively(this.animatedHatSlot.gameObject, "Top Bar");
	}

	public void SetStandardHat(int _itemId)
	{
		this.HatTexture.enabled = true;
		int imageId = Singleton<ShopController>.Instance.GetImageId(_itemId);
		this.HatTexture.mainTexture = AssetBundleController.GetAsset<Texture>(imageId.ToString(), new string[]
		{
			"ex_assets/Hats/"
		});
		// MakePixelPerfect first sets the native texture size, then both sides grow by 1.55 with
		// rounding; for example, 100 by 80 becomes 155 by 124.
		this.HatTexture.MakePixelPerfect();
		this.HatTexture.width = Mathf.RoundToInt((float)this.HatTexture.width * 1.55f);
		this.HatTexture.height = Mathf.RoundToInt((float)this.HatTexture.height * 1.55f);
	}

	public void SetShirt(int _itemId)
	{
		Color shirtColor = Singleton<ShopController>.Instance.GetShirtColor(_itemId);
		this.ShirtLeftTexture.color = shirtColor;
		this.ShirtRightTexture.color = shirtColor;
	}

	public void SetPin(int _pinID)
	{
		this.pinId = _pinID;
		int imageId = Singleton<ShopController>.Instance.GetImageId(this.pinId);
		this.pin = (AssetBundleController.GetAsset<Texture>(imageId.ToString(), new string[]
		{
			"ex_assets/Buttons/"
		}) as Texture2D);
		// When the texture is missing, both pin renderers are hidden and pinSprite keeps whatever
		// sprite it held before.
		if (this.pin == null)
		{
			if (Debug.isDebugBuild)
			{
				Debug.LogError("Could not load asset with id = " + _pinID);
			}
			this.defaultSpriteRenderer.enabled = false;
			if (this.PinRenderer != null)
			{
				this.PinRenderer.enabled = false;
			}
		}
		else
		{
			this.defaultSpriteRenderer.enabled = true;
			// The sprite covers the whole texture with its pivot at the centre.
			this.pinSprite = Sprite.Create(this.pin, new Rect(0f, 0f, (float)this.pin.width, (float)this.pin.height), new Vector2(0.5f, 0.5f));
			this.PositionPin(this.hasAnimatedHat, this.pinSprite);
		}
	}

	public void PositionPin(bool animated, Sprite image)
	{
		// The default renderer is visible only for flat hats.
		this.defaultSpriteRenderer.enabled = !animated;
		if (animated)
		{
			// The animated path needs animatedHatSlot and its HatComponent. The pin bone's scale
			// following is turned off and the bone is shrunk to 0.2, so the sprite keeps this size
			// on the hat.
			Transform transform = this.animatedHatSlot.GetComponent<HatComponent>().PinPosition;
			SkeletonUtilityBone component = transform.GetComponent<SkeletonUtilityBone>();
			component.scale = false;
			transform.transform.localScale = new Vector3(0.2f, 0.2f, 1f);
			// The renderer lives on the hat's pin bone, so it is destroyed along with the animated
			// hat.
			this.PinRenderer = transform.GetOrAddComponent<SpriteRenderer>();
			this.PinRenderer.enabled = true;
			this.PinRenderer.sortingLayerName = "Characters";
			this.PinRenderer.sortingOrder = 6;
			this.PinRenderer.sprite = this.pinSprite;
		}
		else
		{
			this.defaultSpriteRenderer.sprite = this.pinSprite;
		}
	}

	public void PlayHatAnimation()
	{
		if (this.animatedHatSlot != null)
		{
			HatComponent component = this.animatedHatSlot.GetComponent<HatComponent>();
			// The win animation starts only when the hat is not already in the ROYALFLUSH
			// animation state.
			if (component.currentModel.animationState != component.GetAnimationStateName(HatState.ROYALFLUSH))
			{
				this.animatedHatSlot.GetComponent<HatComponent>().PlayWinAnimation();
			}
		}
	}

	public UITexture HatTexture;

	public UISprite ShirtLeftTexture;

	public UISprite ShirtRightTexture;

	/// <summary>
	/// Null until an animated hat has been created.
	/// </summary>
	private Transform animatedHatSlot;

	private Sprite pinSprite;

	/// <summary>
	/// Set by SetHat and read by SetPin, which places later pins on the matching renderer.
	/// </summary>
	private bool hasAnimatedHat;

	private Texture2D pin;

	private SpriteRenderer PinRenderer;

	[SerializeField]
	private SpriteRenderer defaultSpriteRenderer;

	private int pinId;
}
