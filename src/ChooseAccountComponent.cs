/*
 * Popup that lists the accounts tied to the stored device ids and restarts the game on the one the
 * player picks. On first open it shows a spinning loader and sends one token per device id to
 * GetProfiles, and HandleProfilesList turns the reply into AccountInfo entries and pooled buttons,
 * adding placeholder buttons for device ids with no profile. Later opens only recompute the
 * layout. A button press arrives through SendMessageUpwards as AccountChosen, which records the
 * choice with UserGameInfo, waits three seconds, closes and restarts the game.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.norvira.gop_tt.communications.api;
using com.norvira.unity;
using System;

public class ChooseAccountComponent : PopupBase {
	public UISprite Overlay;

	public UIGrid Grid;
	public GameObject HolderInactive;
	public GameObject AccountButton;
	public GameObject CloseButton;
	public GameObject HolderLoading;
	public GameObject HolderChoose;
	public Transform LoaderSprite;
	public UILabel Message;
	public UILabel SubMessage;
	private Vector3 mRotation;
	
	private List<AccountInfo> mAccountList = new List<AccountInfo>();
	private List<GameObject> mAccountButtons = new List<GameObject>();
	private string mChosenAccountId;
	private float mTimer;
	private float mUpdateInterval = 0.05f;
	/// <summary>
	/// Set once profiles have been built; reopening then skips the request and keeps the existing
	/// buttons.
	/// </summary>
	private bool mDataAlreadySet;
	
	private void Update()
	{
		if(NGUITools.GetActive(LoaderSprite.gameObject))
		{
			// Steps the loader by 45 degrees every 0.05 s of unscaled time, so it keeps spinning
			// while the time scale is zero.
			if(mTimer >= mUpdateInterval)
			{
				LoaderSprite.localEulerAngles = mRotation;
				mRotation.z -= 45;
				mTimer = 0;
			}
			else
			{
				mTimer += Time.unscaledDeltaTime;
			}
		}
	}

	public override void CustomStart(object _object = null)
	{
		if(mDataAlreadySet)
		{
			formatPopup();
			return;
		}

		mRotation = Vector3.zero;
		
		NGUITools.SetActive(HolderLoading, true);
		NGUITools.SetActive(HolderChoose, false);
		NGUITools.SetActive(CloseButton,true);

		
		Message.text = LocalizationController.Instance.Localize(Message, "chooseaccount_message1");
		SubMessage.text = LocalizationController.Instance.Localize(SubMessage, "chooseaccount_submessage1");
		
		JSONObject tokens = new JSONObject();
		foreach (KeyValuePair<string,string> obj in UserGameInfo.Instance.DeviceIds)
		{
			JSONObject token = new JSONObject();
			token.AddField("deviceId",obj.Key);
			token.AddField("deviceProvider",UserGameInfo.Instance.connectProvider);
			tokens.Add(token);
		}

		// The handler is removed before it is added so repeated opens cannot register it twice.
		ExternalCommunicator.Instance.userService.OnUserProfilesReceived -= HandleProfilesList;
		ExternalCommunicator.Instance.userService.OnUserProfilesReceived += HandleProfilesList;
		ExternalCommunicator.Instance.userService.GetProfiles(null, tokens);
		
	}

	private void HandleProfilesList(JSONObject _data)
	{
		// One-shot: the handler unsubscribes itself before handling the reply.
		ExternalCommunicator.Instance.userService.OnUserProfilesReceived -= HandleProfilesList;
			List<JSONObject> profiles = _data["profiles"].list;
			foreach (JSONObject obj in profiles)
			{
				AccountInfo ai = new AccountInfo();
				if(obj.HasField("providerToken"))
				{
					ai.DeviceId = obj["providerToken"].str;
				}
				JSONObject user = obj["user"];
				if(user.HasField("nickname"))
				{
					ai.Nickname = user["nickname"].str;
				}
				if(user.HasField("level"))
				{
					ai.Level = (int) user["level"].n;
				}
				if(user.HasField("chips"))
				{
					ai.Chips = (long)user["chips"].n;
				}
				if(user.HasField("gold"))
				{
					ai.Gold = (int)user["gold"].n;
				}
				if(user.HasField("looks") && user["looks"].HasField("hatId"))
				{
					ai.HatId = (int)user["looks"]["hatId"].n;
				}
				mAccountList.Add(ai);
			}

			// Runs after the profiles are in mAccountList, so only device ids without a returned
			// profile get placeholders.
			checkAndAddEmptyAccount();
			
			NGUITools.SetActive(HolderLoading, false);
			NGUITools.SetActive(HolderChoose, true);
			foreach (AccountInfo ac in mAccountList)
			{
				GameObject go = getAccountButton();
				go.GetComponent<AccountButtonComponent>().SetupButton(ac);
				
			}
			formatPopup();
			mDataAlreadySet = true;
	}

	private void checkAndAddEmptyAccount()
	{
		List<string> newAccountIds = new List<string>();
		// Placeholders are built only when there are more device ids than profiles; matching is by
		// device id.
		if(UserGameInfo.Instance.DeviceIds.Count > mAccountList.Count)
		{
			bool add = false;
			foreach (KeyValuePair<string,string> obj in UserGameInfo.Instance.DeviceIds)
			{
				add = false;
				for(int i = 0; i < mAccountList.Count; i++)
				{
					if(obj.Key == mAccountList[i].DeviceId)
					{
						add = true;
						break;
					}
				}
				if(!add) newAccountIds.Add(obj.Key);
			}
		}

		for(int i = 0; i < newAccountIds.Count; i++)
		{
			AccountInfo ai = new AccountInfo();
			ai.DeviceId = newAccountIds[i];
			// Default values for a new account's button; these entries are not added to
			// mAccountList.
			ai.Chips = 30000;
			ai.Gold = 30;
			ai.Level = 1;
			ai.Nickname = Localization.Get("chooseaccountbutton_newaccount");
			GameObject go = getAccountButton();
			
			go.GetComponent<AccountButtonComponent>().SetupButton(ai);
			
		}
	}
	
	private void formatPopup(){
		int len = Grid.GetChildList().Count;
		// Sizing treats fewer than two buttons as two; for example, with maxPerLine 3 and 5
		// buttons the overlay spans 3 cells across and ceil(5/3) = 2 rows.
		if(len <= 2) len = 2;
		int buttonsOnX = len <= Grid.maxPerLine ? len : Grid.maxPerLine;
		int buttonsOnY = len <= Grid.maxPerLine ? 1 : Mathf.CeilToInt(((float)len / (float)Grid.maxPerLine));
		Overlay.width = 300 + Mathf.RoundToInt(Grid.cellWidth) * buttonsOnX;
		Overlay.height = 500 + Mathf.RoundToInt(Grid.cellHeight) * buttonsOnY;
		Grid.Reposition();
	}
	
	private GameObject getAccountButton()
	{
		// Inactive buttons are reused before a new one is instantiated under the grid.
		for(int i = 0; i < mAccountButtons.Count; i++)
		{
			if(!NGUITools.GetActive(mAccountButtons[i]))
			{
				NGUITools.SetActive(mAccountButtons[i],true);
				mAccountButtons[i].transform.parent = Grid.transform;
				return mAccountButtons[i];
			}
		}
		GameObject go = NGUITools.AddChild(Grid.gameObject,AccountButton);
		
		mAccountButtons.Add(go);
		return go;
	}

	public void AccountChosen(string _deviceId)
	{
		mChosenAccountId = _deviceId;
		UserGameInfo.Instance.AccountChosen(mChosenAccountId);
		StartCoroutine(chooseAccountEnum());
	}

	private IEnumerator chooseAccountEnum()
	{
		
		NGUITools.SetActive(HolderLoading, true);
		NGUITools.SetActive(HolderChoose, false);
		NGUITools.SetActive(CloseButton,false);
		
		Message.text = LocalizationController.Instance.Localize(Message, "chooseaccount_message2");

		// The loading message stays up for three seconds before the popup closes and the game
		// restarts on the chosen account.
		yield return new WaitForSeconds(3);
		Close();
		ApplicationManager.Instance.RestartGame();
	}



	public void ClosePressed()
	{
		Close();
	}
}
