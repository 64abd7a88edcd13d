/*
 * One stake-tier button in the blackjack lobby popup. SetupButton stores the tier's bet list and
 * bonus flag, and labels the button with the first and last bet values. It can select itself
 * immediately. Selection writes the chosen bets, config index and bonus flag into the games
 * controller. It then sends ButtonChoosePressed with this button's profile name up the hierarchy,
 * where the popup updates every button.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupBlackjackButton : MonoBehaviour {

	public UILabel BetRange;
	public UISprite Outline;
	public UISprite Background;
	public GameObject CheckMark;
	public GameObject BonusFlag;
	public string ProfileName;

	private Color32 mColorBackgroundActive = new Color32(0xfd, 0xf7, 0xd7, 0xff);
	private Color32 mColorBackgroundInactive = new Color32(0xc8, 0xb9, 0xc0, 0xff);
	private Color32 mColorBorderActive;
	private Color32 mColorBorderInactive = new Color32(0x8d, 0x82, 0x88, 0xff);

	private List<BlackjackBet> mList;
	private int chosenBetConfig = -1;
	private bool mBonus = false;

	/// <summary>
	/// The designer-set outline colour is captured as the active border colour, before reset
	/// overwrites it with the inactive one.
	/// </summary>
	void Awake() {
		mColorBorderActive = Outline.color;
	}

	public void SetupButton(List<BlackjackBet> _list, bool _selected, bool _bonus, int _chosenBetConfig = -1) {
		reset();
		chosenBetConfig = _chosenBetConfig;
		mList = _list;
		mBonus = _bonus;
		int min = _list[0].value;
		int max = _list[_list.Count -1].value;
		// Values are shortened by UITools with 1000 as the step, and the range text depends on the
		// list being ordered from low to high.
		BetRange.text = UITools.ShortFormatNumber(min, 1000) + " - " + UITools.ShortFormatNumber(max, 1000);
		// A preselected button both highlights itself and pushes its bets to the controller, as if
		// clicked.
		if(_selected) {
			UpdateButton(true);
			ButtonPressed();
		}
		if(_bonus) {
			NGUITools.SetActive(BonusFlag, true);
		}
	}

	public void UpdateButton(bool _selected) {
		if(_selected) {
			Background.color = mColorBackgroundActive;
			Outline.color = mColorBorderActive;
			NGUITools.SetActive(CheckMark, true);
		} else {
			reset();
		}
	}

	/// <summary>
	/// Restores the unselected look, keeping the bonus flag visible when this tier is a bonus tier.
	/// </summary>
	private void reset() {
		Background.color = mColorBackgroundInactive;
		Outline.color = mColorBorderInactive;
		NGUITools.SetActive(CheckMark, false);
		NGUITools.SetActive(BonusFlag, mBonus);
	}

	public void ButtonPressed() {
		BlackjackGamesController.Instance.chosenBetsConfig = chosenBetConfig;
		BlackjackGamesController.Instance.ChosenBets = mList;
		BlackjackGamesController.Instance.doubleXp = mBonus;
		// SendMessageUpwards calls ButtonChoosePressed on components of this object and its
		// parents, so the popup hears it without a direct reference.
		SendMessageUpwards("ButtonChoosePressed", ProfileName);
	}
}
