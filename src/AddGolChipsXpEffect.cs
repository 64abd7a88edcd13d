/*
 * Defines the pieces of an animated reward effect. EffectAmountLabel shows a "+N" total that grows
 * and fades out, then reports back to GoldChipsXpEffect through RemoveEffectAmountLabel.
 * EffectIcon, EffectItem and EffectSprite are flying pieces that all follow the same steps. Init
 * places a piece, a coroutine shows it after 0.1 seconds and bursts it to a random nearby spot,
 * and a second tween then flies it to a target before OnEffectComplete fires and the piece
 * deactivates. The static GoldChipsXpEffect.PAUSE_EXPLODE flag holds pieces after their burst, and
 * each piece's Update starts the flight once the flag clears.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using com.norvira.unity.assets;

public class EffectAmountLabel : MonoBehaviour
{
	/// <summary>
	/// Tint used by updateFromValue, which keeps these RGB values and replaces only the alpha; the
	/// fade in ActivateLabel tweens the label toward transparent white instead.
	/// </summary>
	private Color _textAlpha = new Color(213/255f, 231/255f, 103/255f, 1f);
	/// <summary>
	/// Running total shown as "+N". ActivateLabel resets it to zero and then adds startAmount, so a
	/// label started with 50 that later gets UpdateAmount(25) reads "+75".
	/// </summary>
	private long _totalAmount = 0;
	private GoldChipsXpEffect _main;
	private string _spriteName;
	private int _effectCount;
	
	UILabel amountLabel;
	
	public void ActivateLabel(GoldChipsXpEffect main, Vector3 startPos, int effectCount, string spriteName, long startAmount = 0)
	{
		_main = main;
		_spriteName = spriteName;
		_effectCount = effectCount;
		gameObject.SetActive(true);
		
		// The UILabel is fetched on the first activation and cached; UpdateAmount uses it
		// directly, so it must not be called before ActivateLabel has run once.
		if (amountLabel == null)
		{
			amountLabel = GetComponent<UILabel>();
		}
		_totalAmount = 0;
		
		UpdateAmount( startAmount );

		// The world startPos is applied first, then shifted 80 units right and 30 down in local
		// space, so the label sits beside the point where the effect starts.
		transform.position = startPos;
		transform.localPosition = new Vector3(transform.localPosition.x + 80, transform.localPosition.y - 30, transform.localPosition.z);
		// The label starts at a tenth of its size and grows linearly to three times its size over
		// 2 seconds; the end of this scale tween, not the fade, triggers Hide.
		transform.localScale = new Vector3(0.1f, 0.1f, 1f);
		
		Holoville.HOTween.HOTween.To( gameObject.transform, 2f,
		                              new Holoville.HOTween.TweenParms()
		                              .Prop("localScale", new Vector3(3, 3, 1f))
		                              .Ease(Holoville.HOTween.EaseType.Linear)
		                              .OnComplete(Hide)
		                             );
		// A previous activation left the label faded to zero alpha, so both alphas are reset
		// first. The 1.9-second fade ends 0.1 seconds before the scale tween, which keeps the text
		// invisible for the last stretch.
		_textAlpha.a = 1f;
		amountLabel.alpha = 1f;
		Holoville.HOTween.HOTween.To( amountLabel, 1.9f,
									  new Holoville.HOTween.TweenParms()
		                              .Prop("color", new Color(1f, 1f, 1f, 0f))
		                              .Ease(Holoville.HOTween.EaseType.EaseInCubic) );
	}
	
	private void TweenArrow()
	{
	}
	
	public void updateFromValue(float newValue)
	{
		_textAlpha.a = newValue;
		this.amountLabel.color = _textAlpha;
	}
	
	public void UpdateAmount(long addAmount)
	{
		_totalAmount += addAmount;
		amountLabel.text = "+"+_totalAmount;
	}
	
	private void Hide()
	{
		// Passes back the effect count and sprite name it was activated with, so the owner can
		// tell which label finished.
		_main.RemoveEffectAmountLabel(_effectCount, _spriteName);
		gameObject.SetActive(true);
	}
}

public class EffectIcon : MonoBehaviour
{
	/// <summary>
	/// Sprite names for the three currency pieces.
	/// </summary>
	public const string SPRITE_GOLD = "gold_piece";
	public const string SPRITE_CHIPS = "chip_piece";
	public const string SPRITE_XP = "Star";
	
	/// <summary>
	/// Called when the piece reaches its target, with the count, sprite name and amount given to
	/// Init.
	/// </summary>
	public EffectCompleteDelegate OnEffectComplete;
	public delegate void EffectCompleteDelegate(int effectCount, string spriteName, long amount);
	
	/// <summary>
	/// Spin axis; the rotation stays in the screen plane.
	/// </summary>
	Vector3 rotationAxis = new Vector3(0, 0, 1);
	Vector3 _targetPos;
	string _spriteName;
	long _amount;
	/// <summary>
	/// _exploded is set when the burst ends and _tweeningToTopBar when the flight starts. Update
	/// uses this pair to start a flight later if PAUSE_EXPLODE held it back.
	/// </summary>
	bool _exploded;
	bool _tweeningToTopBar;
	
	/// <summary>
	/// Spin speed in degrees per second, drawn for each piece between 2 and 15.
	/// </summary>
	float _localRotation;
	float _rotation;
	float _age;
	/// <summary>
	/// The spin runs only while _age is below this value, which is drawn between 3 and 4 seconds.
	/// </summary>
	float _lifeTime;
	float _durationFactor;
	float _scale;
	int _effectCount;
	
	private void Awake()
	{
		// The piece starts hidden; Init fills in and positions it before anything animates.
		gameObject.SetActive(false);
		gameObject.GetComponent<UISprite>().depth = 1;
	}
	
	public void Init(int effectCount, string spriteName, long amount, Vector3 startPos, Vector3 targetPos, float scale, float durationFactor)
	{
		gameObject.GetComponent<UISprite>().spriteName = spriteName;
		// Alpha zero keeps the piece invisible during the 0.1-second wait in DoExplodeTween.
		gameObject.GetComponent<UISprite>().alpha = 0;
		gameObject.GetComponent<UISprite>().MakePixelPerfect();
		_effectCount = effectCount;
		_targetPos = targetPos;
		_spriteName = spriteName;
		_amount = amount;
		_durationFactor = durationFactor;
		_scale = scale;

		_localRotation = UnityEngine.Random.Range(2.0f, 15.0f);
		_rotation = UnityEngine.Random.Range(3.0f, 6.0f);
		// Init resets every per-run value, so the same object can be started again after it
		// deactivates.
		_age = 0;
		_lifeTime = UnityEngine.Random.Range(3.0f, 4.0f);

		_exploded = false;
		_tweeningToTopBar = false;
		transform.position = startPos;
		transform.localScale = new Vector3(scale, scale, 1.0f);
		transform.localRotation = Quaternion.identity;
		
		StartCoroutine(DoExplodeTween());
	}
	
	IEnumerator DoExplodeTween()
	{
		yield return new WaitForSeconds(0.1f);
		
		gameObject.GetComponent<UISprite>().alpha = 1;
		
		// Burst offset. The distance is 25 to 100 percent of the scale, and the angle is in
		// radians over about a full turn. Sin feeds x and cos feeds y, so with scale 40, factor
		// 0.5 and angle 0 the piece moves 20 units straight up in 0.1 seconds.
		float amplitude = _scale * UnityEngine.Random.Range(0.25f, 1.0f);
		float angle = UnityEngine.Random.Range(0f, 6.28f);
		
		Holoville.HOTween.HOTween.To(gameObject.transform, 0.1f, new Holoville.HOTween.TweenParms().Prop("position", new Vector3(transform.position.x + amplitude * Mathf.Sin(angle), transform.position.y + amplitude * Mathf.Cos(angle), transform.position.z)).Ease(Holoville.HOTween.EaseType.Linear).OnComplete(OnExplodeTweenCompleted));
	}
	
	void OnExplodeTweenCompleted()
	{
		// _exploded is set before the pause check so that Update can call this method again once
		// the pause flag clears.
		_exploded = true;
		if (GoldChipsXpEffect.PAUSE_EXPLODE)
			return;
		
		float moveDuration = UnityEngine.Random.Range(0.6f, 0.8f);
		
		// Set before the tween starts, so Update does not start a second flight.
		_tweeningToTopBar = true;

		// The piece flies to the target in 0.6 to 0.8 seconds after a delay of 0.25 times
		// durationFactor; EaseInCirc starts slowly and speeds up near the end.
		Holoville.HOTween.HOTween.To( gameObject.transform, moveDuration,
		                              new Holoville.HOTween.TweenParms()
		                              .Prop("position", _targetPos)
		                              .Delay(0.25f * _durationFactor)
		                              .Ease(Holoville.HOTween.EaseType.EaseInCirc)
		                              .OnComplete(OnTargetTweenCompleted) );

	}
	
	void OnTargetTweenCompleted()
	{
		if (OnEffectComplete != null)
			OnEffectComplete(_effectCount, _spriteName, _amount);
		
		// The piece deactivates itself after reporting, so its owner learns of the arrival only
		// through OnEffectComplete.
		gameObject.SetActive(false);
	}
	
	void Update()
	{
		// Resumes a piece whose burst finished while PAUSE_EXPLODE was set; the two flag checks
		// limit this to one call per run.
		if(!_tweeningToTopBar && _exploded && !GoldChipsXpEffect.PAUSE_EXPLODE)
			OnExplodeTweenCompleted();
		
		// _age grows every frame, but rotation stops once it passes _lifeTime.
		_age += Time.deltaTime;
		if (_age < _lifeTime) 
		{
			transform.Rotate(rotationAxis, _localRotation * Time.deltaTime);
		}
	}
}

public class EffectItem : MonoBehaviour
{
	
	public EffectCompleteDelegate OnEffectComplete;
	public delegate void EffectCompleteDelegate(int effectCount, string spriteName, long amount);
	
	Vector3 _targetPos;
	string _spriteName;
	long _amount;
	bool _exploded;
	bool _tweeningToTopBar;
	
	float _age;
	float _lifeTime;
	float _durationFactor;
	float _scale;
	int _effectCount;
	
	UITexture uiTexture;
	
	private void Awake()
	{
		gameObject.SetActive(false);
		uiTexture = GetComponent<UITexture>();
		uiTexture.depth = 1;
	}
	
	void Update()
	{
		if(!_tweeningToTopBar && _exploded && !GoldChipsXpEffect.PAUSE_EXPLODE)
			OnExplodeTweenCompleted();
	}
	
	public void Init(int itemId, Vector3 startPos, Vector3 targetPos, float scale, float durationFactor)
	{
		// The texture is looked up by the shop image id for itemId and searched across the listed
		// asset folders. The as-cast leaves the texture null when the asset is not a Texture2D.
		uiTexture.mainTexture = AssetBundleController.GetAsset<Texture>(Singleton<ShopController>.Instance.GetImageId(itemId).ToString(), new string[] { "ex_assets/Hats/", "ex_assets/Buttons/", "ex_assets/Shirts/", "ex_assets/ClientChests/" }) as Texture2D;
		uiTexture.MakePixelPerfect();
		uiTexture.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		
		ItemData itemData= Singleton<ShopController>.Instance.GetItem(itemId);
		// Shirts are tinted with their shirt color; every other item stays white.
		uiTexture.color = (itemData.appearanceType == "shirt" ? itemData.shirtColor : new Color(1, 1, 1, 1));
		
		// The item id is kept in _amount so that the completion callback can hand it back.
		_amount = itemId;
		_targetPos = targetPos;
		_durationFactor = durationFactor;
		_scale = scale;
		_age = 0;
		_lifeTime = UnityEngine.Random.Range(3.0f, 4.0f);
		_exploded = false;
		_tweeningToTopBar = false;
		transform.position = startPos;
		transform.localScale = new Vector3(scale, scale, 1.0f);
		
		StartCoroutine(DoExplodeTween());
	}
	
	IEnumerator DoExplodeTween()
	{
		yield return new WaitForSeconds(0.1f);
		
		gameObject.GetComponent<UITexture>().alpha = 1;
		
		float amplitude = _scale * UnityEngine.Random.Range(0.25f, 1.0f);
		float angle = UnityEngine.Random.Range(0f, 6.28f);
		
		Holoville.HOTween.HOTween.To(gameObject.transform, 0.1f,
		                             new Holoville.HOTween.TweenParms()
		                             .Prop("position", new Vector3(transform.position.x + amplitude * Mathf.Sin(angle), transform.position.y + amplitude * Mathf.Cos(angle), transform.position.z))
		                             .Ease(Holoville.HOTween.EaseType.Linear)
		                             .OnComplete(OnExplodeTweenCompleted) );
	}
	
	void OnExplodeTweenCompleted()
	{
		_exploded = true;
		if (GoldChipsXpEffect.PAUSE_EXPLODE)
			return;
		
		float moveDuration = UnityEngine.Random.Range(0.6f, 0.8f);
		
		_tweeningToTopBar = true;

		Holoville.HOTween.HOTween.To(gameObject.transform, moveDuration,
		                             new Holoville.HOTween.TweenParms()
		                             .Prop("position", _targetPos)
		                             .Delay(0.5f * _durationFactor)
		                             .Ease(Holoville.HOTween.EaseType.EaseInCirc)
		                             .OnComplete(OnTargetTweenCompleted) );

	}
	
	void OnTargetTweenCompleted()
	{
		if (OnEffectComplete != null)
			OnEffectComplete(0, "EffectItem", _amount);
		
		// The handler is cleared after one call, so a reused object reports only if a new handler
		// is assigned.
		OnEffectComplete = null;
		
		gameObject.SetActive(false);
	}
}

public class EffectSprite : MonoBehaviour
{
	
	public EffectCompleteDelegate OnEffectComplete;
	public delegate void EffectCompleteDelegate(int effectCount, string spriteName, long amount);
	
	Vector3 _targetPos;
	string _spriteName;
	long _amount;
	bool _exploded;
	bool _tweeningToTopBar;
	
	float _age;
	float _lifeTime;
	float _durationFactor;
	float _scale;
	int _effectCount;
	
	UISprite uiSprite;
	
	private void Awake()
	{
		gameObject.SetActive(false);
		uiSprite = GetComponent<UISprite>();
		uiSprite.depth = 1;
	}
	
	void Update()
	{
		if(!_tweeningToTopBar && _exploded && !GoldChipsXpEffect.PAUSE_EXPLODE)
			OnExplodeTweenCompleted();
	}
	
	public void Init(string _spriteName, Vector3 startPos, Vector3 targetPos, float scale, float durationFactor)
	{
		uiSprite.spriteName = _spriteName;
		uiSprite.MakePixelPerfect();
		
		uiSprite.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		
		_targetPos = targetPos;
		_durationFactor = durationFactor;
		_scale = scale;
		_age = 0;
		_lifeTime = UnityEngine.Random.Range(3.0f, 4.0f);
		_exploded = false;
		_tweeningToTopBar = false;
		transform.position = startPos;
		transform.localScale = new Vector3(scale, scale, 1.0f);
		
		StartCoroutine(DoExplodeTween());
	}
	
	IEnumerator DoExplodeTween()
	{
		yield return new WaitForSeconds(0.1f);
		
		gameObject.GetComponent<UISprite>().alpha = 1;
		
		float amplitude = _scale * UnityEngine.Random.Range(0.25f, 1.0f);
		float angle = UnityEngine.Random.Range(0f, 6.28f);
		
		Holoville.HOTween.HOTween.To(gameObject.transform, 0.1f, new Holoville.HOTween.TweenParms().Prop("position", new Vector3(transform.position.x + amplitude * Mathf.Sin(angle), transform.position.y + amplitude * Mathf.Cos(angle), transform.position.z)).Ease(Holoville.HOTween.EaseType.Linear).OnComplete(OnExplodeTweenCompleted));
	}
	
	void OnExplodeTweenCompleted()
	{
		_exploded = true;
		if (GoldChipsXpEffect.PAUSE_EXPLODE)
			return;
		
		float moveDuration = UnityEngine.Random.Range(0.6f, 0.8f);
		
		_tweeningToTopBar = true;
		
		Holoville.HOTween.HOTween.To(gameObject.transform, moveDuration,
		                             new Holoville.HOTween.TweenParms()
		                             .Prop("position", _targetPos)
		                             .Delay(0.5f * _durationFactor)
		                             .Ease(Holoville.HOTween.EaseType.EaseInCirc)
		                             .OnComplete(OnTargetTweenCompleted) );
		
	}
	
	void OnTargetTweenCompleted()
	{
		if (OnEffectComplete != null)
			OnEffectComplete(0, "EffectSprite", _amount);
		
		// The handler is cleared after one call, as in EffectItem.
		OnEffectComplete = null;
		
		gameObject.SetActive(false);
	}
}
