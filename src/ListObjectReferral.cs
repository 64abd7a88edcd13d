/*
 * Shows one referred friend as a list row: name, level, online icon, avatar, progress toward the
 * current referral reward, and a claim button. UpdateInfo reads only Levels[0] to choose among
 * three states: claimed, ready to claim and in progress. ClaimPressed sends the claim and arms
 * mClaimMode. When the service reports the claim, OnClaimed grants the rewards cached by
 * UpdateInfo. If the reply carries the next level, it swaps that level in and redraws the row.
 */
using com.norvira.gop_tt.communications.api;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ListObjectReferral : MonoBehaviour
{
	public UILabel TitleLabel;
	public UILabel MessageLabel;
	public UILabel LevelLabel;
	public UISprite StatusIcon;
	public UITexture AvatarTexture;
	public UISprite AvatarPlaceHolder;
	public GameObject ButtonClaim;
	public ProgressBar ProgressBar;
	private ReferralFriendData mData;
	private long mRewardChips;
	private long mRewardGold;
	private long mRewardXp;
	private List<int> mRewardItems;
	/// <summary>
	/// Set by ClaimPressed and cleared by OnClaimed, so a row only grants rewards for a claim it
	/// made itself.
	/// </summary>
	private bool mClaimMode;

	private void Awake()
	{
		// Every row listens to the same claim event; mClaimMode limits the response to the rows
		// whose button was pressed, and a reply naming its friend to that friend's row.
		Singleton<ExternalCommunicator>.Instance.achievementService.OnReferralAchievementClaimed += this.OnClaimed;
	}

	public void UpdateInfo(ReferralFriendData _data)
	{
		this.mData = _data;
		// Cached here because OnClaimed grants these amounts, which come from the data shown
		// before the claim.
		this.mRewardChips = this.mData.GetReward("chips");
		this.mRewardGold = this.mData.GetReward("gold");
		this.mRewardXp = this.mData.GetReward("xp");
		this.mRewardItems = this.mData.GetItemRewards();
		this.TitleLabel.text = this.mData.UserData.nickName;
		this.LevelLabel.text = this.mData.UserData.level.ToString();

		this.ProgressBar.SetProgress(1, this.mData.Progress, this.mData.Levels[0].Target, this.mData.Levels[0].Rewards[0].value);
		if (!this.mData.Levels[0].Claimed)
		{
			// A target above 1 uses the message that takes the target as its parameter. A target
			// of 1 uses the plain message.
			if (this.mData.Levels[0].Target > 1)
			{
				List<string> list = new List<string>();
				list.Add(this.mData.Levels[0].Target.ToString());

				this.MessageLabel.text = Singleton<LocalizationController>.Instance.Localize(this.MessageLabel, "buddylist_refer_message2", list);
			}
			else
			{
				this.MessageLabel.text = Singleton<LocalizationController>.Instance.Localize(this.MessageLabel, "buddylist_refer_message1", null);
			}

			// The bar was just set from this data, so IsFilled decides whether the claim button
			// takes its place.
			if (this.ProgressBar.IsFilled())
			{
				NGUITools.SetActive(this.ProgressBar.gameObject, false);
				NGUITools.SetActive(this.ButtonClaim.gameObject, true);
			}
			else
			{
				NGUITools.SetActive(this.ProgressBar.gameObject, true);
				NGUITools.SetActive(this.ButtonClaim.gameObject, false);
			}
		}
		else
		{
			this.MessageLabel.text = Singleton<LocalizationController>.Instance.Localize(this.MessageLabel, "buddylist_refer_message3", null);
			NGUITools.SetActive(this.ProgressBar.gameObject, false);
			NGUITools.SetActive(this.ButtonClaim.gameObject, false);
		}
		this.setPicture();
		this.toggleOnlineStatus(this.mData.UserData.online);
	}

	private void toggleOnlineStatus(bool _toggle)
	{
		if (_toggle)
		{
			this.StatusIcon.spriteName = "Online_icon";
		}
		else
		{
			this.StatusIcon.spriteName = "Offline_icon";
		}
	}

	private void setPicture()
	{
		string avatar = this.mData.UserData.avatar;
		string loaderId = "avatar_" + this.mData.UserData.userId;
		// With no avatar URL, the friend's hat image is shown and the placeholder is hidden. With
		// a URL, the old texture is cleared first so it does not show during the download.
		if (avatar != string.Empty)
		{
			this.AvatarTexture.mainTexture = null;
			Singleton<ExternalImageLoader>.Instance.LoadImageFromWWWOrCache(avatar.Replace("\\", string.Empty), delegate(Texture tex)
			{
				// The row may be destroyed before the download returns; Unity's null check stops
				// writes to a dead object. A row reused for another referral is left alone.
				if(this == null || loaderId != "avatar_" + this.mData.UserData.userId) return;
				if (tex != null)
				{
					this.AvatarTexture.mainTexture = tex;
				}
			}, loaderId, true);
		}
		else
		{
			this.AvatarTexture.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>(Singleton<ShopController>.Instance.GetImageId(this.mData.UserData.hatId).ToString(), new string[]
			{
				"ex_assets/Hats/"
			});
			NGUITools.SetActive(this.AvatarPlaceHolder.gameObject, false);
		}
	}

	private void OnClaimed(JSONObject _data)
	{
		// A reply without nextAchievement is accepted by any row in claim mode. A reply with it is
		// accepted only by the row of the friend it names.
		if (this.mClaimMode && (!_data.HasField("nextAchievement") || (int)_data["nextAchievement"]["userInfo"]["userId"].n == this.mData.UserData.userId))
		{
			this.mClaimMode = false;
			Camera camera = NGUITools.FindCameraForLayer(base.gameObject.layer);
			// The point passed to AddGolChipsXp is the screen centre when no camera is found.
			// Otherwise it is the row's own viewport point shifted 0.2 to the right.
			Vector3 vector = new Vector3(0.5f, 0.5f, 1f);
			if (camera != null)
			{
				vector = camera.GetComponent<Camera>().WorldToViewportPoint(base.transform.position);
				vector.x += 0.2f;
			}
			Singleton<AnalyticsHandler>.Instance.DeltaReferralClaimRewardEvent(this.mData.GetReward("chips"), this.mData.Levels[0].Level);
			Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("GRIND", "referralAchievementReward", (int)this.mData.GetReward("chips"));
			for (int i = 0; i < this.mRewardItems.Count; i++)
			{
				Singleton<ShopController>.Instance.AddItemToInventory(this.mRewardItems[i]);
			}
			Singleton<UserGameInfo>.Instance.AddGolChipsXp(this.mRewardGold, this.mRewardChips, this.mRewardXp, this.mRewardItems, vector, string.Empty, string.Empty, string.Empty, true, false);
			if (_data.HasField("nextAchievement"))
			{
				ReferralFriendData data = new ReferralFriendData(_data["nextAchievement"]);
				// Only the level entry is replaced; the rest of the friend's data is kept and
				// redrawn.
				this.mData.Levels[0] = data.Levels[0];
				this.UpdateInfo(this.mData);
			}
		}
	}

	public void ClaimPressed()
	{
		this.mClaimMode = true;
		int referralId = this.mData.ReferralId;
		int userId = this.mData.UserData.userId;
		Singleton<ReferralController>.Instance.ClaimReward(referralId, userId);
		// Hiding the button at once blocks repeated presses while the claim is pending.
		NGUITools.SetActive(this.ButtonClaim, false);
	}

	public void OpenProfile()
	{
		Singleton<TopBarController>.Instance.OpenProfilePopup(this.mData.UserData.userId);
	}
}
