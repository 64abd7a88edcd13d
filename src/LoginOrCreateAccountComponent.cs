/*
 * Backs the email login and registration popup: it validates the two fields, then sends a
 * registration request or hands the credentials to ConnectAccountController.Login. CustomStart
 * picks the register or login view from the popup argument, and the Awake subscription routes the
 * registration reply to OnCreateAccountResponse, which logs in with the same credentials on
 * success.
 */
using UnityEngine;
using com.norvira.gop_tt.communications.api;

public class LoginOrCreateAccountComponent : PopupBase
{
	public UILabel email;
	public UILabel password;
	public UILabel errorText;

	public GameObject registerContent;
	public GameObject loginContent;
	ConnectAccountController.EmailFlow flowType;

	void Awake()
	{
		ExternalCommunicator.Instance.userService.OnCreateOgAccountCreated += OnCreateAccountResponse;
	}
	
	/// <summary>
	/// A field still showing its localized placeholder counts as empty; email is checked first, so
	/// only one error shows at a time.
	/// </summary>
	bool validateLocalExceptions()
	{
		if (email.text == "" || email.text == Localization.Get("emaillogin_autofill_email") ) 
		{
			ShowError("emaillogin_fillemail");
			return false;
		}
		else if (password.text == "" || password.text == Localization.Get("emaillogin_autofill_password")) 
		{
			ShowError("emaillogin_fillpassword");
			return false;
		}
		return true;
	}

	/// <summary>
	/// The argument is a localization key; errors show in red, while ShowMessage uses green.
	/// </summary>
	public void ShowError(string error)
	{
		errorText.text = Localization.Get (error);
		errorText.color = new Color32 (174, 47, 48, 255);
	}

	public void ShowMessage(string msg)
	{
		errorText.text = Localization.Get (msg);
		errorText.color = new Color32 (71, 165, 68, 255);
	}

	public void Register()
	{
		if (!validateLocalExceptions ())
			return;

		ExternalCommunicator.Instance.userService.RegisterAccount(email.text, password.text);
		TopBarController.Instance.ToggleLoading(true);

	}

	public void Login()
	{
		if (!validateLocalExceptions ())
			return;
		
		ConnectAccountController.Instance.Login (email.text, password.text);
		this.Close (true, false);
	}

	public void SwitchToLogin()
	{
		NGUITools.SetActive (loginContent, true);
		NGUITools.SetActive (registerContent, false);
	}

	public void SwitchToRegister()
	{
		NGUITools.SetActive (loginContent, false);
		NGUITools.SetActive (registerContent, true);
	}

	public void ForgotPassword ()
	{
		ApplicationManager.Instance.OpenForgotPassword ();
	}
	/// <summary>
	/// An empty string opens the register view; any other string, and the default null, opens the
	/// login view and shows it as an error.
	/// </summary>
	public override void CustomStart (object _error = null)
	{
		string error = (string)_error;
		if (error == "")
		{
			SwitchToRegister ();
		} else {
			SwitchToLogin ();
			ShowError(error);
		}
		if (email.text == "")
			email.text = Localization.Get ("emaillogin_autofill_email");
		// The label gets the placeholder while the input value is emptied, so no earlier password
		// remains.
		password.text = Localization.Get ("emaillogin_autofill_password");
		password.GetComponent<UIInput> ().value = "";
	}
	/// <summary>
	/// Handles the create account response from '
	/// the server
	/// </summary>
	public void OnCreateAccountResponse(JSONObject data)
	{
		TopBarController.Instance.ToggleLoading(false);
        Debug.LogError("data:" + data.ToString());

        bool success = data["success"].b;
        if (success)
        {
            // The typed credentials are reused so the new account is logged in or connected at
            // once; the popup closes here only when userId is -1.
            ConnectAccountController.Instance.Login(email.text, password.text);
            if (UserGameInfo.Instance.userId == -1)
            {
                this.Close(true, false);
            }
        }else{
			string message = data["errorMessage"].str;
			ShowError (message);
		}
	}
}
