/*
 * Drives the challenge popup: when the controller raises its open event, it shows the frame, hides
 * both sub-panels, subscribes to data and reward events and starts a fetch whose request id goes
 * to the loading indicator. When challenge data or admission data arrives, it shows the state
 * panel if the controller has active state data, otherwise the selection panel. Selecting an
 * option only stores its config, and StartChallenge checks the player's gold against that config's
 * fee before asking the controller. Claiming a reward queues a chest animation, reports the reward
 * to analytics and clears the active challenge, while Close removes the subscriptions that Open
 * added.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengePopup : MonoBehaviour 
{
	public LoadingIndicator loader;
	public ChallengeStateContent challengeState;
	public ChallengeSelectContent challengeSelect;
	public GameObject content;
	public ChallengeConfigData selectedConfig;

	void Awake()
	{
		// This subscription lasts for the component's whole life and is removed only in OnDestroy,
		// unlike the ones Open adds and Close removes.
		Singleton<ChallengeController>.Instance.OnOpenPopup += Open;
	}

	public void PlayChallenge()
	{
		Singleton<ChallengeController>.Instance.PlayChallenge();
		// Closing also detaches the data handlers and calls ChallengePopupClosed on the
		// controller.
		Close();
	}

	public void ClaimChallengeReward()
	{
		int rqId = Singleton<ChallengeController>.Instance.ClaimReward();
		// Loading ends in OnChallengeDataInfoReceived, which ChestRewardCompleted calls after the
		// chest animation.
		loader.StartLoading(rqId);
	}

	void OnDestroy()
	{
		// Removes every handler this component attached to the controller singleton, so a
		// destroyed popup is no longer called.
		Singleton<ChallengeController>.Instance.OnChallengeDataReceived 		-= OnChallengeDataInfoReceived;
		Singleton<ChallengeController>.Instance.OnChallengeAdmissionDataReceived	-= OnChallengeDataInfoReceived;
		Singleton<ChallengeController>.Instance.OnRewardClaimed	-= RewardClaimed;
		Singleton<ChallengeController>.Instance.OnOpenPopup	-= Open;
	}

	public void Open()
	{
		content.SetActive(true);
		NGUITools.SetActive(challengeState.gameObject, false);
		NGUITools.SetActive(challengeSelect.gameObject, false);
		Singleton<ChallengeController>.Instance.OnChallengeDataReceived 		+= OnChallengeDataInfoReceived;
		Singleton<ChallengeController>.Instance.OnChallengeAdmissionDataReceived	+= OnChallengeDataInfoReceived;
		Singleton<ChallengeController>.Instance.OnRewardClaimed		+= RewardClaimed;
		challengeSelect.OnChallengePressed			+= ChallengeSelected;
		// The fetch returns a request id for the loader, and the loading state ends when
		// OnChallengeDataInfoReceived runs.
		int rqId = Singleton<ChallengeController>.Instance.FetchChallengeData();
		loader.StartLoading(rqId);
	}

	void ChestRewardCompleted()
	{
		// Unity reports destroyed objects as null, so this skips the refresh if the content object
		// no longer exists when the animation completes.
		if(content == null)
		{
			return;
		}

		content.SetActive(true);
		OnChallengeDataInfoReceived();
	}


	void RewardClaimed()
	{
		ChestRewardAnimationData animationdata = new ChestRewardAnimationData();
		animationdata.chestPos = new Vector3( 0, -45f, 0 );
		animationdata.chestScale = new Vector3( 130, 130, 130 );
		animationdata.prizeOrigin = "ChallengeReward";
		animationdata.OnComplete += ChestRewardCompleted;
		// Rookie and any unknown identifier use the base prefix, and royal uses its own, so a
		// royal challenge with 7 wins gives the chest type royal_chest_7.
		string chestSkin = "base_chest_";
		if(Singleton<ChallengeController>.Instance.activeChallenge.identifier == "rookie")
		{
			chestSkin = "base_chest_";
		}
		if(Singleton<ChallengeController>.Instance.activeChallenge.identifier == "royal")
		{
			chestSkin = "royal_chest_";
		}

		animationdata.chestType = chestSkin + Singleton<ChallengeController>.Instance.activeChallenge.wins;
		// The content stays hidden while the chest animation plays, and ChestRewardCompleted shows
		// it again.
		content.SetActive(false);
		List<RewardData> rewards = Singleton<ChallengeController>.Instance.rewards;
		animationdata.items = rewards;
		Singleton<PopupManager>.Instance.AddToQueue("ChestAnimationReward", animationdata, true, "default");

		// These values are collected only for analytics, and if several rewards share a type, the
		// last one wins.
		long chips = 0;
		int gold = 0;
		string itemId = string.Empty;
		for(int i = 0; i < rewards.Count; i++)
		{
			RewardData reward = rewards[i];

			switch(reward.type)
			{
				case "chips":
				{
					chips = reward.value;
					break;
				}
				case "gold":
				{
					gold = (int)reward.value; break;
				}
				case "leader_board_points":
				{
					break;
				}
				default:
				{
					// Any other reward type treats its value as a shop item id, and itemId stays
					// empty if the shop has no such item.
					ItemData item = Singleton<ShopController>.Instance.GetItem((int)reward.value);
					if(item != null)
					{
						itemId = item.name;
					}

					break;
				}
			}
		}

		Singleton<AnalyticsHandler>.Instance.DeltaChallengeRewardClaimEvent(Singleton<ChallengeController>.Instance.activeChallenge.identifier, Singleton<ChallengeController>.Instance.activeChallenge.wins,
			Singleton<ChallengeController>.Instance.activeChallenge.strikes, chips, gold, itemId);
		// This must come after the analytics call, which still reads the identifier, wins and
		// strikes of the active challenge.
		Singleton<ChallengeController>.Instance.activeChallenge = null;
	}

	void ChallengeSelected(ChallengeConfigData config)
	{
		// Only records the choice, and the challenge request is sent later by StartChallenge.
		selectedConfig = config;
	}

	public void StartChallenge()
	{
		if(selectedConfig == null)
		{
			return;
		}

		// For example, with 400 gold and a fee of 500, the not-enough-gold popup opens and no
		// request is sent.
		if(Singleton<UserGameInfo>.Instance.gold < selectedConfig.admissionFee)
		{
			Singleton<ShopController>.Instance.OpenNotEnoughVirtualCurrency("gold", NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_GOLD_FOR_CHALLENGE_FEE);
			return;
		}
		int rqId = Singleton<ChallengeController>.Instance.ChallengeSelected(selectedConfig);
		loader.StartLoading(rqId);
	}

	public void OnChallengeDataInfoReceived()
	{
		loader.FinishLoading(-1);

		// Non-null state data means a challenge is under way or finished, so the state panel is
		// shown; otherwise the player picks a challenge.
		bool stateActive = Singleton<ChallengeController>.Instance.GetChallengeStateData() != null;
		if(stateActive)
		{
			NGUITools.SetActive(challengeState.gameObject, true);
			NGUITools.SetActive(challengeSelect.gameObject, false);
			challengeState.Init();
		}
		else
		{
			NGUITools.SetActive(challengeState.gameObject, false);
			NGUITools.SetActive(challengeSelect.gameObject, true);
			challengeSelect.Init();
		}
	}

	public void OpenChallengeInfoPopup()
	{
		Singleton<PopupManager>.Instance.AddToQueue("ChallengeInfo", null, true, "default");
	}

	public void ClosePopupExit()
	{
		Close();
	}

	public void Close()
	{
		// The open-event subscription is kept so the controller can reopen the popup later.
		content.SetActive(false);
		Singleton<ChallengeController>.Instance.OnChallengeDataReceived 		-= OnChallengeDataInfoReceived;
		Singleton<ChallengeController>.Instance.OnChallengeAdmissionDataReceived	-= OnChallengeDataInfoReceived;
		Singleton<ChallengeController>.Instance.OnRewardClaimed		-= RewardClaimed;
		challengeSelect.OnChallengePressed			-= ChallengeSelected;
		Singleton<ChallengeController>.Instance.ChallengePopupClosed();
	}
}
