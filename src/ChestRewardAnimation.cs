/*
 * Chest-opening popup that reveals a chest's rewards one tap at a time. CustomStart either uses
 * rewards already in the config (itemId -1) or asks the item service to open the chest, and
 * ChestConsumed turns the matching reply into RewardData before the chest drop animation runs.
 * Each ShowReward call first credits the reward shown last (ConsumeReward), then pops the next one
 * from the list, picks its sprite, text and sound, and plays the Spine open animation. clickLock
 * is held for the whole reveal so taps mid-animation are ignored, and when the list is empty the
 * chest closes, slides away and the popup closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.norvira.gop_tt.communications.api;
using com.norvira.unity.assets;
using com.norvira.utility;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Spine;
using Spine.Unity;

public class ChestRewardAnimation : PopupBase {

	public SkeletonAnimation chestAnimation;
	public Transform RewardPos;

	[HideInInspector]
	public bool chestOpen = false;

	private bool clickLock = false;
	public UILabel rewardName;
	public SpriteRenderer rewardTexture;
	public UISprite rewardRay;
	public GameObject rewardObject;
	public GameObject AnimatedHatHolder;
	public GameObject SparkleHolder;
	public bool isOpen = false;
	private ChestRewardAnimationData config;
	private LoadingIndicator mLoadingIndicator;
	private RewardData rd;

	private Transform animatedHatSlot;

	private List<RewardData> rewards = new List<RewardData>();

	/// <summary>
	/// Id of the pending OpenChest request, or -1 when none is pending; responses with another id
	/// are ignored.
	/// </summary>
	private int callId = -1;
	
	private void Awake()
	{
        // Subscribed in Awake so replies to any OpenChest call reach ChestConsumed, which filters
        // them by callId.
        Singleton<ExternalCommunicator>.Instance.itemService.OnOpenChest += this.ChestConsumed;
		mLoadingIndicator = GetComponent<LoadingIndicator>();
		mLoadingIndicator.OnLoadingTimedOut += OnLoadingTimeout;
	}

	private void Start()
	{
		NGUITools.SetActive(rewardObject, false);
		NGUITools.SetActive(SparkleHolder, false);
	}

	private void OnLoadingTimeout()
	{
		// Cleared before closing so the later ChestConsumed check compares against -1 instead of
		// the timed-out request id.
		callId = -1;
		Close();
	}

	public override void CustomStart(object _object = null)
	{
		// Guards against a second start while the popup is already showing; Close resets isOpen.
		if (isOpen) return;
		isOpen = true;

		config = (ChestRewardAnimationData)_object;

		// Locked until the chest has landed; ShowChestComplete releases it so the first reveal can
		// start.
		this.clickLock = true;

		this.chestAnimation.transform.localPosition = new Vector3(0, -382, 0);

		chestAnimation.skeleton.SetSkin(config.chestType);
		// itemId -1 means the rewards are already in config.items and no server call is needed.
		if(config.itemId == -1) StartChestOpenAnimation();
		else ConsumeChest();

		base.CustomStart(_object);
	}

	private void ConsumeChest()
	{
		callId = Singleton<ExternalCommunicator>.Instance.itemService.OpenChest(config.itemId);
		mLoadingIndicator.StartLoading(callId);
	}

	private void ChestConsumed(int _callId, JSONObject data)
	{
		if(callId != _callId) return;

		// The chest is removed from the inventory as soon as the server answers, before the reward
		// list is checked.
		Singleton<ShopController>.Instance.RemoveItemFromInventory(config.itemId, 1);

		if(data["rewards"].IsNull)
		{
			Close();
			return;
		}

		mLoadingIndicator.FinishLoading(callId);
		callId = -1;

		List<JSONObject> rewardDataArray = new List<JSONObject>();
		List<RewardData> gifts = new List<RewardData>();
		if (data.HasField("rewards"))
		{
			rewardDataArray = data["rewards"].list;
		}

		for (int i = 0; i < rewardDataArray.Count; i++)
		{
			JSONObject rewardJsonDataArray = rewardDataArray[i];
			// Each reward keeps only its type string and numeric value; the value is truncated to
			// a long, and for item rewards it holds the item id.
			gifts.Add(new RewardData(rewardJsonDataArray["type"].str, (long)rewardJsonDataArray["value"].n, 0, 0));
		}
		config.items = gifts;
		StartChestOpenAnimation();
	}

	public void StartChestOpenAnimation()
	{
		this.chestOpen = false;
		// Same list object as config.items, so ShowReward's RemoveAt also empties config.items.
		this.rewards = this.config.items;

		rewardObject.SetActive(false);

		if(config.dropChest)
		{
			SoundEngine.Instance.PlayAudioFromResource("plop");

			// From-tweens start at config.chestPos and config.chestScale and move back to the
			// current transform; the position tween's completion triggers the first reveal.
			HOTween.From(chestAnimation.gameObject.transform, 0.4f, new TweenParms().Prop("localPosition", config.chestPos).OnComplete(ShowChestComplete).Ease(EaseType.EaseInQuint));
			HOTween.From(chestAnimation.gameObject.transform, 0.15f, "localScale", config.chestScale, false, EaseType.EaseOutBounce);
		}
		else
		{
			ShowChestComplete();
		}
	}

	public void ShowChestComplete()
	{
		clickLock = false;
		// The lock must be cleared first, or ShowReward would exit at once on its clickLock check.
		UnlockChest();
	}

	public void NextReward()
	{
		StartCoroutine(ShowReward());
	}

	public void UnlockChest()
	{
		StartCoroutine(ShowReward(0.3f));
	}

	public override void Close(bool _checkForNextPopup = true, bool _forceClosed = false)
	{
		isOpen = false;

		if (config.OnComplete != null)
		{
			// The callback runs on every close path, including a timeout and an empty reward
			// reply.
			config.OnComplete();
		}

		base.Close(_checkForNextPopup, _forceClosed);
	}

	public void ConsumeReward()
	{
		if(rd == null) return;

		ItemData item;
		switch(rd.type)
		{
			// Chips are passed as the second amount and gold below as the first amount to
			// AddGolChipsXp.
			case "chips":
				Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("GRIND", "Chest_"+config.prizeOrigin, rd.value);
				Singleton<UserGameInfo>.Instance.AddGolChipsXp(0, rd.value, 0, new List<int>(), new Vector3(0.5f, 0.8f, 0));
				break;
			case "gold":
                Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("PREMIUM_GRIND", "Chest_" + config.prizeOrigin, rd.value);
                Singleton<UserGameInfo>.Instance.AddGolChipsXp(rd.value, 0, 0, new List<int>(), new Vector3(0.5f, 0.8f, 0));
				break;
			case "leader_board_points":
				// Leaderboard points are only logged here, not credited.
				Debug.Log("leader_board_points:" + rd.value);
				break;
			default:
				// Item rewards store the item id in value. Unknown item ids are not credited.
				item = Singleton<ShopController>.Instance.GetItem((int)rd.value);
				if (item == null) break;
				Singleton<ShopController>.Instance.AddItemToInventory(item.itemId);
				Singleton<ShopController>.Instance.RegisterItemCollected("Chest_" + config.prizeOrigin,item);
				Singleton<UserGameInfo>.Instance.AddGolChipsXp(0, 0, 0, new List<int>(){(int)rd.value}, new Vector3(0.5f, 0.5f, 0));
				break;
		}
		// Credited once: the popup is shown again for the next chest, whose first reward must not credit this one.
		rd = null;
	}

	private IEnumerator ShowReward(float delay = 0f)
	{
		// Taps that arrive while a reveal is still animating are dropped.
		if(clickLock) yield break;

		// Credits the reward revealed by the previous call before the next one replaces rd.
		ConsumeReward();

		this.clickLock = true;
		NGUITools.SetActive(rewardObject, false);
		NGUITools.SetActive(AnimatedHatHolder, false);
		NGUITools.SetActive(SparkleHolder, false);
		NGUITools.SetActive(rewardRay.gameObject, false);

		// Stops the transparentValue tween, whose target is this component, so a fast tap cannot
		// leave a fade running into the next reward.
		HOTween.Kill(this);
		rewardName.color = new Color(255, 255, 255, 255);
		rewardTexture.color = new Color(1, 1, 1, 1);
		rewardName.text = string.Empty;
		rewardTexture.sprite = null;

		// Empty list: the final tap has already credited the last reward, so the chest plays
		// "close", slides down off screen and the popup closes.
		if(rewards.Count <= 0)
		{
			TrackEntry te = chestAnimation.AnimationState.SetAnimation(0, "close", false);
			yield return new WaitForSpineAnimationComplete(te);
			Singleton<SoundEngine>.Instance.PlayAudioFromResource("swoosh");
			yield return new WaitForSeconds(0.1f);
			HOTween.To(chestAnimation.transform, 0.3f, "localPosition", new Vector3(0, -906, 0), false, EaseType.EaseInQuint, 0);
			yield return new WaitForSeconds(0.6f);
			Close();
			yield break;
		}

		yield return new WaitForSeconds(delay);

		// The next reward is taken from the front of the list, so rewards are shown in server
		// order.
		rd = rewards[0];
		rewards.RemoveAt(0);

		string spriteName = string.Empty;
		string rewardText = string.Empty;

		bool isLegendary = false;
		bool isEpic = false;

		string soundEffectName = "currency_effect";

		Texture texture;
		Rect rec;

		switch(rd.type)
		{
			case "chips":
				spriteName = string.Empty;
				// Chip tiers pick a larger icon for larger amounts; for example 45000 fails the
				// first check and passes "< 50000", giving "cur_icon_chips_p2_01".
				if (rd.value < 20000)
				{
					spriteName = "cur_icon_chips_p2_00";
				}
				else if (rd.value < 50000)
				{
					spriteName = "cur_icon_chips_p2_01";
				}
				else if (rd.value < 100000)
				{
					spriteName = "cur_icon_chips_p2_02";
				}
				else if(rd.value < 1000000)
				{
					spriteName = "cur_icon_chips_p2_03";
				}
				else if (rd.value < 3000000)
				{
					spriteName = "cur_icon_chips_p2_04";
				}
				else
				{
					spriteName = "cur_icon_chips_p2_05";
				}
				rewardText = UITools.StringFormatCurrency(rd.value) + " CHIPS";
				texture = AssetBundleController.GetAsset<Texture>(spriteName, new string[]{"ex_assets/ChestIcons/"});
				rec = new Rect(0, 0, texture.width, texture.height);
				rewardTexture.sprite = Sprite.Create( (Texture2D)texture, rec, new Vector2(0.5f, 0.5f), 1);
				rewardTexture.transform.localScale = new Vector3(2, 2, 2);
				break;
			case "gold":
                spriteName = string.Empty;
                // Gold uses three tiers: 25 gives "cur_icon_gold_p2_01", 30 or more gives "_02".
                if (rd.value < 10)
                {
                    spriteName = "cur_icon_gold_p2_00";
                }
                else if (rd.value < 30)
                {
                    spriteName = "cur_icon_gold_p2_01";
                }
                else
                {
                    spriteName = "cur_icon_gold_p2_02";
                }
				rewardText = rd.value + " GOLD";
                texture = AssetBundleController.GetAsset<Texture>(spriteName, new string[]{"ex_assets/ChestIcons/"});
                rec = new Rect(0, 0, texture.width, texture.height);
                rewardTexture.sprite = Sprite.Create((Texture2D)texture, rec, new Vector2(0.5f, 0.5f), 1);
				rewardTexture.transform.localScale = new Vector3(2, 2, 2);
				break;
			case "leader_board_points":
				soundEffectName = "collect";
				texture = AssetBundleController.GetAsset<Texture>("prize_leaderboard_points_p2", new string[]{"ex_assets/ChestIcons/"});
				rec = new Rect(0, 0, texture.width, texture.height);
				rewardTexture.sprite = Sprite.Create((Texture2D)texture, rec, new Vector2(0.5f, 0.5f), 1);
				rewardTexture.transform.localScale = new Vector3(2, 2, 2);
				rewardName.color = Singleton<ShopController>.Instance.leaderboardPointsColor;
				rewardText = rd.value + " LEADERBOARD POINTS";
				break;
			default:
				ItemData itemData = Singleton<ShopController>.Instance.GetItem((int)rd.value);

				// Unknown item id: unlock and stop. rd already holds this reward, so the next tap
				// passes it to ConsumeReward, which skips unknown ids.
				if (itemData == null)
				{
					Debug.LogError("Couldnt find item with id :" + rd.value);
					this.clickLock = false;
					yield break;
				}
				soundEffectName = "winner";

				// An item can carry both tags; the color block below checks legendary after epic,
				// so legendary wins.
				isLegendary = Singleton<ShopController>.Instance.HasItemTag(itemData,ShopController.TAG_LEGENDARY);
				isEpic = Singleton<ShopController>.Instance.HasItemTag(itemData,ShopController.TAG_EPIC);

				// Items with an animated asset show an instantiated prefab instead of a flat
				// sprite.
				if(itemData.animatedAssetIdentifier != string.Empty)
				{
					SetAnimatedHat(itemData.animatedAssetIdentifier);
				}
				else
				{
					NGUITools.SetActive(rewardTexture.gameObject, true);

					texture = AssetBundleController.GetAsset<Texture>(itemData.image.ToString(), 
						new string[]{"ex_assets/Hats/", "ex_assets/Buttons/", "ex_assets/Shirts/", "ex_assets/ClientChests/"});
					// Missing texture: the reveal stops unlocked, but rd stays set, so the next
					// tap still credits this item through ConsumeReward.
					if(texture == null){
						this.clickLock = false;
						yield break;
					}
					rec = new Rect(0, 0, texture.width, texture.height);
					rewardTexture.sprite = Sprite.Create( (Texture2D)texture, rec, new Vector2(0.5f, 0.5f), 1);
					rewardTexture.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
				}

				rewardText = Localization.Get(itemData.languageKeyName);
				if(itemData.appearanceType == "shirt")
				{
					rewardTexture.color = itemData.shirtColor;
				}
				break;
		}

		float delayTimeOpening = 0f;

		TrackEntry trackEntry;
		// The first reward of a chest plays the full "open" animation; later rewards use
		// "open_short".
		if (!chestOpen)
		{
			trackEntry = chestAnimation.AnimationState.SetAnimation(0, "open", false);
			delayTimeOpening = .2f;
		}
		else
		{
			trackEntry = chestAnimation.AnimationState.SetAnimation(0, "open_short", false);
		}

		chestOpen = true;

		yield return new WaitForSeconds(0.1f);

		if(isEpic || isLegendary)
		{
			soundEffectName = "level_up";
			if(isEpic)
			{
				rewardName.color = Singleton<ShopController>.Instance.epicItemColor;
			}
			if(isLegendary)
			{
				rewardName.color = Singleton<ShopController>.Instance.legendaryItemColor;
			}
			NGUITools.SetActive(SparkleHolder, true);
		}
		NGUITools.SetActive(rewardObject, true);

		rewardObject.transform.localPosition = new Vector3(0, -340, 0);
		HOTween.To(rewardObject.transform, 0.3f, "localPosition", new Vector3(0f, 148, 0f), false, EaseType.EaseOutSine, 0f);
		// Fades the reward texture in by tweening transparentValue from 0 to its current value
		// over 0.1 s.
		HOTween.From(this, 0.1f, "transparentValue", 0, false, EaseType.Linear, 0);
		
		yield return new WaitForSeconds(0.15f);
		SoundEngine.Instance.PlayAudioFromResource(soundEffectName);
		yield return new WaitForSeconds(0.25f);

		NGUITools.SetActive(rewardRay.gameObject, true);
		rewardRay.color = new Color(1,1,1,1);
		// The ray flashes in from transparent to fully opaque white.
		HOTween.From(rewardRay, 0.1f, new TweenParms().Prop("color",new Color(1,1,1,0)).Ease(EaseType.EaseInCubic));
		
		rewardName.text = rewardText;
		// Waits for the open animation only if it is still playing, then loops "open_idle" until
		// the next tap.
		if(!trackEntry.IsComplete)
		{
			yield return new WaitForSpineAnimationComplete(trackEntry);
			
		}
		chestAnimation.AnimationState.SetAnimation(0, "open_idle", true);

		// Released only after the whole reveal, which is when the next tap may start ShowReward
		// again.
		clickLock = false;
	}
	
	private void SetAnimatedHat(string identifier)
	{
		AnimatedHatHolder.gameObject.SetActive(true);
		// The previous animated hat is detached and destroyed, so at most one instance sits under
		// the holder.
		if(animatedHatSlot != null)
		{
			animatedHatSlot.transform.parent = null;
			GameObject.Destroy(animatedHatSlot.gameObject);
		}

		animatedHatSlot = GameObject.Instantiate(AssetBundleController.GetAsset<Transform>(identifier,new string[]{"ex_assets/AnimatedHats/"}));
		// Renders in the "Chests" sorting layer, and the recursive layer change below puts it on
		// the holder's layer.
		animatedHatSlot.GetComponent<MeshRenderer>().sortingLayerName = "Chests";
		animatedHatSlot.transform.parent = AnimatedHatHolder.transform;
		animatedHatSlot.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		animatedHatSlot.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);

		UITools.SetLayerRecursively(animatedHatSlot.gameObject, AnimatedHatHolder.layer);
	}
	
	private float mTransparentValue = 1f;
	/// <summary>
	/// Tween target for the reward fade; setting it writes the value into the alpha of
	/// rewardTexture's color and keeps its RGB.
	/// </summary>
	public float transparentValue
	{
		get
		{
			return mTransparentValue;
		}
		set
		{
			mTransparentValue = value;
			Color c = rewardTexture.color;
			c.a = value;
			rewardTexture.color = c;
		}
	}
}
