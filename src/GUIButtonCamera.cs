/*
 * Drives a camera/share button: a press asks the social manager for the camera feature, and the
 * manager's response event either shows the returned texture in a photo frame or slides the frame
 * away. A press sets userClickedCamera only while no texture is held, which makes the next
 * "openSharing" response play a flash before the frame appears. mHold blocks presses until the
 * screenshot coroutine finishes or another response arrives. Update counts down a ten-second timer
 * and, if the last action is still "openSharing" when it runs out, closes sharing itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween;
using System.Linq.Expressions;

public class GUIButtonCamera : MonoBehaviour
{
	public UITexture uiTexture;
	public GameObject imageShare;
	public GameObject cameraButton;
	public GameObject photoFrame;
	public GameObject photoFrameShareButton; // to make sure stick to the board
	public UISprite cameraFlash;
	public UISprite overlay;
	
	Texture2D texture;
	string lastAction;
	float timer;
	Vector3 photoFrameOriRotation = new Vector3(0, 0, 11);
	Vector3 photoFrameOriPosition = new Vector3(-30, 130, 0);
	bool userClickedCamera;
	int TIME_SHARING_DIALOG_STANDS = 10;
	
	void Awake()
	{
		SocialManager.Instance.OnSocialManagerCameraResponse += this.SocialManagerCameraResponse;
		NGUITools.SetActive(imageShare, false);
		NGUITools.SetActive(cameraButton, true);
		overlay.spriteName = "int_button_border_grey";
		// On the steam build platform the whole button is deactivated, after the response handler
		// above is already subscribed.
		if (YConfig.Instance.Config.buildPlatform == "steam")
						NGUITools.SetActive (this.gameObject, false);
		
	}

	void OnDestroy()
	{
		if (SocialManager.HasInstance()) {
			SocialManager.Instance.OnSocialManagerCameraResponse -= this.SocialManagerCameraResponse;
		}
	}

	void Update()
	{
		// Unscaled time keeps the countdown running even when the time scale is changed or zero.
		timer -= Time.unscaledDeltaTime;
		if (lastAction == "openSharing" && timer < 0)
		{
			// The synthetic close sets lastAction to "closeSharing", so this branch fires once per
			// opening.
			SocialManager.Instance.IsImageSharingShowing = false;
			SocialManagerCameraResponse("closeSharing");
		}
	}
	
	bool open = false;
	private bool mHold = false;
	public void ButtonPressed() 
	{
		if(mHold)
			return;
		
		SocialManager.Instance.CameraFeatureClicked(string.Empty);
		if (!texture)
		{
			userClickedCamera = true;
			SocialManager.Instance.shareFlow = "USER_CLICK";
		}
    }
	
	private void SocialManagerCameraResponse( string action, Texture2D _texture = null )
	{
		if(mHold)
			mHold = false;
		
		// Every response replaces the stored texture, so a close without a texture clears it and
		// lets the next press count as a user click again.
		texture = _texture;
		lastAction = action;
		switch (action)
		{
			case "openSharing":
				NGUITools.SetActive(cameraButton, false);
				timer = TIME_SHARING_DIALOG_STANDS; 									//to reset the camerabutton when sharing dialog times out
				if (userClickedCamera)
				{
					cameraFlash.alpha = 0.5f;
					mHold = true;
					// The flash fades from 0.5 to 0 over 0.2 seconds and only on completion shows
					// the screenshot.
					HOTween.To(cameraFlash, 0.2f, new TweenParms().Prop("alpha", 0).IntId(transform.root.GetInstanceID()).Ease(EaseType.Linear).OnComplete(processScreenShot));
				}
				else
				{
					processScreenShot();
				}
				break;
			case "closeSharing":
				NGUITools.SetActive(cameraButton, true);
				HOTween.To(photoFrame.transform, 0.2f,new TweenParms().IntId(transform.root.GetInstanceID()).Prop("localPosition", new Vector3(-350, photoFrame.transform.localPosition.y, 0)).Prop("rotation", new Vector3(0, 0, 40)).Ease(EaseType.Linear));
				NGUITools.SetActive(photoFrameShareButton, false);
				overlay.spriteName = "int_button_border_grey";
					
				break;
			default :
				break;
		}
		// Cleared after every response, so the flash plays only for the response that follows a
		// user click.
		userClickedCamera = false;
	}
	
	private void processScreenShot()
	{
		StartCoroutine(_processScreenShot());
	}
	
	private IEnumerator _processScreenShot()
	{
		uiTexture.mainTexture = texture;
		// After a 0.2 second wait the frame is reset to its rest position and tweened in from x
		// -350, tilted 40 degrees.
		yield return new WaitForSeconds(0.2f);
		photoFrame.transform.localPosition = photoFrameOriPosition;
		photoFrame.transform.localEulerAngles = photoFrameOriRotation;
		photoFrameShareButton.transform.localScale = Vector3.one;
		NGUITools.SetActive(imageShare, true);
		NGUITools.SetActive(photoFrameShareButton, true);
		overlay.spriteName = "int_button_border";
		HOTween.From(photoFrame.transform, 0.25f,new TweenParms().Prop("localPosition", new Vector3(-350, photoFrame.transform.localPosition.y, 0)).Id(transform.root.GetInstanceID().ToString()).Prop("rotation", new Vector3(0, 0, 40)).Ease(EaseType.Linear));
		mHold = false;
	}
}
