using System;

using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Requests;
using Sfs2X.Util;
using Sfs2X.Exceptions;
using Sfs2X.Entities.Data;


namespace com.norvira.gop_tt.communications.smartfox.services {
	/// <summary>
	/// A service specific for the Blackjack
	/// it will send commands and recieve responces from server
	/// </summary>
	public class BlackjackClientServerServiceComponent:BaseClientServerServiceComponent {

        /// <summary>
        /// Try a "hit", that is, draw one card from the shoe.
        /// </summary>
        private const string HIT = "hit";
        /// <summary>
        /// Try to split a hand into two separate hands, if there is a card pair and the amount.
        /// </summary>
        private const string SPLIT = "split";
        /// <summary>
        /// The dealer takes his turn, following house rules.
        /// </summary>
        private const string DEALER_CARDS = "dealer_cards";
        /// <summary>
        /// Initialize for another round.
        /// </summary>
        private const string INIT_ROUND = "init_round";
        /// <summary>
        /// Double the bets. Player is only allowed to do this if they have two cards.
        /// </summary>
        private const string DOUBLE = "double";
        /// <summary>
        /// Prompt for the next action after a turn.
        /// </summary>
        private const string NEXT_ACTION = "next_action";
        /// <summary>
        /// End a round and calculate wins and losses.
        /// </summary>
        private const string END_ROUND = "end_round";
        /// <summary>
        /// Initialize the table for bets.
        /// </summary>
        private const string INIT_ROOM = "initRoom";
        /// <summary>
        /// Ask for the players bet  
        /// </summary>
        private const string ASK_BET = "ask_bet";
        /// <summary>
        /// Notify that room was joined
        /// (not required at the moment)
        /// </summary>
        private const string ON_ROOM_JOINED = "onRoomJoined";
        /// <summary>
        /// Notify that a player just added to the seat
        /// (not required at the moment)
        /// </summary>
        private const string ON_PLAYER_ADD_TO_SEAT = "UserJoined";

        /// <summary>
        /// Request to confirm successful exit of table
        /// </summary>
        private const string ON_EXIT_ROOM_REQUEST = "ExitRoomRequest";
        /// <summary>
        /// Not required at the moment
        /// </summary>
        private const string ON_PLAYER_LEAVES = "LeaveGame";
        /// <summary>
        /// Responding with any error events
        /// </summary>
        private const string ON_ERROR = "Error";
        /// <summary>
        /// Notify achievements
        /// </summary>
        private const string ON_UPDATE_ACHIEVEMENT = "AchievementProgress";
        /// <summary>
        /// To notify server maintenance
        /// </summary>
        private const string ON_MAINTENANCE_MODE = "Maintance";

        /// <summary>
        /// These events are raised only for responses whose sourceRoom equals this component's
        /// roomId.
        /// </summary>
        public event Action<JSONObject> OnPlayerAddedToSeat;
        public event Action<JSONObject> OnHit;
        public event Action<JSONObject> OnSplit;
        public event Action<JSONObject> OnDealerCards;
        public event Action<JSONObject> OnInitRound;
        public event Action<JSONObject> OnDouble;
        public event Action<JSONObject> OnNextAction;
        public event Action<JSONObject> OnEndRound;

        public event Action<JSONObject> OnInitRoom;
        public event Action<JSONObject> OnAskBet;
        public event Action<JSONObject> OnExitRoomRequest;
        /// <summary>
        /// These two events carry no payload, unlike the rest.
        /// </summary>
        public event Action OnRoomJoined;
        public event Action OnPlayerLeaves;
        public event Action<JSONObject> OnError;
        public event Action<JSONObject> OnUpdateAchievement;

        public event Action<JSONObject> OnMaintenanceMode;

		/// <summary>
		/// Instantiate the game settings after 
		/// the user is added to the room
		/// </summary>
		public override void init () {
			// Subscribe to public messages before the base initialisation runs.
			sfs.AddEventListener (SFSEvent.PUBLIC_MESSAGE, OnPublicMessageRecieved);
			base.init ();

		}
		

        /// <summary>
        /// Listner event to process the request from server
        /// </summary>
        /// <param name="e">Event from the server</param>
        public void OnPublicMessageRecieved(BaseEvent e) {
			string message = (string)e.Params ["message"];
			SFSObject data = (SFSObject)e.Params ["data"];
		}

        /// <summary>
        /// Listner event to process the request from server
        /// </summary>
        /// <param name="e">Event from the server</param>
        public override void OnExtensionResponse(BaseEvent e) {
			// The base handler runs first and receives every extension response, before the room
			// filter below.
			base.OnExtensionResponse (e);
			string cmd 		= (string)e.Params["cmd"];
			SFSObject data 	= (SFSObject)e.Params["params"];
			string sourceRoom = (string)data.GetUtfString("sourceRoom");
			JSONObject jsonObject = new JSONObject(data.GetUtfString("jsonformat"));

			UnityEngine.Debug.Log ("<color=green>CMD:" + cmd + "</color>");
			UnityEngine.Debug.Log ("data:" + data.GetUtfString ("jsonformat"));
	
			// Responses tagged with any other room are dropped here, but only after the base
			// handler and the logging above have already seen them. The JSON payload is also
			// parsed for every response, including those about to be dropped.
			if (sourceRoom != roomId) {
				return;
			}

			// The cmd strings must match the server's names exactly, including the differing case
			// styles. An unknown cmd falls through to default and is ignored. A known cmd with no
			// subscribers is also dropped without notice.
			switch (cmd) {
			case ON_ERROR:
				if (OnError != null) {
					OnError (jsonObject);
				}
				break;
			case ON_PLAYER_ADD_TO_SEAT:
				if (OnPlayerAddedToSeat != null) {
					OnPlayerAddedToSeat (jsonObject);
				}
				break;
			// OnRoomJoined and OnPlayerLeaves are raised without arguments, so subscribers never
			// see the parsed payload for these two commands.
			case ON_ROOM_JOINED:
				if (OnRoomJoined != null) {
					OnRoomJoined ();
				}
				break;
           
            case ASK_BET:
                if (OnAskBet != null)
                {
                    OnAskBet(jsonObject);
                }
                break;
			case INIT_ROUND:
				if (OnInitRound != null) {
					OnInitRound (jsonObject);
				}
				break;
			case INIT_ROOM:
				if (OnInitRoom != null) {
					OnInitRoom(jsonObject);
				}
				break;
            case NEXT_ACTION:
                if (OnNextAction != null)
                {
                    OnNextAction(jsonObject);
                }
                break;
            case DOUBLE:
                if (OnDouble != null)
                {
                    OnDouble(jsonObject);
                }
                break;
            case HIT:
                if (OnHit != null) {
                    OnHit(jsonObject);
                }
                break;
            case SPLIT:
                if (OnSplit != null)
                {
                    OnSplit(jsonObject);
                }
                break;		
			case END_ROUND:
				if (OnEndRound != null) {
					OnEndRound (jsonObject);
				}
				break;
            case DEALER_CARDS:
                if (OnDealerCards != null) {
                    OnDealerCards(jsonObject);
                }
                break;
			case ON_EXIT_ROOM_REQUEST:
				if (OnExitRoomRequest != null) {
					OnExitRoomRequest (jsonObject);
				}
				break;
			case ON_PLAYER_LEAVES:
				if (OnPlayerLeaves != null) {
					OnPlayerLeaves ();
				}
				break;
			case ON_UPDATE_ACHIEVEMENT:
				if (OnUpdateAchievement != null) {
					OnUpdateAchievement (jsonObject);
				}
				break;
			case ON_MAINTENANCE_MODE:
				if (OnMaintenanceMode != null) {
					OnMaintenanceMode (jsonObject);
				}
                break;
            default:
				break;
			}

		}
		
		/// <summary>
		/// Notifying the server that the user wants to exit blackjack.
		/// </summary>
        public void RequestExitBlackjack() {
			// The payload starts empty. The request name carries the meaning, and sendRequest adds
			// the user fields.
			SFSObject sfso = new SFSObject ();
            sendRequest(sfso, "requestExitBlackjack");
		}

        /// <summary>
        /// sending the server when chips are successfully bought to update the chip count
        /// </summary>
        public void ProcessChipsBought()
        {
			SFSObject sfso = new SFSObject();
            sendRequest(sfso, "processBoughtChips");
        }

        /// <summary>
        /// sending the server when user decides to leave using exit button
        /// </summary>
        public void RequestToLeave()
        {
			SFSObject sfso = new SFSObject ();
			sendRequest(sfso,"handleExitGame");
		}

        /// <summary>
        /// sending the server the request for room entry
        /// </summary>
        /// <param name="deltaSessionID">unique SESSION ID for the login</param>
        /// <param name="locationName">Room Name</param>
        /// <param name="locationUid">Corridor UID name</param>
        /// <param name="templateId">palyer template ID</param> 
        /// <param name="doubleXp">if the double coints is enabled</param>
        /// <param name="chosenBetsConfig">Bet the user wanted to play with - the amount - Set only for QUICK JOIN</param> 
        public void SendReadyToSit(string deltaSessionID,string locationName,string locationUid,string templateId,bool doubleXp,int chosenBetsConfig)
        {
			SFSObject sfso = new SFSObject ();
			sfso.PutUtfString("deltaSessionID",deltaSessionID);
			sfso.PutUtfString("locationName",locationName);
			sfso.PutUtfString("locationUid",locationUid);
			sfso.PutUtfString("templateId",templateId);
            sfso.PutBool("doubleXp", doubleXp);
            // Always sent as true, whatever the caller passes in.
            sfso.PutBool("canReconnect", true);//Temporarily on all times
			// chosenBetsConfig is sent on every join, not only on quick join.
			sfso.PutInt("chosenBetsConfig", chosenBetsConfig);
			sendRequest(sfso, "readyToPlay");
		}

        /// <summary>
        /// Process action is used to notify to the server on the action the player took
        /// action - card draw, split, etc
        /// </summary>
        /// <param name="action">which action the user took</param>
        /// <param name="handId">which hand the user is playing on</param>
        /// <param name="betAmount">bet amount the user is playing with</param>
        public void ProcessAction(string action, int handId, double betAmount) {
            UnityEngine.Debug.Log("ProcessAction: " + action);

            SFSObject sfso = new SFSObject();
            // handId tells the server which of the player's hands the action applies to.
            sfso.PutInt("handId", handId);
            // betAmount goes out as a double, so fractional amounts reach the server unchanged.
            sfso.PutDouble("betAmount", betAmount);
            sfso.PutUtfString("action", action);

            sendRequest(sfso, "processAction");

        }

		/// <summary>
		/// Every outgoing request passes through here, so userId, token and checksum are added to
		/// whatever the caller filled in. The request is always sent scoped to the room returned by
		/// getRoom.
		/// </summary>
		private void sendRequest(SFSObject p, string request){
			p.PutInt ("userId", userId);
            p.PutUtfString ("token", "20");
            p.PutUtfString ("checksum", "200");
			sfs.Send (new ExtensionRequest (request, p, getRoom ()));
		}

	}
}
