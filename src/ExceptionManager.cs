/*
 * Turns error messages from the communication layer into localized dialogue settings and carries
 * out the action the player picks. Init subscribes showDialogue to both the request-error and the
 * server-error events. showDialogue fills a DialogueSettings and hands it to OnShowDialogue.
 * onMessageAction is stored as the settings callback and runs for the action string handed back.
 * The other public methods show native alerts or restart or update the game directly.
 */
using System;
using UnityEngine;
using com.norvira.gop_tt.communications.api.services;

public class ExceptionManager : Singleton<ExceptionManager>
{
	public Action<DialogueSettings> OnShowDialogue;
	
	public ExceptionManager()
		: base()
	{
	}

	public void Init()
	{
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.OnWwwError += showDialogue;
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.errorService.OnErrorReceived += showDialogue;
	}

    private void showDialogue(ErrorMessageObject _message)
    {
        DialogueSettings setting = new DialogueSettings();
        // Missing keys fall back to empty strings, except the message, which falls back to the raw
        // message text.
        string headerKey = string.IsNullOrEmpty(_message.HeaderKey) ? string.Empty : _message.HeaderKey;
        string messageKey = string.IsNullOrEmpty(_message.MessageKey) ? _message.Message : _message.MessageKey;
        string messageKey2 = string.IsNullOrEmpty(_message.MessageKey2) ? string.Empty : _message.MessageKey2;
        string buttonKey = string.IsNullOrEmpty(_message.ButtonKey) ? string.Empty : _message.ButtonKey;

        string headerTemp = Localization.Get(headerKey);
        // Each '*' in the localized header is replaced with the message code. For example, 'Error
        // *' with code 42 becomes 'Error 42'.
        headerTemp = headerTemp.Replace("*", _message.MessageCode.ToString());
        setting.titleText = headerTemp;
        setting.messageText = Localization.Get(messageKey);
        setting.messageText2 = Localization.Get(messageKey2);
        setting.buttonText = Localization.Get(buttonKey);
        setting.headerColor = _message.Color;
        setting.buttonColor = _message.Color;
        setting.code = _message.Code;
        setting.messageCode = _message.MessageCode;
        setting.callbackWithAction = onMessageAction;
        setting.action = _message.Action;
        Singleton<DebugLogger>.Instance.HelpshiftLog("popup", "ShowDialogue - errorMessage:" + _message.Message + " errorCode:" + _message.MessageCode);
        
        // Without a subscriber, the error is only logged and no dialogue appears.
        if(OnShowDialogue != null)
        {
            OnShowDialogue(setting);
        }
    }

    /// <summary>
    /// Maps the dialogue's action string to a response; unrecognised strings do nothing.
    /// </summary>
    void onMessageAction(string _action)
    {
        switch (_action)
        {
            case "support":
            case "support_block":
                Singleton<ApplicationManager>.Instance.OpenContactForm();
                break;
			case "logout":
				// Standalone builds load a logout scene; every other platform restarts the game
				// instead.
				if(Singleton<YConfig>.Instance.Config.buildPlatform == "standalone")
				{
					UnityEngine.SceneManagement.SceneManager.LoadScene("LogoutScene");
				}
				else
				{
					Singleton<ApplicationManager>.Instance.RestartGame();
				}
				break;
            case "restart":
                Singleton<ApplicationManager>.Instance.RestartGame();
                break;
            case "retry":
                Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.TryAgain();
                break;
            // Opens the configured app URL and then quits the application.
            case "update":
                Application.OpenURL(Singleton<YConfig>.Instance.Config.appUrl);
                Application.Quit();
                break;

        }
    }

	private bool GameIsLoading()
	{
		if(com.norvira.gop_tt.client.worldnav.controller.PlayerNavigationController.GetState() == 
		   com.norvira.gop_tt.client.worldnav.controller.PlayerNavigationController.STATE.LOAD_GAME ||
		   com.norvira.gop_tt.client.worldnav.controller.PlayerNavigationController.GetState() == 
		   com.norvira.gop_tt.client.worldnav.controller.PlayerNavigationController.STATE.LOGIN)
		{
			return true;
		}
		return false;
	}
    /// <summary>
    /// Logs the current game id, then asks PokerGamesController to restart its games.
    /// </summary>
    public void OnRestartAttemped()
    {
        Debug.LogError("OnRestartAttemped: PokerGamesController.Instance.CurrentGameId:" + Singleton<PokerGamesController>.Instance.CurrentGameId);
        Singleton<PokerGamesController>.Instance.RestartGames();
    }

    public void UpdateGamePressed()
    {
        Application.OpenURL(Singleton<YConfig>.Instance.Config.appUrl);
        Application.Quit();
    }

    /// <summary>
    /// Shows a native alert whose text depends on whether deviceProvider is amazon_kindle.
    /// </summary>
    public void ShowStoreKitCouldntInit()
    {
        string[] options = {"Restart"};
        if(Singleton<YConfig>.Instance.Config.deviceProvider == "amazon_kindle")
        {
            Prime31.EtceteraAndroid.showAlert( "Error", "code:001\nInitializing Amazon store failed", "Got it");
        }
        else
        {
            Prime31.EtceteraAndroid.showAlert( "Error", "code:001\nInitializing google play store failed\n Try updating the google play store and clear the google playstore cache", "Got it");
        }
    }


    public void ShowMD5IsZeroError()
    {
        Prime31.EtceteraAndroid.showAlert( "Error", "301\nThis feature is not available for your mobile device", string.Empty);
        Debug.LogError("ID = MD5=0");
    }
    
}
