/*
 * Shows a blocking connection dialog. Init pauses ExternalCommunicator and fills in the texts for
 * the chosen DialogType, and Update then spins a sprite each frame while the dialog is shown.
 */
using UnityEngine;
using com.norvira.gop_tt.communications.api;

public class ConnectionDialogComponent : MonoBehaviour
{
    public enum DialogType
    {
        ConnectionLost,
        NoConnection
    }

    public UILabel title;
    public UILabel subtitle;
    public UILabel bottomText;

    public Transform retryButton;

    public Transform connectionLostSprite;
    public Transform connectionSprite;

    int timer = 0;
    Vector3 rotation;
    bool init = false;

    /// <summary>
    /// Frames to wait between spinner steps.
    /// </summary>
    int cooldown = 5;

    string gameId;
    string uid;

    private void Awake()
    {
    }

    /// <summary>
    /// Does nothing when the dialog is already showing, so only the first timeout message is kept.
    /// </summary>
    public void OnConnectionLost(string methodName)
    {
        if (gameObject.activeSelf)
        {
            return;
        }

        gameObject.SetActive(true);

        Init(DialogType.ConnectionLost, "Service Timeout : " + methodName);
    }

    /// <summary>
    /// Unlike OnConnectionLost, this path re-initializes even if the dialog is already active. It
    /// stores the game id and user id first.
    /// </summary>
    public void SmartfoxConnectionError(string _gameId, string _uid)
    {
        gameId = _gameId;
        uid = _uid;
        gameObject.SetActive(true);
        Init(DialogType.ConnectionLost, "SmartfoxConnectionError");
    }

    private void OnDestroy()
    {
        if (Singleton<ExternalCommunicator>.HasInstance())
        {
            Singleton<ExternalCommunicator>.Instance.OnConnectionLost -= OnConnectionLost;
        }
    }

    public void Init(DialogType type, string message)
    {
        init = true;

        // Every Init pauses the communicator, whichever dialog type is chosen.
        Singleton<ExternalCommunicator>.Instance.Pause();

        switch (type)
        {
            case DialogType.ConnectionLost:
                title.text = "Connection Lost";
                subtitle.text = message;
                bottomText.text = "Try finding a steady connection!";
                break;
            case DialogType.NoConnection:
                title.text = "No Connection";
                subtitle.text = "Internet connection could not be found,\nIt's required to play";
                bottomText.text = "Try finding a steady connection!";
                break;
        }
    }

    /// <summary>
    /// Timer runs 0 to 5, so the sprite turns once every 6 frames by 45 degrees. The speed follows
    /// frame rate, and the first applied angle is 0 because the step is set before it is
    /// decremented.
    /// </summary>
    private void Update()
    {
        if (init == true)
        {
            if (timer >= cooldown)
            {
                connectionSprite.localEulerAngles = rotation;
                rotation.z -= 45;
                timer = 0;
            }
            else
            {
                timer++;
            }
        }
    }
}
