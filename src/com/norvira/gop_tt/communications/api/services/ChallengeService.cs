/*
 * Fetches the player's challenge info, claims its reward and buys admission, returning CallApi's
 * result from each call. Responses are routed by cmd to three delegates.
 */
namespace com.norvira.gop_tt.communications.api.services
{
    using System;

    public class ChallengeService : BaseService
    {
        public Action<JSONObject> OnChallengeDataReceived;
        public Action<JSONObject> OnRewardClaimed;
        public Action<JSONObject> OnChallengeAdmissionResponse;

        public int GetChallengeInfo()
        {
            JSONObject obj = new JSONObject();
            return CallApi("v1.0/ThreeStrikeChallenge/get-user-challenge-info.json", obj);
        }

        public int ClaimReward()
        {
            JSONObject obj = new JSONObject();
            return CallApi("v1.0/ThreeStrikeChallenge/claim-reward.json", obj);
        }

        public int BuyAdmission(int challengeId)
        {
            JSONObject obj = new JSONObject();
            obj.AddField("challengeId", challengeId);
            // The admission request always sends userToken as false.
            obj.AddField("userToken", false);

            return CallApi("v1.0/ThreeStrikeChallenge/buy-challenge-admission.json", obj);
        }

        public override void OnSMFRespondsRecieved(JSONObject SMFObject)
        {
            base.OnSMFRespondsRecieved(SMFObject);

            string cmd = SMFObject["cmd"].str;

            // Response cmd names differ from the endpoint names: buying answers as
            // BuyThreeStrikeChallengeAdmission and claiming as ThreeStrikeTournamentClaimReward.
            switch (cmd)
            {
                case "BuyThreeStrikeChallengeAdmission":
                    OnChallengeAdmissionResponse?.Invoke(SMFObject);
                    break;
                case "GetUserChallengeInfo":
                    OnChallengeDataReceived?.Invoke(SMFObject);
                    break;
                case "ThreeStrikeTournamentClaimReward":
                    OnRewardClaimed?.Invoke(SMFObject);
                    break;
            }
        }
    }
}
