/*
 * Button for one kind of one-time offer. Start shows its reward amount from the user's
 * freeCurrencyList, and OnClicked passes its type to FreeCurrencyController with a callback that
 * credits the result and raises onActionComplete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FreeCurrencyOneTimeOffer : MonoBehaviour
{
	/// <summary>
	/// Unity saves inspector enum values as integers, so reordering these members changes the type
	/// of already-configured buttons; the member names are sent as reward keys.
	/// </summary>
	public enum FreeType{
		FACEBOOK_REWARD,
		LIKEUS_REWARD,
		RATEUS_REWARD,
		SEND_EMAIL_REWARD,
		NONE,
		SHARE_POST_REWARD,
		REFER_A_FRIEND
	}
	
	public FreeType type;
	public Action<FreeType, FreeCurrencyOneTimeOffer> onActionComplete;
	public UILabel txtReward;
	public int reward;

	public int _rewardMax = 1;
	public int rewardMax { get { return _rewardMax; } set { _rewardMax = value; } }

	void Start()
	{
		// The entry named after the type holds a nested field with the same name, whose amount is
		// a string; for example, "500" becomes 500.
		if(Singleton<UserGameInfo>.Instance.freeCurrencyList.HasField(type+""))
		{
			JSONObject data = Singleton<UserGameInfo>.Instance.freeCurrencyList[type + ""];
			reward = System.Convert.ToInt32(data[type +""].str);

			List<string> parameters = new List<string>();
			parameters.Add(reward.ToString());
			this.txtReward.text = Singleton<LocalizationController>.Instance.Localize(txtReward, "freechips_free",parameters);
			
		}else{
			// Without an entry, the label gets an empty amount and reward keeps its inspector
			// value.
			List<string> parameters = new List<string>();
			parameters.Add(string.Empty);
			this.txtReward.text = Singleton<LocalizationController>.Instance.Localize(txtReward, "freechips_free",parameters);
			return;
		}
	}
	
	public void OnClicked()
	{
		Singleton<AnalyticsHandler>.Instance.DeltaUIEvent(type + "_Clicked", "FreeChipsButtonClicked", "FreeChips", "FreeChipsMenu");
		Singleton<FreeCurrencyController>.Instance.OneTimeOfferClicked (type, (bool succes, string currencyType, int currencyAmount) => {
			// Nothing is credited unless the result succeeded and onActionComplete is set;
			// credited currency starts from the button's viewport position.
			if(succes && onActionComplete != null)
			{
				switch (currencyType) {
					case "gold": {
						Singleton<UserGameInfo>.Instance.AddGolChipsXp(currencyAmount, 0, 0, null, NGUITools.FindCameraForLayer(this.gameObject.layer).WorldToViewportPoint(this.transform.position));
						Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent ("PREMIUM_GRIND", type.ToString().ToLower(), currencyAmount);
						break; 
					}
					case "chips": { 
						Singleton<UserGameInfo>.Instance.AddGolChipsXp(0, currencyAmount, 0, null, NGUITools.FindCameraForLayer(this.gameObject.layer).WorldToViewportPoint(this.transform.position));
						Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent ("GRIND", type.ToString().ToLower(), currencyAmount);
						break;
					}
				}
				
				onActionComplete(this.type, this);
			}
		});
	}
}
