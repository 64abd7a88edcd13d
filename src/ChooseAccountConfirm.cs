using System.Collections.Generic;

/// <summary>
/// Asks to confirm the profile picked in the choose-account popup, which then keeps only that profile. The answer goes
/// to ConnectAccountController.OnAccountChoosenConfirmed, true on confirm and false on cancel.
/// </summary>
public class ChooseAccountConfirm : PopupBase
{
    public UILabel txtName;

    /// <summary>
    /// Takes the choose-account popup's {data, choosenUserData}; the chosen profile's name is shown.
    /// </summary>
    public override void CustomStart(object _object = null)
    {
        Dictionary<string, JSONObject> dic = (Dictionary<string, JSONObject>)_object;
        txtName.text = dic["choosenUserData"]["nickname"].str;
    }

    public void ConfirmPressed()
    {
        answer(true);
    }

    public void CancelPressed()
    {
        answer(false);
    }

    private void answer(bool confirmed)
    {
        Close();
        if (Singleton<ConnectAccountController>.Instance.OnAccountChoosenConfirmed != null)
        {
            Singleton<ConnectAccountController>.Instance.OnAccountChoosenConfirmed(confirmed);
        }
    }
}
