/*
 * Shows the rebuy perk: refresh picks the available or unavailable icon from isActive and, when
 * rematchCost is above zero, shows the buy button and moves the use button to its alternate spot.
 * ToggleState sets both values from outside; shop purchase completions and consumable activations
 * only re-run refresh. A press while active sends player action 12, or opens the not-enough-gold
 * dialog if the player's gold is below the cost.
 */
using UnityEngine;
using Holoville.HOTween;

public class GUIButtonPerkRebuy : MonoBehaviour
{
	public UISprite icon;
	public UILabel amountLabel;
	public GameObject buttonUse;
	public GameObject buttonBuy;
	public UILabel price;

	private bool isActive = false;
	private int rematchCost = 0;
	
	private Vector3 buttonActivePos;
	private Vector3 buttonInActivePos;

	void Awake ()
	{
		this.buttonActivePos = this.buttonUse.transform.localPosition;
		this.buttonInActivePos = this.buttonActivePos;
		// The alternate spot sits 75 units above the use button's starting local position.
		this.buttonInActivePos.y += 75;
		
		refresh ();
		
		ShopController.Instance.OnBuyItemCompleteEvent += OnBuyItemCompleteEvent;
		PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnConsumableActivated += this.OnConsumableActivated;
	}
	
	void OnBuyItemCompleteEvent(int _callId, int _itemId = -1)
	{
		refresh(_itemId);
	}
	
	void OnConsumableActivated ()
	{
		refresh ();
	}
	
	void refresh(int _itemId = -1)
	{
		if(this.isActive)
			icon.spriteName = "Rebuy_available";
		else
			icon.spriteName = "Rebuy_unavailable";
		
		if(rematchCost <= 0)
		{
			NGUITools.SetActive(buttonBuy, false);
			this.buttonUse.transform.localPosition = this.buttonActivePos;
		}
		else
		{
			NGUITools.SetActive(buttonBuy, true);
			this.buttonUse.transform.localPosition = this.buttonInActivePos;
		}

		this.price.text = this.rematchCost.ToString();
	}
	
	public void makeUnavailable()
	{
		isActive = false;
		NGUITools.SetActive(this.gameObject, false);
	}

	public void ToggleState(bool _active, int _rematchCost)
	{
		isActive = _active;
		this.rematchCost = _rematchCost;
		refresh();
	}

	public void ButtonPressed()
	{
		if(!this.isActive)
			return;
		
		// Example: gold 40 against a cost of 50 opens the shop dialog and sends no action; with a
		// cost of 0 any gold amount passes.
		if (UserGameInfo.Instance.gold < this.rematchCost)
		{
			ShopController.Instance.OpenNotEnoughVirtualCurrency("gold", NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_GOLD_FOR_REBUY);
			return;
		}
		
		PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).PlayerAction(12);
	}
	
	void OnDestroy ()
	{
		if (PokerEventHandler.HasInstance ()) {
			PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnConsumableActivated -= this.OnConsumableActivated;
		}

		if (ShopController.HasInstance ()) {
			ShopController.Instance.OnBuyItemCompleteEvent -= OnBuyItemCompleteEvent;
		}
	}
}
