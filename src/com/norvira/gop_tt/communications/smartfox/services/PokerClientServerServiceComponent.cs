/*
 * Turns SmartFox extension responses for one poker table into C# events and sends the player's
 * table actions back as extension requests. OnExtensionResponse reads the command name and params,
 * parses the "jsonformat" string into a JSONObject and adds serverTimeDifference and javaProxy
 * fields to it. It drops messages whose sourceRoom differs from roomId, then raises the event that
 * matches the command. Every outgoing method builds an SFSObject and passes it through
 * sendRequest, which stamps the shared fields and targets getRoom(). init adds an object-message
 * listener that DestroySelf removes, so the two calls must stay paired.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Logging;
using Sfs2X.Core;
using System;
using UnityEngine;


namespace com.norvira.gop_tt.communications.smartfox.services
{
	/// <summary>
	/// Events are raised from OnExtensionResponse only when they have subscribers; a command that
	/// arrives before anything subscribes is dropped rather than queued.
	/// </summary>
	public class PokerClientServerServiceComponent : BaseClientServerServiceComponent
	{
		// MARK: - Public members

		public event Action<JSONObject> OnPlayerAddedToSeat;
		public event Action<JSONObject> OnPlayerRemovedFromSeat;
		public event Action<JSONObject> OnInitGameStateData;
		public event Action<JSONObject> OnPlayerMove;
		public event Action<JSONObject> OnPlayerCardsDealed;
		public event Action<JSONObject> OnPlayerEmotion;
		public event Action<JSONObject> OnPublicNotificationSend;
		public event Action<JSONObject> OnLeaveTableResult;
		public event Action<JSONObject> OnPlayersTurnSet;
		public event Action<JSONObject> OnShowOrHideCards;
		public event Action<JSONObject> OnPlayerCardsRevealed;
		public event Action<JSONObject> OnGainedXp;
		public event Action<JSONObject> OnDevideWinnings;
		public event Action<JSONObject> OnPlayersTurnStart;
		public event Action<JSONObject> OnPlayerIsAway;
		public event Action<JSONObject> OnPlayerIsBack;
		public event Action<JSONObject> OnHandUpdate;
		public event Action<JSONObject> OnDealerIndex;
		public event Action<JSONObject> OnDealPlayerCards;
		public event Action<JSONObject> OnDealOver;
		public event Action<JSONObject> OnNewRound;
		public event Action<JSONObject> OnRebuyActivated;
		public event Action<JSONObject> OnUpdatePlayerStatus;
		public event Action<JSONObject> OnStateChanged;
		public event Action<JSONObject> OnPerkStatus;
        public event Action<JSONObject> OnRebuyStatus;
		public event Action<JSONObject> OnUpdateAchievement;
		public event Action<JSONObject> OnRoomFull;
		public event Action<JSONObject> OnError;
		public event Action<JSONObject> OnHeadsupRematchUpdate;
		public event Action<JSONObject> OnHeadsupMatchFinished;
		public event Action<JSONObject> OnAddXp;
        public event Action<JSONObject> OnExitRoomRequest;  // player request the exit
        public event Action<JSONObject> OnBigWinEventFinished;  // big win event played
        public event Action<JSONObject> OnMaintenanceMode;
        /// <summary>
        /// OnRoomJoined and OnRoomRemoved carry no payload, unlike the other events, so subscribers
        /// must fetch any state they need elsewhere.
        /// </summary>
        public event Action OnRoomJoined;
        public event Action<JSONObject> OnNewHandStarted;
        public event Action<JSONObject> OnConsumableUpdate;
        public event Action<JSONObject> OnAppearanceChanged;
		public event Action<JSONObject> OnBlindsRaised;
        public event Action<JSONObject> OnSitNGoResult;
        public event Action<JSONObject> OnSpinAndPlayResult;
        public event Action<JSONObject> OnSpinAndPlaySpin;
        public event Action OnRoomRemoved;

        // MARK: - Constants

        private const string INIT_ROOM = "initRoom";
        /// <summary>
        /// These strings must match the server's command names exactly; the switch compares them
        /// case-sensitively, so a mismatch means the event never fires.
        /// </summary>
        private const string ON_ROOM_JOINED = "onRoomJoined";
		private const string ON_HAND_UPDATE = "onHandUpdate";
		private const string ON_PLAYER_ADD_TO_SEAT = "UserJoined";
		private const string ON_PLAYER_REMOVED_FROM_SEAT = "UserLeft";
		private const string ON_MOVE = "Move";
		private const string ON_DEAL_PLAYER_CARDS = "deal_cards";
		private const string ON_DEAL_OVER = "deal_over";
		private const string ON_DEALER_INDEX = "dealer_index";
		private const string ON_TURN_START = "TurnStart";
		private const string ON_DEVIDE_WINNINGS = "devide_win";
		private const string ON_PLAYER_CARDS_REVEALED = "player_cards_revealed";
		private const string ON_SHOW_OR_HIDE_CARDS = "showorhidecards";
		private const string ON_NEW_ROUND = "new_round";
		private const string ON_REBUY_ACTIVATED = "rebuy_activated";
		private const string ON_PLAYER_AWAY = "playerIsAway";
		private const string ON_PLAYER_IS_BACK = "playerIsBack";
		private const string ON_UPDATE_PLAYER_STATUS = "updatePlayerStatus";
		private const string ON_XP_GAINED = "player_xp_updated";
		private const string ON_ADD_XP = "AddXp";
		private const string ON_STATE_CHANGED = "state_changed";
		private const string ON_PERK_STATUS = "onPerkStatus";
		private const string ON_UPDATE_ACHIEVEMENT = "AchievementProgress";
		private const string ON_NEWHAND_STARTED = "newHandStarted";
		private const string ON_ROOM_FULL = "RoomFull";
		private const string ON_HEADSUP_MATCH_FINISHED = "HeadsupMatchFinished";
		private const string ON_HEADSUP_REMATCH_UPDATE = "HeadsupRematchUpdate";
		private const string ON_EXIT_ROOM_REQUEST = "ExitRoomRequest";
		private const string ON_ERROR = "Error";
		private const string ON_CONSUMABLE_UPDATE = "OnConsumableUpdate";
		/// <summary>
		/// This name is used both to match the incoming appearance command and as the request name
		/// in UpdateAppearance.
		/// </summary>
		private const string ON_UPDATE_APPEARANCE = "updateAppearance";
		private const string ON_BLINDS_RAISED = "blinds_raised";
        private const string ON_SIT_N_GO_RESULTS = "sit_n_go_results";
        private const string ON_SPIN_AND_PLAY_RESULTS = "spin_and_play_results";
        private const string ON_SPIN_AND_PLAY_SPIN = "spin_and_play_spin";
        private const string ON_REBUY_STATUS = "onRebuyStatus";
		private const string ON_BIGWIN_EVENT_FINISHED = "Bigwineventfinished";
        private const string ON_MAINTENANCE_MODE = "Maintance";
        private const string ON_ON_ROOM_CLOSED = "OnRoomClosed";
        private const string ON_EMOTION_SEND = "onEmotionSend";
        private const string ON_PUBLIC_NOTIFICATION_SEND = "onPublicNotificationSend";

		// MARK: - Lifecycle

		public override void init()
		{
			base.init();
			// Registered after base.init() so sfs is already set up; DestroySelf removes this same
			// handler.
			sfs.AddEventListener(SFSEvent.OBJECT_MESSAGE, OnObjectMessageRecieved);
		}

        public void OnObjectMessageRecieved(BaseEvent e)
        {
            SFSObject received = (SFSObject)e.Params["message"];
        }

		public override void OnExtensionResponse(BaseEvent e)
		{
			// The base handling runs for every response, including those filtered out by the room
			// check below.
			base.OnExtensionResponse(e);

			string cmd = (string)e.Params["cmd"];
			SFSObject paramsObj = (SFSObject)e.Params["params"];
			string sourceRoom = paramsObj.GetUtfString("sourceRoom");
			// serverTimeDifference is the local estimate of server time minus the message's
			// timestamp, in whatever unit both use; with sfServerTime 1,000,500 and time 1,000,000
			// the field becomes 500.
			double time = paramsObj.GetDouble("time");
			double serverTimeDifference = Singleton<TimeManager>.Instance.sfServerTime - time;

			// Every subscriber of an event receives this same JSONObject instance, so a change
			// made by one subscriber is visible to later ones.
			JSONObject responseData = new JSONObject(paramsObj.GetUtfString("jsonformat"), -2, false, false, false);
			responseData.AddField("serverTimeDifference", serverTimeDifference);
			responseData.AddField("javaProxy", true);

			// Logging happens before the room filter, so commands meant for other rooms also
			// appear in debug logs.
			if (Debug.isDebugBuild)
			{
                Debug.Log("<color=green>CMD:" + cmd + "</color>");
			}

			// Stops handling messages addressed to another room; a message with no sourceRoom is
			// dropped whenever roomId is set.
			if(sourceRoom != roomId)
			{
				return;
			}

			// Commands not listed below pass through with no event raised.
			switch(cmd)
			{
				case ON_ROOM_JOINED: 
					if(OnRoomJoined != null)
					{
						// Subscribers run before the clock sync below, so they still see the
						// previous sfServerTime.
						OnRoomJoined();

						// The clock sync sits inside the null check, so it runs only when
						// something subscribed to OnRoomJoined.
						endTime = UITools.UnixTimeNowMs();
						double roundTrip = endTime - startTime;
						double serverTime = paramsObj.GetDouble("serverTime");
						// Adds half the round trip to the reported server time to allow for the
						// one-way delay; with startTime 10,000, endTime 10,200 and serverTime
						// 50,000, roundTrip is 200 and sfServerTime becomes 50,100.
						Singleton<TimeManager>.Instance.sfServerTime = serverTime + roundTrip * 0.5;
						getRoom();
					}
					break;
				case ON_ERROR: 
					if(OnError != null)
					{
						OnError(responseData);
					}
					break;
				case ON_EXIT_ROOM_REQUEST: 
					if(OnExitRoomRequest != null)
					{
						OnExitRoomRequest(responseData);
					}
					break;
				case INIT_ROOM: 
					if(OnInitGameStateData != null)
					{
						OnInitGameStateData(responseData);
					}
					break;
                // The server's "OnRoomClosed" command maps to OnRoomRemoved and passes no payload.
                case ON_ON_ROOM_CLOSED:
                    if(OnRoomRemoved != null)
				    {
					    OnRoomRemoved();
				    }
					break;
				case ON_ROOM_FULL: 
					if(OnRoomFull != null)
					{
						OnRoomFull(responseData);
					}
					break;
			    case ON_SIT_N_GO_RESULTS:    
                    if(OnSitNGoResult != null)
                    {
                        OnSitNGoResult(responseData);
                    }
                    break;
				case ON_SPIN_AND_PLAY_RESULTS:    
					if(OnSpinAndPlayResult != null)
					{
						OnSpinAndPlayResult(responseData);
					}
					break;
				case ON_SPIN_AND_PLAY_SPIN:    
					if(OnSpinAndPlaySpin != null)
					{
						OnSpinAndPlaySpin(responseData);
					}
					break;
			    case ON_EMOTION_SEND:    
					if(OnPlayerEmotion != null)
					{
						OnPlayerEmotion(responseData);
					}
					break;
                case ON_PUBLIC_NOTIFICATION_SEND:    
					if(OnPublicNotificationSend != null)
					{
						OnPublicNotificationSend(responseData);
					}
					break;
				case ON_UPDATE_ACHIEVEMENT:
					if (this.OnUpdateAchievement != null)
					{
						this.OnUpdateAchievement(responseData);
					}
					break;
				case ON_NEWHAND_STARTED: 
					if (this.OnNewHandStarted != null)
					{
						this.OnNewHandStarted(responseData);
					}
					break;
				case ON_PERK_STATUS: 
					if (this.OnPerkStatus != null)
					{
						this.OnPerkStatus(responseData);
					}
					break;
				case ON_REBUY_STATUS: 
					if (this.OnRebuyStatus != null)
					{
						this.OnRebuyStatus(responseData);
					}
					break;
				case ON_STATE_CHANGED: 
					if (this.OnStateChanged != null)
					{
						this.OnStateChanged(responseData);
					}
					break;
				case ON_XP_GAINED: 
					if (this.OnGainedXp != null)
					{
						this.OnGainedXp(responseData);
					}
					break;
				case ON_HAND_UPDATE: 
					if(OnHandUpdate != null)
					{
						OnHandUpdate(responseData);
					}
					break;
				case ON_PLAYER_ADD_TO_SEAT: 
					if(OnPlayerAddedToSeat != null)
					{
						OnPlayerAddedToSeat(responseData);
					}
					break;
				case ON_PLAYER_REMOVED_FROM_SEAT: 
					if(OnPlayerRemovedFromSeat != null)
					{
						OnPlayerRemovedFromSeat(responseData);
					}
					break;
				case ON_MOVE: 
					if(OnPlayerMove != null)
					{
						OnPlayerMove(responseData);
					}
					break;
				case ON_DEALER_INDEX: 
					if(OnDealerIndex != null)
					{
						OnDealerIndex(responseData);
					}
					break;
				case ON_DEAL_PLAYER_CARDS: 
					if(OnDealPlayerCards != null)
					{
						OnDealPlayerCards(responseData);
					}
					break;
				case ON_DEAL_OVER: 
					if(OnDealOver != null)
					{
						OnDealOver(responseData);
					}
					break;
				case ON_TURN_START: 
					if(OnPlayersTurnStart != null)
					{
						OnPlayersTurnStart(responseData);
					}
					break;
				case ON_DEVIDE_WINNINGS: 
					if(OnDevideWinnings != null)
					{
						OnDevideWinnings(responseData);
					}
					break;
				case ON_PLAYER_CARDS_REVEALED: 
					if(OnPlayerCardsRevealed != null)
					{
						OnPlayerCardsRevealed(responseData);
					}
					break;
				case ON_SHOW_OR_HIDE_CARDS: 
					if(OnShowOrHideCards != null)
					{
						OnShowOrHideCards(responseData);
					}
					break;
				case ON_NEW_ROUND: 
					if(OnNewRound != null)
					{
						OnNewRound(responseData);
					}
					break;
				case ON_REBUY_ACTIVATED: 
					if(OnRebuyActivated != null)
					{
						OnRebuyActivated(responseData);
					}
					break;
				case ON_PLAYER_AWAY: 
					if(OnPlayerIsAway != null)
					{
						OnPlayerIsAway(responseData);
					}
					break;
				case ON_PLAYER_IS_BACK: 
					if(OnPlayerIsBack != null)
					{
						OnPlayerIsBack(responseData);
					}
					break;
				case ON_UPDATE_PLAYER_STATUS: 
					if(OnUpdatePlayerStatus != null)
					{
						OnUpdatePlayerStatus(responseData);
					}
					break;
				case ON_HEADSUP_MATCH_FINISHED: 
					if(OnHeadsupMatchFinished != null)
					{
						OnHeadsupMatchFinished(responseData);
					}
					break;
				case ON_HEADSUP_REMATCH_UPDATE: 
					if(OnHeadsupRematchUpdate != null)
					{
						OnHeadsupRematchUpdate(responseData);
					}
					break;
				case ON_ADD_XP: 
					if(OnAddXp != null)
					{
						OnAddXp(responseData);
					}
					break;
				case ON_UPDATE_APPEARANCE:
					if(OnAppearanceChanged != null)
					{
						OnAppearanceChanged(responseData);
					}
					break;
				case ON_BIGWIN_EVENT_FINISHED: 
					if(OnBigWinEventFinished != null)
					{
						OnBigWinEventFinished(responseData);
					}
					break;
                case ON_MAINTENANCE_MODE: 
                    if(OnMaintenanceMode != null)
                    {
                        OnMaintenanceMode(responseData);
                    }
                    break;
                case ON_CONSUMABLE_UPDATE: 
					if(OnConsumableUpdate != null)
					{
						OnConsumableUpdate(responseData);
					}
					break;
				case ON_BLINDS_RAISED:
					if(OnBlindsRaised != null)
					{
						OnBlindsRaised(responseData);
					}
					break;
			}
		}
        
		/// <summary>
		/// Sends an empty payload; sendRequest adds the userId, token and checksum fields.
		/// </summary>
		public void RequestRematch()
		{
			SFSObject sfsObject = new SFSObject();
			this.sendRequest(sfsObject, "requestRematch");
		}

		/// <summary>
		/// The show flag travels as a bool under "show" with the "requestShowOrHide" command.
		/// </summary>
		public void SendShowOrHideCards (bool show)
		{
			SFSObject sfsObject = new SFSObject();
			sfsObject.PutBool("show", show);
			this.sendRequest(sfsObject, "requestShowOrHide");
		}

		/// <summary>
		/// Sends the chosen action code and its amount under "requestMove"; the server's meaning
		/// for each action number is not defined here.
		/// </summary>
		public void SubmitUserDecision (int action, long value)
		{
			SFSObject sfsObject = new SFSObject();
			sfsObject.PutInt("action", action);
			sfsObject.PutLong("value", value);
			sfsObject.PutInt("value", (int)value);
			this.sendRequest(sfsObject, "requestMove");
		}

		/// <summary>
		/// _mode is sent unchanged as "mode"; the server decides whether true pauses or resumes.
		/// </summary>
		public void PauzeGame (bool _mode)
		{
			SFSObject sfsObject = new SFSObject();
			sfsObject.PutBool("mode", _mode);
			this.sendRequest(sfsObject, "requestPause");
		}

        /// <summary>
        /// Returns without sending when the client is disconnected; seatIndex defaults to -1 when
        /// the caller names no seat.
        /// </summary>
        public void SendEmotionMessage(string chatId, string chatType, int seatIndex = -1)
        {
			if(!sfs.IsConnected)
			{
				return;
			}

			SFSObject sfsObject = new SFSObject();
			// sendRequest writes "userId" again with the same value, so this put doesn't change
			// what is sent.
			sfsObject.PutInt("userId", userId);
			sfsObject.PutInt("seatIndex", seatIndex);
			sfsObject.PutUtfString("chatId", chatId);
			sfsObject.PutUtfString("chatType", chatType);
			
			this.sendRequest(sfsObject, "sendEmotion");
		}
		
		/// <summary>
		/// Unlike SendEmotionMessage, this skips the connection check and always passes the request
		/// to sfs.Send.
		/// </summary>
		public void SendFreeChatMessage(string message, int seatIndex)
		{
			SFSObject sfsObject = new SFSObject();
			sfsObject.PutInt("userId", userId);
			sfsObject.PutInt("seatIndex", seatIndex);
			sfsObject.PutUtfString("message", message);
			
			this.sendRequest(sfsObject, "sendFreeChat");
		}

		/// <summary>
		/// Asks the server for a specific seat; the outcome arrives later as a command such as
		/// "UserJoined", not as a return value.
		/// </summary>
		public void RequestSeat (int seatIndex)
		{
			SFSObject sfsObject = new SFSObject();
			sfsObject.PutInt("seatIndex", seatIndex);
			this.sendRequest(sfsObject, "requestSeat");
		}

		/// <summary>
		/// Sends the "imBack" command with no payload beyond the common fields.
		/// </summary>
		public void SendPlayerBack()
		{
			SFSObject sfsObject = new SFSObject();
			this.sendRequest(sfsObject, "imBack");
		}

		/// <summary>
		/// Asks the server to remove the player from the current game; any reply comes back through
		/// OnExtensionResponse.
		/// </summary>
		public void RequestToLeave()
		{
			SFSObject sfsObject = new SFSObject();
			this.sendRequest(sfsObject, "requestLeaveCurrentGame");
		}

		/// <summary>
		/// Sends buy-in amount, session and location details under "readyToSit", together with the
		/// fixed errorVersion field.
		/// </summary>
		public void SendReadyToSit(long buyin, string deltaSessionID, string locationName, string locationUid, string templateId)
		{
			SFSObject sfsObject = new SFSObject();
			sfsObject.PutLong("buyin", buyin);
			sfsObject.PutInt("buyin", (int)buyin);
			sfsObject.PutUtfString("deltaSessionID", deltaSessionID);
			sfsObject.PutUtfString("locationName", locationName);
			sfsObject.PutUtfString("locationUid", locationUid);
			sfsObject.PutUtfString("templateId", templateId);
			sfsObject.PutInt("errorVersion", 2);
			this.sendRequest(sfsObject, "readyToSit");
		}

		/// <summary>
		/// Sends the "exitPopup" command with only the common fields.
		/// </summary>
		public void ExitPopup()
		{
			SFSObject sfsObject = new SFSObject();
			this.sendRequest(sfsObject, "exitPopup");
		}

		/// <summary>
		/// Requests a rebuy of the given buy-in amount; the result arrives later through the rebuy
		/// events.
		/// </summary>
		public void DoRebuy (long buyin)
		{
			SFSObject sfsObject = new SFSObject();
			sfsObject.PutLong("buyin", buyin);
			sfsObject.PutInt("buyin", (int)buyin);
			this.sendRequest(sfsObject, "doRebuy");
		}

		/// <summary>
		/// Asks the server to resend consumable data, which comes back as the "OnConsumableUpdate"
		/// command.
		/// </summary>
		public void UpdateConsumables ()
		{
			SFSObject sfsObject = new SFSObject();
			this.sendRequest(sfsObject, "updateConsumables");
		}

		/// <summary>
		/// Marks the connection as DISCONNECTED after the base handling.
		/// </summary>
		public override void OnConnectionLostEvent (BaseEvent e)
		{
			base.OnConnectionLostEvent(e);
			sfsConnectionState = ConnectionState.DISCONNECTED;
		}

		/// <summary>
		/// Sends the chosen hat, shirt and button ids plus an index under the same command name the
		/// server uses for appearance updates.
		/// </summary>
		public void UpdateAppearance(int hatId, int shirtId, int buttonId, int index)
		{
			SFSObject sfsObject = new SFSObject();
			sfsObject.PutInt("hatId", hatId);
			sfsObject.PutInt("shirtId", shirtId);
			sfsObject.PutInt("buttonId", buttonId);
			sfsObject.PutInt("index", index);
			this.sendRequest(sfsObject, ON_UPDATE_APPEARANCE);
		}

		/// <summary>
		/// Single exit point for every request: it stamps userId from the component and the fixed
		/// token and checksum strings, overwriting any same-named keys the caller set.
		/// </summary>
		private void sendRequest(SFSObject p, string request)
		{
			p.PutInt("userId", this.userId);
			p.PutUtfString("token", "20");
			p.PutUtfString("checksum", "200");
			// The request goes to the room returned by getRoom(); the false argument sends it over
			// TCP rather than UDP.
			this.sfs.Send(new ExtensionRequest(request, p, this.getRoom(), false));
		}
        
		public override void DestroySelf()
		{
			// Removed before base teardown so the listener is gone while sfs is still available.
			sfs.RemoveEventListener(SFSEvent.OBJECT_MESSAGE, OnObjectMessageRecieved);
			base.DestroySelf();
		}
	}
}
