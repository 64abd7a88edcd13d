/*
 * Dresses and animates one figure at a card table. It shows either a sprite hat or an instantiated
 * animated hat, turns on the matching arm rig and tints some arm slots with the shirt colour. It
 * then places the pin either on the plain Pin renderer or on the animated hat's pin transform.
 * InitCharacter must run before any Play method, because it picks the arm rig and fills mArmLeft
 * and mArmRight, which playArmAnimation drives. The grab and leave moves are HOTween sequences on
 * this transform, tagged with the root instance ID, and PlayLeave holds isAnimating true until the
 * figure is hidden.
 */
using UnityEngine;
using com.norvira.utility;
using com.norvira.unity.assets;
using Spine;
using Holoville.HOTween;
using Spine.Unity;

public class CharacterComponent : MonoBehaviour {

	public Transform ArmsFemale;
	public Transform ArmsMale;
	public Transform ArmsDealer;

	public SpriteRenderer Hat;
	public SpriteRenderer Pin;

	public AnimateHead Head;

	[HideInInspector]
	public int charId;
	[HideInInspector]
	public bool isAnimating = false;

	private Transform animatedHatSlot;
	private bool hasAnimatedHat;

	//arms
	private SkeletonAnimation mArmLeft;
	private SkeletonAnimation mArmRight;
	//params for animation
	private int armId;
	private int hatId;
	private int shirtId;
	private int pinId;
	private int ItemId;
	private string gender;
	private int index;
	private string animName;
	private bool loop;
	private float timeScale;

	public void InitCharacter(int _index, string _gender, int _hatId, int _shirtId, int _pinId = -1, bool _isDealer = false) {
		armId = Random.Range(0,1);
		index = _index;

		ItemId = _hatId;
		// hatId is the image id used to load textures, while ItemId keeps the raw shop id that
		// setMale and setFemale use to look up an animated hat identifier.
		hatId = Singleton<ShopController>.Instance.GetImageId (_hatId);

		shirtId = _shirtId;
		pinId = _pinId;
		gender = _gender;

		ItemData item = Singleton<ShopController>.Instance.GetItem(ItemId);

		// The dealer path ignores gender and shirt and always loads hat image "124" with the
		// dealer arm rig.
		if(_isDealer){
			setDealer();
		}else{
			if(_gender == "male"){
				setMale();
			}else{
				setFemale();
			}
		}

		// Pin ids -1 and 0 both mean no pin. This step must follow the hat setup, because SetPin
		// reads hasAnimatedHat and animatedHatSlot, which are set there.
		if(pinId == -1 || pinId == 0){
			Pin.gameObject.SetActive(false);
		}else{
			pinId = Singleton<ShopController>.Instance.GetImageId(_pinId);
			Pin.gameObject.SetActive(true);
			SetPin();
		}

		Head.StartAnimation();
	}

	/// <summary>
	/// Reuses gender from the last InitCharacter, so InitCharacter must have run first. _index is
	/// not stored, so the seat index used by the teaser hat path stays as it was.
	/// </summary>
	public void UpdateCharacter(int _index, int _hatId, int _shirtId, int _pinId = -1) {
		ItemId = _hatId;
		hatId = Singleton<ShopController>.Instance.GetImageId(_hatId);

		shirtId = _shirtId;
		pinId = _pinId;

		if(gender == "male"){
			setMale();
		}else{
			setFemale();
		}

		if(pinId == -1 || pinId == 0){
			Pin.gameObject.SetActive(false);
		}else{
			pinId = Singleton<ShopController>.Instance.GetImageId(_pinId);
			Pin.gameObject.SetActive(true);
			SetPin();
		}
	}

	/// <summary>
	/// An item that is null or has an empty animated identifier gets the sprite hat. The "arm" and
	/// "arm_wrist" slots of both male arm skeletons take the shirt colour, alpha included.
	/// </summary>
	private void setMale(){
		
		ItemData item = Singleton<ShopController>.Instance.GetItem(ItemId);
		if (item == null || item.animatedAssetIdentifier == string.Empty) {
			hasAnimatedHat=false;
			SetHat();
		} else {
			hasAnimatedHat=true;
			SetAnimatedHat (item.animatedAssetIdentifier);
		}

		ArmsFemale.gameObject.SetActive(false);
		ArmsMale.gameObject.SetActive(true);
		ArmsDealer.gameObject.SetActive(false);

		// mArmLeft and mArmRight are reassigned on every call, so later animations go to whichever
		// rig was selected last.
		mArmLeft = ArmsMale.FindChild("arm_left").GetComponent<SkeletonAnimation>();
		mArmRight = ArmsMale.FindChild("arm_right").GetComponent<SkeletonAnimation>();
		Color shirtColor = Singleton<ShopController>.Instance.GetShirtColor (shirtId);
		foreach (Slot s in mArmLeft.skeleton.Slots) {
			if(s.Data.name=="arm" || s.Data.name=="arm_wrist")
			{
				s.R=shirtColor.r;
				s.G=shirtColor.g;
				s.B=shirtColor.b;
				s.A=shirtColor.a;
			}
		}

		foreach (Slot s in mArmRight.skeleton.Slots) {
			if(s.Data.name=="arm" || s.Data.name=="arm_wrist")
			{
				s.R=shirtColor.r;
				s.G=shirtColor.g;
				s.B=shirtColor.b;
				s.A=shirtColor.a;
			}
		}

	}

	/// <summary>
	/// Same flow as setMale, but with the female rig and the slots named "hand" and "hand_wrist".
	/// </summary>
	private void setFemale(){
		ItemData item = Singleton<ShopController>.Instance.GetItem(ItemId);
		if (item == null || item.animatedAssetIdentifier == string.Empty) {
			hasAnimatedHat=false;
			SetHat();
		} else {
			hasAnimatedHat=true;
			SetAnimatedHat (item.animatedAssetIdentifier);
		}
		
		ArmsFemale.gameObject.SetActive(true);
		ArmsMale.gameObject.SetActive(false);
		ArmsDealer.gameObject.SetActive(false);

		mArmLeft = ArmsFemale.FindChild("arm_left").GetComponent<SkeletonAnimation>();
		mArmRight = ArmsFemale.FindChild("arm_right").GetComponent<SkeletonAnimation>();
		Color shirtColor = Singleton<ShopController>.Instance.GetShirtColor (shirtId);
		foreach (Slot s in mArmLeft.skeleton.Slots) {
			if(s.Data.name=="hand" || s.Data.name=="hand_wrist")
			{
				s.R=shirtColor.r;
				s.G=shirtColor.g;
				s.B=shirtColor.b;
				s.A=shirtColor.a;
			}
		}
		
		foreach (Slot s in mArmRight.skeleton.Slots) {
			if(s.Data.name=="hand" || s.Data.name=="hand_wrist")
			{
				s.R=shirtColor.r;
				s.G=shirtColor.g;
				s.B=shirtColor.b;
				s.A=shirtColor.a;
			}
		}
	}

	private void setDealer(){
		// armId 1 sends the dealer's one-handed animations to the right arm.
		armId = 1;

		Texture2D texture = AssetBundleController.GetAsset<Texture> ("124", "ex_assets/Hats/") as Texture2D;
		Hat.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

		ArmsFemale.gameObject.SetActive(false);
		ArmsMale.gameObject.SetActive(false);
		ArmsDealer.gameObject.SetActive(true);

		mArmLeft = ArmsDealer.FindChild("arm_left").GetComponent<SkeletonAnimation>();
		mArmRight = ArmsDealer.FindChild("arm_right").GetComponent<SkeletonAnimation>();

	}

	/// <summary>
	/// Only one animated hat exists at a time; any earlier one is detached and destroyed first. The
	/// new prefab is parented here, placed at this transform's position and rotation, given unit
	/// scale and then turned 180 degrees about z.
	/// </summary>
	void SetAnimatedHat(string identifier)
	{
		Hat.gameObject.SetActive (false);

		if (animatedHatSlot != null) {
			// Destroy takes effect at the end of the frame, so detaching first drops the old hat
			// from this hierarchy right away.
			animatedHatSlot.transform.parent=null;
			GameObject.Destroy(animatedHatSlot.gameObject);
		}
		animatedHatSlot = GameObject.Instantiate (AssetBundleController.GetAsset<Transform>(identifier, "ex_assets/AnimatedHats/")) as Transform;
		
			animatedHatSlot.transform.parent = transform;
			animatedHatSlot.transform.position = transform.position;
			animatedHatSlot.transform.rotation = transform.rotation;
			animatedHatSlot.transform.localScale = new Vector3 (1, 1, 1);
		animatedHatSlot.transform.Rotate (0, 0, 180f);
	}

	/// <summary>
	/// Clears any animated hat and shows the sprite hat. In teaser mode the texture comes from
	/// Resources through the fake data for this seat; otherwise it is loaded from the bundle by
	/// hatId. A texture that fails to load falls back to "124".
	/// </summary>
	void SetHat()
	{
		if (animatedHatSlot != null) {
			animatedHatSlot.transform.parent=null;
			GameObject.Destroy(animatedHatSlot.gameObject);
		}
		Hat.gameObject.SetActive (true);




		Texture2D texture=null;

		if(Singleton<YConfig>.Instance.Config.isTeaser)
		{

			// index is the seat index passed to InitCharacter and must be a valid position in
			// TeaserDataConfig.fakeData.
			FakePlayerData fakeData = TeaserDataConfig.fakeData[index];
			texture = Resources.Load (fakeData.hatPath,typeof (Texture2D)) as Texture2D;
		}
		else
		{
		 	texture = AssetBundleController.GetAsset<Texture> (""+hatId, "ex_assets/Hats/") as Texture2D;
		}


		if(texture == null){
			texture = AssetBundleController.GetAsset<Texture> ("124", "ex_assets/Hats/") as Texture2D;

		}
		// The rect spans the whole texture and the pivot is its centre.
		Hat.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		
		// Wide hats (with a scarf or other parts hanging over) are shifted down slightly
		if(texture.width > 256){
			// For example, a 512-pixel-wide texture sits at y -0.5, while one exactly 256 wide
			// stays at 0. Both keep z at 0.1.
			Hat.transform.localPosition = new Vector3(0f, -0.5f, 0.1f);
		} else {
			Hat.transform.localPosition = new Vector3(0f, 0f, 0.1f);
		}
	}

	/// <summary>
	/// Loads the pin from "ex_assets/Buttons/" using the converted image id. If loading fails it
	/// logs and returns, leaving the current pin sprite untouched.
	/// </summary>
	void SetPin (){

		Texture2D texture = AssetBundleController.GetAsset<Texture> (""+pinId, "ex_assets/Buttons/") as Texture2D;

		if(texture == null){
			Debug.LogError("Could not load asset with id = " + pinId);
			return;
		}

		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

		PositionPin(hasAnimatedHat,sprite);
	}
	/// <summary>
	/// With an animated hat the plain Pin renderer is disabled and the sprite goes on a renderer at
	/// the hat's PinPosition transform. In that case animatedHatSlot must exist. Without an
	/// animated hat, Pin simply takes the sprite.
	/// </summary>
	public void PositionPin(bool animated, Sprite image){
		Pin.enabled = !animated;
		if (animated) {
			Transform t = animatedHatSlot.GetComponent<HatComponent>().PinPosition;
			SkeletonUtilityBone sub = t.GetComponent<SkeletonUtilityBone>();

			// Turning off the utility bone's scale keeps the fixed 0.2 scale set next from being
			// overwritten by the bone.
			sub.scale=false;
			t.transform.localScale = new Vector3(0.2f,0.2f,1);



			SpriteRenderer pinRenderer = t.GetOrAddComponent<SpriteRenderer>();
			pinRenderer.gameObject.layer=LayerMask.NameToLayer("Poker Session");
			pinRenderer.sortingLayerName = "Characters";
			pinRenderer.sortingOrder=6;
			pinRenderer.sprite = image;


		} else {
			Pin.sprite = image;
		}
	}


	public void PlayDealerDeal()
	{
		playArmAnimation("dealer_deal",false,false,3);
	}

	public void PlaySuperDealerDeal(){
		// Plays on one hand at normal speed and hides the left arm. Any later animation that
		// leaves _disableLeftHand false shows it again, as PlayIdle does.
		playArmAnimation("dealer_superdeal",false,false,1,false,true);
	}

	public void PlayDealerSwipe()
	{
		playArmAnimation("dealer_swipe",false,false,1);
	}

	public void PlayDealerOpenCard()
	{
		// Shares the "opencards" clip with PlayOpenCards, but plays it on one hand instead of
		// both. Both run at speed 2.
		playArmAnimation("opencards",false,false,2);
	}

	public void PlayCheck(){
		playArmAnimation("knock",false,false,1);
	}

	public void PlayFingerTap()
	{
		// Plays on the hand opposite armId, so a player with armId 0 taps with the right arm.
		playArmAnimation("fingertap",false,false,1,true);
	}

	public void PlayGimme()
	{
		playArmAnimation("gimme",false,true,1);
	}

	public void PlayIdle()
	{
		playArmAnimation("idle",false,false,1);
	}

	public void PlayOpenCards()
	{
		playArmAnimation("opencards",false,true,2);
	}
	
	public void PlayPeekCards()
	{
		playArmAnimation("peekcards",false,true,1);
	}
	
	public void PlayPlaceChips()
	{
		playArmAnimation("placechips",false,false,2);


	}
	
	public void PlayPush()
	{
		playArmAnimation("push",false,true,1);
	}

    public void PlayFold()
	{
		// Reuses the "push" clip on one hand at double speed, while PlayPush plays it on both
		// hands at normal speed.
		playArmAnimation("push",false,false,2);
	}

	public void PlayDealerGrab()
	{
		playArmAnimation("dealer_swipe",false,false,1);

		// The start pose is captured before the sequence is built and is restored twice: by the
		// last two tweens and again in dealerGrabDone.
		Vector3 originPos = transform.position;
		Vector3 originEuler = transform.eulerAngles;
		// The figure rises 0.6 units along its up axis in 0.075s and turns +30 degrees about z in
		// 0.25s. It returns to the start position in 0.15s and rotates back in 0.5s, 0.975s in
		// total.
		Sequence seq = new Sequence();
		seq.Append(HOTween.To(transform, 0.075f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("position",transform.position + transform.up * 0.6f).Ease(EaseType.Linear)));
		
		Vector3 targetEuler = transform.eulerAngles;
		targetEuler.z +=30;
		
		seq.Append(HOTween.To(transform, 0.25f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("rotation",targetEuler).Ease(EaseType.Linear)));
		
		seq.Append(HOTween.To(transform, 0.15f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("position",originPos).Ease(EaseType.Linear)));
		seq.Append(HOTween.To(transform, 0.5f, 
		                      new TweenParms().IntId(transform.root.GetInstanceID()).Prop("rotation",originEuler).Ease(EaseType.Linear).OnComplete(dealerGrabDone, originPos, originEuler)));
		
		seq.Play();
	}

	private void dealerGrabDone(TweenEvent _event)
	{
		// parms holds the two values given to OnComplete, position first and euler angles second.
		// They snap the transform exactly onto the start pose.
		transform.position = (Vector3)((object[])_event.parms)[0];
		transform.eulerAngles = (Vector3)((object[])_event.parms)[1];
	}

	public void PlayDealerBjGrab()
	{
		playArmAnimation("dealer_grab",false,false,1);
	}

	public void PlayLeave(bool _instant=false)
	{
		// isAnimating stays true until leaveDone, and CharactersManager does not reuse a figure
		// while it is set.
		isAnimating = true;
		if (!_instant) {
			// Steps: up 0.2 units (0.2s), 1 unit toward -right (0.2s), a 180-degree turn (0.1s),
			// then 4 units down (1s). The up and right axes are read before the turn, so "down"
			// follows the original facing.
			Sequence leaveSequence = new Sequence(new SequenceParms());
			
			Vector3 targetLeavePosition = transform.position;
			Quaternion targetLeaveRotation = transform.rotation;
			
			//lift up
			targetLeavePosition = targetLeavePosition  + transform.up * 0.2f;
			leaveSequence.Append(HOTween.To(transform, 0.2f, new TweenParms().IntId (transform.root.GetInstanceID ()).Prop("position", targetLeavePosition).Ease(EaseType.Linear)));
			
			targetLeavePosition = targetLeavePosition +  -transform.right *1f;
			leaveSequence.Append(HOTween.To(transform, 0.2f, new TweenParms().IntId (transform.root.GetInstanceID ()).Prop("position", targetLeavePosition).Ease(EaseType.Linear)));
			
			targetLeaveRotation.eulerAngles += new Vector3(0,0,180);
			
			leaveSequence.Append(HOTween.To(transform, 0.1f, new TweenParms().IntId  (transform.root.GetInstanceID ()).Prop ("rotation", targetLeaveRotation).Ease(EaseType.Linear)));
			
			targetLeavePosition = targetLeavePosition -transform.up * (4f);
			leaveSequence.Append(HOTween.To(transform, 1, new TweenParms().IntId (transform.root.GetInstanceID ()).Prop("position", targetLeavePosition).Ease(EaseType.Linear).OnComplete(leaveDone)));
			
			
			leaveSequence.Play();
		} else {
			// With _instant the figure is hidden and freed inside this call.
			leaveDone();
		}
	}

	void leaveDone()
	{
		isAnimating = false;
		// Deactivating the whole object leaves it hidden and ready for CharactersManager to reuse.
		gameObject.SetActive(false);	
	}

	public void PlayHatWinAnimation()
	{
		// Only animated hats have a win animation, so a sprite hat does nothing here.
		if (animatedHatSlot != null) {
			animatedHatSlot.GetComponent<HatComponent>().PlayWinAnimation(); 					
		}
	}
	
	//starts playing a animation
	private void playArmAnimation(string _animName, bool _loop, bool _bothHands = false, float _timeScale = 1f, bool _otherHand = false, bool _disableLeftHand = false)
	{
		// The values are kept in fields, and each call replaces whatever plays on track 0. armId 0
		// selects the left arm and any other value the right. _otherHand maps 1 to 0 and anything
		// else to 1, and _bothHands ignores the choice. For example, a dealer swipe with armId 1
		// plays on the right arm only.
		animName = _animName;
		loop = _loop;
		timeScale = _timeScale;
		if(_disableLeftHand)
		{
			mArmLeft.gameObject.SetActive(false);
		}else
		{
			mArmLeft.gameObject.SetActive(true);
		}

		int tempArmId = armId;
		if(_otherHand)
		{
			if(armId == 1)
			{
				tempArmId = 0;
			}else{
				tempArmId = 1;
			}
		}
		if(!_bothHands){
			if(tempArmId == 0)
			{
				mArmLeft.timeScale = timeScale;
				mArmLeft.state.SetAnimation(0, animName, loop);
			}else
			{
				mArmRight.timeScale = timeScale;
				mArmRight.state.SetAnimation(0, animName, loop);
			}
		}else
		{
			mArmLeft.timeScale = timeScale;
			mArmLeft.state.SetAnimation(0, animName, loop);
			
			mArmRight.timeScale = timeScale;
			mArmRight.state.SetAnimation(0, animName, loop);
		}
	}


}
