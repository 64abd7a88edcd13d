/*
 * Rate-the-app popup, offered on every build platform except "facebook" and "standalone". Its text
 * depends on how many times it has been shown, and both buttons report the choice to
 * ApplicationManager before closing.
 */
using UnityEngine;

public class RateGameComponent : PopupBase
{
    public UILabel Message;

    public UILabel SubMessage;

    private string message1 = "rateus_content1";
    private string subMessage1 = "rateus_subcontent1";
    private string message2 = "rateus_content2";
    private string subMessage2 = "rateus_subcontent2";

    public override bool CustomCheck(object _object = null)
    {
        if (Singleton<YConfig>.Instance.Config.buildPlatform != "facebook" && Singleton<YConfig>.Instance.Config.buildPlatform != "standalone")
        {
            return true;
        }
        return false;
    }

    private void OnEnable()
    {
        // Only counts of 0 and 1 choose a text; a higher count keeps whatever the labels last
        // held.
        if (Singleton<ApplicationManager>.Instance.TimesRateShown == 0)
        {
            SetMessage(1);
        } else if (Singleton<ApplicationManager>.Instance.TimesRateShown == 1) {
            SetMessage(2);
        }
    }

    private void SetMessage(int _messageId)
    {
        switch (_messageId)
        {
            case 1:
                this.Message.text = Singleton<LocalizationController>.Instance.Localize(Message, message1);
                this.SubMessage.text = Singleton<LocalizationController>.Instance.Localize(SubMessage, subMessage1);
                break;

            case 2:
                this.Message.text = Singleton<LocalizationController>.Instance.Localize(Message, message2);
                this.SubMessage.text = Singleton<LocalizationController>.Instance.Localize(SubMessage, subMessage2);
                break;
        }
    }

    public void RateUsPressed()
    {
        // Records the app as rated, opens the configured appUrl, then closes.
        Singleton<ApplicationManager>.Instance.AppRated(true);
        Application.OpenURL(Singleton<YConfig>.Instance.Config.appUrl);
        Close(true);
    }

    public void ClosePressed()
    {
        // Dismissing records the app as not rated.
        Singleton<ApplicationManager>.Instance.AppRated(false);
        Close(true);
    }
}
