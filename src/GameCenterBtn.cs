/*
 * Drives a Google Play Games button whose background is green while signed in and grey otherwise.
 * A press starts sign-in when signed out; when signed in, it opens the quest list or the
 * achievements depending on the two flags, or signs out. The button is hidden on amazon_kindle
 * devices, where no authentication events are subscribed. Those events save the login state as
 * gameCenterLogin in the general player data. With openQuestleaderboard set, the counter label
 * shows the number of missions to do.
 */
using UnityEngine;
using Prime31;

public class GameCenterBtn : MonoBehaviour 
{
	public UISprite gameCenterBg;	
	public bool openAchievementMenu = false;
	public bool openQuestleaderboard = false;
	public UILabel counter;

	Color32 inactiveBgColor = new Color32(109, 109, 109, 255);
	Color32 activeBgColor = new Color32(156,179,44,255);
	
	// Update is called once per frame
	void Update() 
	{
		// Checked every frame, so the colour follows the sign-in state even when no authentication
		// event arrives.
		if(PlayGameServices.isSignedIn())
		{
			gameCenterBg.color = activeBgColor;
		}
		else
		{
			gameCenterBg.color = inactiveBgColor;
		}
	}
	
	void Awake()
	{
		// Starts hidden and reappears only off amazon_kindle; the quest-count subscription is made
		// before that check, so it happens on every device.
		NGUITools.SetActive(this.gameObject, false);
		if(counter != null) NGUITools.SetActive(counter.gameObject, false);
		if(openQuestleaderboard)
		{
			Singleton<TopBarController>.Instance.OnAchievementUpdateEvent += UpdateIcon;
		}

		if(Singleton<YConfig>.Instance.Config.deviceProvider != "amazon_kindle")
		{
			NGUITools.SetActive(this.gameObject, true);

			GPGManager.authenticationSucceededEvent += GPGManager_authenticationSucceededEvent;
			GPGManager.authenticationFailedEvent += GPGManager_authenticationFailedEvent;
		}
	}

	void OnDestroy()
	{
		GPGManager.authenticationSucceededEvent -= GPGManager_authenticationSucceededEvent;
		GPGManager.authenticationFailedEvent -= GPGManager_authenticationFailedEvent;
		if(openQuestleaderboard && Singleton<TopBarController>.HasInstance())
			Singleton<TopBarController>.Instance.OnAchievementUpdateEvent -= UpdateIcon;
	}

	public void UpdateIcon(int count)
	{
		// The shown number is read from missionsToDo, and the label is hidden when it is zero or
		// less.
		if(counter == null) return;

		if(Singleton<AchievementsController>.Instance.missionsToDo > 0)
		{
			counter.text = Singleton<AchievementsController>.Instance.missionsToDo.ToString();
			NGUITools.SetActive(this.counter.gameObject, true);
		}
		else
		{
			NGUITools.SetActive(this.counter.gameObject, false);
		}
	}

	public void GameCenterButtonPressed()
	{
		if(PlayGameServices.isSignedIn()) 
		{
			// openQuestleaderboard wins when both flags are set; with neither set, a press while
			// signed in signs the player out.
			if(openQuestleaderboard)
			{
				PlayGameServices.showQuestList();
				Singleton<AchievementsController>.Instance.ResetMissionsToDo();
			}
			else if(openAchievementMenu)
			{
				PlayGameServices.showAchievements();
			}
			else
			{
				PlayGameServices.signOut();
				gameCenterBg.color = inactiveBgColor;

				Singleton<UserGameInfo>.Instance.getUserData("general").SetField("gameCenterLogin", false);
				Singleton<UserGameInfo>.Instance.savePlayerData("general");
			}
		} 
		else 
		{
			PlayGameServices.authenticate();
		}

	}

	void GPGManager_authenticationFailedEvent (string reason)
	{
		Debug.LogError ("reason:" + reason);
		gameCenterBg.color = inactiveBgColor;
		Singleton<UserGameInfo>.Instance.getUserData("general").SetField("gameCenterLogin", false);
		Singleton<UserGameInfo>.Instance.savePlayerData("general");
	}

	void GPGManager_authenticationSucceededEvent (string reason)
	{
		Debug.LogError ("succes:" + reason);
		gameCenterBg.color = activeBgColor;
		
		Singleton<UserGameInfo>.Instance.getUserData("general").SetField("gameCenterLogin", true);
		Singleton<UserGameInfo>.Instance.savePlayerData("general");
	}
}
