/*
 * Draws the current challenge from the controller's state data: the win count, strike boxes, win
 * progress markers and chest skins chosen by tier. A challenge counts as finished at 12 or more
 * wins or 3 or more strikes, and then the claim button and the finished chest replace the play
 * button and the progress view.
 */
using UnityEngine;
using Spine.Unity;

public class ChallengeStateContent : MonoBehaviour 
{
	public UILabel txtWins;
	public UILabel txtStrikes;
	public GameObject playButton;
	public GameObject claimButton;
	public UILabel mainPopupTitle;

	public SkeletonAnimation currentChest;
	public SkeletonAnimation nextChest;

	public GameObject challengeProgressContainer;
	public UILabel challengeProgressubtitle;

	public SkeletonAnimation challengeFinishedChest;
	public UILabel challengeFinishedSubtitle;
	public GameObject challengeFinishedContainer;
	public GameObject TwelveWinProgressLabel;

	public UIGrid strikes;
	public UIGrid progress;

	public ChestPrizeInfo currentPrizeInfo;
	public ChestPrizeInfo nextPrizeInfo;

	void Start()
	{

	}

	void Update()
	{
	}

	public void Init()
	{
		// ChallengePopup calls Init only after checking that this data is non-null.
		ActiveChallengeData data = Singleton<ChallengeController>.Instance.GetChallengeStateData();

		if(data.wins >= 12)
		{
			NGUITools.SetActive(TwelveWinProgressLabel, true);
		}
		else
		{
			NGUITools.SetActive(TwelveWinProgressLabel, false);
		}

		txtWins.text = data.wins.ToString();

		var strikeList = strikes.GetChildList();
		int i = 0;
		// The first data.strikes boxes are lit, so 2 strikes with three boxes enables boxes 0 and
		// 1 and disables box 2.
		for(i = 0; i < strikeList.Count; i++)
		{
			if(i < data.strikes)
			{
				strikeList[i].GetComponent<StrikeBox>().Enable();
			}
			else
			{
				strikeList[i].GetComponent<StrikeBox>().Disable();
			}
		}

		var progressList = progress.GetChildList();

		// A progress child i is visible exactly when i is less than the win count.
		for(i = 0; i < progressList.Count; i++)
		{
			if(i < data.wins)
			{
				NGUITools.SetActive(progressList[i].gameObject, true);
			}
			else
			{
				NGUITools.SetActive(progressList[i].gameObject, false);
			}
		}

		string chestSkin = "base_chest_";
		if(data.identifier == "rookie")
		{
			chestSkin = "base_chest_";
		}

		if(data.identifier == "royal")
		{
			chestSkin = "royal_chest_";
		}

		if(data.wins >= 12 || data.strikes >= 3)
		{
			NGUITools.SetActive(playButton, false);
			NGUITools.SetActive(claimButton, true);
			
			NGUITools.SetActive(challengeFinishedContainer, true);
			NGUITools.SetActive(challengeProgressContainer, false);
			
			challengeFinishedChest.skeleton.SetSkin(chestSkin + data.wins);
			// Each win count has its own subtitle key, for example challenge_subtitle_ended_5, and
			// any asterisk in the text is replaced by the win count.
			challengeFinishedSubtitle.text = Localization.Get("challenge_subtitle_ended_" + data.wins);
			challengeFinishedSubtitle.text = challengeFinishedSubtitle.text.Replace("*", data.wins.ToString());
			mainPopupTitle.text = Localization.Get("challenge_title_finished");
		}
		else
		{
			NGUITools.SetActive(playButton, true);
			NGUITools.SetActive(claimButton, false);
			
			NGUITools.SetActive(challengeFinishedContainer, false);
			NGUITools.SetActive(challengeProgressContainer, true);
			
			currentChest.skeleton.SetSkin(chestSkin + data.wins);
			// The next chest shows the skin for one more win, so a royal challenge at 4 wins shows
			// royal_chest_4 and royal_chest_5.
			nextChest.skeleton.SetSkin(chestSkin + (data.wins + 1));
			currentPrizeInfo.Init(data.currentRewardInfo);
			nextPrizeInfo.Init(data.nextRewardInfo);
			mainPopupTitle.text = Localization.Get("challenge_title_progress");
		}
	}
}
