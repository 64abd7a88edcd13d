/*
 * Popup offering to connect Facebook for a chip bonus, with the bonus amount filled into localized
 * text.
 */
using UnityEngine;

public class ConnectToFaceBookDialogue : PopupBase
{
    public UILabel fbBonusAmountLabel;
    
    private void OnEnable()
    {
        var content1 = Localization.Get("connectfb_content1");
        // Every "*" in the text becomes the bonus with group separators from the current culture,
        // for example 25000 becomes "25,000".
        content1 = content1.Replace("*", string.Format("{0:n0}", Singleton<UserGameInfo>.Instance.faceBookBonusChips));
        fbBonusAmountLabel.text = content1;
    }

    public void ClosePressed()
    {
        Hide();       
    }

    public void ConnectPressed()
    { 
        ConnectFacebook();

        Hide();
    }

    public void ConnectFacebook()
    {        
        Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("ConnectToFacebook", "ConnectToFacebook", "SocialEngagement", "ConnectToFacebookPopup");
        Singleton<ConnectAccountController>.Instance.ConnectFacebook();
    }

    private void Hide()
    {
        // Skips closing when the popup is already inactive, so a second press does not close it
        // twice.
        if (!NGUITools.GetActive(gameObject))
        {
            return;
        }
        Close(true);
    }    
}
