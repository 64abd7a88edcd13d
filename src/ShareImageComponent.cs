/*
 * Shows an image with an editable message and posts both to Facebook. CustomStart passes in the
 * texture and any preset text, and Init fills the preview and a localized placeholder. ShareImage
 * first connects the account or asks for publish permission, coming back to itself through the
 * login success callback, then posts and closes. onShareImageComplete reports the result to
 * analytics.
 */
using UnityEngine;
using Facebook.Unity;

/// <summary>
/// This class is used to show image to share and set a message
/// </summary>
public class ShareImageComponent : PopupBase
{

    public UITexture imageTextureHolder;
    public UILabel messageLabel;
    public UIInput messageInput;

    private Texture2D imageToShare = null;
    private bool waitingForConnect = false;
    string typedMessage = string.Empty;


    /// <summary>
    /// Init replaces this with the localized string; SelectInputField compares the label against it
    /// to clear it on focus.
    /// </summary>
    private string DEFAULT_TEXT = "Tap here to type a message...";

    private void Awake()
    {
        Init( null, string.Empty );
        // The popup hides itself when the config disables Facebook buttons.
        if ( Singleton<YConfig>.Instance.Config.disableFacebookButtons == true )
        {
            NGUITools.SetActive( this.gameObject, false );
        }
    }

    public override void CustomStart ( object _object = null )
    {
		// Expects an object array with the texture first and the message string second.
		object[] paraObject = ( object[] )_object;

		Init ( (Texture2D)paraObject[ 0 ], (string)paraObject[ 1 ] );
    }

	private void Init( Texture2D texture, string message )
	{
        DEFAULT_TEXT = Localization.Get("fbimageshare_message");
        typedMessage = string.Empty;

        // An empty message shows the placeholder and leaves typedMessage empty, so the placeholder
        // is not taken as the message.
        if (message == string.Empty)
        {
            messageLabel.text = DEFAULT_TEXT;
        }
        else
        {
            messageLabel.text = message;
            typedMessage = message;
            TextChange();
        }
		imageToShare = texture;
		imageTextureHolder.mainTexture = texture;
	}

    public void SelectInputField()
    {
        if (messageLabel.text == DEFAULT_TEXT)
            messageLabel.text = string.Empty;
    }

    public void TextChange()
    {
        // Text gets full opacity when there is any and a dimmed alpha when the label is empty.
        if (messageLabel.text.Length > 0)
            messageInput.activeTextColor = new Color32(0xff, 0xf6, 0xd5, 0xff);
        else
            messageInput.activeTextColor = new Color32(0xff, 0xf6, 0xd5, 0x96);

        typedMessage = messageLabel.text;
    }

    public void PublishRightsFailed( string error )
    {
        // Drops the permission handlers so a failed request leaves nothing subscribed.
        Singleton<FacebookManager>.Instance.OnLoginCallbackSucces -= ShareImage;
        Singleton<FacebookManager>.Instance.OnLoginCallbackError -= PublishRightsFailed;
    }

	/// <summary>
	/// Bindable function for share button
	/// </summary>
	public void ShareImage()
	{
        // Removes every handler first, so repeated clicks or callbacks that re-enter here do not
        // stack subscriptions.
        Singleton<UserFacebookAuthentication>.Instance.OnComplete -= ShareImage;
        Singleton<FacebookManager>.Instance.OnLoginCallbackSucces -= ShareImage;
        Singleton<FacebookManager>.Instance.OnLoginCallbackError -= PublishRightsFailed;

        if (Singleton<ConnectProviderController>.Instance.IsProviderProviderConnected("facebook"))
        {
            Debug.LogError("FacebookManager.Instance.hasPublishPermissions():" + Singleton<FacebookManager>.Instance.hasPublishPermissions());
            // Without publish permission it subscribes to the login success callback and asks for
            // permission, so posting resumes once permission is granted.
            if (Singleton<FacebookManager>.Instance.hasPublishPermissions() == false)
            {
                Singleton<FacebookManager>.Instance.OnLoginCallbackSucces += ShareImage;
                Singleton<FacebookManager>.Instance.OnLoginCallbackError += PublishRightsFailed;
                Singleton<FacebookManager>.Instance.askPublishPermissions();
                return;
            }

            Singleton<FacebookManager>.Instance.PostScreenShot( imageToShare, typedMessage, onShareImageComplete);
            Close();
        }
        else
        {
            // Starts the connect flow and sets waitingForConnect; nothing is posted on this path.
            waitingForConnect = true;

            Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("ConnectToFacebook", "ConnectToFacebook", "SocialEngagement", "ShareImagePopup");
            Singleton<ConnectAccountController>.Instance.ConnectFacebook();

        }
	}

    void onShareImageComplete(IGraphResult result)
	{
		string sender = string.Empty;
        string postId = string.Empty;
		string error = string.Empty;
        Debug.Log(result.Error);
		// On success the raw result is parsed for id and post_id; on failure only the error is
		// kept. Analytics receives both cases.
		if ( result.Error == null ) 
		{			
            Debug.Log(result.RawResult);
            JSONObject dict = new JSONObject(result.RawResult);

			sender = dict[ "id" ].str;
            postId = dict[ "post_id" ].str;
		}
		else
		{
			error = result.Error;
		}

        Singleton<AnalyticsHandler>.Instance.DeltaShareImageEvent( sender, postId, error, Singleton<SocialManager>.Instance.shareFlow );
	}

	/// <summary>
	/// Fully close this dialog box
	/// </summary>
	public void Close()
	{
        // Calls the base-class overload with true.
        Close(true);
	}
}
