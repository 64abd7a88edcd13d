/*
 * A gender-choice hint. A button sends a character change with a generated or existing name and
 * starts a loading indicator keyed by the call id. When UserGameInfo raises OnNameChanged, the
 * loading finishes and the hint closes, which advances the tutorial to the chip payout.
 */
using UnityEngine;
using com.norvira.gop_tt.communications.api;


public class HintSelectGender : HintBase
{
	private string mRandomName;
	private LoadingIndicator mLoadingIndicator;

	//---------------------------------------
	// INITIALISATION
	//---------------------------------------
	private void Awake()
	{
		mLoadingIndicator = GetComponent<LoadingIndicator>();
		
		// The handler is removed again in OnDestroy.
		UserGameInfo.Instance.OnNameChanged += onChangedGender;
	}

	//---------------------------------------
	// BUTTONS
	//---------------------------------------
	public void ButtonMale()
	{
		selectGender("male");
	}

	public void ButtonFemale()
	{
		selectGender("female");
	}

	//---------------------------------------
	// PRIVATE
	//---------------------------------------
	private void selectGender(string _gender)
	{
		// Presses are ignored while a request is pending, so only one call id is tracked at a
		// time.
		if (mLoadingIndicator.IsLoading)
			return;
		
		// The int overload of Random.Range excludes its upper bound, which gives names from
		// player0 to player999998.
		int lRandomInt = Random.Range(0, 999999);
		mRandomName = "player" + lRandomInt;

		if (ConnectProviderController.Instance.IsProviderProviderConnected("android") ||
			YConfig.Instance.Config.buildPlatform == "standalone" || YConfig.Instance.Config.buildPlatform == "steam")
		{
			// On these builds the player keeps their current nickname in place of the random one.
			mRandomName = UserGameInfo.Instance.nickname;
		}
		UserGameInfo.Instance.NameToCheck = mRandomName;
		int lCallId = ExternalCommunicator.Instance.userService.ChangeCharacter(mRandomName, _gender);
		mLoadingIndicator.StartLoading(lCallId, true);
	}
	
	//---------------------------------------
	// EVENT HANDLER
	//---------------------------------------
	private void onChangedGender(int _callId)
	{
		// Ends the loading that selectGender started for this call id.
		mLoadingIndicator.FinishLoading(_callId);

		CloseHint();
	}

	//---------------------------------------
	// CLEAN-UP
	//---------------------------------------
	void OnDestroy()
	{
		if (UserGameInfo.HasInstance()) {
			UserGameInfo.Instance.OnNameChanged -= onChangedGender;
		}
	}
}
