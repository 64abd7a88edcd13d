/*
 * Sends a friend request for the code typed into CodeInput and shows the server's answer.
 * AddFriendPressed hides the Add button, starts the spinner and sends the request. The reply
 * arrives later through the notification service's friend-request event, and OnFriendAdded handles
 * it by showing either a success message or a localized warning. That handler is attached in
 * CustomStart and detached in Close, so replies are only handled between those two calls.
 * togglePopupState switches the popup between its entry view and its success view.
 */
using UnityEngine;
using com.norvira.gop_tt.communications.api;

public class AddFriendMenu : PopupBase {

	public UIInput CodeInput;
	public UILabel MessageLabel;
	public UILabel MessageSuccessLabel;
	public UILabel WarningLabel;
	public UISprite LoadingSprite;
	public GameObject ButtonAdd;
	public GameObject ButtonAddAnother;

	/// <summary>
	/// True from sending a request until its reply is handled; while it is set, Update turns the
	/// spinner.
	/// </summary>
	private bool mLoading;
	private Vector3 mLoaderRotation = Vector3.zero;

	public override void CustomStart(object _object = null)
	{
		NGUITools.SetActive(WarningLabel.gameObject, false);
		NGUITools.SetActive(LoadingSprite.gameObject, false);

		togglePopupState(false);

		//Register callback
		Singleton<ExternalCommunicator>.Instance.notificationService.OnNotficationFriendRequest += OnFriendAdded;
	}

	public override void Close(bool _checkForNextPopup = true, bool _forceClosed = false)
	{
		//Unregister callback
		Singleton<ExternalCommunicator>.Instance.notificationService.OnNotficationFriendRequest -= OnFriendAdded;

		base.Close(_checkForNextPopup, _forceClosed);
	}

    void Update()
    {
        if (mLoading)
        {
            LoadingSprite.transform.localEulerAngles = mLoaderRotation;
            // Steps 45 degrees per frame regardless of frame time, so eight frames make one full
            // turn; the angle keeps decreasing and is never wrapped.
            mLoaderRotation.z -= 45f;
        }
    }

	private void OnFriendAdded(JSONObject _data)
	{
		// Shown again on both outcomes; on success togglePopupState(true) below hides it again.
		NGUITools.SetActive(ButtonAdd.gameObject, true);

		bool success = false;
		if(_data.HasField("result"))
			success = _data["result"].b;

		string message = string.Empty;
		if(_data.HasField("message"))
			message = _data["message"].str;

		string name = "-";
		if(_data.HasField("userName"))
			name = _data["userName"].str;


		if(success == true)
		{
			string s = Localization.Get("buddylist_successfully_sent");
			s = s.Replace("*", name);

			MessageSuccessLabel.text = s;
			togglePopupState(true);

			Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("addFriendSuccessfull", "addFriend");
		}
		else
		{
			// The key is built from the lowercased server message, for example "NOT_FOUND" gives
			// "buddylist_not_found".
			WarningLabel.text = Localization.Get("buddylist_" + message.ToLower());
			NGUITools.SetActive(WarningLabel.gameObject, true);

			CodeInput.value = string.Empty;
			CodeInput.UpdateLabel();

			NGUITools.SetActive(WarningLabel.gameObject, true);

			Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("addFriendFailed", "addFriend");
		}

		mLoading = false;
		NGUITools.SetActive(LoadingSprite.gameObject, false);
	}

	public void OnInputChanged()
	{
		NGUITools.SetActive(WarningLabel.gameObject, false);
	}

	private void togglePopupState(bool _success)
	{
		NGUITools.SetActive(MessageLabel.gameObject, !_success);
		NGUITools.SetActive(MessageSuccessLabel.gameObject, _success);
		NGUITools.SetActive(ButtonAdd.gameObject, !_success);
		NGUITools.SetActive(ButtonAddAnother.gameObject, _success);
		NGUITools.SetActive(CodeInput.gameObject, !_success);
	}

	public void AddAnotherFriendPressed()
	{		
		togglePopupState(false);
	}

	public void AddFriendPressed()
	{
		// An empty code sends nothing and leaves the popup unchanged.
		if(string.IsNullOrEmpty(CodeInput.value) == true)
			return;

		mLoading = true;

		NGUITools.SetActive(WarningLabel.gameObject, false);
		NGUITools.SetActive(LoadingSprite.gameObject, true);
		NGUITools.SetActive(ButtonAdd.gameObject, false);

		Singleton<ExternalCommunicator>.Instance.notificationService.SendFriendRequest(0, CodeInput.value);
	}

}
