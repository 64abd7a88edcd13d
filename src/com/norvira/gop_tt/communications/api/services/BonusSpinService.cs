/*
 * Fetches bonus-spin info and triggers a spin, each with an empty payload. Matching responses are
 * forwarded to OnSpinDataReceived or OnSpinStart, and neither delegate is given a cmdId.
 */
namespace com.norvira.gop_tt.communications.api.services
{
    using System;

    public class BonusSpinService : BaseService
    {
        public Action<JSONObject> OnSpinDataReceived;
        public Action<JSONObject> OnSpinStart;

        public void GetSpinInfo()
        {
            JSONObject obj = new JSONObject();
            CallApi("v1.0/BonusSpin/get-bonus-spin-info.json", obj);
        }

        public void DoSpin()
        {
            JSONObject obj = new JSONObject();
            CallApi("v1.0/BonusSpin/do-spin.json", obj);
        }

        public override void OnSMFRespondsRecieved(JSONObject SMFObject)
        {
            base.OnSMFRespondsRecieved(SMFObject);

            string cmd = SMFObject["cmd"].str;

            switch (cmd)
            {
                case "GetBonusSpinInfo":
                    OnSpinDataReceived?.Invoke(SMFObject);
                    break;
                case "DoSpin":
                    OnSpinStart?.Invoke(SMFObject);
                    break;
            }
        }
    }
}
