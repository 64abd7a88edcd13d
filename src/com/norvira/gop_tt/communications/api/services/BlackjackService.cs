/*
 * Starts a blackjack game at a location. PlayBlackjackGame responses are forwarded to OnPlayGame
 * together with their cmdId, or -1 when the response has none.
 */
namespace com.norvira.gop_tt.communications.api.services
{
    using System;

    public class BlackjackService : BaseService
    {
        public Action<JSONObject, int> OnPlayGame;

        /// <summary>
        /// Returns CallApi's result, and the game id is sent as a string under the field id.
        /// </summary>
        public int PlayGame(int locationId, string gameId)
        {
            JSONObject obj = new JSONObject();
            obj.AddField("locationId", locationId);
            obj.AddField("id", gameId);

            return CallApi("v1.0/blackjack/play-game.json", obj);
        }

        public override void OnSMFRespondsRecieved(JSONObject SMFObject)
        {
            base.OnSMFRespondsRecieved(SMFObject);

            string cmd = SMFObject["cmd"].str;
            int cmdId = !SMFObject.HasField("cmdId") ? -1 : (int) SMFObject["cmdId"].n;

            switch (cmd)
            {
                case "PlayBlackjackGame":
                    OnPlayGame?.Invoke(SMFObject, cmdId);
                    break;
            }
        }
    }
}
