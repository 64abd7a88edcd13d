/*
 * Blackjack lobby popup that builds three stake tiers from the location's blackjack template and
 * selects the highest one. A tier click, or a chip balance change, re-highlights the chosen tier.
 * It also swaps between the Play and Get Chips buttons depending on whether the player can cover
 * that tier's lowest bet. Play notifies the top bar and closes the popup. A forced close while a
 * game is running also leaves the room.
 */
using UnityEngine;
using System.Collections.Generic;
using com.norvira.gop_tt.client.worldnav.model;

public class PopupBlackjackInfo : PopupBase {

	public GameObject[] Buttons;
	public GameObject ButtonPlay;
	public GameObject ButtonGetChips;

	private Location mLocation;
	private string mChosenType;

	private List<BlackjackBet> mRookieBets = new List<BlackjackBet>();
	private List<BlackjackBet> mNoviceBets = new List<BlackjackBet>();
	private List<BlackjackBet> mExpertBets = new List<BlackjackBet>();

	/// <summary>
	/// The passed object must be a Location whose template has at least eleven bets; index 3
	/// appears in both the rookie and novice tiers.
	/// </summary>
	public override void CustomStart(object _object = null) {
		mLocation = (Location)_object;
		// Each opening gets its own stakes, as the popup is shown again at the next visit.
		mRookieBets = new List<BlackjackBet>(); mNoviceBets = new List<BlackjackBet>(); mExpertBets = new List<BlackjackBet>();
		mRookieBets.Add(mLocation.blackjackTemplate.bets[0]);
		mRookieBets.Add(mLocation.blackjackTemplate.bets[1]);
		mRookieBets.Add(mLocation.blackjackTemplate.bets[2]);
		mRookieBets.Add(mLocation.blackjackTemplate.bets[3]);
		Buttons[0].GetComponent<PopupBlackjackButton>().SetupButton(mRookieBets, false, false);

		mNoviceBets.Add(mLocation.blackjackTemplate.bets[3]);
		mNoviceBets.Add(mLocation.blackjackTemplate.bets[4]);
		mNoviceBets.Add(mLocation.blackjackTemplate.bets[5]);
		mNoviceBets.Add(mLocation.blackjackTemplate.bets[6]);
		Buttons[1].GetComponent<PopupBlackjackButton>().SetupButton(mNoviceBets, false, false);

		mExpertBets.Add(mLocation.blackjackTemplate.bets[7]);
		mExpertBets.Add(mLocation.blackjackTemplate.bets[8]);
		mExpertBets.Add(mLocation.blackjackTemplate.bets[9]);
		mExpertBets.Add(mLocation.blackjackTemplate.bets[10]);
		// Setting up the expert tier as selected triggers its ButtonPressed, which sets the
		// controller's bets and routes back into ButtonChoosePressed, so the popup opens with a
		// tier chosen.
		Buttons[2].GetComponent<PopupBlackjackButton>().SetupButton(mExpertBets, true, true);

		UserGameInfo.Instance.OnChipsChanged += UpdatePopup;
	}

	/// <summary>
	/// Replays the last choice so the Play and Get Chips buttons follow the new chip balance.
	/// </summary>
	void UpdatePopup(long _chips) {
		ButtonChoosePressed(mChosenType);
	}

	public void ButtonChoosePressed(string _type) {
		mChosenType = _type;
		for(int i = 0; i < Buttons.Length; i ++) {
			PopupBlackjackButton pbb = Buttons[i].GetComponent<PopupBlackjackButton>();
			if(pbb.ProfileName == mChosenType) {
				pbb.UpdateButton(true);
			} else {
				pbb.UpdateButton(false);
			}
		}
		// Compares with the first, lowest bet of the chosen tier; with 400 chips and a lowest bet
		// of 500, Get Chips is shown instead of Play.
		if(UserGameInfo.Instance.chips < BlackjackGamesController.Instance.ChosenBets[0].value) {
			NGUITools.SetActive(ButtonPlay, false);
			NGUITools.SetActive(ButtonGetChips, true);
		} else {
			NGUITools.SetActive(ButtonPlay, true);
			NGUITools.SetActive(ButtonGetChips, false);
		}
	}

	public void ButtonPlayPressed() {
		TopBarController.Instance.OnBlackjackInfoPopupClosed("play");
		Close(true);
	}

	public void ButtonGetChipsPressed() {
		ShopController.Instance.OpenNotEnoughVirtualCurrency("chips", NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_CHIPS_FOR_BET);
	}

	public override void Close(bool _checkForNextPopup = true, bool _forceClosed = false) {
		base.Close(_checkForNextPopup, _forceClosed);
		// Only a forced close leaves the room; closing through Play keeps the player in.
		if(_forceClosed && BlackjackGamesController.Instance.playingBlackjack) {
			BlackjackEventHandler.Instance.LeaveRoom();
		}
	}

	void OnDestroy() {
		if(UserGameInfo.HasInstance()) {
			UserGameInfo.Instance.OnChipsChanged -= UpdatePopup;
		}
	}
}
