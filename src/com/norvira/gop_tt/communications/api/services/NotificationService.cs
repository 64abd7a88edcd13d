/*
 * Builds JSON request payloads for notification, friend-request, invite and gift actions and sends
 * each one through the inherited CallApi, with the same error key and trailing arguments every
 * time. Replies are handled separately in OnSMFRespondsRecieved, which reads the response's cmd
 * string and fires the matching callback field with the whole response object.
 * GetNotificationList, DeleteNotification and AcceptRequest attach both the token and the userId
 * held by the Singleton<UserGameInfo> instance, so that instance must be populated before they
 * run. SendGameInvite and RequestGameInvite attach only its userId, and the remaining requests
 * send only their own arguments.
 */
using UnityEngine;

namespace com.norvira.gop_tt.communications.api.services
{
	public class NotificationService : BaseService
	{
		
		/// <summary>
		/// Called when Notification data is recieved from the server
		/// </summary>
		public System.Action<JSONObject>	OnNotificationDataRecieved;
		/// <summary>
		/// Fired with the full response when a DeleteNotification reply is handled. Unlike the
		/// accept and reward callbacks, it receives no cmdId.
		/// </summary>
		public System.Action<JSONObject>	OnNotificationDataDeleted;

		/// <summary>
		/// Called when notification type data is accepted by the receiver.
		/// </summary>
		public System.Action<int,JSONObject>	OnNotificationDataAccepted;
		/// <summary>
		/// Receives the response's cmdId first, or -1 when the response has no cmdId field, and
		/// then the whole response.
		/// </summary>
		public System.Action<int,JSONObject>	OnNotficationRewardClaimed;
		public System.Action<JSONObject>		OnNotficationSentGift;
		/// <summary>
		/// Fired with the whole response when its cmd is SendFriendRequest.
		/// </summary>
		public System.Action<JSONObject>		OnNotficationFriendRequest;

		//==================================================================================
		
		public void GetNotificationList()
		{
			
			JSONObject inputObject = new JSONObject();
			// The token and userId are read from the singleton at call time, so the request
			// carries whatever values it holds at that moment.
			inputObject.AddField("token",Singleton<UserGameInfo>.Instance.token);
			inputObject.AddField("userId",Singleton<UserGameInfo>.Instance.userId);
			CallApi("v1.0/notification/get-notifications.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void DeleteNotification(int _notificationId)
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("notificationId",_notificationId);
			inputObject.AddField("token",Singleton<UserGameInfo>.Instance.token);
			inputObject.AddField("userId",Singleton<UserGameInfo>.Instance.userId);
			CallApi("v1.0/notification/delete-notification.json", inputObject,  "processing_request_failed", 20, false);

		}

		public void AcceptRequest(int _notificationId)
		{
			JSONObject inputObject = new JSONObject();

			inputObject.AddField("notificationId",_notificationId);
			inputObject.AddField("token",Singleton<UserGameInfo>.Instance.token);
			inputObject.AddField("userId",Singleton<UserGameInfo>.Instance.userId);
			CallApi("v1.0/notification/accept-request.json", inputObject,  "processing_request_failed", 20, false);

		}

		/// <summary>
		/// Unlike the neighbouring requests, this returns CallApi's int result to the caller. It
		/// also sends only the notification id, with no token or userId.
		/// </summary>
		public int ClaimReward(int _notificationId)
		{
			JSONObject inputObject = new JSONObject();

			inputObject.AddField("notificationId",_notificationId);
			return CallApi("v1.0/notification/claim-notification-reward.json",inputObject, "processing_request_failed", 20, false);

		}

		/// <summary>
		/// The friend code is sent under the key referralCode, and it is added to the payload even
		/// when the caller leaves it at its default.
		/// </summary>
		public void SendFriendRequest(int receiverUserId, string _friendCode = "")
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("receiverUserId",receiverUserId);
			inputObject.AddField("referralCode",_friendCode);
			CallApi("v1.0/notification/send-friend-request.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void SendGameInvite(int receiverUserId, int gameId)
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("receiverUserId",receiverUserId);
			inputObject.AddField("gameId",gameId);
			inputObject.AddField("userId",Singleton<UserGameInfo>.Instance.userId);
			CallApi("v1.0/notification/send-game-invite.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void RequestGameInvite(int receiverUserId)
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("receiverUserId",receiverUserId);
			inputObject.AddField("userId",Singleton<UserGameInfo>.Instance.userId);
			CallApi("v1.0/notification/request-game-invite.json", inputObject,  "processing_request_failed", 20, false);
		}
		
		public void SendGift(int receiverUserId, int itemId, bool freeGift)
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("receiverUserId",receiverUserId);
			inputObject.AddField("itemId",itemId);
			// The gift flag is added as a boolean field next to the receiver and item ids.
			inputObject.AddField("freeGift",freeGift);
			CallApi("v1.0/notification/send-gift.json", inputObject,  "processing_request_failed", 20, false);
		}
		
		public override void OnSMFRespondsRecieved (JSONObject SMFObject)
		{
			// The base handler runs first, so anything it does with the response happens before
			// any subscriber here sees it.
			base.OnSMFRespondsRecieved (SMFObject);
			var cmd = SMFObject ["cmd"].str;
			// The numeric cmdId is cast to int, which truncates it: 12.0 gives 12 and 12.9 also
			// gives 12. A response without the field gives -1, and that is the value the accept
			// and reward callbacks then receive.
			int cmdId = SMFObject.HasField("cmdId") ? (int)SMFObject["cmdId"].n : -1;
			// A cmd that matches no case is ignored. Each callback is null-checked, so a response
			// that arrives with no subscriber is dropped without any error.
			switch(cmd)
			{
			case "GetNotifications":
			{
				if(this.OnNotificationDataRecieved!=null)
					this.OnNotificationDataRecieved(SMFObject);
			}
				break;
			case "DeleteNotification":
			{
				if(this.OnNotificationDataDeleted!=null)
					this.OnNotificationDataDeleted(SMFObject);
			}
				break;
			case "AcceptRequest":
			{
				if(this.OnNotificationDataAccepted!=null)
					this.OnNotificationDataAccepted(cmdId,SMFObject);
			}
				break;
			case "ClaimNotificationReward":
			{
				if(this.OnNotficationRewardClaimed!=null)
					this.OnNotficationRewardClaimed(cmdId,SMFObject);
			}
				break;
				
			case "SendGift":
			{
				if(this.OnNotficationSentGift!=null)
					this.OnNotficationSentGift(SMFObject);
			}
				break;	
			case "SendFriendRequest":
			{
				if(this.OnNotficationFriendRequest!=null)
					this.OnNotficationFriendRequest(SMFObject);
			}
				break;	
			}
		}

	}
}
