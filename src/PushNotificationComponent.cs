/*
 * Popup asking whether to enable push notifications, showing one of three fixed prompts. It is
 * withheld on "amazon_kindle" devices, and a yes registers through ApplicationManager.
 */
using UnityEngine;

public class PushNotificationComponent : PopupBase
{
    public UILabel Message;

    private string message1 = "Would you like to know every time you can collect free chips?";
    private string message2 = "Win BIG prizes!\nWant to know when a tournament starts?";
    private string message3 = "You are a high-roller!\nWant to know when there is a great deal on chips and gold?";

    private void Start()
    {
        // Start runs once before the first frame update, so a SetMessage call made earlier is
        // overwritten with message1.
        Message.text = message1;
    }

    public override bool CustomCheck(object _object = null)
    {
        if (Singleton<YConfig>.Instance.Config.deviceProvider == "amazon_kindle")
        {
            return false;
        }

        return base.CustomCheck(_object);
    }

    public void SetMessage(int _messageId)
    {
        // Ids other than 1, 2 and 3 leave the current text.
        switch (_messageId)
        {
            case 1:
                this.Message.text = message1;
                break;

            case 2:
                this.Message.text = message2;
                break;

            case 3:
                this.Message.text = message3;
                break;
        }
    }

    public void YesPressed()
    {
        Singleton<ApplicationManager>.Instance.RegisterForPushNotification();
        // Deactivates the GameObject directly instead of going through Close.
        NGUITools.SetActive(this.gameObject, false);
    }

    public void ClosePressed()
    {
        Close(true);
    }
}
