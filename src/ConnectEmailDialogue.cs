/*
 * Popup offering to connect an email account; both buttons close it.
 */
using UnityEngine;

public class ConnectEmailDialogue : PopupBase
{
    public void ClosePressed()
    {
        Hide();       
    }

    public void ConnectPressed()
    {
        Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("ConnectEmail", "ConnectEmail", "SocialEngagement", "ConnectEmailPopup");
        Singleton<ConnectAccountController>.Instance.OpenEmailConnect();

        Hide();
    }

    private void Hide()
    {
        // Skips closing when the popup is already inactive.
        if (!NGUITools.GetActive(gameObject))
        {
            return;
        }

        Close(true);
    }
}
