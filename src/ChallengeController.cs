/*
 * Keeps the client-side state for the challenge mode and relays it to the UI. In Awake it
 * subscribes to three challenge-service events. Each handler parses the JSON reply into
 * availableChallenges and activeChallenge, or into rewards, then fires the matching Action for
 * listeners. Request methods only call the service and return its int result; the data arrives
 * later through those handlers. The admission reply also takes the fee off the local gold and
 * records analytics, and PlayChallenge with WriteDeltaEventForChallegeRoundEnded brackets one
 * round-end event.
 */
using System.Collections.Generic;
using System;
using com.norvira.gop_tt.communications.api;
using UnityEngine;

public class ChallengeController : Singleton<ChallengeController>
{
    public const string CHALLENGE_1 = "rookie";
    public const string CHALLENGE_2 = "royal";
    
    public bool challengeGameStarted;

    public Action OnChallengeDataReceived;
    public Action OnChallengeAdmissionDataReceived;
    public Action OnRewardClaimed;
    public Action OnOpenPopup;
    public Action OnChallengePlay;

    public Action OnChallengeClosed;

    public ActiveChallengeData activeChallenge;
    public List<ChallengeConfigData> availableChallenges = new List<ChallengeConfigData>();

    public List<RewardData> rewards = new List<RewardData>();

    /// <summary>
    /// ExternalCommunicator.Instance must already exist when this singleton wakes, or these
    /// subscriptions fail.
    /// </summary>
    void Awake()
    {
        ExternalCommunicator.Instance.challengeService.OnChallengeDataReceived += ChallengeDataReceived;
        ExternalCommunicator.Instance.challengeService.OnChallengeAdmissionResponse += ChallengeAdmissionResponse;
        ExternalCommunicator.Instance.challengeService.OnRewardClaimed += RewardClaimedDataReceived;
    }

    void Update()
    {
    }

    /// <summary>
    /// rewards is replaced on every claim. If "rewards" is absent, it ends up empty. Each claimed
    /// value goes in RewardData's second argument with the last two set to 0, the reverse of the
    /// reward-info parsing below.
    /// </summary>
    public void RewardClaimedDataReceived(JSONObject data)
    {
        List<JSONObject> claimedRewards = new List<JSONObject>();

        //reset
        rewards = new List<RewardData>();

        if (data.HasField("rewards"))
        {
            claimedRewards = data.GetField("rewards").list;
        }

        for (int i = 0; i < claimedRewards.Count; i++)
        {
            JSONObject reward = claimedRewards[i];
            rewards.Add(new RewardData(reward["type"].str, (long)reward["value"].n, 0, 0));
        }

        ParseChallengeInfo(data);
        if (OnRewardClaimed != null)
            OnRewardClaimed();
    }

    /// <summary>
    /// Parsing runs first because the config lookup needs both the challenge list and the active
    /// identifier. The fee comes from the matching config, and analytics logs it as a negative
    /// change.
    /// </summary>
    public void ChallengeAdmissionResponse(JSONObject data)
    {
        ParseChallengeInfo(data);
        ParseActiveChallengeData(data);

        ChallengeConfigData activeChallengeConfigData = GetChallengeConfigDataByIdentifier(activeChallenge.identifier);

        //remote deduct admission fee from player
        Singleton<UserGameInfo>.Instance.gold -= activeChallengeConfigData.admissionFee;

        Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("PREMIUM_GRIND", "ChallengeFee", -activeChallengeConfigData.admissionFee);
        Singleton<AnalyticsHandler>.Instance.DeltaChallengeStartEvent(activeChallenge.identifier);

        if (OnChallengeAdmissionDataReceived != null)
            OnChallengeAdmissionDataReceived();
    }

    public void ChallengeDataReceived(JSONObject data)
    {
        ParseChallengeInfo(data);
        ParseActiveChallengeData(data);

        if (OnChallengeDataReceived != null)
            OnChallengeDataReceived();
    }

    /// <summary>
    /// A missing "challenges" field leaves the loop empty, so nothing is added.
    /// </summary>
    private void ParseChallengeInfo(JSONObject data)
    {
        List<JSONObject> challenges = new List<JSONObject>();

        if (data.HasField("challenges"))
        {
            challenges = data.GetField("challenges").list;
        }

        for (int i = 0; i < challenges.Count; i++)
        {
            availableChallenges.Add(new ChallengeConfigData(challenges[i]));
        }
    }

    /// <summary>
    /// A missing field leaves activeChallenge as it was; only an explicit null clears it.
    /// </summary>
    private void ParseActiveChallengeData(JSONObject data)
    {
        if (data.HasField("activeChallenge"))
        {
            if (!data.GetField("activeChallenge").IsNull)
            {
                activeChallenge = new ActiveChallengeData(data.GetField("activeChallenge"));
            }
            else
            {
                activeChallenge = null;
            }
        }
    }

    public int FetchChallengeData()
    {
        return ExternalCommunicator.Instance.challengeService.GetChallengeInfo();
    }

    public int ClaimReward()
    {
        return ExternalCommunicator.Instance.challengeService.ClaimReward();
    }

    /// <summary>
    /// Compares by identifier string and returns the first match, or null if none matches.
    /// </summary>
    public ChallengeConfigData GetChallengeConfigDataByIdentifier(string identifier)
    {
        ChallengeConfigData challengeConfig = null;

        for (int i = 0; i < availableChallenges.Count; i++)
        {
            if (availableChallenges[i].identifier == identifier)
            {
                return availableChallenges[i];
            }
        }

        return challengeConfig;
    }

    public ActiveChallengeData GetChallengeStateData()
    {
        return activeChallenge;
    }

    /// <summary>
    /// Sends the numeric challengeId, not the identifier, to the service.
    /// </summary>
    public int ChallengeSelected(ChallengeConfigData config)
    {
        return ExternalCommunicator.Instance.challengeService.BuyAdmission(config.challengeId);
    }

    public void OpenChallengeSelect()
    {
        if (OnOpenPopup != null)
            OnOpenPopup();
    }

    public void PlayChallenge()
    {
        challengeGameStarted = true;

        if (OnChallengePlay != null)
            OnChallengePlay();
    }

    public void ChallengePopupClosed()
    {
        if (OnChallengeClosed != null)
            OnChallengeClosed();
    }

    /// <summary>
    /// The flag is cleared first, so only the first call after PlayChallenge records a round-end
    /// event.
    /// </summary>
    public void WriteDeltaEventForChallegeRoundEnded()
    {
        if (challengeGameStarted)
        {
            challengeGameStarted = false;

                Singleton<AnalyticsHandler>.Instance.DeltaChallengeRoundEndedEvent(activeChallenge.identifier, activeChallenge.wins, activeChallenge.strikes);
        }
    }
}

/// <summary>
    /// Active challenge state:
        /// strikes = number (current val)
        /// wins = number (current val)
        /// identifier = string
        /// currentReward = {
								    /// hatWinChance: number (current val),
								    /// rewardItems: [ {type, minValue, maxValue} ]
												    /// }
        /// nextReward = {
												    /// hatWinChance: number (current val),
				    							    /// rewardItems: [ {type, minValue, maxValue} ]
												    /// }
    /// </summary>
    public class ActiveChallengeData
    {
        public ChallengeRewarInfodData currentRewardInfo = new ChallengeRewarInfodData();
        public ChallengeRewarInfodData nextRewardInfo = new ChallengeRewarInfodData();
        public int strikes;
        public int wins;
        public long currentPrizeChipsValue;
        public long currentPrizePointValue;
        public long nextPrizeChipsValue;
        public long nextPrizePointValue;
        public string identifier;

        public ActiveChallengeData()
        {
        }

        /// <summary>
        /// Each field is read only if present; absent ones keep their defaults: 0, a null
        /// identifier, empty reward info.
        /// </summary>
        public ActiveChallengeData(JSONObject data)
        {
            if (data.HasField("strikes"))
            {
                strikes = (int)data.GetField("strikes").n;
            }
            if (data.HasField("wins"))
            {
                wins = (int)data.GetField("wins").n;
            }
            if (data.HasField("currentReward"))
            {
                currentRewardInfo = new ChallengeRewarInfodData(data.GetField("currentReward"));
            }
            if (data.HasField("nextReward"))
            {
                nextRewardInfo = new ChallengeRewarInfodData(data.GetField("nextReward"));
            }
            if (data.HasField("identifier"))
            {
                identifier = data.GetField("identifier").str;
            }
        }
    }

    /// <summary>
    /// Challenges reward data
    ///     hatWinChance as a number representing a percentage.
    ///     rewards contains a list of possible rewards and the min - max values.
    /// </summary>
    public class ChallengeRewarInfodData
    {
        public int hatWinChance;
        public List<RewardData> rewards = new List<RewardData>();

        public ChallengeRewarInfodData()
        {
        }

        /// <summary>
        /// Each reward item passes 0 as the second RewardData argument and the JSON minValue and
        /// maxValue as the last two.
        /// </summary>
        public ChallengeRewarInfodData(JSONObject data)
        {
            if (data.HasField("hatWinChance"))
            {
                hatWinChance = (int)data.GetField("hatWinChance").n;
            }
            if (data.HasField("rewardItems"))
            {
                List<JSONObject> rewardDataList = data.GetField("rewardItems").list;
                for (int i = 0; i < rewardDataList.Count; i++)
                {
                    JSONObject dataObject = rewardDataList[i];
                    rewards.Add(new RewardData(dataObject["type"].str, 0, (long)dataObject["minValue"].n, (long)dataObject["maxValue"].n));
                }
            }
        }
    }

    public class ChallengeConfigData
    {
        public int challengeId;
        public long topPrizeChipsMinValue;
        public long topPrizeChipsMaxValue;
        public long topPrizeLeaderboardValue;

        public int admissionFee;
        
        public string identifier = string.Empty;

        public ChallengeConfigData()
        {
        }

        /// <summary>
        /// Absent fields keep their defaults, so identifier stays an empty string and the numbers
        /// stay 0.
        /// </summary>
        public ChallengeConfigData(JSONObject data)
        {
            if (data.HasField("challengeId"))
            {
                challengeId = (int)data.GetField("challengeId").n;
            }
            if (data.HasField("admissionFee"))
            {
                admissionFee = (int)data.GetField("admissionFee").n;
            }
            if (data.HasField("topPrizeChipsMinValue"))
            {
                topPrizeChipsMinValue = (long)data.GetField("topPrizeChipsMinValue").n;
            }
            if (data.HasField("topPrizeChipsMaxValue"))
            {
                topPrizeChipsMaxValue = (long)data.GetField("topPrizeChipsMaxValue").n;
            }
            if (data.HasField("topPrizeLeaderboardValue"))
            {
                topPrizeLeaderboardValue = (int)data.GetField("topPrizeLeaderboardValue").n;
            }
            if (data.HasField("identifier"))
            {
                identifier = data.GetField("identifier").str;
            }
        }
    }
