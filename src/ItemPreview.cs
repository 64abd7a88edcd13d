/*
 * Shows an animated hat preview over a blocking background. OpenPreviewWindow loads the hat from
 * an asset bundle, places it at a given transform, grows it in and moves it to the Top Bar layer.
 * Update then replays its win animation on a timer until ClosePreviewWindow destroys it. Awake
 * closes the window, so it starts hidden.
 */
using UnityEngine;
using com.norvira.gop_tt.communications.api;
using com.norvira.unity.assets;

public class ItemPreview : MonoBehaviour {

	public UILabel TitleLabel;
	public UILabel subText;
	public GameObject BgInUse;
	public GameObject BgNormal;
	public UITexture ItemSpriteShadow;
	public GameObject backgroundBlocker;

	public Transform ButtonOwned;
	public Transform ButtonBuyWithChips;
	public Transform ButtonBuyWithChipsSale;
	public Transform ButtonBuyWithGold;
	public Transform ButtonBuyWithGoldSale;
	public Transform preview;
	public Transform Discount;

	private Transform animatedHatSlot;

	public ItemData itemData;
	public DiscountData discountData;

	private bool onSale;

	bool isActive = false;
	float timePassed = 0.0f;
	
	/// <summary>
	/// _inUse shows the in-use background and the subtext, and hides the owned button and the
	/// discount badge. _isNormal only drives the normal background.
	/// </summary>
	void ToggleWindow(string text, bool _inUse, bool _isNormal){
		subText.text = text;

		NGUITools.SetActive(BgInUse, _inUse);
		NGUITools.SetActive(BgNormal, _isNormal);
		NGUITools.SetActive(subText.gameObject, _inUse);

		NGUITools.SetActive(ButtonOwned.gameObject, !_inUse);

		if(_inUse){
			NGUITools.SetActive(Discount.gameObject, false);
		}
	}

	int[] shadowException = {145, 281};

	/// <summary>
	/// Replaces any existing hat instance, so at most one exists at a time.
	/// </summary>
	void SetAnimatedHat(string identifier, Vector3 position)
	{
		if(animatedHatSlot != null)
		{
			// Destroy is deferred to the end of the frame, so detaching first removes the old hat
			// from this hierarchy at once.
			animatedHatSlot.transform.parent = null;
			Destroy(animatedHatSlot.gameObject);
		}

		this.animatedHatSlot = (Transform)Instantiate(AssetBundleController.GetAsset<Transform>(identifier, new string[] { "ex_assets/AnimatedHats/" }));
		this.animatedHatSlot.transform.parent = transform;
		this.animatedHatSlot.transform.position = position;
		this.animatedHatSlot.transform.position = position;
		this.animatedHatSlot.transform.rotation = transform.rotation;
		this.animatedHatSlot.transform.localScale =  new Vector3(250f,250f,250f);

		// Animates the scale from zero up to the scale just set, over half a second.
		iTween.ScaleFrom(animatedHatSlot.gameObject, new Vector3(0f,0f,0f), 0.5f);

		SetLayerRecursively(animatedHatSlot.gameObject, "Top Bar");
	}

	private void SetLayerRecursively(GameObject obj, string newLayer)
	{
		if (null == obj)
		{
			return;
		}

		obj.layer = LayerMask.NameToLayer(newLayer);

		foreach (Transform child in obj.transform)
		{
			if (null == child)
			{
				continue;
			}
			SetLayerRecursively(child.gameObject, newLayer);
		}
	}

	void Awake()
	{
		ClosePreviewWindow();
	}


	public void OpenPreviewWindow(ShopInfoItem _item, Texture _shadow, Transform position)
	{
		NGUITools.SetActive(backgroundBlocker, true);

		SetAnimatedHat(_item.itemData.animatedAssetIdentifier, position.transform.position);

		// Starting just below the 10 second threshold plays the first win animation about 0.6
		// seconds after opening, and then every 10 seconds.
		timePassed = 9.4f;
		isActive = true;
	}

	void Update() {
		if (isActive) {
			if (timePassed > 10) {
				PlayHatAnimation();
				timePassed = 0;
			} else {
				// Unscaled time keeps the timer running while Time.timeScale is 0.
				timePassed += Time.unscaledDeltaTime;
			}
		}
	}

	public void ClosePreviewWindow(){
		NGUITools.SetActive(backgroundBlocker, false);

		if(animatedHatSlot != null)
		{
			animatedHatSlot.transform.parent = null;
			Destroy(animatedHatSlot.gameObject);
		}

		isActive = false;
	}

	/// <summary>
	/// Skips the call when the current model's animation state already equals the ROYALFLUSH state
	/// name, so that animation is not restarted.
	/// </summary>
	public void PlayHatAnimation() {
		if(animatedHatSlot != null)
		{
			HatComponent _component = animatedHatSlot.GetComponent<HatComponent>();
			if (_component.currentModel.animationState != _component.GetAnimationStateName(HatState.ROYALFLUSH)) {
				animatedHatSlot.GetComponent<HatComponent>().PlayWinAnimation();
			}
		}
	}
}
