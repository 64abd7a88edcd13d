/*
 * Keeps the player's referral data from the server and brokers referral actions. Init subscribes
 * once to the achievement, user and level events and requests the data, and each response replaces
 * the cached ReferralData and raises OnReferralUpdate. Requests are throttled by a six-second
 * cooldown that Update counts down. Activation results mark the user as having used a code and are
 * forwarded through OnReferralActivated to listeners such as ReferFriendMenu, while claim results
 * replace the first level of the matching referral.
 */
using UnityEngine;
using System.Collections.Generic;
using com.norvira.gop_tt.communications.api;

public class ReferralController : Singleton<ReferralController> 
{
	public System.Action OnReferralUpdate;
	public System.Action<ReferralActivateResponse> OnReferralActivated;
	
	private int mReferReward;
	private bool mIsInited;
	/// <summary>
	/// Starts as a default instance so the getters have an object before the first server response.
	/// </summary>
	private ReferralData mReferralData = new ReferralData();
	/// <summary>
	/// Seconds during which a request blocks further requests.
	/// </summary>
	private float mInterval = 6f;
	private float mTimer = 0f;
	private bool mCooldown = false;
	
	public void Init () 
	{
		if (mIsInited)
		{
			return;
		}
		mIsInited = true;
		
		Singleton<ExternalCommunicator>.Instance.achievementService.OnReferralDataRecieved += OnReferralDataRecieved;
		Singleton<ExternalCommunicator>.Instance.achievementService.OnReferralAchievementClaimed += OnClaimed;

		Singleton<ExternalCommunicator>.Instance.userService.OnReferrerActivated += OnReferrerActivated;
		
		Singleton<UserGameInfo>.Instance.OnLevelChanged += OnLevelChanged;
		
		UpdateReferralData();
	}

	private void Update()
	{
		if (mCooldown)
		{
			// Once the interval has passed, the cooldown ends and the next UpdateReferralData call
			// requests again.
			if (mTimer >= mInterval)
			{
				mTimer = 0f;
				mCooldown = false;
			}
			else
			{
				mTimer += Time.unscaledDeltaTime;
			}
		}
	}

	public void UpdateReferralData()
	{
		// During cooldown no request is made and listeners get OnReferralUpdate at once with the
		// cached data; e.g. calls at 0 s and 3 s send one request, and a call after about 6 s
		// sends another.
		if (mCooldown)
		{
			if (OnReferralUpdate != null)
			{
				OnReferralUpdate();
			}
			return;
		}
		
		mCooldown = true;
		Singleton<ExternalCommunicator>.Instance.achievementService.GetReferralData();
	}
	
	public ReferralData GetReferralData()
	{
		return mReferralData;
	}
	
	public int GetReferralCount()
	{
		return mReferralData.ReferralList.Count;
	}
	
	public string GetReferralCode()
	{
		return mReferralData.ReferrerKey.ToLower();
	}
	
	public void ClaimReward( int _achievementId, int _friendId)
	{
		Singleton<ExternalCommunicator>.Instance.achievementService.ClaimReferralReward(_achievementId, _friendId);
	}
	
	public int GetReferralReward()
	{
		return mReferReward;
	}
	
	public void SetReferralReward(int _reward)
	{
		mReferReward = _reward;
	}
	
	public bool IsReferAvailable()
	{
		bool available = !Singleton<UserGameInfo>.Instance.usedReferralCode;

		if (available)
		{
			// Code entry stays available for 2678400 seconds (31 × 86400, i.e. 31 days) after
			// account creation, compared in Unix seconds.
			available = Singleton<TimeManager>.Instance.getUnixTimeSeconds() - Singleton<UserGameInfo>.Instance.AccountCreatedAt <= 2678400;
		}
		return available;
	}
	
	public void UpdateReferral( ReferralFriendData _data )
	{
		for (int i = 0; i < mReferralData.ReferralList.Count; i++)
		{
			if (mReferralData.ReferralList[i].ReferralId == _data.ReferralId)
			{
				// Only the first level of each matching entry is replaced.
				mReferralData.ReferralList[i].Levels[0] = _data.Levels[0];
			}
		}
	}
	
	public int GetAmountClaimableReward()
	{
		int count = 0;
		for (int i = 0; i < mReferralData.ReferralList.Count; i++)
		{
			// Claimable means progress has reached the first level's target and that level is not
			// yet claimed; e.g. progress 5 with target 5, unclaimed, counts.
			// GetDataClaimableReferral applies the same test.
			if (mReferralData.ReferralList[i].Progress >= mReferralData.ReferralList[i].Levels[0].Target && !mReferralData.ReferralList[i].Levels[0].Claimed)
			{
				count++;
			}
		}
		return count;
	}
	
	public List<ReferralFriendData> GetDataClaimableReferral()
	{
		List<ReferralFriendData> dataClaimable = new List<ReferralFriendData>();
		for (int i = 0; i < mReferralData.ReferralList.Count; i++)
		{
			if (mReferralData.ReferralList[i].Progress >= mReferralData.ReferralList[i].Levels[0].Target && !mReferralData.ReferralList[i].Levels[0].Claimed)
			{
				dataClaimable.Add(mReferralData.ReferralList[i]);
			}
		}
		
		return dataClaimable;
	}
	
	private void OnReferralDataRecieved( JSONObject _data )
	{
		mReferralData = new ReferralData( _data );
		if (OnReferralUpdate != null)
		{
			OnReferralUpdate();
		}
	}
	
	private void OnReferrerActivated( JSONObject _data )
	{
		ReferralActivateResponse response = new ReferralActivateResponse(_data);

		switch (response.Result)
		{
		case "ACTIVATED":
			// Set locally so that IsReferAvailable and OnLevelChanged stop offering code entry.
			Singleton<UserGameInfo>.Instance.usedReferralCode = true;
			break;
			
		case "ALREADY_ACTIVATED":
			break;
		
		case "CANNOT_ACTIVATE":
			break;
		}

		if (OnReferralActivated != null)
		{
			OnReferralActivated( response );
		}
	}
	
	private void OnClaimed( JSONObject _data )
	{
		// The response carries the referral's next achievement, which replaces its current first
		// level.
		ReferralFriendData newAchievement = new ReferralFriendData(_data["nextAchievement"]);
		UpdateReferral(newAchievement);
	}
	
	private void OnLevelChanged(int _level)
	{
		// Queues the referral popup only on reaching exactly level 6, for players who have not
		// used a code and are not playing poker.
		if (_level == 6
		    && Singleton<UserGameInfo>.Instance.usedReferralCode == false
		    && Singleton<PokerGamesController>.Instance.playingPoker == false)
		{
			Singleton<PopupManager>.Instance.AddToQueue("ReferFriendMenu", null, false);
		}
	}
	
	public override void OnDestroy () 
	{
		if(Singleton<ExternalCommunicator>.HasInstance())
		{
			Singleton<ExternalCommunicator>.Instance.achievementService.OnReferralDataRecieved -= OnReferralDataRecieved;
			Singleton<ExternalCommunicator>.Instance.userService.OnReferrerActivated -= OnReferrerActivated;
		}
		if(Singleton<UserGameInfo>.HasInstance())
		{
			Singleton<UserGameInfo>.Instance.OnLevelChanged -= OnLevelChanged;
		}
		base.OnDestroy();
	}
}
