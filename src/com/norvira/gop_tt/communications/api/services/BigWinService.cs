/*
 * Requests BigWin leaderboards, the event list, cooldown removal and admission checks. Each id is
 * sent as a string. Responses are routed by their cmd name to the matching public delegate.
 */
namespace com.norvira.gop_tt.communications.api.services
{
    using System;

    public class BigWinService : BaseService
    {
        public LeaderboardDelegate OnLeaderBoardReceived;
        public Action<JSONObject> OnBigWinListReceived;
        public Action<JSONObject> OnCooldownRemoved;
        public Action<JSONObject> OnAdmissionChecked;

        public delegate int LeaderboardDelegate(int _callId, JSONObject _obj);

        /// <summary>
        /// Returns CallApi's result. limit defaults to 10 entries.
        /// </summary>
        public int GetLeaderBoard(int bigWinId, int limit = 10)
        {
            JSONObject obj = new JSONObject();
            // The id is sent under bigWinId here, but under eventId in the cooldown calls below.
            obj.AddField("bigWinId", bigWinId.ToString());
            obj.AddField("limit", limit);

            return CallApi("v1.0/bigwin/get-leaderboards.json", obj);
        }

        public void GetBigwinEventList()
        {
            JSONObject obj = new JSONObject();

            CallApi("v1.0/bigwin/get-bigwin-event-list.json", obj);
        }

        public void RemoveCooldown(int bigWinId)
        {
            JSONObject obj = new JSONObject();
            obj.AddField("eventId", bigWinId.ToString());

            CallApi("v1.0/bigwin/remove-cooldown.json", obj);
        }

        public void CheckAdmission(int bigWinId)
        {
            JSONObject obj = new JSONObject();
            obj.AddField("eventId", bigWinId.ToString());

            CallApi("v1.0/bigwin/check-admission-cooldown.json", obj);
        }

        public override void OnSMFRespondsRecieved(JSONObject SMFObject)
        {
            base.OnSMFRespondsRecieved(SMFObject);

            string cmd = SMFObject["cmd"].str;
            int cmdId = !SMFObject.HasField("cmdId") ? -1 : (int) SMFObject["cmdId"].n;

            // Both the CheckAdmission and CheckAdmissionCooldown responses reach
            // OnAdmissionChecked, so its listeners must handle either one. The leaderboard
            // delegate gets cmdId, or -1 when it is absent, and the int it returns is discarded.
            switch (cmd)
            {
                case "GetLeaderboards":
                    OnLeaderBoardReceived?.Invoke(cmdId, SMFObject);
                    break;
                case "GetBigwinEventList":
                    OnBigWinListReceived?.Invoke(SMFObject);
                    break;
                case "RemoveCooldown":
                    OnCooldownRemoved?.Invoke(SMFObject);
                    break;
                case "CheckAdmission":
                    OnAdmissionChecked?.Invoke(SMFObject);
                    break;
                case "CheckAdmissionCooldown":
                    OnAdmissionChecked?.Invoke(SMFObject);
                    break;
            }
        }
    }
}
