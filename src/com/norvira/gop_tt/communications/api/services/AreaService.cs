/*
 * Requests region data for a given region-list version hash. When a GetRegionData response arrives
 * on the shared response event, it is passed to OnRegionInformationRecieved if anyone has
 * subscribed; other cmd names are ignored.
 */
namespace com.norvira.gop_tt.communications.api.services {
    using System;

    public class AreaService : BaseService {
        public Action<JSONObject> OnRegionInformationRecieved;

        public override void OnSMFRespondsRecieved(JSONObject SMFObject) {
            base.OnSMFRespondsRecieved(SMFObject);

            string cmd = SMFObject["cmd"].str;

            switch (cmd) {
                case "GetRegionData":
                    if (this.OnRegionInformationRecieved != null) {
                        this.OnRegionInformationRecieved(SMFObject);
                    }
                    break;
            }
        }

        public void GetRegionData(string regionListVersionHash) {
            JSONObject obj = new JSONObject();
            obj.AddField("regionListVersionHash", regionListVersionHash);

            this.CallApi("v1.0/world/get-region-data.json", obj);
        }
    }
}
