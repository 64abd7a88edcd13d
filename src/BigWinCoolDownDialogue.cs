/*
 * Popup that counts down a big win cooldown and lets the player pay gold to skip it. CustomStart
 * hands the remaining time, price and event id to Init. Play asks the big win service to remove
 * the cooldown, and gold is deducted only when the service raises OnCooldownRemoved. Timer expiry
 * and removal both tell the top bar to play, while Close reports a dismissed popup; all three
 * paths close the popup.
 */
using UnityEngine;

public class BigWinCoolDownDialogue : PopupBase
{
	public UILabel title;
	public UILabel goldAmountLabel;
	public TimerScript timer;
	public UILabel buttonLabel;

	int _goldAmount;
	int _bigWinId;

	void Awake()
	{
		timer.OnTimeZero += OnTimeZero;
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.bigWinService.OnCooldownRemoved += OnCooldownRemoved;
	}

	public override void CustomStart(object _object = null)
	{
		// Expects object[] { double timeLeft, int goldPrize, int bigWinId }; unboxing needs those
		// exact types, so a boxed float or long throws InvalidCastException.
		object[] parameterArray = (object[])_object;
		Init( (double)parameterArray[0], (int)parameterArray[1], (int)parameterArray[2]);
	}

	private void Init(double timeLeft, int goldPrize, int bigWinId)
	{
		// Counts down 5 seconds past the reported time, so 60 seconds left shows as 65.
		timer.SetTimeLeft(timeLeft+5);
		_goldAmount = goldPrize;
		goldAmountLabel.text = _goldAmount.ToString();
		_bigWinId = bigWinId;
	}

	public void PlayPressed()
	{
		// With too little gold, the shop's not-enough-currency flow opens instead and the popup
		// stays open.
		if(Singleton<UserGameInfo>.Instance.gold >= _goldAmount)
		{
			Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.bigWinService.RemoveCooldown(_bigWinId);
		}
		else
		{
			Singleton<ShopController>.Instance.OpenNotEnoughVirtualCurrency("gold", NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_GOLD_FOR_ITEM);
		}
	}

	private void OnTimeZero()
	{
		Singleton<TopBarController>.Instance.OnPlayCooldownPopup();
		Hide();
	}

	private void OnCooldownRemoved(JSONObject jsonObject)
	{
		// The local gold total is reduced here, after the service confirms, using the price given
		// to Init.
		Singleton<UserGameInfo>.Instance.gold -= _goldAmount;
		Singleton<TopBarController>.Instance.OnPlayCooldownPopup();
		Hide();
	}

	public void ClosePressed()
	{
		Singleton<TopBarController>.Instance.OnClosedCooldownPopup();
		Hide();
	}

	private void Hide()
	{
		Close(true, false);
	}

	void OnDestroy()
	{
		if (Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.HasInstance())
		{
			Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.bigWinService.OnCooldownRemoved -= OnCooldownRemoved;
		}
	}
}
