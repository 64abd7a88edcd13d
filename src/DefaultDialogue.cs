/*
 * DialogueSettings carries the text, colors, callbacks and an action string for a generic dialog.
 * DefaultDialogue.Init resets the buttons, applies the settings, then lets checkConditions adjust
 * the buttons and the blocking flag from the action. OnActionPress runs the callbacks and hides
 * the dialog unless the action made it blocking.
 */
using System;

using UnityEngine;

/// <summary>
/// Only none, support, support_block, block, restart and logout change behavior in checkConditions;
/// retry, close_game and update fall to the default case.
/// </summary>
public class DialogueSettings {
    public const string NONE = "none";
    public const string SUPPORT = "support";
    public const string SUPPORT_BLOCK = "support_block";
	public const string RESTART = "restart";
    public const string RETRY = "retry";
    public const string BLOCK = "block";
    public const string LOGOUT = "logout";
    public const string CLOSE_GAME = "close_game";
    public const string UPDATE = "update";

    public bool hasCloseButton;
    public Action callback;
    /// <summary>
    /// Receives the action string when the action button is pressed.
    /// </summary>
    public Action<string> callbackWithAction;
    public int code = -1;
    public int messageCode = -1;
    public string titleText = string.Empty;
    public string messageText = string.Empty;
    public string messageText2 = string.Empty;
    public string buttonText = string.Empty;
    public string action = string.Empty;
    
    public Color headerColor = UITools.COLOR_BACKGROUND_BLUE;
    public Color buttonColor = UITools.COLOR_BACKGROUND_BLUE;
}

public class DefaultDialogue : MonoBehaviour 
{
    public UILabel TitleLabel;
    public UILabel MessageLabel;
    public UILabel MessageLabel2;

    //For Buttons
    public UILabel ButtonLabel;

    public UISprite HeaderSprite;
    public UISprite ButtonSprite;

    public Transform ActionButton;
    public Transform CloseButton;

    private DialogueSettings mDialogueSetings;
    /// <summary>
    /// When set, pressing the action button leaves the dialog open.
    /// </summary>
    private bool mBlocker;

    public void Init(DialogueSettings settings)
    {
        // Reset comes first so buttons hidden and the blocker set by an earlier dialog do not
        // carry over.
        reset();
        mDialogueSetings = settings;
        TitleLabel.text = settings.titleText;
        MessageLabel.text = settings.messageText;
        MessageLabel2.text = settings.messageText2;
        ButtonLabel.text = settings.buttonText;

        NGUITools.SetActive(CloseButton.gameObject, settings.hasCloseButton);
        NGUITools.SetActive(MessageLabel2.gameObject, false);
        // The second message line shows only when its text is non-empty.
        if (!String.IsNullOrEmpty(settings.messageText2))
        {
            NGUITools.SetActive(MessageLabel2.gameObject, true);
        }

        HeaderSprite.color = settings.headerColor;
        ButtonSprite.color = settings.buttonColor;

        // Runs after hasCloseButton is applied, so the action can override it; for example
        // "support" shows the close button even when hasCloseButton is false.
        checkConditions();
    }

    private void checkConditions()
    {
        string value = mDialogueSetings.action;
        if (value != null)
        {
            // The literals match the DialogueSettings constants.
            switch (value) 
            {
                case "none" :
                {
                    //does nothing
                    break;
                }
                case "support" :
                {
                    NGUITools.SetActive(CloseButton.gameObject, true);
				    break;
                }
                case "support_block" :
                {
                    mBlocker = true;
                    NGUITools.SetActive(CloseButton.gameObject, false);
                    break;
                }    
                // Hides both buttons and sets the blocker, so this dialog cannot be dismissed from
                // its own buttons.
                case "block" :
                {
                    mBlocker = true;
                    NGUITools.SetActive(ActionButton.gameObject, false);
                    NGUITools.SetActive(CloseButton.gameObject, false);				    
                    break;
                }
                case "restart" :
                {
                    NGUITools.SetActive(CloseButton.gameObject, false);								                    
                    break;
                }                
                case "logout" :
                {
					NGUITools.SetActive(CloseButton.gameObject, false);
                    break;
                }
                default :
                {
                    break;
                }
            }
        }
    }
     
    private void reset()
    {         
        NGUITools.SetActive(ActionButton.gameObject, true);
        NGUITools.SetActive(CloseButton.gameObject, true);
        mBlocker = false;
	}

    private void hide()
    {
        if (gameObject == null)
        {
			return;
        }

        NGUITools.SetActive(gameObject, false);
    }

    /// <summary>
    /// Runs the plain callback, then the action callback with the action string, and hides only if
    /// not blocking.
    /// </summary>
    public void OnActionPress()
    {
        if (mDialogueSetings.callback != null)
        {
            mDialogueSetings.callback();
        }
        if (mDialogueSetings.callbackWithAction != null)
        {
            mDialogueSetings.callbackWithAction(mDialogueSetings.action);
        }
        if (!mBlocker)
        {
            hide();
        }
    }

    public void OnClosePress()
    {
        hide();
    }
}
