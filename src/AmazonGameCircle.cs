/*
 * Connects to the GameCircle service and tracks incremental achievement progress. Init
 * instantiates the manager prefab, hooks the client and achievement events, and then starts the
 * client. When the service reports ready, the popup location is set and the achievement list is
 * requested, and the response becomes the local cache. IncrementAchievement needs both an entry in
 * the target table and a cached achievement, so it does nothing until that list has arrived.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AmazonGameCircle : Singleton<AmazonGameCircle>
{
	private GameObject mGameCircleObject;
	private bool mIsReady;
	private List<AGSAchievement> mAchievementList;
	/// <summary>
	/// Maps an achievement id to the number of increments that fill it. Each increment adds 100
	/// divided by this count, in percent.
	/// </summary>
	private Dictionary<string, int> mAchievementTargets;

	public AmazonGameCircle()
	{
		this.mAchievementList = new List<AGSAchievement>();
		// A count of 1 completes the achievement on its first increment. A count of 5 needs five
		// calls of 20 percent each.
		Dictionary<string, int> targets = new Dictionary<string, int>();
		targets.Add("CgkI1OyVzfYIEAIQAQ", 5);
		targets.Add("CgkI1OyVzfYIEAIQAg", 20);
		targets.Add("CgkI1OyVzfYIEAIQAw", 100);
		targets.Add("CgkI1OyVzfYIEAIQBA", 1);
		targets.Add("CgkI1OyVzfYIEAIQBQ", 1);
		targets.Add("CgkI1OyVzfYIEAIQBg", 1);
		targets.Add("CgkI1OyVzfYIEAIQCQ", 1);
		targets.Add("CgkI1OyVzfYIEAIQCg", 1);
		this.mAchievementTargets = targets;
	}

	public void Init()
	{
		this.mGameCircleObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("general/AmazonGameCircleManager"));
		bool set_DebugLoggingEnabled = false;
		bool set_UsingGameLoop = true;
		bool set_UsingIAP = false;
		// The handlers are attached before AGSClient.Init, so a ready event raised during or right
		// after startup reaches them.
		AGSClient.ServiceReadyEvent += serviceReadyHandler;
		AGSClient.ServiceNotReadyEvent += serviceNotReadyHandler;
		AGSAchievementsClient.UpdateAchievementCompleted += updateAchievementSucceeded;
		AGSAchievementsClient.RequestAchievementsCompleted += requestAchievementsSucceeded;
		AGSClient.Init(set_DebugLoggingEnabled, set_UsingGameLoop, set_UsingIAP);
	}

	public void OpenAchievements()
	{
		AGSAchievementsClient.ShowAchievementsOverlay();
	}

	public void IncrementAchievement(string _key)
	{
		int achievementTarget = this.getAchievementTarget(_key);
		if (achievementTarget == -1)
		{
			Debug.LogError("(Amazon) Achievement with id " + _key + " does not exist in the mAchievementTargets dictionary");
			return;
		}
		AGSAchievement achievementData = this.getAchievementData(_key);
		if (achievementData == null)
		{
			Debug.LogError("(Amazon) Achievement with id " + _key + " does not exist in the mAchievement List");
			return;
		}
		// Worked example: a target of 20 and a cached progress of 35 give 35 + 100/20 = 40. That
		// value is stored locally and sent to the service.
		float progress = achievementData.progress + 100 / (float)achievementTarget;
		achievementData.progress = progress;
		AGSAchievementsClient.UpdateAchievementProgress(_key, progress, 0);
	}

	public bool IsReady()
	{
		return this.mIsReady;
	}

	/// <summary>
	/// Returns -1 for an unknown id, which IncrementAchievement treats as a missing achievement.
	/// </summary>
	private int getAchievementTarget(string _key)
	{
		if (this.mAchievementTargets.ContainsKey(_key))
		{
			return this.mAchievementTargets[_key];
		}
		return -1;
	}

	private AGSAchievement getAchievementData(string _key)
	{
		for (int i = 0; i < this.mAchievementList.Count; i++)
		{
			if (this.mAchievementList[i].id == _key)
			{
				return this.mAchievementList[i];
			}
		}
		return null;
	}

	private void serviceReadyHandler()
	{
		Debug.Log("AGSClient is ready! (" + AGSClient.IsServiceReady() + ")");
		this.mIsReady = AGSClient.IsServiceReady();
		AGSClient.SetPopUpLocation(GameCirclePopupLocation.TOP_CENTER);
		// The response arrives in requestAchievementsSucceeded, which fills the cache that
		// IncrementAchievement reads.
		AGSAchievementsClient.RequestAchievements(0);
	}

	private void serviceNotReadyHandler(string reason)
	{
		Debug.LogError("AGSClient not ready: " + reason);
	}

	private void updateAchievementSucceeded(AGSUpdateAchievementResponse _response)
	{
		if (_response.IsError())
		{
			Debug.LogError(_response.error);
		}
	}

	private void requestAchievementsSucceeded(AGSRequestAchievementsResponse _response)
	{
		if (_response.IsError())
		{
			Debug.LogError(_response.error);
		}
		else
		{
			// Replaces the cached list; progress values are then advanced locally by later
			// increments.
			this.mAchievementList = _response.achievements;
			for (int i = 0; i < this.mAchievementList.Count; i++)
			{
				Debug.Log(this.mAchievementList[i].id + " - Progress: " + this.mAchievementList[i].progress);
			}
		}
	}
}
