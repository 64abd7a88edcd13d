/*
 * Client for achievement, referral and coupon calls. Each request method packs its arguments into
 * a JSONObject and hands it to CallApi along with a fixed endpoint path. OnSMFRespondsRecieved
 * later turns server responses into calls on the matching public delegate. Requests and responses
 * are linked only by the cmd name the server sends back, plus the cmdId that is passed to
 * OnRedeemCoupon.
 */
using UnityEngine;

namespace com.norvira.gop_tt.communications.api.services
{
    using System;

    public class AchievementService : BaseService
    {
        public Action<JSONObject> OnAchievementDataRecieved;
        public Action<JSONObject> OnAchievementProgressionRecieved;
        public Action<JSONObject> OnAchievementClaimed;

        public Action<JSONObject> OnReferralDataRecieved;
        public Action<JSONObject> OnReferralAchievementClaimed;
        public Action<int, JSONObject> OnRedeemCoupon;

        public void GetAchievementInfo()
        {
            JSONObject obj = new JSONObject();
            CallApi("v1.0/achievement/get-achievements.json", obj);
        }

        public void ClaimAchievement(int achievementId)
        {
            JSONObject obj = new JSONObject();
            obj.AddField("achievementId", achievementId);

            CallApi("v1.0/achievement/claim-achievement.json", obj);
        }
        
        public void GetReferralData()
        {
            JSONObject obj = new JSONObject();
            CallApi("v1.0/achievement/get-referral-achievements.json", obj);
        }

        public void ClaimReferralReward(int _achievementId, int _friendId)
        {
            JSONObject obj = new JSONObject();
            obj.AddField("achievementId", _achievementId);
            obj.AddField("friendId", _friendId);

            CallApi("v1.0/achievement/claim-referral-achievement.json", obj);
        }

        /// <summary>
        /// achievementKey is sent under the field name achievementType and increment under amount.
        /// </summary>
        public void SetSocialAchievement(string achievementKey, int increment)
        {
            JSONObject obj = new JSONObject();
            obj.AddField("achievementType", achievementKey);
            obj.AddField("amount", increment);

            CallApi("v1.0/achievement/set-social-achievement.json", obj);
        }

        /// <summary>
        /// Unlike the other request methods in this class, this one returns CallApi's integer
        /// result to its caller.
        /// </summary>
        public int ClaimCoupon(string _coupon)
        {
            JSONObject obj = new JSONObject();
            obj.AddField("couponCode", _coupon);

            return CallApi("v1.0/coupon/redeem-coupon.json", obj);
        }

        /// <summary>
        /// Every service receives every response, so this switch picks out only its own cmd names.
        /// An unlisted cmd, or a delegate with no subscribers, does nothing.
        /// </summary>
        public override void OnSMFRespondsRecieved(JSONObject SMFObject)
        {
            base.OnSMFRespondsRecieved(SMFObject);

            string cmd = SMFObject["cmd"].str;
            // A response without cmdId yields -1, and a numeric cmdId is truncated to int.
            int cmdId = !SMFObject.HasField("cmdId") ? -1 : (int) SMFObject["cmdId"].n;

            switch (cmd)
            {
                case "GeReferralAchievements":
                    OnReferralDataRecieved?.Invoke(SMFObject);
                    break;
                case "GetAchievements":
                    OnAchievementDataRecieved?.Invoke(SMFObject);
                    break;
                case "AchievementProgress":
                    OnAchievementProgressionRecieved?.Invoke(SMFObject);
                    break;    
                case "ClaimAchievement":
                    OnAchievementClaimed?.Invoke(SMFObject);
                    break;
                case "ClaimReferralAchievement":
                    OnReferralAchievementClaimed?.Invoke(SMFObject);
                    break;
                case "RedeemCoupon":
                    OnRedeemCoupon?.Invoke(cmdId, SMFObject);
                    break;
            }
        }
    }
}
