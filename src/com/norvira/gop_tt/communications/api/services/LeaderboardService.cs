/*
 * Requests leaderboard data using the token and userId read from UserGameInfo at call time.
 * getLeaderboards responses are sent with their cmdId to OnLeaderboardDataReceived.
 */
namespace com.norvira.gop_tt.communications.api.services
{
    using System;

    public class LeaderboardService : BaseService
    {
        public Action<int,JSONObject> OnLeaderboardDataReceived;

        public int GetLeaderboardData()
        {
            JSONObject obj = new JSONObject();
            obj.AddField("token", Singleton<UserGameInfo>.Instance.token);
            obj.AddField("userId", Singleton<UserGameInfo>.Instance.userId);

            return CallApi("v1.0/leaderboard/get-leaderboards.json", obj);
        }

        public override void OnSMFRespondsRecieved(JSONObject SMFObject)
        {
            base.OnSMFRespondsRecieved(SMFObject);

            string cmd = SMFObject["cmd"].str;
            int cmdId = !SMFObject.HasField("cmdId") ? -1 : (int) SMFObject["cmdId"].n;
            
            // Because every service sees every response, this logs every cmd the client receives.
            UnityEngine.Debug.Log("CMD RECEIVED LeaderboardService: " + cmd);

            // Matching is case-sensitive, so the GetLeaderboards responses handled by
            // BigWinService never reach this case.
            switch (cmd) {
                case "getLeaderboards":
                    OnLeaderboardDataReceived?.Invoke(cmdId, SMFObject);
                    break;
            }
        }
    }
}
