/*
 * Fills a name-entry field with the player's current nickname in lower case and turns the server's
 * nickname-change reply into one of two callbacks. Start subscribes to the user service's
 * OnChangedNickName event before calling Init, and OnDestroy removes that subscription. The
 * reply's "changed" flag chooses OnChangeNameComplete or OnBadUserName.
 */
using System;
using UnityEngine;

public class NameComponent : MonoBehaviour
{
    public Action OnChangeNameComplete;

    public Action OnBadUserName;

    public UILabel title;

    public UILabel subtitle;

    public UILabel inputTextTitle;

    public UILabel changeNameLabel;

    public UIInput inputText;

    public UIEventTrigger confirmBtn;

    public UILabel confirmBtnLabel;

    public GameObject backgroundInputfield;

    public UISprite backdrop;

    public UISprite overlay;

    private Vector3 posScaleBackdrop = new Vector3(-2.0f, 182.0f, 0.0f);
    private Vector2 dimensionsBackdrop = new Vector2(736.0f, 396.0f);

    private Vector3 posScaleOverlay = new Vector3(-3.0f, 159.0f, 0.0f);
    private Vector2 dimensionsOverlay = new Vector2(872.0f, 524.0f);

    private Vector3 subtitlePos = new Vector3(0.0f, 195.0f, 0.0f);
    private Vector3 bgPos = new Vector3(-40, 90, 0);
    private Vector3 confirmBtnPos = new Vector3(-40, -28);
    // Use this for initialization
    private void Start()
    {
        Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.userService.OnChangedNickName += OnChangedNickName;

        Init();
    }

    public void Init()
    {
        // Init can be called again to reset both the default text and the shown text to the stored
        // nickname.
        inputText.defaultText = Singleton<UserGameInfo>.Instance.nickname.ToLower();
        inputText.label.text = Singleton<UserGameInfo>.Instance.nickname.ToLower();
    }

    public string GetName()
    {
        // Reads the label, which holds what the field currently shows.
        return inputText.label.text;
    }

    private void OnChangedNickName(JSONObject data)
    {
        UnityEngine.Debug.Log("name change responds recieved");
        bool changed = data["changed"].b;

        // Each callback is raised only when subscribed; with no subscriber, a rejected name has no
        // further effect here.
        if (changed == true)
        {
            UnityEngine.Debug.Log("Name is oke: continue the flow");
            if (OnChangeNameComplete != null)
            {
                OnChangeNameComplete();
            }
        }
        else
        {
            if (OnBadUserName != null)
            {
                OnBadUserName();
            }
        }
    }

    private void OnDestroy()
    {
        if (Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.HasInstance() == true)
            Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.userService.OnChangedNickName -= OnChangedNickName;
    }
}
