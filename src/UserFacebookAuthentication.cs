/*
 * Drives Facebook initialisation and login and, when authenticating, turns a successful login into
 * a server login. Authenticate and JustInit both make sure the SDK is initialised and then call
 * onInitFB, which registers login callbacks, requests permissions and starts the login. The
 * authenticating flag decides whether OnFBLogin only notifies OnFbLoggedInComplete or also
 * collects friends who have the app and sends the access token to the user service. OnUserLoggedIn
 * finishes by storing the login provider, initialising user data and raising OnComplete.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using com.norvira.gop_tt.communications.api;
using Facebook.Unity;

public class UserFacebookAuthentication : Singleton<UserFacebookAuthentication>
{
	/// <summary>
	/// Passed to DoLogin to request account binding; reset to false after an error or a finished
	/// server login.
	/// </summary>
	private bool bindAccount;
	/// <summary>
	/// True only during Authenticate; JustInit clears it so a login completes without a server
	/// login.
	/// </summary>
	private bool authenticating;
	public Action OnComplete;
	public Action OnFbLoggedInComplete;
	public Action<string> OnFacebookError;

	public void Authenticate(bool _bindAccount, bool _loaderVisible = true)
	{
		bindAccount = _bindAccount;

		authenticating = true;

		if (!FB.IsInitialized)
		{
			Singleton<AnalyticsHandler>.Instance.LogGADesignEvent("StartupFlow:initFb_SDK");
			// onInitFB unsubscribes itself, so this handler fires once per initialisation.
			Singleton<FacebookManager>.Instance.OnInitCompleteEvent += onInitFB;
			Singleton<FacebookManager>.Instance.CallFBInit();
		}
		else {
			onInitFB();
		}
	}

	public void JustInit()
	{
		authenticating = false;
		
		if (!FB.IsInitialized)
		{
			Singleton<FacebookManager>.Instance.OnInitCompleteEvent += onInitFB;
			Singleton<FacebookManager>.Instance.CallFBInit();
		}
		else {
			onInitFB();
		}
	}
	
	private void onInitFB()
	{
		Debug.Log ("onInitFB");
		Singleton<AnalyticsHandler>.Instance.LogGADesignEvent("StartupFlow:initFb_SDKSucces");
		Singleton<FacebookManager>.Instance.OnInitCompleteEvent -= onInitFB;
		
		// Each onInitFB call adds these handlers again. A JustInit login returns before they are
		// removed, so after a success they stay attached.
		Singleton<FacebookManager>.Instance.OnLoginCallbackSucces += OnFBLogin;
		Singleton<FacebookManager>.Instance.OnLoginCallbackError += OnFBLoginError;
		
		Singleton<FacebookManager>.Instance.addPermission("user_friends", false);
		Singleton<FacebookManager>.Instance.addPermission("public_profile", true);
		Singleton<FacebookManager>.Instance.addPermission("email", false);
		Singleton<FacebookManager>.Instance.addPermission("user_about_me", false);
		
		Debug.Log ("onInitFB 2");
		Singleton<FacebookManager>.Instance.CallFBLogin();
		Debug.Log ("onInitFB 3");
	}

	private void OnFBLogin()
	{
		// Raised on every successful login, before the authenticating check, so JustInit listeners
		// such as ConnectProvider hear it too.
		if(OnFbLoggedInComplete != null) {
			OnFbLoggedInComplete();
		}

		Debug.Log ("OnFBLogin 1");
		if(!authenticating) {
			return;
		}
		authenticating = false;


		Singleton<FacebookManager>.Instance.OnLoginCallbackSucces -= OnFBLogin;
		Singleton<FacebookManager>.Instance.OnLoginCallbackError -= OnFBLoginError;

		// An absent access token is sent as an empty string.
		string token = (AccessToken.CurrentAccessToken == null)? string.Empty : AccessToken.CurrentAccessToken.TokenString;
		
		ExternalCommunicator.Instance.userService.OnUserLoggedIn += OnUserLoggedIn;
		
		Singleton<SocialManager>.Instance.GetFriendsList((JSONObject friendData) =>
		                                                 {
			JSONObject uids = new JSONObject();
			
			if (friendData.HasField("data"))
			{
				List<JSONObject> friends = friendData["data"].list;
				for (int i = 0; i < friends.Count; i++)
				{
					JSONObject obj = friends[i];
					// Only friends whose entry has an installed field are sent to the server and
					// added to facebookFriendIds, both by the friend's id.
					if (obj.HasField("installed"))
					{
						JSONObject uid = new JSONObject();
						uid.AddField("uid", obj["id"].str);
						uids.Add(uid);
						Singleton<UserGameInfo>.Instance.facebookFriendIds.Add(obj["id"].str);
					}
				}
			}
			
			// The uid array is serialised and parsed again, so DoLogin receives a new JSONObject.
			ExternalCommunicator.Instance.userService.DoLogin(token, "facebook", Singleton<UserGameInfo>.Instance.deviceId, bindAccount, new JSONObject(uids.ToString()), Singleton<PushWooshHandler>.Instance.getPushToken());
		});
	}
	
	private void OnFBLoginError(string error)
	{
		// Cleared here, so a retry must pass the flag again through Authenticate.
		bindAccount = false;
		
		Debug.LogError ("ERROR:" + error);
		Singleton<FacebookManager>.Instance.OnLoginCallbackSucces -= OnFBLogin;
		Singleton<FacebookManager>.Instance.OnLoginCallbackError -= OnFBLoginError;
		
		if(OnFacebookError != null) {
			OnFacebookError(error);
		}
		authenticating = false;
	}
	
	private void OnUserLoggedIn(JSONObject data)
	{
		bindAccount = false;
		
		// The HasInstance check avoids using the communicator once it no longer exists.
		if(Singleton<ExternalCommunicator>.HasInstance())
			ExternalCommunicator.Instance.userService.OnUserLoggedIn -= OnUserLoggedIn;

		// Records facebook as the last login method and saves the general data block before user
		// data is initialised from the server reply.
		Singleton<UserGameInfo>.Instance.getUserData("general", false).AddField("lastlogin","facebook");
		Singleton<UserGameInfo>.Instance.savePlayerData("general");
		UserInfoDataProccessor.InitialiseUserData(data);
		
		Singleton<UserGameInfo>.Instance.connectProvider = "FACEBOOK";
		Singleton<UserGameInfo>.Instance.socialConnectProvider = "facebook";
		
		if(OnComplete != null) {
			OnComplete();
		}
	}
}
