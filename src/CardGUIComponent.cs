/*
 * Shows a card face on a UI2DSprite, switching between the back sprite and face sprites looked up
 * by name. Every public method calls Init first. Init binds the Card field, or the UI2DSprite on
 * this object if that field is unset, and shows the back, so the public calls work in any order.
 */
using UnityEngine;

public class CardGUIComponent : MonoBehaviour {

	public UI2DSprite Card;
	public Sprite[] cards;

	private UI2DSprite mCard;
	private int mSuitNr;
	private int mValueNr;
	private bool mInited = false;

	private void Init() {
		if(mInited) return;

		if(Card != null) {
			mCard = Card;
		} else {
			mCard = GetComponent<UI2DSprite>();
		}
		mCard.sprite2D = GetSprite ("card_back_01");
		mInited = true;
	}

	public void ShowCard(int _suitNr, int _valueNr) {
		Init();
		mSuitNr = _suitNr;
		mValueNr = _valueNr;

		// Set card sprite.
		mCard.sprite2D = GetSprite ("card_suit" + mSuitNr + "_value" + mValueNr);
	}

	public void HideCard() {
		Init();
		// Set to empty card skin.
		mCard.sprite2D = GetSprite ("card_back_01");
	}

	private void OnEnabled() {
		ResetCard();
	}

	public void ResetCard() {
		Init();
		// Logic
		mCard.sprite2D = GetSprite ("card_back_01");
	}

	public void ColorCard(Color32 _color) {
		Init();
		mCard.color = _color;
	}

	private Sprite GetSprite(string _name) {
		for (int i = 0; i < cards.Length; i++) {
			if (cards [i].name == _name) {
				return cards [i];
			}
		}
		Debug.LogError ("Cards with name: " + _name + " not found!" );
		return null;
	}
}
