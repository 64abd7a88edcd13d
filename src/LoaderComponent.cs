/*
 * Sets up the popup layer at startup. Awake finds the "Popups" child and the loading indicator.
 * Start builds a shared message popup, creates a hidden copy of each PopupList prefab under the
 * holder on this object's layer, and hands the copies to PopupManager. Dialogue requests from
 * ExceptionManager, TopBarController and the blackjack connection events all open that one message
 * popup. A loading indicator stays up until the first config reply from the user service.
 * OnDestroy removes the ExceptionManager and TopBarController handlers when those singletons still
 * exist.
 */
using System.Collections.Generic;
using UnityEngine;
using com.norvira.utility;
using com.norvira.gop_tt.communications.api;
using com.norvira.gop_tt.communications.smartfox.services;

public class LoaderComponent : MonoBehaviour 
{
	public List<PopupBase> PopupList = new List<PopupBase>();

	public GameObject DefaultPopup;
	
	private GameObject mDefaultPopup;

	private GameObject mErrorMessagepopup;
	
    private GameObject mPopupHolder;
	
    private LoadingIndicator mLoadingIndicator;
	
    void Awake()
	{
		mPopupHolder = transform.FindChild("Popups").gameObject;
        mLoadingIndicator = GetComponent<LoadingIndicator>();
	}

	void Start()
	{
		InitMessagePopup();

		List<GameObject> p = new List<GameObject>();

		foreach (PopupBase popup in PopupList)
		{
			// Each copy gets a scale of one and this object's layer on every child. It is
			// deactivated so it stays hidden until PopupManager opens it.
			GameObject popupClone = NGUITools.AddChild(mPopupHolder, popup.gameObject);
			popupClone.transform.localScale = Vector3.one;

			UITools.SetLayerRecursively(popupClone, gameObject.layer);

			NGUITools.SetActive(popupClone, false);

			p.Add(popupClone);
		}
		
		Singleton<PopupManager>.Instance.AddPopups(p);
		
		Singleton<ExceptionManager>.Instance.OnShowDialogue += OpenMessagePopup;

		Singleton<TopBarController>.Instance.OnOpenDefaultPopup += OpenMessagePopup;

        Singleton<BlackjackGamesController>.Instance.OnConnectionSmartfoxLost += OnBlackjackConnectionLost;
        Singleton<BlackjackGamesController>.Instance.OnConnectionFailed += OnSFSConnectionFailed;

        Singleton<ExternalCommunicator>.Instance.userService.OnGetConfig += OnGetConfig;

        // Loading starts after the config handler is attached, and OnGetConfig ends it.
        mLoadingIndicator.StartLoading();
	}

    void OnGetConfig(JSONObject obj)
    {
        // The handler removes itself, so only the first config reply ends the loading.
        Singleton<ExternalCommunicator>.Instance.userService.OnGetConfig -= OnGetConfig;
        mLoadingIndicator.FinishLoading();

    }

    private void OnSFSConnectionFailed(BaseClientServerServiceComponent baseClientService)
    {
        DialogueSettings dialogue = new DialogueSettings();
        // The dialogue button reinitialises the client service that failed to connect.
        dialogue.callback = baseClientService.init;
        dialogue.buttonText = Localization.Get("poker_connectionlost_button");
        dialogue.titleText = Localization.Get("poker_connectionlost_titlee");
        dialogue.messageText = Localization.Get("poker_connectionlost_msg1");
        dialogue.messageText2 = Localization.Get("poker_connectionlost_msg2");
        
        OpenMessagePopup(dialogue);
    }

    private void OnBlackjackConnectionLost()
    {
        // Same message popup with blackjack texts and no callback assigned.
        DialogueSettings dialogue = new DialogueSettings();
        dialogue.buttonText = Localization.Get("blackjack_connectionlost_button");
        dialogue.titleText = Localization.Get("blackjack_connectionlost_title");
        dialogue.messageText = Localization.Get("blackjack_connectionlost_msg1");
        dialogue.messageText2 = Localization.Get("blackjack_connectionlost_msg2");

        OpenMessagePopup(dialogue);
    }

	void InitMessagePopup()
	{
		// The holder is created at runtime under this transform on the same layer. The prefab
		// instance is then moved 50 units down in world space and hidden until OpenMessagePopup.
		GameObject defaultPopupHolder = new GameObject("Popup - Message");
		
		defaultPopupHolder.layer = this.gameObject.layer;
		
		defaultPopupHolder.transform.parent = this.transform;
		
		mDefaultPopup = NGUITools.AddChild(defaultPopupHolder, DefaultPopup);

        // CATEGORIES OBJECTS MUST NOT BE IN THE SAME POSITIONS. THIS SHOULD BE DONE VIA HARDCODING.
        Vector3 newPos = mDefaultPopup.transform.position;
        newPos.y = newPos.y - 50;
        mDefaultPopup.transform.position = newPos;
		
		defaultPopupHolder.transform.localScale = Vector3.one;
	
		NGUITools.SetActive(mDefaultPopup, false);
	}

	/// <summary>
	/// Reuses the single message popup instance, activating it and calling Init with the new
	/// settings instead of creating another popup.
	/// </summary>
	public void OpenMessagePopup(DialogueSettings dialogueSettings)
	{
		Singleton<SoundEngine>.Instance.PlayAudioFromResource("plop", 1, 0);
		
		NGUITools.SetActive(mDefaultPopup, true);
		mDefaultPopup.GetComponent<DefaultDialogue>().Init(dialogueSettings);
	}
	
	void OnDestroy()
	{
		// Each handler is removed only if its singleton instance exists.
		if (Singleton<ExceptionManager>.HasInstance())
			Singleton<ExceptionManager>.Instance.OnShowDialogue -= OpenMessagePopup;
		
		if (Singleton<TopBarController>.HasInstance())
			Singleton<TopBarController>.Instance.OnOpenDefaultPopup -= OpenMessagePopup;
	}
}
