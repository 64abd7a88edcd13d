/*
 * Wraps the Facebook Unity SDK for start-up, login, permission checks, sharing, app requests and
 * Graph API calls. CallFBInit must run first; its completion sets the init flag, logs app
 * activation and raises OnInitCompleteEvent. Each login result goes through LoginCallback. On
 * success it calls checkFacebookPermissions, which compares the /me/permissions reply with the
 * list built by addPermission. It then either raises OnLoginCallbackSucces or asks for read
 * permissions again, so the player is re-prompted while a required permission is declined. Errors
 * and cancels go to OnLoginCallbackError, and share and friend-selector results land in Callback,
 * which forwards parsed JSON to OnCallBack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using System;
using System.Linq;
using Facebook.Unity;

public class FacebookManager : Singleton<FacebookManager>
{
	private bool isInit = false;

	#region Constants
	
	public static string FQL_GET_FRIENDLIST = "/me/friends?fields=first_name,last_name,installed&limit=1000";
	public static string FQL_GET_INVITABLE_FRIENDS = "/me/invitable_friends?fields=first_name,last_name,picture,id&limit=1000";
	public static string DefaultFriendSelectorFilters = "[\"all\",\"app_users\",\"app_non_users\"]";
	public static string NonAppUsersFriendSelectorFilters = "[\"app_non_users\"]";
	public static string AppUsersFriendSelectorFilters = "[\"all\",\"app_users\"]";

	#endregion
	
	private string ApiQuery = String.Empty;

	public System.Action OnLoginCallbackSucces;
	public System.Action<string> OnLoginCallbackError;
	public System.Action OnInitCompleteEvent;
	public System.Action<JSONObject> OnCallBack;

	private string lastResponse;

	public Texture lastResponseTexture;
	#region Permissions

	public struct FacebookPermission
	{
		public string permission;
		public bool isRequired;
		
		public FacebookPermission(string _permission, bool _isRequired)
		{
			permission = _permission;
			isRequired = _isRequired;
		}
	}
	
	/// <summary>
	/// Permissions registered through addPermission; getScope turns them into the login scope and
	/// checkFacebookPermissions tests them against the granted list. Adding the same name twice
	/// stores it twice.
	/// </summary>
	private List<FacebookPermission> permissions = new List<FacebookPermission>();

	public bool hasPublishPermissions()
	{
		// Returns false when there is no current token, before the permission list is read.
		if (AccessToken.CurrentAccessToken != null && AccessToken.CurrentAccessToken.Permissions.Contains("publish_actions"))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Does nothing until the SDK has finished initializing, so earlier purchases are not logged.
	/// </summary>
	public void TrackPurchase(float amount)
	{
		if (FB.IsInitialized)
			FB.LogPurchase(amount);
	}
	
	/// <summary>
	/// Asks only for publish_actions; the result goes through LoginCallback, so it is followed by
	/// the same read-permission check as a normal login.
	/// </summary>
	public void askPublishPermissions()
	{
		List<string> newPermissions = new List<string>();
		newPermissions.Add("publish_actions");

		FB.LogInWithPublishPermissions(newPermissions, LoginCallback);
	}
	
	public void addPermission(string _permission, bool _isRequired)
	{
		FacebookPermission permission = new FacebookPermission(_permission, _isRequired);
		permissions.Add(permission);
	}
	
	/// <summary>
	/// Keeps registration order and includes both required and optional permissions.
	/// </summary>
	public IEnumerable<string> getScope()
	{
		List<string> scope = new List<string>();
		
		for (int i = 0; i < permissions.Count; i++)
		{
			scope.Add(permissions[i].permission);
		}
		
		return scope;
	}

	#endregion

	#region SDK Init
	
	/// <summary>
	/// Skips FB.Init when the SDK is already initialized, so OnInitComplete and OnInitCompleteEvent
	/// do not fire on a repeat call.
	/// </summary>
	public void CallFBInit()
	{
		Debug.Log("CallFBInit");
		if(!FB.IsInitialized)
		{
			FB.Init(OnInitComplete, OnHideUnity);
		}
		
	}

	/// <summary>
	/// ActivateApp runs only when the SDK reports itself initialized; OnInitCompleteEvent is raised
	/// either way.
	/// </summary>
	private void OnInitComplete()
	{
		Debug.Log("OnInitComplete 1");
		isInit = true;

		if (FB.IsInitialized)
		{
			// Signal an app activation App Event
			FB.ActivateApp();
		}

		if (OnInitCompleteEvent != null)
		{
			Debug.Log("OnInitComplete 2");
			OnInitCompleteEvent();
		}
		Debug.Log("OnInitComplete 3");
	}
	
	private void OnHideUnity(bool isGameShown)
	{
		Debug.Log("Is game showing? " + isGameShown);
	}	
	
	#endregion
	
	// Pop up facebook login
	public void CallFBLogin()
	{
		Debug.Log("CallFBLogin 1: " + FB.IsLoggedIn);
		Singleton<AnalyticsHandler>.Instance.LogGADesignEvent("StartupFlow:FBLogin");
		
		// First check if we already have the right permissions.
		if(FB.IsLoggedIn)
		{
			// With an existing session, the current grants are checked first, so the login dialog
			// appears only if a required permission is missing or the check fails.
			checkFacebookPermissions((bool completed) => 
			{
				if (completed)
				{
					if (OnLoginCallbackSucces != null)
						OnLoginCallbackSucces();
				}
				else
				{
					FB.LogInWithReadPermissions(getScope(), LoginCallback);
				}
			});
		}
		else
		{
			FB.LogInWithReadPermissions(getScope(), LoginCallback);
		}
	}

	public delegate void PermissionsComplete(bool result);

	/// <summary>
	/// Any failure of the request, whether a null result, missing raw text or an error object,
	/// reports false; the error's message, type, code and subcode are logged with defaults when
	/// absent.
	/// </summary>
	public void checkFacebookPermissions(PermissionsComplete onComplete)
	{
		Singleton<AnalyticsHandler>.Instance.LogGADesignEvent("StartupFlow:CheckFBPermission");
		CallFBAPI("/me/permissions", delegate(IGraphResult res) 
		{
			if(res == null)
			{
				Debug.LogError("checkFacebookPermissions Res == null");
				if (onComplete != null)
				{
					onComplete(false);
				}
				
				return;
			}
			
			if(res.RawResult == null)
			{
				Debug.LogError("checkFacebookPermissions res.RawResult == null");
				if (onComplete != null)
				{
					onComplete(false);
				}
				
				return;
			}

			JSONObject resObject = new JSONObject(res.RawResult);
			if (resObject.HasField("error"))
			{
				JSONObject errObject = resObject["error"];
				string message = (errObject.HasField("message")) ? errObject["message"].str : "no message";
				string messagetype = (errObject.HasField("type")) ? errObject["type"].str : "no type";
				int messagecode = (errObject.HasField("code")) ? (int)errObject["code"].n : 0;
				int message_error_subcode = (errObject.HasField("error_subcode")) ? (int)errObject["error_subcode"].n : 0;

				Debug.LogError("message:" + message + " messagetype:" + messagetype + " messagecode:" + messagecode + " message_error_subcode:" + message_error_subcode);

				if (onComplete != null)
				{
					onComplete(false);
				}
				
				return;
			}
			
			// A reply without a data array counts as no grants.
			List<JSONObject> recievedPermissions = (resObject.HasField("data")) ? resObject["data"].list : new List<JSONObject>();
			
			Debug.Log("checkFacebookPermissions 3: " + permissions.Count);
			// Each registered permission starts as missing when required and satisfied when
			// optional; a matching entry clears it unless it is declined and required. Example:
			// required email granted gives false and passes, required email declined gives true
			// and fails, and a required permission absent from the reply stays true and fails.
			for (int i = 0; i < permissions.Count; i++)
			{
				FacebookPermission currentPermission = permissions[i];
				bool checkPermission = currentPermission.isRequired;
				string permissionName = String.Empty;
				
				Debug.Log("checkFacebookPermissions 4: " + recievedPermissions.Count);
				for (int x = 0; x < recievedPermissions.Count; x++)
				{
					JSONObject recievedPermission = recievedPermissions[x];
					permissionName = recievedPermission["permission"].str;
					string status = recievedPermission["status"].str;

					Debug.Log("checkFacebookPermissions 5: " + currentPermission.permission + ", " + permissionName);
					if(currentPermission.permission == permissionName)
					{
						Debug.Log("checkFacebookPermissions 6: " + status + ", " + currentPermission.isRequired);
						if (status == "declined" && currentPermission.isRequired)
						{
							checkPermission = true;
						}
						else
						{
							checkPermission = false;
						}
					}
				}
				
				// The first missing permission ends the check with false, so later permissions are
				// not examined.
				if (checkPermission)
				{
					Debug.Log("checkFacebookPermissions 7: " + checkPermission);
					Singleton<AnalyticsHandler>.Instance.LogGADesignEvent("StartupFlow:PermissionMissing:"+permissionName.ToUpper());
					if (onComplete != null)
					{
						onComplete(false);
					}
					
					return;
				}
			}

			Debug.Log("checkFacebookPermissions 8");
			Singleton<AnalyticsHandler>.Instance.LogGADesignEvent("StartupFlow:PermissionsAccepted");
			
			if (onComplete != null)
			{
				onComplete(true);
			}
			return;
		});
	}

	/// <summary>
	/// Errors are handled first; otherwise no active session and an explicit cancel both count as a
	/// cancel by the player, and only a logged-in, uncancelled result moves on to the permission
	/// check.
	/// </summary>
	private void LoginCallback(ILoginResult result)
	{
		Debug.Log("error:" + result.Error);
		Debug.Log("FB.IsLoggedIn:" + FB.IsLoggedIn);
		if (result.Error != null)
		{
			lastResponse = "Error Response:" + result.Error;
			Singleton<AnalyticsHandler>.Instance.LogGACriticalError(lastResponse);

			if (OnLoginCallbackError != null)
			{
				OnLoginCallbackError(lastResponse);
			}
		}
		else if (!FB.IsLoggedIn)
		{
			Debug.Log("LoginCallback - Cancelled");
			lastResponse = "Login cancelled by Player";
			Singleton<AnalyticsHandler>.Instance.LogGADesignEvent("StartupFlow:LoginCancelledByUser");
			
			if (OnLoginCallbackError != null)
			{
				OnLoginCallbackError(lastResponse);
			}
		}
		else if (result.Cancelled)
		{
			Debug.Log("LoginCallback - Cancelled");
			lastResponse = "Login cancelled by Player";
			Singleton<AnalyticsHandler>.Instance.LogGADesignEvent("StartupFlow:LoginCancelledByUser");
			
			if (OnLoginCallbackError != null)
			{
				OnLoginCallbackError(lastResponse);
			}
		}
		else
		{
			// A failed check requests the read scope again and routes back here, so the player is
			// asked again each time a required permission is declined.
			checkFacebookPermissions((bool completed) => 
			                         {
				Debug.Log("LoginCallback 2: " + completed);
				if (completed)
				{
					if (OnLoginCallbackSucces != null)
						OnLoginCallbackSucces();
				}
				else
				{
					FB.LogInWithReadPermissions(getScope(), LoginCallback);
				}
			});
		}
	}

	public void ShareLink(string FeedToId = "", string FeedLink = "", string FeedLinkCaption = "", string FeedLinkDescription = "", string FeedPicture = "")
	{
		// The outcome is handled by Callback, which stores the response text and raises OnCallBack
		// on success.
		FB.ShareLink(new System.Uri(FeedLink), FeedLinkCaption, FeedLinkDescription, new System.Uri(FeedPicture), Callback);
	}

	#region Logout
	
	/// <summary>
	/// Clears the user id and the lastlogin field of the general player data and saves them before
	/// restarting the game.
	/// </summary>
	public void CallFBLogout()
	{
		FB.LogOut();
		
		Singleton<UserGameInfo>.Instance.userId = -1;
		Singleton<UserGameInfo>.Instance.getUserData("general").AddField("lastlogin", string.Empty);
		Singleton<UserGameInfo>.Instance.savePlayerData("general");
		
		Singleton<ApplicationManager>.Instance.RestartGame();
	}

	#endregion

	#region FB Functions
	
	public void PostScreenShot(Texture2D tex, string message, FacebookDelegate<IGraphResult> onComplete)
	{
		// The upload is named gop3_ plus a random number below 100000000 with a .png extension and
		// is posted to me/photos as multipart form data.
		string imagename = "gop3_" + UnityEngine.Random.Range(0, 100000000);
		byte[] screenshot = tex.EncodeToPNG ();
		WWWForm wwwForm = new WWWForm ();
		wwwForm.AddBinaryData ("image", screenshot, imagename + ".png");
		wwwForm.AddField ("message", message);

		FB.API("me/photos", HttpMethod.POST, onComplete, wwwForm);
		
	}
	
	/// <summary>
	/// Must run as a coroutine; waiting for the end of the frame lets ReadPixels copy the finished
	/// full-screen image.
	/// </summary>
	public IEnumerator TakeScreenshot(string message, string imagename, FacebookDelegate<IGraphResult> onComplete)
	{
		yield return new WaitForEndOfFrame ();
		
		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D (width, height, TextureFormat.RGB24, false);
		
		// Read screen contents into the texture
		tex.ReadPixels (new Rect (0, 0, width, height), 0, 0);
		tex.Apply ();
		
		// Encode texture into PNG
		byte[] screenshot = tex.EncodeToPNG ();
		
		// Create a form object for sending the screenshot to Facebook
		var wwwForm = new WWWForm ();
		wwwForm.AddBinaryData ("image", screenshot, imagename + ".png");
		wwwForm.AddField ("message", message);
		
		FB.API("me/photos", HttpMethod.POST, onComplete, wwwForm);
	}

	public void CallFBAPI(string _ApiQuery, FacebookDelegate<IGraphResult> onComplete, WWWForm formData)
	{
		FB.API(_ApiQuery, HttpMethod.GET, onComplete);
	}

	/// <summary>
	/// Sends a GET request to the given Graph path, passing the optional dictionary to FB.API along
	/// with it.
	/// </summary>
	public void CallFBAPI(string _ApiQuery, FacebookDelegate<IGraphResult> onComplete, Dictionary<string, string> formData = null)
	{
		FB.API(_ApiQuery, HttpMethod.GET, onComplete, formData);
	}
	
	public void CallOpenGraph(string _action, Dictionary<string, string> querySmash)
	{	
		// The path is /me/ followed by the app id and the action, posted with the given fields;
		// the result is discarded.
		string __ApiQuery = "/me/"+FB.AppId+_action;
		FB.API(__ApiQuery, HttpMethod.POST, delegate(IGraphResult r){}, querySmash);
	}
	
	public void CallAppRequestAsFriendSelector(string FriendSelectorTitle, string FriendSelectorMessage, string FriendSelectorFilters, string[] FriendSelectorExcludeIds, string FriendSelectorMax, string FriendSelectorData = "{}")
	{	
		// If the length of the Max Recipients field isn't zero, assume the user wants to limit how many recipeients
		// they can select.
		int? FriendSelectorMaxInt = null;
		// A max-recipients text that does not parse as an integer, including null, is dropped and
		// no limit is sent.
		if (FriendSelectorMax != String.Empty)
		{
			try
			{
				FriendSelectorMaxInt = Int32.Parse(FriendSelectorMax);
			}
			catch (Exception)
			{
			}
		}
		
		var friendSelectorExcludeIds = FriendSelectorExcludeIds;

		List<object> FriendSelectorFiltersJSON = null;
		// Exceptions from parsing the filters are rethrown as a generic JSON parse error; a value
		// like DefaultFriendSelectorFilters parses to a list of strings.
		if (!String.IsNullOrEmpty(FriendSelectorFilters))
		{
			try
			{
				FriendSelectorFiltersJSON = Json.Deserialize(FriendSelectorFilters) as List<object>;
			}
			catch
			{
				throw new Exception("JSON Parse error");
			}
		}
		
		FB.AppRequest(
			message: FriendSelectorMessage,
			to: null,
			filters: FriendSelectorFiltersJSON,
			excludeIds: friendSelectorExcludeIds,
			maxRecipients: FriendSelectorMaxInt,
			data: FriendSelectorData,
			title: FriendSelectorTitle,
			callback: Callback
			);  
	}
	
	/// <summary>
	/// Returns without sending when the message is null or empty; the default message is non-empty,
	/// so only an explicit empty or null value stops it.
	/// </summary>
	public void CallAppRequestAsDirectRequest(string DirectRequestTitle = "", string DirectRequestMessage = "Herp", string[] DirectRequestTo = null, FacebookDelegate<IAppRequestResult> onComplete = null)
	{
		
		// Ensure a message is set
		if (DirectRequestMessage == null || DirectRequestMessage.Length == 0)
		{
			return;
		}
		
		Debug.LogError("DirectRequestTo:" + (DirectRequestTo != null ? DirectRequestTo.Length : 0));
		
		FB.AppRequest(
			message: DirectRequestMessage,
			to: DirectRequestTo,
			filters: null,
			excludeIds: null,
			maxRecipients: null,
			data: string.Empty,
			title: DirectRequestTitle,
			callback: onComplete
			);
	}
	
	/// <summary>
	/// Stores a text form of the result in lastResponse; OnCallBack gets the parsed raw JSON only
	/// on success and only when ApiQuery does not contain /picture.
	/// </summary>
	private void Callback(IResult result)
	{
		Debug.Log("result.Text:" + result.RawResult);
		lastResponseTexture = null;
		if (result.Error != null)
		{
			lastResponse = "Error Response:\n" + result.Error;
		}
		else if (!ApiQuery.Contains("/picture"))
		{
			lastResponse = "Success Response:\n" + result.RawResult;
			
			if(OnCallBack != null)
			{
				OnCallBack(new JSONObject(result.RawResult));
			}
		}
		else
		{
			lastResponseTexture = null;
			lastResponse = "Success Response:\n";
		}
		
		Debug.Log("lastResponse:" + lastResponse);
	}
	
	#endregion
}
