/*
 * Sends promotion-message and offer requests through the inherited CallApi and hands offer
 * responses to one of two callbacks, chosen by the response's cmd string. SendStartPromoTimer and
 * SendCooldownZero post to the same start-cooldown endpoint with the same messageId field, and
 * SendCooldownZero also adds an explicit cooldown of 0.
 */
using UnityEngine;

namespace com.norvira.gop_tt.communications.api.services
{
	public class PromoMessageService : BaseService
	{
		public System.Action<JSONObject>	OnGetOfferById;
		public System.Action<JSONObject>	OnCheckForOffers;

		//==================================================================================
		
		public void SendStartPromoTimer(int messageId)
		{
			
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("messageId",messageId);
			CallApi("v1.0/PromotionMessage/start-cooldown.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void getOfferById(int offerId)
		{
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("offerId",offerId);
			CallApi("v1.0/Offer/get-offer-by-id.json", inputObject,  "processing_request_failed", 20, false);
		}
		
		public void CheckForOffers()
		{
			
			JSONObject inputObject = new JSONObject();
			// The payload is empty, so the request carries no fields of its own.
			CallApi("v1.0/Offer/check-for-offers.json", inputObject,  "processing_request_failed", 20, false);
		}

		public void SendCooldownZero(int messageId)
		{
			
			JSONObject inputObject = new JSONObject();
			inputObject.AddField("messageId",messageId);
			inputObject.AddField("cooldown",0);
			CallApi("v1.0/PromotionMessage/start-cooldown.json", inputObject,  "processing_request_failed", 20, false);
		}
		
		public override void OnSMFRespondsRecieved (JSONObject SMFObject)
		{
			base.OnSMFRespondsRecieved (SMFObject);
			// No cmdId is read here, unlike the sibling services. Responses with an unmatched cmd,
			// or with no subscriber, are ignored.
			var cmd = SMFObject ["cmd"].str;
			switch(cmd)
			{
			case "GetOfferById":
			{
				if(this.OnGetOfferById!=null)
					this.OnGetOfferById(SMFObject);
			}
				break;
			case "CheckForOffers":
			{
				if(this.OnCheckForOffers!=null)
					this.OnCheckForOffers(SMFObject);
			}
				break;

			}
		}

	}
}
