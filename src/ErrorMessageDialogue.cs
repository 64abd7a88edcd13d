/*
 * ErrorMessageDialogueSettings carries text, colors, button options and restore behavior for an
 * error popup. ErrorMessageDialogue.Init applies them directly, with no reset step. The button
 * press, close press and OnConnectionRestored all use the stored settings to decide whether to
 * hide and whether to run the callback.
 */
using System;

using UnityEngine;

public class ErrorMessageDialogueSettings 
{
    public bool hasCloseButton;
	public Action callback;
    public int code;
    public bool closeOnRestore;
    public bool callbackOnRestore;
    public string titleText = string.Empty;
    public string messageText = string.Empty;
    public string messageText2 = string.Empty;
    public string messageTextDebug = string.Empty;
    public string buttonText = string.Empty;
    /// <summary>
    /// Error dialogs default to a red header, a visible apply button, closing on press and a
    /// background blocker.
    /// </summary>
    public Color headerColor = UITools.COLOR_BACKGROUND_RED;
    public Color buttonColor = UITools.COLOR_BACKGROUND_BLUE;
    public bool hasApplyButton = true;
    public bool closeOnButtonPress = true;
    public bool closeOtherPopups = true;
    public bool backgroundBlocker = true;
}

public class ErrorMessageDialogue : MonoBehaviour 
{
    public UILabel titleLabel;
    public UILabel messageLabel;
    public UILabel messageLabel2;

    //For Buttons
    public UILabel buttonLabel;

    public UISprite headerSprite;
    public UISprite buttonSprite;
    public Transform closeButton;
    public Transform applyButton;

    public ErrorMessageDialogueSettings _dialogueSetings;
    public GameObject backgroundBlocker;

    public void Init(ErrorMessageDialogueSettings settings)
    {
        _dialogueSetings = settings;
        titleLabel.text = settings.titleText;
        messageLabel.text = settings.messageText;
        messageLabel2.text = settings.messageText2;
        buttonLabel.text = settings.buttonText;

        closeButton.gameObject.SetActive(settings.hasCloseButton);
        applyButton.gameObject.SetActive(settings.hasApplyButton);

        headerSprite.color = settings.headerColor;
        buttonSprite.color = settings.buttonColor;

        // The background blocker follows the settings on each Init.
        NGUITools.SetActive(backgroundBlocker, settings.backgroundBlocker);       
    }

    /// <summary>
    /// callbackOnRestore takes priority: it acts like pressing the button. closeOnRestore applies
    /// only when callbackOnRestore is false.
    /// </summary>
    private void OnConnectionRestored()
    {
        if (_dialogueSetings.callbackOnRestore)
        {
            ButtonPressed();
        }
        else if (_dialogueSetings.closeOnRestore)
        {
            CloseButtonPressed();
        }
    }

	public void CloseButtonPressed()
    {
        Hide();
    }

    /// <summary>
    /// Hiding happens before the callback, so the callback runs with the dialog already inactive.
    /// The callback still runs when closeOnButtonPress is false.
    /// </summary>
    public void ButtonPressed()
    {
        if (_dialogueSetings.closeOnButtonPress)
        {
            Hide();
        }
        if (_dialogueSetings.callback != null)
        {
            _dialogueSetings.callback();
        }
    }

    private void Hide()
    {
        if (gameObject == null)
        {
			return;
        }
        NGUITools.SetActive(gameObject, false);
    }
}
