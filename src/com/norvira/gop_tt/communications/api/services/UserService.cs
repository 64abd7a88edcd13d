/*
 * Builds JSON requests for login, profiles, friends, payments, bonuses, unlocks and config, and
 * sends each one through the inherited CallApi. Replies come back through OnSMFRespondsRecieved,
 * which calls the base handler and then picks a callback field by the response's cmd string. Most
 * requests pass the same error key and arguments; the two game-data requests pass 300 where every
 * other call passes 20. A few methods return CallApi's int result, and the UseItem,
 * ChangeCharacter and BuyUnlock handlers give subscribers the response's cmdId along with the
 * response.
 */
using UnityEngine;

namespace com.norvira.gop_tt.communications.api.services
{
	public class UserService : BaseService, IUserService
	{
		public System.Action<JSONObject>	OnUserLoggedIn;
		public System.Action<JSONObject>	OnUserProfileReceived;
		public System.Action<JSONObject>	OnUserProfilesReceived;
		public System.Action<JSONObject>	OnFriendsListReceived;
		public System.Action<JSONObject>	OnFriendsGameReceived;
		public System.Action<JSONObject>	OnUpdateBuddy;
		/// <summary>
		/// Fired for UseItem replies. It receives the response's cmdId, or -1 when that field is
		/// absent, before the response itself.
		/// </summary>
		public System.Action<int,JSONObject>		OnItemUsed;
		public System.Action<JSONObject>	OnVerify;
		/// <summary>
		/// Fired for responses whose cmd is CheckPaymentQueue.
		/// </summary>
		public System.Action<JSONObject>	OnCheckPaymentQueue;
		public System.Action<JSONObject>	OnChangedNickName;
		public System.Action<JSONObject>	OnGenderSet;
		public System.Action<JSONObject>	OnEndTutorial;
		/// <summary>
		/// Fired for ChangeCharacter replies, with the cmdId or -1 first and then the response.
		/// </summary>
		public System.Action<int,JSONObject>	OnChangeCharacter;
		public System.Action<JSONObject>	OnPlayerUpdate;
		public System.Action<JSONObject>	OnStatusCollectBonus;
		public System.Action<JSONObject>	OnCollectBonus;
		/// <summary>
		/// Declared as an event, so code outside this class can only add or remove handlers with +=
		/// and -=. The other callbacks are plain public fields, which outside code can also
		/// overwrite or invoke directly.
		/// </summary>
		public event System.Action<int,JSONObject>	OnBuyUnlock;
		public System.Action<JSONObject>	OnGetGameData;
		/// <summary>
		/// Fired for responses whose cmd is InitFacebookPayment, not a cmd named after this field.
		/// </summary>
		public System.Action<JSONObject>	OnPaymentRequestIdReceived;
		public System.Action<JSONObject>	OnDeleteFriend;
		public System.Action<JSONObject>	OnClaimFreeCurrency;
		/// <summary>
		/// Fired for responses whose cmd is FinalizeSteamPayment.
		/// </summary>
		public System.Action<JSONObject>	OnFinalizedSteamPayment;
		public System.Action<JSONObject>	OnGetConfig;
		public System.Action<JSONObject>	OnConnectAccountProvider;
		/// <summary>
		/// Fired for responses whose cmd is CreateOgAccount.
		/// </summary>
		public System.Action<JSONObject>	OnCreateOgAccountCreated;
		public System.Action<JSONObject>	OnOrangeLoginResponse;
		public System.Action<JSONObject>	OnChooseProfile;
		public System.Action<JSONObject>    OnReferrerActivated;
        /// <summary>
        /// Fired for responses whose cmd is Heartbeat.
        /// </summary>
        public System.Action<JSONObject>    OnHeartbeatComplete;

        //==================================================================================
        // -------------------USER -----------------------
        public void DoLogin(string providerToken, string provider, string deviceId, bool bindAccount, JSONObject friends, string pushDeviceId="")
		{
			// The friends object is nested whole under one key. pushDeviceId is sent even when
			// left at its default. A reply with cmd DoAccountAuthentication reaches
			// OnUserLoggedIn.
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("providerToken",providerToken);
			inputObject.AddField("provider",provider);
			inputObject.AddField("deviceId",deviceId);
			inputObject.AddField("friends",friends);
			inputObject.AddField("bindAccount",bindAccount);
			inputObject.AddField("pushDeviceId",pushDeviceId);
			CallApi("v1.0/user/do-account-authentication.json", inputObject,  "processing_request_failed", 20, false);
			
		}

		/// <summary>
		/// Posts to report-user with a free-text reason. ReportUsername below uses a separate
		/// report-nickname endpoint and sends no reason.
		/// </summary>
		public void ReportPlayer(int reportedUserId, string reason)
		{
            JSONObject inputObject = new JSONObject();
            inputObject.AddField("reportedUserId", reportedUserId);
            inputObject.AddField("reason", reason);
            CallApi("v1.0/user/report-user.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void LogOutFacebook()
		{
			JSONObject inputObject = new JSONObject();
			// The logout request carries an empty payload.
			CallApi("v1.0/user/logout.json", inputObject,  "processing_request_failed", 20, false);
		}
		
		/// <summary>
		/// Returns CallApi's int result to the caller. A reply with cmd GetProfile reaches
		/// OnUserProfileReceived.
		/// </summary>
		public int GetProfile(int queriedUserId)
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("queriedUserId",queriedUserId);	
			return CallApi("v1.0/user/get-profile.json", inputObject,  "processing_request_failed", 20, false);

		}
		
		/// <summary>
		/// The enabled flag is an int rather than a bool, and it is forwarded unchanged.
		/// </summary>
		public void EnableFriendNotifications(int enabled)
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("enabled",enabled);	
			CallApi("v1.0/user/set-friend-push-setting.json", inputObject,  "processing_request_failed", 20, false);

		}

		public void GetGeneralGameData(JSONObject engagementVariables, string language)
		{
			var inputObject = new JSONObject();
			inputObject.AddField("engagementVariables",engagementVariables);
			inputObject.AddField("language",language);
			// Posts to the config endpoint, while GetGameData posts the same two fields to the
			// user endpoint. Both pass 300 where the other requests pass 20.
			CallApi("v1.0/config/get-game-data.json", inputObject, "processing_request_failed", 300, false);
		}
		
		/// <summary>
		/// Requests the user's game data.
		/// </summary>
		/// <param name="engagementVariables">Engagement variables.</param>
		/// <param name="language">Language.</param>
		public void GetGameData(JSONObject engagementVariables, string language)
		{
			var inputObject = new JSONObject();
			inputObject.AddField("engagementVariables",engagementVariables);
			inputObject.AddField("language",language);
			CallApi("v1.0/user/get-game-data.json", inputObject, "processing_request_failed", 300, false);
		}

		public void SendEngagementVariables(JSONObject engagementVariables)
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("engagementVariables",engagementVariables);
			// The engagement variables are nested whole as a JSON object under one key.
			CallApi("v1.0/user/set-engagement-variable.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void GetProfiles(JSONObject queriedUserIds, JSONObject queriedAuthenticationIds, bool includeStatistics = false)
		{
		
			JSONObject inputObject = new JSONObject();
			// The two id lists are sent as the given JSON objects under the keys userIdList and
			// providerTokenList. includeStatistics defaults to false but is always sent. A
			// GetProfiles reply reaches OnUserProfilesReceived.
			inputObject.AddField("userIdList",queriedUserIds);
			inputObject.AddField("providerTokenList",queriedAuthenticationIds);
			inputObject.AddField("includeStatistics",includeStatistics);
			CallApi("v1.0/user/get-profiles.json", inputObject,  "processing_request_failed", 20, false);

			
		}

		public void CallHeartBeat(bool checkForOffer)
		{
            var inputObject = new JSONObject();
            // A reply with cmd Heartbeat reaches OnHeartbeatComplete. UpdatePlayer posts to a
            // different heartbeat endpoint.
            inputObject.AddField("checkForOffer", checkForOffer);
            CallApi("v1.0/heartbeat/heartbeat.json", inputObject, "processing_request_failed", 20, false);
		}
		
		public void RegisterAffiliate(string affiliateName)
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("affiliateName",affiliateName);
			CallApi("v1.0/user/register-affiliate.json", inputObject,  "processing_request_failed", 20, false);
		}
		
		public void GetFriendsList()
		{
            var inputObject = new JSONObject();
            // Empty payload. A reply with cmd GetFriendList reaches OnFriendsListReceived.
            CallApi("v1.0/user/get-friend-list.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void GetFriendsGame(int friendId)
		{
			var inputObject = new JSONObject();
			inputObject.AddField("friendId",friendId);
			// A reply with cmd GetFriendsGame reaches OnFriendsGameReceived.
			CallApi("v1.0/user/get-friends-game.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void SendBuddyRequest(int buddyId)
		{
			var inputObject = new JSONObject();
			inputObject.AddField("buddyId",buddyId);
			CallApi("v1.0/user/buddy-request.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void EndTutorial()
		{
            var inputObject = new JSONObject();
            // Empty payload. A reply with cmd EndTutorial reaches OnEndTutorial.
            CallApi("v1.0/user/end-tutorial.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void GetConfig()
		{
			var inputObject = new JSONObject();
			// Empty payload. A reply with cmd GetConfig reaches OnGetConfig.
			CallApi("v1.0/config/get-config.json", inputObject,  "processing_request_failed", 20, false);
		}
		
		/// <summary>
		/// Keys here use snake_case, including package_id. VerifyFbCavasPurchasee posts to the same
		/// verify endpoint but sends packageId and userSegment in place of package_id and
		/// external_user_id. Replies with cmd Verify reach OnVerify.
		/// </summary>
		public void VerifyPurchase(string package_id, string type, string receipt_data, string product_id, string service_purchase_token, string external_user_id )
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("package_id",package_id);
			inputObject.AddField("type",type);
			inputObject.AddField("receipt_data",receipt_data);
			inputObject.AddField("product_id",product_id);
			inputObject.AddField("service_purchase_token",service_purchase_token);
			inputObject.AddField("external_user_id",external_user_id);
			CallApi("v1.0/payment/verify.json", inputObject,  "processing_request_failed", 20, false);
		}

		/// <summary>
		/// Returns CallApi's int result to the caller.
		/// </summary>
		public int InitSteamPayment(string package_id, string steamId)
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("package_id",package_id);
			inputObject.AddField("steamId",steamId);
			return CallApi("v1.0/payment/init-steam-payment.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void FinalizeSteamPayment(string orderId)
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("orderId",orderId);
			// The order id is sent as a string. A reply with cmd FinalizeSteamPayment reaches
			// OnFinalizedSteamPayment.
			CallApi("v1.0/payment/finalize-steam-payment.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void SetGender(string gender)
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("gender",gender);
			// A reply with cmd SetGender reaches OnGenderSet.
			CallApi("v1.0/user/set-gender.json", inputObject,  "processing_request_failed", 20, false);
		}

		public int ChangeCharacter(string nickname, string gender)
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("nickname",nickname);
			inputObject.AddField("gender",gender);
			// Returns CallApi's int result. The ChangeCharacter reply also hands subscribers the
			// response's cmdId.
			return CallApi("v1.0/user/change-character.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void ReportUsername(int reportedUserId)
		{
			var inputObject = new JSONObject();
			inputObject.AddField("reportedUserId",reportedUserId);
			CallApi("v1.0/user/report-nickname.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void UpdatePlayer()
		{
			var inputObject = new JSONObject();
			// Empty payload. A reply with cmd PlayerUpdate reaches OnPlayerUpdate.
			CallApi("v1.0/heartbeat/player-update.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void CollectBonus(int userId)
		{
			JSONObject inputObject = new JSONObject();
			// The userId comes from the caller. A reply with cmd CollectBonus reaches
			// OnCollectBonus.
			inputObject.AddField("userId",userId);
			CallApi("v1.0/BonusCollect/collect-bonus.json", inputObject,  "processing_request_failed", 20, false);
		}
		
		public void StatusCollectBonus(int userId)
		{
			JSONObject inputObject = new JSONObject();
			// A reply with cmd StatusCollectBonus reaches OnStatusCollectBonus.
			inputObject.AddField("userId",userId);
			CallApi("v1.0/BonusCollect/status-collect-bonus.json", inputObject,  "processing_request_failed", 20, false);
		}

		public int BuyUnlock(int userId, int locationId, int price)
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("userId",userId);
			inputObject.AddField("locationId",locationId);
			// The price parameter is sent under the key unlockPrice.
			inputObject.AddField("unlockPrice",price);
			// Returns CallApi's int result. The BuyUnlock reply passes the response's cmdId, or
			// -1, to OnBuyUnlock handlers.
			return CallApi("v1.0/user/buy-unlock.json", inputObject,  "processing_request_failed", 20, false);
			
		}

		public void GetUnlockedLocations(int userId)
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("userId",userId);
			CallApi("v1.0/user/get-unlocked-locations.json", inputObject,  "processing_request_failed", 20, false);
		}
		
		public int DeleteFriend(int _friendId)
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("friendId", _friendId);
			// Returns CallApi's int result. A reply with cmd DeleteFriend reaches OnDeleteFriend.
			return CallApi("v1.0/user/delete-friend.json", inputObject,  "processing_request_failed", 20, false);

		}
		
		public void ClaimFreeCurrency(string rewardKey)
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("rewardKey", rewardKey);
			// A reply with cmd ClaimFreeCurrency reaches OnClaimFreeCurrency.
			CallApi("v1.0/BonusCollect/claim-free-currency.json", inputObject,  "processing_request_failed", 20, false);
		}
		
		public void CheckPamentQueue()
		{
			JSONObject inputObject = new JSONObject();
			// Empty payload, so the request carries only what CallApi itself adds.
			CallApi("v1.0/payment/check-payment-queue.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void RegisterAccount(string email,string password)
		{
			JSONObject inputObject = new JSONObject();
            inputObject.AddField("email", email);
            inputObject.AddField("password", password);
			// The email and password are added to the payload as given. A reply with cmd
			// CreateOgAccount reaches OnCreateOgAccountCreated.
			CallApi("v1.0/user/create-og-account.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void ConnectAccount(string newProvider,string newProviderToken)
		{
			JSONObject inputObject = new JSONObject();
            inputObject.AddField("newProvider", newProvider);
            inputObject.AddField("newProviderToken", newProviderToken);
			// A reply with cmd ConnectAccountProvider reaches OnConnectAccountProvider.
			CallApi("v1.0/user/connect-account-provider.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void ChooseProfile(int chosenUserId,string verificationToken)
		{
			var inputObject = new JSONObject();
            inputObject.AddField("chosenUserId", chosenUserId);
            inputObject.AddField("verificationToken", verificationToken);
			// A reply with cmd ChooseProfile reaches OnChooseProfile.
			CallApi("v1.0/user/choose-profile.json", inputObject,  "processing_request_failed", 20, false);
		}
		
		public void ActivateReferrer(string _refCode)
		{
			JSONObject inputObject = new JSONObject();
			// The code is sent under the key referrerCode. A reply with cmd ActivateReferrer
			// reaches OnReferrerActivated.
			inputObject.AddField("referrerCode",_refCode);
			CallApi("v1.0/user/activate-referrer.json", inputObject, "processing_request_failed", 20, false);
		}




		//==================================================================================		
		
		public override void OnSMFRespondsRecieved (JSONObject SMFObject)
		{
			// The base handler runs before any subscriber here is called.
			base.OnSMFRespondsRecieved (SMFObject);
			var cmd = SMFObject ["cmd"].str;
			// The cmdId is truncated to int, so 7.0 gives 7; a missing field gives -1. Only the
			// UseItem, ChangeCharacter and BuyUnlock cases pass it on.
			int cmdId = SMFObject.HasField("cmdId") ? (int)SMFObject["cmdId"].n : -1;
		    // An unmatched cmd is ignored. Each callback is null-checked, so a response with no
		    // subscriber is dropped.
		    switch(cmd)
			{
			case "FinalizeSteamPayment":
				{
					if(this.OnFinalizedSteamPayment!=null)
						this.OnFinalizedSteamPayment(SMFObject);
				}
				break;
			case "CheckPaymentQueue":
				{
					if(this.OnCheckPaymentQueue!=null)
						this.OnCheckPaymentQueue(SMFObject);
				}
				break;
			case "PlayerUpdate":
				{
					if(this.OnPlayerUpdate!=null)
						this.OnPlayerUpdate(SMFObject);
				}
				break;
			case "SetGender":
				{
					if(this.OnGenderSet!=null)
						this.OnGenderSet(SMFObject);
				}
				break;

			case "DoAccountAuthentication":
			{
				if(this.OnUserLoggedIn!=null)
					this.OnUserLoggedIn(SMFObject);
			}
				break;

			case "GetGameData":
			{
				// This is the only case that logs, through HelpShiftLogUtil, whether a subscriber
				// was attached before it forwards the response.
				if(this.OnGetGameData!=null){
					HelpShiftLogUtil.Log("userService", "OnGetGameData = not null");
					this.OnGetGameData(SMFObject);
				}else{
					HelpShiftLogUtil.Log("userService", "OnGetGameData = null");
				}
			}
				break;

				case "GetProfile":
				{
					if(this.OnUserProfileReceived!=null)
						this.OnUserProfileReceived(SMFObject);
				}
				break;

			case "GetProfiles":
			{
				if(this.OnUserProfilesReceived!=null)
					this.OnUserProfilesReceived(SMFObject);
			}
				break;

			case "UpdateBuddy":
			{
				if(this.OnUpdateBuddy!=null)
					this.OnUpdateBuddy(SMFObject);
			}
				break;
            case "Verify":
            {
                if (OnVerify != null)
                    OnVerify(SMFObject);
            }
                break;
            case "GetFriendList":
			{
				if(this.OnFriendsListReceived!=null)
					this.OnFriendsListReceived(SMFObject);
			}
				break;
			case "GetFriendsGame":
			{
				if(this.OnFriendsGameReceived!=null)
					this.OnFriendsGameReceived(SMFObject);
			}
				break;
			case "UseItem":
			{
				if(this.OnItemUsed!=null)
					this.OnItemUsed(cmdId,SMFObject);
			}
				break;
				
			case "ChangeNickname":
			{
				if(this.OnChangedNickName!=null)
					this.OnChangedNickName(SMFObject);
			}
				break;

			case "ChangeCharacter":
			{
				if(this.OnChangeCharacter!=null)
					this.OnChangeCharacter(cmdId,SMFObject);
			}
				break;

			case "EndTutorial":
			{
				if(this.OnEndTutorial!=null)
					this.OnEndTutorial(SMFObject);
			}
				break;
				
			case "StatusCollectBonus":
			{
				if(this.OnStatusCollectBonus!=null)
					this.OnStatusCollectBonus(SMFObject);
			}
				break;
				
			case "CollectBonus":
			{
				if(this.OnCollectBonus!=null)
					this.OnCollectBonus(SMFObject);
			}
				break;
				
			case "BuyUnlock":
			{
				if(this.OnBuyUnlock!=null)
					this.OnBuyUnlock(cmdId,SMFObject);
			}
				break;
				
			case "DeleteFriend":
			{
				if(this.OnDeleteFriend!=null)
					this.OnDeleteFriend(SMFObject);
			}
				break;
				
			case "InitFacebookPayment":
			{
				if(this.OnPaymentRequestIdReceived!=null)
					this.OnPaymentRequestIdReceived(SMFObject);
			}
				break;
				
			case "ClaimFreeCurrency":
			{
				if(this.OnClaimFreeCurrency!=null)
					this.OnClaimFreeCurrency(SMFObject);
			}
				break;
				
			case "GetConfig":
			{
				if(this.OnGetConfig!=null)
					this.OnGetConfig(SMFObject);
			}
				break;

			case "ConnectAccountProvider":
			{
				if(this.OnConnectAccountProvider!=null)
					this.OnConnectAccountProvider(SMFObject);
			}
				break;
			case "CreateOgAccount":
			{
				if(this.OnCreateOgAccountCreated!=null)
					this.OnCreateOgAccountCreated(SMFObject);
			}
				break;
				
				
			case "OrangeLoginResponse":{
				if(this.OnOrangeLoginResponse!=null)
					this.OnOrangeLoginResponse(SMFObject);
				}
				break;
			case "ChooseProfile":
			{
				if(this.OnChooseProfile!=null)
					this.OnChooseProfile(SMFObject);
			}
				break;
			case "ActivateReferrer": 
				if(this.OnReferrerActivated!=null)
					this.OnReferrerActivated(SMFObject);
				break;

			

			case "Heartbeat":
				if (this.OnHeartbeatComplete != null)
					this.OnHeartbeatComplete(SMFObject);
				break;
				
			}
		}
		

		public void VerifyFbCavasPurchasee(string package_id, string type, string receipt_data, string product_id,
												  string service_purchase_token, int userSegment)
		{
			// Debug.Log runs on every call, not only in debug builds.
			Debug.Log("@@ USER SERVICE : Verify Fb Canvas Purchase");


			JSONObject inputObject = new JSONObject();
			inputObject.AddField("packageId",package_id);
			inputObject.AddField("type",type);
			inputObject.AddField("receipt_data",receipt_data);
			inputObject.AddField("product_id",product_id);
			inputObject.AddField("service_purchase_token",service_purchase_token);
			// The user segment is sent as an int, replacing the external_user_id that
			// VerifyPurchase sends.
			inputObject.AddField("userSegment",userSegment);

			CallApi("v1.0/payment/verify.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void GetFacebookPaymentId(string packageId,string sku, int userSegment)
		{

			JSONObject inputObject = new JSONObject();
			inputObject.AddField("packageId",packageId);
			inputObject.AddField("sku",sku);
			inputObject.AddField("userSegment",userSegment);

			// A response whose cmd is InitFacebookPayment is routed to OnPaymentRequestIdReceived.
			CallApi("v1.0/payment/init-facebook-payment.json", inputObject,  "processing_request_failed", 20, false);

		}

	}
}
