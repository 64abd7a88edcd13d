/*
 * Action bar offering hit, stand, double and split for one hand. Show records the hand index and
 * the value needed to double or split, then enables the button for each recognised option string.
 * Each button sends its action for the recorded hand to the blackjack event handler and hides the
 * bar. Double and split first compare that value with the player's chips.
 */
using UnityEngine;
using System.Collections.Generic;

public class OptionBarManager : MonoBehaviour {

	[HideInInspector]
	public bool isActive = false;
	public Transform Hit;
	public Transform Stand;
	public Transform Double;
	public Transform Split;

	private int handIndex = 0;
	private double handValue = 0d;

	/// <summary>
	/// Only enables buttons; buttons not listed keep their current state, so Hide must run first to
	/// clear earlier options. Unknown strings are ignored.
	/// </summary>
	public void Show(int _handIndex, List<string> _options, double _handValue) {
		handIndex = _handIndex;
		handValue = _handValue;
		for(int i = 0; i < _options.Count; i ++) {
			if(_options[i] == "hit") {
				NGUITools.SetActive(Hit.gameObject, true);
			}
			if(_options[i] == "stand") {
				NGUITools.SetActive(Stand.gameObject, true);
			}
			if(_options[i] == "double") {
				NGUITools.SetActive(Double.gameObject, true);
			}
			if(_options[i] == "split") {
				NGUITools.SetActive(Split.gameObject, true);
			}
		}
	}

	public void Hide() {
		NGUITools.SetActive(Hit.gameObject, false);
		NGUITools.SetActive(Stand.gameObject, false);
		NGUITools.SetActive(Double.gameObject, false);
		NGUITools.SetActive(Split.gameObject, false);
	}

	public void ButtonPressedHit() {
		BlackjackEventHandler.Instance.ProcessBjAction("hit", handIndex, 0d);
		Hide();
	}

	public void ButtonPressedStand() {
		BlackjackEventHandler.Instance.ProcessBjAction("stand", handIndex, 0d);
		Hide();
	}

	/// <summary>
	/// If the value exceeds the chips, for example 500 against 300, the shop prompt opens and the
	/// bar stays visible so another action can be chosen.
	/// </summary>
	public void ButtonPressedDouble() {
		if(handValue > UserGameInfo.Instance.chips) {
			ShopController.Instance.OpenNotEnoughVirtualCurrency("chips", NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_CHIPS_FOR_DOUBLE);
			return;
		}
		BlackjackEventHandler.Instance.ProcessBjAction("double", handIndex, 0d);
		Hide();
	}

	public void ButtonPressedSplit() {
		if(handValue > UserGameInfo.Instance.chips) {
			ShopController.Instance.OpenNotEnoughVirtualCurrency("chips", NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_CHIPS_FOR_SPLIT);
			return;
		}
		BlackjackEventHandler.Instance.ProcessBjAction("split", handIndex, 0d);
		Hide();
	}
}
