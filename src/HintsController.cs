/*
 * A singleton that drives the starter tutorial and stores per-user hint data. Hints are shown
 * through a HintsView instantiated once in Init and are positioned over transforms registered by
 * HintPosition. Each hint that closes calls HintClosed, which runs doTutorial with that hint's
 * name to show the next hint. This forms a chain from the gender choice to free chips, area entry
 * and the first poker game. Counters and flags live in PlayerPrefs under PrefixSave, which
 * checkPrefix derives from the user id.
 */
using UnityEngine;
using com.norvira.gop_tt.communications.api;
using System.Collections;
using System.Collections.Generic;
using com.norvira.gop_tt.client.worldnav.controller;

public class HintsController : Singleton<HintsController> 
{
	public Dictionary<string, Transform> HintPositions = new Dictionary<string, Transform>();

	public string PrefixSave = string.Empty;
	/// <summary>
	/// Chips taken from the player when the tutorial starts and paid back by the free-chips hint.
	/// </summary>
	public long HoldedBackChips = 0;

	private bool 			mFirstTimePoker;
	private string 			mTutorialStep = string.Empty;
	private bool 			mInit;
	private HintsView 		mHintsView;

	public bool CreateTutorialGame = false;
	public bool SendStarterFlowAnalytics = false;

	public bool TrackNextSaloonJoined = false;
	public bool NameHasBeenChanged = false;

	public int roundsCounted = 0;

	public bool FirstTimePoker
	{
		get
		{
			checkPrefix();

			// A stored value above zero reads as true. When no key is stored, the last cached
			// value is returned.
			if (PlayerPrefs.HasKey(PrefixSave + "FirstTimePoker"))
			{
				int lAmount = PlayerPrefs.GetInt(PrefixSave + "FirstTimePoker");
				mFirstTimePoker = lAmount > 0;
			}
			return mFirstTimePoker;
		}
		set
		{
			checkPrefix();

			mFirstTimePoker = value;
			if (mFirstTimePoker)
			{
				PlayerPrefs.SetInt(PrefixSave + "FirstTimePoker", 1);
			}
			else
			{
				PlayerPrefs.SetInt(PrefixSave + "FirstTimePoker", 0);
			}
		}
	}

	//---------------------------------------
	// SINGLETON
	//---------------------------------------
	public void Init()
	{
		if (mInit)return;


		mInit = true;
		
		// Init must run before any hint call, because every show, close and block goes through
		// mHintsView.
		GameObject lHintView = (GameObject)Object.Instantiate(Resources.Load<GameObject>("Hints"));
		mHintsView = lHintView.GetComponent<HintsView>();
	}

	//---------------------------------------
	// STARTERFLOW
	//---------------------------------------
	public void StartTutorial()
	{
		if (IsTutorialActive())
		{
			// mTutorialStep starts empty, which selects the opening case of doTutorial.
			StartCoroutine(doTutorial(mTutorialStep));
		}
	}

	//---------------------------------------
	// MAIN
	//---------------------------------------
	private void Update () 
	{
	}

	//---------------------------------------
	// HINTS
	//---------------------------------------
	/*
	 * You can use a HintPosition script to attach to the game object that is the parent of the to
	 * be attached hint.
	 */
	public void ShowHint(string _hintName, bool _blockInterface = false, bool _instant = false, Vector3 _position = new Vector3())
	{
		// A registered position replaces the passed one. Its world position is converted to
		// viewport coordinates with the camera that renders that object's layer.
		foreach (KeyValuePair<string, Transform> item in HintPositions)
		{
			if (item.Key == _hintName)
			{
				if (item.Value != null)
				{
					_position = NGUITools.FindCameraForLayer(item.Value.gameObject.layer).WorldToViewportPoint(item.Value.position);
				}
				break;
			}
		}
		// Depth is dropped. HintsView converts the point back with its own camera and treats a
		// zero vector as no override.
		_position.z = 0;
		
		mHintsView.ShowHint(_hintName, _blockInterface, _instant, _position);
	}
	
	public void CloseHint(string _hintName)
	{
		mHintsView.CloseHint(_hintName);
	}

	public void BlockUI(bool _toggle)
	{
		mHintsView.InputBlocker.SetActive(_toggle);
	}
	
	public void SendSFAnalyticEvent(string tutorialName)
	{
		if (!SendStarterFlowAnalytics)
		{
			return;
		}
		
		Debug.Log("<color=green>" + tutorialName + "</color> send");
		
		AnalyticsHandler.Instance.DeltaTutorialEvent(tutorialName);

	}
	
	//---------------------------------------
	// PUBLIC
	//---------------------------------------
	public bool IsTutorialActive()
	{
		// The config skip flag takes precedence over the user's tutorial flag.
		if (YConfig.Instance.Config.skipTutorial)
		{
			return false;
		}
		return UserGameInfo.Instance.needsTutorial;
	}

	public void IncrementHintConditionInt(string _name)
	{
		checkPrefix();

		int lValue = 0;
		string lName = PrefixSave + _name;
		// A missing key counts from zero, so the first increment stores 1.
		if (PlayerPrefs.HasKey(lName))
		{
			lValue = PlayerPrefs.GetInt(lName);
		}
		lValue++;
		PlayerPrefs.SetInt(lName, lValue);
	}
	
	public void SaveHintConditionInt(string _name, int _value)
	{
		checkPrefix();
		string lName = PrefixSave + _name;
		PlayerPrefs.SetInt(lName, _value);
	}
	
	public int LoadHintConditionInt(string _name)
	{
		checkPrefix();
		string lName = PrefixSave + _name;
		if (PlayerPrefs.HasKey(lName))
		{
			return PlayerPrefs.GetInt(lName);
		}
		
		return 0;
	}
	
	public void ResetHintConditionInt(string _name)
	{
		checkPrefix();
		string lName = PrefixSave + _name;
		PlayerPrefs.SetInt(lName, 0);
	}
	
	private void checkPrefix()
	{
		// The prefix is kept once it is non-empty and the user id is known. While the id is -1, it
		// is reset to -1 on each call. For example, a first call with user id 42 gives keys such
		// as 42FirstTimePoker.
		if (UserGameInfo.Instance.userId != -1 && PrefixSave != string.Empty)return;

		PrefixSave = UserGameInfo.Instance.userId.ToString();
	}

	//---------------------------------------
	// EVENT HANDLER
	//---------------------------------------
	public void HintClosed(string _hintName)
	{
		// Input is unblocked first, and the steps that follow block it again while they wait.
		BlockUI(false);
		
		if (IsTutorialActive())
		{
			StartCoroutine(doTutorial(_hintName));
		}
	}

	//---------------------------------------
	// PRIVATE
	//---------------------------------------
	private IEnumerator doTutorial(string _hintName)
	{
		// Each case is named after the hint that just closed and schedules the next hint after a
		// short delay.
		switch (_hintName)
		{
			case "":
				// Holds back the current chips by zeroing them, and the FreeChips hint pays them
				// back.
				HoldedBackChips = UserGameInfo.Instance.chips;
				UserGameInfo.Instance.chips = 0;
				BlockUI(true);
				yield return new WaitForSeconds(2);
				ShowHint("SelectGender", true, true);
				SendSFAnalyticEvent("starterFlow_askGender");
				break;

			case "SelectGender":
				// If chips arrived since the first step, they are held back instead, which
				// replaces the stored amount.
				if (UserGameInfo.Instance.chips != 0)
				{
					HoldedBackChips = UserGameInfo.Instance.chips;
					UserGameInfo.Instance.chips = 0;
				}
				BlockUI(true);
				yield return new WaitForSeconds(1);
				ShowHint("FreeChips", true, true);
				SendSFAnalyticEvent("starterFlow_GiveStartersBonus");
				break;
			
			case "FreeChips":

				BlockUI(true);
				yield return new WaitForSeconds(1);
				// EnterArea shows first and EnterBeginnersLake half a second later. Closing
				// EnterBeginnersLake also closes EnterArea in the next step.
				ShowHint("EnterArea", true, true);

				yield return new WaitForSeconds(0.5f);
				ShowHint("EnterBeginnersLake", true, true);

			break;
			
			case "EnterBeginnersLake":
				CloseHint("EnterArea");
				BlockUI(true);
				yield return new WaitForSeconds(1);
				// Selects the area for the player before the PlayPoker hint appears.
				PlayerNavigationController.Instance.HandleRegionAreaSelected(PlayerNavigationController.data.GetAreaByUID("r0a1"));
				ShowHint("PlayPoker", true, true);
				SendSFAnalyticEvent("starterFlow_TravelToArea");

				break;
				
			case "PlayPoker":
				// The first Poker Game will be created. 

				FirstTimePoker = true;
				CreateTutorialGame = true;

				// The saloon is opened unless the stored step is already PlayPoker.
				if (mTutorialStep != "PlayPoker")
				{
					PlayerNavigationController.Instance.OpenPokerSaloon("r0a1l0");
				}

				// Clears the tutorial flag locally and calls EndTutorial. After this,
				// IsTutorialActive is false, so HintClosed starts no more steps.
				UserGameInfo.Instance.needsTutorial = false;
				ExternalCommunicator.Instance.userService.EndTutorial();
				SendSFAnalyticEvent("starterFlow_EnterFirstSaloon");

				break;
				
			default:
				break;
		}
	}
}
