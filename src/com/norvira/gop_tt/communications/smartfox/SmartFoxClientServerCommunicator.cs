/*
 * Keeps one connection component per room id inside a singleton. Each create method builds a
 * GameObject, attaches a poker or blackjack component, and sets its user, room, server and zone
 * fields. It then calls init() and registers the component under the room id. A second create call
 * for an already registered room id logs an error and returns the stored component.
 * DestroySmartfoxService unregisters a component and has it destroy itself.
 */
using System.Collections.Generic;
using UnityEngine;
using com.norvira.gop_tt.communications.smartfox.services;

namespace com.norvira.gop_tt.communications.smartfox
{
	public class SmartFoxClientServerCommunicator:Singleton<SmartFoxClientServerCommunicator>
	{

		/// <summary>
		/// Keyed by room id, this holds both poker and blackjack components in one map.
		/// </summary>
		private Dictionary<string,BaseClientServerServiceComponent> communicationServices = new Dictionary<string, BaseClientServerServiceComponent>();
		
		public SmartFoxClientServerCommunicator()
		{
		}

		public PokerClientServerServiceComponent CreatePokerService(string roomId, string serverIp, long userId)
		{
			// The room id is logged only in debug builds.
			if(Debug.isDebugBuild)
				Debug.Log("communicationServices:"+roomId);
			if(communicationServices.ContainsKey(roomId))
			{
				Debug.LogError("This service already exists");
				// The stored component is cast to the poker type. If that room id holds a
				// blackjack component, the cast throws InvalidCastException.
				return  (PokerClientServerServiceComponent)communicationServices[roomId];
			}


			var go = new GameObject("PokerClientConnection");
			var pokerCommunicator = go.AddComponent<PokerClientServerServiceComponent>();
			// The user id is narrowed from long to int. In an unchecked context a value outside
			// the int range wraps, for example 2147483648 becomes -2147483648.
			pokerCommunicator.userId = (int)userId;
			pokerCommunicator.roomId = roomId;
			pokerCommunicator.serverIp = serverIp;
			pokerCommunicator.zone = "Pokerzone";
			// init() runs only after every field is set. The component is registered after init()
			// returns, so if init throws, nothing is stored.
			pokerCommunicator.init();
			communicationServices.Add(roomId,pokerCommunicator);
			return pokerCommunicator;

		}

		public void DestroySmartfoxService(BaseClientServerServiceComponent service)
		{
			// Dictionary.Remove does nothing for an unregistered room id, so DestroySelf still
			// runs.
			communicationServices.Remove(service.roomId);
			service.DestroySelf();
		}
		
		
		public BlackjackClientServerServiceComponent CreateBlackjackService(string roomId, string serverIp, long userId)
		{
			if(communicationServices.ContainsKey(roomId))
			{
				Debug.LogError("This service already exists");
				// The blackjack cast throws InvalidCastException if a poker component is stored
				// under this room id.
				return  (BlackjackClientServerServiceComponent)communicationServices[roomId];
			}
			var go = new GameObject("BlackjackClientConnection");
			var blackjackCommunicator = go.AddComponent<BlackjackClientServerServiceComponent>();
			blackjackCommunicator.userId = (int)userId;
			blackjackCommunicator.roomId = roomId;
			blackjackCommunicator.serverIp = serverIp;
			blackjackCommunicator.zone = "Blackjackzone";
			blackjackCommunicator.init();
			communicationServices.Add(roomId,blackjackCommunicator);
			return blackjackCommunicator;
			
		}
	}
}
