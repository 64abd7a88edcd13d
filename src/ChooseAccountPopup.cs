/*
 * Shows two account choices from a JSON payload, records which one the user picks, and on Continue
 * queues a confirmation popup that carries the payload and the pick. The answer comes back through
 * the controller's OnAccountChoosenConfirmed event, which Awake subscribes to. On success, the
 * picked account and the verification token go to ChooseProfile; on cancel, only an analytics
 * event is sent. CustomStart must run before ContinuePressed, because it fills data and
 * verificationToken.
 */
using System.Collections.Generic;

public class ChooseAccountPopup : PopupBase
{
    public delegate void OnConfirm(bool confirmed);

    public UILabel txtWarningContent;
    public ChooseAccountSelectionButton button1;
    public ChooseAccountSelectionButton button2;

    public event OnConfirm OnConfirmResponseEvent;


    private string token;
    private JSONObject data;
    private JSONObject choosenUserData;
    private string verificationToken;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void Awake()
    {
        button1.buttonToggled += OnButtonToggled;
        button2.buttonToggled += OnButtonToggled;
        // Both buttons report to the same handler, so the popup alone decides which one is shown
        // as selected.
        Singleton<ConnectAccountController>.Instance.OnAccountChoosenConfirmed += OnConfirmResponse;
    }

    void OnDestroy()
    {
        // Unsubscribes only while the controller still exists, so teardown does not depend on it.
        if (Singleton<ConnectAccountController>.HasInstance())
            Singleton<ConnectAccountController>.Instance.OnAccountChoosenConfirmed -= OnConfirmResponse;
    }


    public void ContinuePressed()
    {
        Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("ChooseProfile_ContinuePressed", "Connect_" + Singleton<ConnectAccountController>.Instance.lastConnectProvider);
        Dictionary<string, JSONObject> dic = new Dictionary<string, JSONObject>();
        dic.Add("data", data);
        dic.Add("choosenUserData", choosenUserData);
        Singleton<PopupManager>.Instance.AddToQueue("ChooseAccountConfirm", dic, true);
    }

    public void OnConfirmResponse(bool succes)
    {
        if (succes)
        {
            Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("ChooseProfile_OnConfirmResponse_Confirmed", "Connect_" + Singleton<ConnectAccountController>.Instance.lastConnectProvider);
            Singleton<ConnectAccountController>.Instance.ChooseProfile(choosenUserData, verificationToken);
        }
        else
        {
            Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("ChooseProfile_OnConfirmResponse_canceled", "Connect_" + Singleton<ConnectAccountController>.Instance.lastConnectProvider);
        }
    }

    public override void CustomStart(object _object = null)
    {
        data = (JSONObject) _object;
        // Only the first two entries are shown, so the payload must hold at least two accounts.
        List<JSONObject> accounts = data["userObjects"].list;
        verificationToken = data["verificationToken"].str;

        // Passing true makes button1 raise buttonToggled, so choosenUserData starts as the first
        // account.
        button1.InitInfo(accounts[0], true); 
        button2.InitInfo(accounts[1], false);

        base.CustomStart(_object);
    }

    public void OnButtonToggled(ChooseAccountSelectionButton obj, JSONObject userData)
    {
        // Both check marks are cleared before the sender is selected, so exactly one stays marked.
        button2.DeSelect();
        button1.DeSelect();
        choosenUserData = userData;
        obj.Select();
    }

    public void ClosePopup()
    {
        Close();
    }
}
