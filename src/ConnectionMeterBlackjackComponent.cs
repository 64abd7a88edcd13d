/*
 * Blackjack connection meter that listens to BlackjackEventHandler. Status reports store the
 * connection state and, on error or disconnect, show a cross, an empty bar and a message.
 * Response-time reports are used only while ONLINE and set the bar to one of six fill levels.
 */
using com.norvira.gop_tt.communications.smartfox.services;
using UnityEngine;

using ConnectionState = com.norvira.gop_tt.communications.smartfox.services.BaseClientServerServiceComponent.ConnectionState;

public class ConnectionMeterBlackjackComponent : MonoBehaviour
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
        Singleton<BlackjackEventHandler>.Instance.OnSfResponseTimeReport += OnConnectionChanged;
        Singleton<BlackjackEventHandler>.Instance.OnSfStatusReport += OnSfStatusReport;
    }

    void OnSfStatusReport(BaseClientServerServiceComponent.ConnectionState _connectionState)
    {
        connectionState = _connectionState;

        // States other than ERROR and DISCONNECTED are only stored; the cross and message stay as
        // they were until the next response-time report.
        switch (connectionState)
        {
            case ConnectionState.ERROR:
            case ConnectionState.DISCONNECTED:
				cross.gameObject.SetActive (true);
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

		// connectionValue is inverted into a quality score: 0.2 gives 0.8.
		_value = 1f - connectionValue;
        cross.gameObject.SetActive(false);

        // Below 0.7 the weak-connection message shows; from 0.7 up it is hidden.
        if (_value < .7f)
        {
            NGUITools.SetActive(goMessage, true);
            txtMessage.text = Localization.Get("connection_status_1");
        }
        else
        {
            NGUITools.SetActive(goMessage, false);
        }

        // Stepped fill: 0 gives 0, under 0.4 gives 0.2, under 0.7 gives 0.4, under 0.85 gives 0.6,
        // under 0.95 gives 0.8, and anything else gives 1. For example 0.8 gives 0.6.
        if (_value == 0) {            
            frontSprite.fillAmount = 0;
        } else if (_value < .4f) {
            frontSprite.fillAmount = .2f;
        } else if (_value < .7f) {
            frontSprite.fillAmount = .4f;
        } else if (_value < .85f) {
            frontSprite.fillAmount = .6f;
        } else if (_value < .95f) {
            frontSprite.fillAmount = .8f;
        } else {
            frontSprite.fillAmount = 1;
        }
	}

	void Update () 
	{
  	}

    void OnDestroy()
    {
        // Unsubscribes only when the event handler still reports an instance.
        if (Singleton<BlackjackEventHandler>.HasInstance())
        {
            Singleton<BlackjackEventHandler>.Instance.OnSfResponseTimeReport -= OnConnectionChanged;
            Singleton<BlackjackEventHandler>.Instance.OnSfStatusReport -= OnSfStatusReport;
        }
    }
}
