/*
 * Poker connection meter with the same state and fill logic as the blackjack meter. It subscribes
 * to the events of its own table, found by the instance id of its root transform. The
 * weak-connection message here uses the same key as the error message.
 */
using com.norvira.gop_tt.communications.smartfox.services;
using UnityEngine;

using ConnectionState = com.norvira.gop_tt.communications.smartfox.services.BaseClientServerServiceComponent.ConnectionState;

public class ConnectionMeterPokerComponent : MonoBehaviour
{
    public UISprite frontSprite;    
    public Transform cross;
    float _value;

    public GameObject goMessage;
    public UILabel txtMessage;

    /// <summary>
    /// Starts OFFLINE, so response-time reports are ignored until a status report says ONLINE.
    /// </summary>
    public ConnectionState connectionState = ConnectionState.OFFLINE;

    private void Awake()
    {
        NGUITools.SetActive(goMessage, false);

        _value = 1f;
        cross.gameObject.SetActive(false);
        frontSprite.fillAmount = 1;
    }

    private void Start()
    {
        // Keying by the root's instance id keeps each table's meter on its own table's reports.
        Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnSfResponseTimeReport += OnConnectionChanged;
        Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnSfStatusReport += OnSfStatusReport;
    }

    void OnSfStatusReport(BaseClientServerServiceComponent.ConnectionState _connectionState)
    {
        connectionState = _connectionState;

        switch (connectionState)
        {
            case ConnectionState.ERROR:
            case ConnectionState.DISCONNECTED:
                cross.gameObject.SetActive(true);
                frontSprite.fillAmount = 0;

                NGUITools.SetActive(goMessage, true);
                txtMessage.text = Localization.Get("connection_status_2");
                break;
        }
    }

    void OnConnectionChanged(float connectionValue)
    {
        if (connectionState != ConnectionState.ONLINE)
        {
            return;
        }

        // Inverted into a quality score; for example 0.65 gives 0.35.
        _value = 1f - connectionValue;
        cross.gameObject.SetActive(false);

        // Below 0.7 the message shows; for example 0.35 shows it.
        if (_value < .7f)
        {
            NGUITools.SetActive(goMessage, true);
            txtMessage.text = Localization.Get("connection_status_2");
        }
        else
        {
            NGUITools.SetActive(goMessage, false);
        }

        // Same stepped fill as the blackjack meter; 0.35 falls under 0.4 and gives 0.2.
        if (_value == 0)
        {
            frontSprite.fillAmount = 0;
        }
        else if (_value < .4f)
        {
            frontSprite.fillAmount = .2f;
        }
        else if (_value < .7f)
        {
            frontSprite.fillAmount = .4f;
        }
        else if (_value < .85f)
        {
            frontSprite.fillAmount = .6f;
        }
        else if (_value < .95f)
        {
            frontSprite.fillAmount = .8f;
        }
        else
        {
            frontSprite.fillAmount = 1;
        }
    }

    void Update()
    {
    }

    void OnDestroy()
    {
    }
}
