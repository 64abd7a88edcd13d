/*
 * Shows a bar of four fixed bet choices and turns a press on one of them into a bet request. Show
 * fills the four labels, textures and stored amounts from the first four entries of a bet list.
 * Each ButtonPressedBet method later reads its stored amount and checks it against the user's
 * chips. It then either opens the shop's not-enough-chips prompt or sends a "bet" action through
 * BlackjackEventHandler and hides the bar. Show must therefore run before any bet button is
 * pressed.
 */
using UnityEngine;
using System.Collections.Generic;

public class BetBarManager : MonoBehaviour {
	
	[HideInInspector]
	public bool isActive = false;
	
	public Transform betInfo;
	public UILabel bet1;
	public UILabel bet2;
	public UILabel bet3;
	public UILabel bet4;
	
	public UITexture betTexture1;
	public UITexture betTexture2;
	public UITexture betTexture3;
	public UITexture betTexture4;
	
	private double betAmount1;
	private double betAmount2;
	private double betAmount3;
	private double betAmount4;

	private int handId;
	
	/// <summary>
	/// Reads indexes 0 to 3 of _bets, so the list needs at least four entries; an image that is
	/// null leaves that slot's previous texture in place.
	/// </summary>
	public void Show(List<BlackjackBet> _bets) {
		NGUITools.SetActive(bet1.transform.parent.gameObject, true);
		NGUITools.SetActive(bet2.transform.parent.gameObject, true);
		NGUITools.SetActive(bet3.transform.parent.gameObject, true);
		NGUITools.SetActive(bet4.transform.parent.gameObject, true);
		NGUITools.SetActive(betInfo.gameObject, true);
		
		betInfo.FindChild("Label - Amount").GetComponent<UILabel>().text = Localization.Get("blackjack_placeyourbet");
		
		betAmount1 = _bets[0].value;
		betAmount2 = _bets[1].value;
		betAmount3 = _bets[2].value;
		betAmount4 = _bets[3].value;
		
		if (_bets[0].image != null) {
			betTexture1.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>(_bets[0].image.ToString(), "ex_assets/Blackjack/");
		}
		if (_bets[1].image != null) {
			betTexture2.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>(_bets[1].image.ToString(), "ex_assets/Blackjack/");
		}
		if (_bets[2].image != null) {
			betTexture3.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>(_bets[2].image.ToString(), "ex_assets/Blackjack/");
		}
		if (_bets[3].image != null) {
			betTexture4.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>(_bets[3].image.ToString(), "ex_assets/Blackjack/");
		}
		
		// The cast to long drops any fractional part, so a stored amount of 250.7 is formatted as
		// 250.
		bet1.text = UITools.ShortFormatNumber((long)betAmount1);
		bet2.text = UITools.ShortFormatNumber((long)betAmount2);
		bet3.text = UITools.ShortFormatNumber((long)betAmount3);
		bet4.text = UITools.ShortFormatNumber((long)betAmount4);
	}
	
	/// <summary>
	/// Turns off the parents of the four labels, the same objects Show turns on, plus betInfo.
	/// </summary>
	public void Hide() {
		NGUITools.SetActive(bet1.transform.parent.gameObject, false);
		NGUITools.SetActive(bet2.transform.parent.gameObject, false);
		NGUITools.SetActive(bet3.transform.parent.gameObject, false);
		NGUITools.SetActive(bet4.transform.parent.gameObject, false);
		NGUITools.SetActive(betInfo.gameObject, false);
	}
	
	public void ButtonPressedClear() {
		
	}
	
	public void ButtonPressedBet1() {
		// A bet equal to the user's chips is allowed; only a larger one opens the shop prompt, and
		// the bar then stays visible.
		if(betAmount1 > Singleton<UserGameInfo>.Instance.chips) {
			Singleton<ShopController>.Instance.OpenNotEnoughVirtualCurrency("chips",NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_CHIPS_FOR_BET);		
			return;
		}
		
		// The bar hides only after the request is sent; the amount stored by the last Show is what
		// goes out, along with handId.
		Singleton<BlackjackEventHandler>.Instance.ProcessBjAction("bet", handId, betAmount1);
		Hide();
	}
	
	public void ButtonPressedBet2() {
		if(betAmount2 > Singleton<UserGameInfo>.Instance.chips) {
			Singleton<ShopController>.Instance.OpenNotEnoughVirtualCurrency("chips",NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_CHIPS_FOR_BET);		
			return;
		}
		
		Singleton<BlackjackEventHandler>.Instance.ProcessBjAction("bet", handId, betAmount2);
		Hide();
	}
	
	public void ButtonPressedBet3() {
		if(betAmount3 > Singleton<UserGameInfo>.Instance.chips) {
			Singleton<ShopController>.Instance.OpenNotEnoughVirtualCurrency("chips",NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_CHIPS_FOR_BET);		
			return;
		}

		Singleton<BlackjackEventHandler>.Instance.ProcessBjAction("bet", handId, betAmount3);
		Hide();
	}
	
	public void ButtonPressedBet4() {
		if(betAmount4 > Singleton<UserGameInfo>.Instance.chips) {
			Singleton<ShopController>.Instance.OpenNotEnoughVirtualCurrency("chips",NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_CHIPS_FOR_BET);		
			return;
		}

		Singleton<BlackjackEventHandler>.Instance.ProcessBjAction("bet", handId, betAmount4);
		Hide();
	}
	
	public void ButtonPressedPlace() {
	}
}
