/*
 * Shows a spinning loading overlay whose visibility is counted. Each ToggleLoading(true), usually
 * raised through TopBarController.OnToggleLoadingEvent, adds an entry to queueList, and each
 * ToggleLoading(false) removes one. The overlay hides only when a hide request leaves the list
 * empty. Update turns the spinner and can close the overlay on its own after a removal delay.
 * Separate methods show a connection-problem popup and a restart screen that stops running card
 * games.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoadingOverlayComponent : MonoBehaviour
{
    public GameObject loadingScreen;

    public Transform loadingSprite;

    public UILabel messageLabel;

    public UILabel restartScreenMessageLabel;

    public GameObject restartScreen;

    public GameObject connectionProblemScreen;

    public UILabel connectionMessageLabel;

    private bool toggle;

    private bool isActive;

    public bool IsActive
    {
        get { return isActive; }

        set { isActive = value; }
    }

    private Vector3 rotation;

    private string message;

    private float timer;
    private float updateInterval = 0.05f;

    private float restartTimeInSeconds;
    private float restartTimer;

    private float removeTimeInSeconds;
    private float removeTimer;

    private float defaultTimeToRestart = 30.0f;

    /// <summary>
    /// Serves only as a count of pending show requests; the stored values are never read.
    /// </summary>
    private List<int> queueList = new List<int>();

    private void Awake()
    {
        Singleton<TopBarController>.Instance.OnToggleLoadingEvent += ToggleLoading;
        NGUITools.SetActive(loadingScreen, false);
        NGUITools.SetActive(restartScreen, false);
        NGUITools.SetActive(connectionProblemScreen, false);
    }

    public void EnableConnectionProblemPopup(string message)
    {
        NGUITools.SetActive(connectionProblemScreen, true);
        connectionMessageLabel.text = Localization.Get(message);
    }

    public void DisableConnectionProblemPopup()
    {
        NGUITools.SetActive(connectionProblemScreen, false);
    }

    /// <summary>
    /// Example: show, show, hide leaves one entry and the overlay visible, and a second hide
    /// empties the list and hides it. With clearQ the list is emptied first, so a hide closes at
    /// once and a show leaves exactly one entry.
    /// </summary>
    public void ToggleLoading(bool _toggle, string _message = "", float _restartTimeInSeconds = 0, bool clearQ= false, float _removeTimeInSeconds=0)
    {
        rotation = Vector3.zero;
        timer = 0;
        removeTimeInSeconds = _removeTimeInSeconds;
        removeTimer = 0;
        // The 30-second default applies only when both the restart and removal times are zero. A
        // nonzero removal time keeps a zero restart time, which is what allows the timed removal
        // in Update.
        restartTimeInSeconds = (_restartTimeInSeconds != 0 || removeTimeInSeconds != 0) ? _restartTimeInSeconds : defaultTimeToRestart;
        restartTimer = 0;
        message = _message;
        messageLabel.text = message;
        toggle = _toggle;

        if (clearQ)
        {
            queueList.Clear();
        }

        updateQueueList();
    }

    private void Update()
    {
        if (isActive == true)
        {
            // Every 0.05 s of unscaled time the current angle is applied and then stepped by -45
            // degrees around z, so the first tick shows the angle reset by ToggleLoading.
            if (timer >= updateInterval)
            {
                loadingSprite.localEulerAngles = rotation;
                rotation.z -= 45;
                timer = 0;
            }
            else
            {
                timer += Time.unscaledDeltaTime;
            }

            // Timed removal runs only for calls that gave a removal time and no restart time.
            // Example: ToggleLoading(true, "", 0, false, 2) pops one entry about 2 s later, and
            // that call zeroes removeTimeInSeconds, so it fires once.
            if (removeTimeInSeconds > 0 && restartTimeInSeconds == 0)
            {
              
                if (removeTimer >= removeTimeInSeconds)
                {
                    ToggleLoading(_toggle: false, _message: string.Empty, _restartTimeInSeconds: 0, clearQ:false, _removeTimeInSeconds:0);
                }
                else
                {
                    removeTimer += Time.unscaledDeltaTime;          
                }
            }
        }
        else
        {
            // If the screen is still visible while inactive, the spinner steps every frame instead
            // of every 0.05 s.
            if (NGUITools.GetActive(loadingScreen) == true)
            {
                loadingSprite.localEulerAngles = rotation;
                rotation.z -= 45;
            }
        }
    }

    /// <summary>
    /// Swaps the spinner for the restart screen, marks the ExternalCommunicator disconnected, stops
    /// poker and blackjack games and logs a screen event; clearing isActive also halts the timed
    /// removal in Update.
    /// </summary>
    public void EnableRestartScreen(string message)
    {
        NGUITools.SetActive(loadingScreen, false);
        NGUITools.SetActive(restartScreen, true);
        isActive = false;
        restartScreenMessageLabel.text = Localization.Get(message);

        Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.Disconnected = true;

        Singleton<PokerGamesController>.Instance.StopGames();
        Singleton<BlackjackGamesController>.Instance.StopGames();

        Singleton<AnalyticsHandler>.Instance.DeltaScreenEvent("disconnectedRestardScreen", "connection");
    }

    private void updateQueueList()
    {
        if (toggle == true)
        {
            queueList.Add(1);
        }
        else
        {
            if (queueList.Count > 0)
            {
                queueList.RemoveAt(0);
            }
        }
        checkToggle();
    }

    private void checkToggle()
    {
        // A hide with entries still pending leaves the overlay up; a show while already active
        // changes nothing visible, but its entry has still been counted.
        if (toggle == false && queueList.Count == 0)
        {
            NGUITools.SetActive(loadingScreen, false);
            isActive = false;
        }

        if (toggle == true && isActive == false)
        {
            NGUITools.SetActive(loadingScreen, true);
            isActive = true;
        }
    }

    public void ButtonPressedRestart()
    {
        Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("connectionLostRestart", "connection");
        Singleton<DebugLogger>.Instance.HelpshiftLog("appAction", "RestartGame - From Connection lost restart screen");
        Singleton<ApplicationManager>.Instance.RestartGame();
    }

    public void ButtonPressedSupport()
    {
        Singleton<ApplicationManager>.Instance.OpenContactForm();
    }

    private void OnDestroy()
    {
        if (Singleton<TopBarController>.HasInstance())
            Singleton<TopBarController>.Instance.OnToggleLoadingEvent -= ToggleLoading;
    }

}
