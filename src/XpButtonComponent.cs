/*
 * Drives the player's XP button: level label, XP fill bar, avatar or hat icon, and status title
 * sprite. Start subscribes to user and status events, and OnDestroy removes the same handlers. XP
 * events set the fill as current over target XP, level events rewrite the label, and hat changes
 * refresh the icon. AddAmount adds XP to the user data and plays a short shrink tween on the icon
 * unless one is already running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using com.norvira.unity.assets;

public class XpButtonComponent : MonoBehaviour
{
	public UITexture icon;
	public UILabel amountLevel;
	public UISprite fill;
	public UISprite statusTitleSprite;
	public GameObject vipParticles;

	private int limit = 238;
	
	private bool tweening;
	private int level;

	private Vector2 clipOffset;
	/// <summary>
	/// currentXp and targetXp hold the last values from OnXpChanged; AddAmountXp advances currentXp
	/// locally without touching user data.
	/// </summary>
	private long currentXp;
	private long targetXp;
	private string cachedAvatarUrl = string.Empty;
	
	private Vector3 shieldScale;

	void Start()
	{
		Singleton<UserGameInfo>.Instance.OnXpChanged += SetAmountXp;
		Singleton<UserGameInfo>.Instance.OnLevelChanged += SetAmountLevel;
		Singleton<UserGameInfo>.Instance.OnHatIdChanged += UpdateButton;
		Singleton<PlayerStatusController>.Instance.OnPlayerStatusChanged += SetPlayerStatus;
		shieldScale = icon.transform.localScale;
	}
	
	public void SetPlayerStatus(PlayerStatusInfo psi, bool higherStatus)
	{
		NGUITools.SetActive(vipParticles, false);
		// The status named none clears the title sprite and leaves the particles off.
		if(psi.statusName == "none") {
			statusTitleSprite.spriteName = string.Empty;
			return;
		}
		
		statusTitleSprite.spriteName = psi.titleAssetName;
		// The sprite is sized to its native pixels before the scale below is applied.
		statusTitleSprite.MakePixelPerfect();

		switch (psi.statusName)
		{
			// VIP shows particles and a larger title scale; every other status uses the smaller
			// scale.
			case "vip":
				NGUITools.SetActive(vipParticles, true);
				statusTitleSprite.transform.localScale = new Vector3(0.42f,0.42f, 0);
				break;
			default:
				statusTitleSprite.transform.localScale = new Vector3(0.35f,0.35f, 0);
				break;
		}
	}
	
	private void UpdateButton(int _hatId)
	{
		SetIcon(Singleton<UserGameInfo>.Instance.avatarUrl);
	}

	public void SetAmountLevel(int _amount)
	{
		level = _amount;

		List<string> keys = new List<string>();
		// The level number is passed as the only substitution key for the localised label.
		keys.Add(level.ToString());
		amountLevel.text = Singleton<LocalizationController>.Instance.Localize(amountLevel, "xpbutton_level", keys);
	}

	public void SetIcon(string avatarUrl)
	{
		// Once an avatar URL has been cached, later calls return at once, so the icon follows only
		// the first non-empty URL.
		if (cachedAvatarUrl != string.Empty) {
			return;
		}

		// With no avatar URL, the hat texture is shown and nothing is cached, so a later URL can
		// still replace it.
		if (string.IsNullOrEmpty(avatarUrl))
		{
			int imageId = Singleton<ShopController>.Instance.GetImageId(Singleton<UserGameInfo>.Instance.hatId);

			icon.alpha = 1;

			icon.mainTexture = AssetBundleController.GetAsset<Texture>(imageId.ToString(), new string[] { "ex_assets/Hats/" });

			return;
		}
		else {
			cachedAvatarUrl = avatarUrl;

			string fbFriendCachedName = "avatar_" + Singleton<UserGameInfo>.Instance.userId;

			// Backslashes are stripped from the URL, and the image is cached under a name built
			// from the user id.
			Singleton<ExternalImageLoader>.Instance.LoadImageFromWWWOrCache(avatarUrl.Replace(@"\",string.Empty), (tex) =>
			                                                                  {
				// A failed load leaves the current icon in place.
				if(tex != null)
					icon.mainTexture = tex;
			}, fbFriendCachedName, true);
		}
	}

	public void AddAmount(long amount)
	{
		Singleton<UserGameInfo>.Instance.xp += amount;
		// XP is always added, but a new tween starts only when none is running.
		if (tweening) return;
		
		// The icon jumps to 0.6 and ScaleDown tweens it to 0.41 over 0.1 seconds, giving a brief
		// pop.
		icon.transform.localScale = new Vector3(0.6f, 0.6f, 1f);
		ScaleDown();
	}
	
	private void SetAmountXp(long _amount, long _target)
	{
		currentXp = _amount;
		targetXp = _target;
		
		// For example, 250 of 1000 XP fills a quarter of the bar.
		fill.fillAmount = (float)currentXp / (float)targetXp;
	}
	
	public void AddAmountXp(long _amount)
	{
		currentXp += _amount;
		fill.fillAmount = (float)currentXp / (float)targetXp;
	}
	
	private void ScaleDown()
	{
		tweening = true;
		
		Hashtable args = new Hashtable();
		args.Add("scale", new Vector3(0.41f, 0.41f, 1f));
		args.Add("time",0.1f);
		args.Add("easetype",iTween.EaseType.linear);
		// iTween calls ScaleComplete on this object when the tween ends, which clears tweening and
		// allows the next pop.
		args.Add("oncomplete","ScaleComplete");
		args.Add("oncompletetarget",gameObject);
		
		iTween.ScaleTo(icon.gameObject,args);
	}
	
	private void ScaleComplete()
	{
		tweening = false;
	}
	
	/// <summary>
	/// The UserGameInfo handlers and the status handler added in Start are removed.
	/// </summary>
	private void OnDestroy()
	{
		if(Singleton<UserGameInfo>.HasInstance())
		{
			Singleton<UserGameInfo>.Instance.OnXpChanged -= SetAmountXp;
			Singleton<UserGameInfo>.Instance.OnLevelChanged -= SetAmountLevel;
			Singleton<UserGameInfo>.Instance.OnHatIdChanged -= UpdateButton;
		}
		if(Singleton<PlayerStatusController>.HasInstance())
		{
			Singleton<PlayerStatusController>.Instance.OnPlayerStatusChanged -= SetPlayerStatus;
		}
	}
}
