/*
 * Replaces the chip sprite with a texture loaded by image id from the Blackjack asset folder,
 * using the whole texture with a centred pivot.
 */
using UnityEngine;
using com.norvira.unity.assets;

public class BjChipsComponent : MonoBehaviour
{
	public SpriteRenderer sprite;
	public Transform label;

	private string imageId;

	public void ShowChips(long _amount, string _imageId = "current")
	{
		// The default "current" leaves both the sprite and the stored id unchanged, and a missing
		// texture keeps the old sprite.
		if (_imageId == "current") { return; }
		imageId = _imageId;
		Texture2D _ico = AssetBundleController.GetAsset<Texture> (imageId, "ex_assets/Blackjack/") as Texture2D;
		if (_ico != null) {
			sprite.sprite = Sprite.Create (_ico, new Rect (0f, 0f, _ico.width, _ico.height), new Vector2 (0.5f, 0.5f));
		}
	}
}
