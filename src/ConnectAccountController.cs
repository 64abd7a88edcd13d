/*
 * Links the current player to an outside login, either Facebook or an email and password pair
 * under the provider name "orange", and reacts to the server's replies. Awake subscribes to three
 * user-service replies. A connect request stores the provider and token and shows the loading
 * indicator; a "connected" reply, or a successful profile choice after a "chooseProfile" reply,
 * saves the last login and restarts the game, while other replies hide the indicator and open or
 * close popups.
 */
using UnityEngine;
using com.norvira.gop_tt.communications.api;
	
public class ConnectAccountController : Singleton<ConnectAccountController>
{
	/// <summary>
	/// Set on every connect or login attempt and read in analytics labels and SaveLastLogin; while
	/// empty, SaveLastLogin does nothing.
	/// </summary>
	public string lastConnectProvider = "";

	public System.Action OnAccountChoosenCompleted;
	public System.Action OnAccountChoosen;
	public System.Action OnOrangeLoginFailed;
	public System.Action<bool> OnAccountChoosenConfirmed;
	/// <summary>
	/// Called by Login with "email:password" when userId is -1, in place of connecting;
	/// RemoveListeners clears it.
	/// </summary>
	public System.Action<string> OnLoginComplete;

	/// <summary>
	/// Blocks a second Facebook attempt while one is pending; both the success and error handlers
	/// reset it.
	/// </summary>
	private bool facebookConnecting = false;
	/// <summary>
	/// For "orange" this holds email and password joined by a colon.
	/// </summary>
	public string lastConnectProviderToken;

	public enum EmailFlow
	{
		LOGIN,
		LOGIN_CONNECT
	}
	public enum EmailOpen
	{
		LOGIN,
		REGISTER
	}

	void Awake()
	{
		ExternalCommunicator.Instance.userService.OnOrangeLoginResponse += OnOrangeLoginResponse;
		ExternalCommunicator.Instance.userService.OnConnectAccountProvider += OnConnectAccountProviderResponse;
		ExternalCommunicator.Instance.userService.OnChooseProfile += OnChooseProfileResponse;
	}

	/// <summary>
	/// Records which email flow opened the popup; both openers queue the same popup.
	/// </summary>
	EmailFlow currentFlow;

	public void OpenEmailLogin()
	{
		currentFlow = EmailFlow.LOGIN;
		PopupManager.Instance.AddToQueue("LoginOrRegisterPopup", "");
	}

	public void OpenEmailConnect()
	{
		currentFlow = EmailFlow.LOGIN_CONNECT;
		PopupManager.Instance.AddToQueue("LoginOrRegisterPopup", "");
	}
	
	void RemoveListeners ()
	{
		OnLoginComplete = null;
	}
	
	/// <summary>
	/// Handlers are attached before JustInit so its result is caught, and each handler detaches
	/// both, so listeners do not pile up over repeated attempts.
	/// </summary>
	public void ConnectFacebook()
	{
		if (!facebookConnecting) {
			facebookConnecting = true;
			UserFacebookAuthentication.Instance.OnFbLoggedInComplete += OnFacebookLoggedInSucces;
			UserFacebookAuthentication.Instance.OnFacebookError += OnFacebookError;
			UserFacebookAuthentication.Instance.JustInit ();
		}
	}
	
	public void OnFacebookError(string error) {
		facebookConnecting = false;
		UserFacebookAuthentication.Instance.OnFbLoggedInComplete -= OnFacebookLoggedInSucces;
		UserFacebookAuthentication.Instance.OnFacebookError -= OnFacebookError;
	}
	
	public void OnFacebookLoggedInSucces() {
		UserFacebookAuthentication.Instance.OnFbLoggedInComplete -= OnFacebookLoggedInSucces;
		UserFacebookAuthentication.Instance.OnFacebookError -= OnFacebookError;
		this.facebookConnecting = false;
		// The Facebook SDK's current access token becomes the provider token.
		ConnectAccountController.Instance.ConnectAccountProvider (Facebook.Unity.AccessToken.CurrentAccessToken.TokenString, "facebook");
	}
	
	/// <summary>
	/// Does not wait: the reply reaches OnConnectAccountProviderResponse, which hides the loading
	/// indicator again.
	/// </summary>
	public void ConnectAccountProvider(string providerToken, string provider)
	{
		AnalyticsHandler.Instance.DeltaApplicationEvent("ConnectAccount","Connect_"+provider);
		lastConnectProvider = provider;
		lastConnectProviderToken = providerToken;
        ExternalCommunicator.Instance.userService.ConnectAccount(provider, providerToken);
		TopBarController.Instance.ToggleLoading(true);
	}
	
	public void Login(string email, string password)
	{
		lastConnectProvider = "orange";
		lastConnectProviderToken = email + ":" + password;
		Debug.LogError("LoginAccount with email:" + email);
		if(UserGameInfo.Instance.userId != -1)
		{
			ConnectAccountProvider(email+":"+password, "orange");
		}else{
			if (OnLoginComplete != null) 
			{
				OnLoginComplete(email+":"+password);
			}
		}
	}
	
	/// <summary>
	/// A result other than "chooseProfile" or "connected" only hides the loading indicator.
	/// </summary>
	public void OnConnectAccountProviderResponse(JSONObject data)
	{
		TopBarController.Instance.ToggleLoading(false);
		
		string result = data["result"].str;
		switch (result) 
		{
		case "chooseProfile":
			AnalyticsHandler.Instance.DeltaApplicationEvent("ConnectAccountProviderResponse_chooseProfile", "Connect_"+lastConnectProvider);
			PopupManager.Instance.AddToQueue("NewChooseAccountPopup", data);
			break;
		case "connected":
			AnalyticsHandler.Instance.DeltaApplicationEvent("OnConnectAccountProviderResponse_connected", "Connect_"+lastConnectProvider);
			PopupManager.Instance.ClosePopup("LoginOrRegisterPopup");
            SaveLastLogin();
            ApplicationManager.Instance.RestartGame();
			break;
		}
	}

    /// <summary>
    /// Writes lastlogin into the general user data, keeps the token in PlayerPrefs only for
    /// "orange", then saves the general data.
    /// </summary>
    public void SaveLastLogin()
    {
        if (lastConnectProvider == "")
            return;

        UserGameInfo.Instance.getUserData("general", false).AddField("lastlogin", lastConnectProvider);

        switch (lastConnectProvider)
        {
            case "orange":
                UnityEngine.PlayerPrefs.SetString("email_credentials", this.lastConnectProviderToken);
                break;
        }
        UserGameInfo.Instance.savePlayerData("general");
    }

    /// <summary>
    /// Reached on a failed email login: listeners are told, then the login popup is queued with the
    /// server's message, which CustomStart shows in login view.
    /// </summary>
    public void OnOrangeLoginResponse(JSONObject data)
	{
		if (OnOrangeLoginFailed != null)
		{
			OnOrangeLoginFailed ();
		}
		TopBarController.Instance.ToggleLoading(false);
		string message = data["errorMessage"].str;
		
		AnalyticsHandler.Instance.DeltaApplicationEvent("OnOrangeLoginFailed",message);
		PopupManager.Instance.AddToQueue("LoginOrRegisterPopup", message, false);
	}
	
	/// <summary>
	/// data must hold a numeric userId; that id and the verification token are sent, and the reply
	/// reaches OnChooseProfileResponse.
	/// </summary>
	public void ChooseProfile(JSONObject data, string verificationToken)
	{
		TopBarController.Instance.ToggleLoading(true);
		
		int toConnectUserId = (int)data["userId"].n;
		ExternalCommunicator.Instance.userService.ChooseProfile(toConnectUserId, verificationToken);
	}
	
	/// <summary>
	/// Both popups close whether or not the choice succeeded; only success saves the login and
	/// restarts.
	/// </summary>
	public void OnChooseProfileResponse(JSONObject data)
	{
		bool result = data["result"].b;
		TopBarController.Instance.ToggleLoading(false);
		
		PopupManager.Instance.ClosePopup("NewChooseAccountPopup");
		PopupManager.Instance.ClosePopup("LoginOrRegisterPopup");
		if(result)
		{
			AnalyticsHandler.Instance.DeltaApplicationEvent("OnChooseProfileResponseSucces", "Connect_" + lastConnectProvider);
            SaveLastLogin();
            ApplicationManager.Instance.RestartGame();
		}
		else{
			AnalyticsHandler.Instance.DeltaApplicationEvent("OnChooseProfileResponseFailed", "Connect_" + lastConnectProvider);
		}
	}
}
