using UnityEngine;

namespace com.norvira.gop_tt.communications.api.services
{
	/// <summary>
	/// Sends poker table requests and hands the replies to OnPlayGame, OnPlayGameNow and
	/// OnSaloonMaintenance.
	/// </summary>
	public class PokerService : BaseService
	{
		
		/// <summary>
		/// Called when we recieve a response from the server when joining a pokergame
		/// </summary>
		public System.Action<JSONObject,int>	OnPlayGame;

		/// <summary>
		/// Called when we recieve a response from the server when joining a play now game
		/// </summary>
		public System.Action<JSONObject>	OnPlayGameNow;

		/// <summary>
		/// Called when we recieve a response from the server when saloon is in maintenance mode
		/// </summary>
		public System.Action<JSONObject>	OnSaloonMaintenance;

		//==================================================================================
		
		public int PlayGame(int locationId, long buyin, int privacyLevel=0, string ignoreGame="")
		{
			var inputObject = new JSONObject();
			inputObject.AddField("locationId",locationId);
			inputObject.AddField("buyin",buyin);
			inputObject.AddField("privacyLevel",privacyLevel);
			inputObject.AddField("ignoreGame",ignoreGame);
			// The returned value is meant to match the cmdId that comes back with OnPlayGame.
			return CallApi("v1.0/poker/play-game.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void PlayNow(long chips, int level, int privacyLevel=0)
		{
			var inputObject = new JSONObject();
			inputObject.AddField("chips",chips);
			inputObject.AddField("level",level);
			inputObject.AddField("privacyLevel",privacyLevel);
			CallApi("v1.0/poker/play-now.json", inputObject,  "processing_request_failed", 20, false);
		}

		/// <summary>
		/// Uses the same endpoint as PlayGame, but names a table by "id" instead of choosing one by
		/// location.
		/// </summary>
		public int JoinGame(string gameId, long buyin)
		{
			var inputObject = new JSONObject();
			inputObject.AddField("id",gameId);
			inputObject.AddField("buyin",buyin);
			return CallApi("v1.0/poker/play-game.json", inputObject,  "processing_request_failed", 20, false);
		}
		
		public override void OnSMFRespondsRecieved (JSONObject SMFObject)
		{
			base.OnSMFRespondsRecieved (SMFObject);
			var cmd = SMFObject ["cmd"].str;
			// A missing "cmdId" becomes -1, so listeners cannot match such a reply to a request.
			int cmdId = SMFObject.HasField("cmdId") ? (int)SMFObject["cmdId"].n : -1;
			switch(cmd)
			{
			case "PlayPokerGame":
			{
				Debug.Log("Play Poker");
				if(this.OnPlayGame!=null)
					this.OnPlayGame(SMFObject,cmdId);
			}
				break;
			case "PlayNow":
			{
				Debug.Log("Play Poker Now");
				if(this.OnPlayGameNow!=null)
					this.OnPlayGameNow(SMFObject);
			}
				break;
			// This case is reached only when the server itself sends a reply with this cmd. No
			// request in this class asks for it.
			case "OnSaloonMaintenance":
			{
				if(this.OnSaloonMaintenance!=null)
					this.OnSaloonMaintenance(SMFObject);
			}
				break;
			}
		}

	}
}
