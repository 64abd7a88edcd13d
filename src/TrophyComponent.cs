/*
 * Shows one trophy as a sprite plus an amount label. A count of one or more gives an opaque sprite
 * with the label shown; a count below one gives a faded sprite with the label hidden.
 */
using UnityEngine;

public class TrophyComponent : MonoBehaviour {

	public UISprite Sprite;
	public UILabel Label;
	public TrophyTypes TrophyType;

	private bool isReset = false;
	
	/// <summary>
	/// isReset is cleared in OnDisable, so each enable fades the trophy once. Because SetTrophy
	/// also sets the flag, a count set while the object is enabled stays until it is disabled and
	/// enabled again.
	/// </summary>
	private void OnEnable() {
		if (this.isReset) {
			return;
		}
		this.reset();
	}

	public void SetTrophy(int _amount) {
		
		this.reset();
		this.Label.text = _amount + "x";
		
		if (_amount < 1) {
			// An alpha of 80 out of 255 gives the faded look.
			this.Sprite.color = new Color32(255, 255, 255, 80);
			NGUITools.SetActive(this.Label.gameObject, false);
		}
		else {
			this.Sprite.color = new Color32(255, 255, 255, 255);
			NGUITools.SetActive(this.Label.gameObject, true);
		}
	}
	
	private void SetSprite(string _type) {
		switch (_type) {
		case "BRONZE":
			this.Sprite.name = "trophy01";
			break;
		case "SILVER":
			this.Sprite.name = "trophy02";
			break;
		case "GOLD":
			this.Sprite.name = "trophy03";
			break;
		case "PLATINUM":
			this.Sprite.name = "trophy04";
			break;
		case "DIAMOND":
			this.Sprite.name = "trophy05";
			break;
		}
	}
	
	private void reset() {
		this.isReset = true;
		
		this.Sprite.color = new Color32(255, 255, 255, 80);
		NGUITools.SetActive(this.Label.gameObject, false);		
	}
	
	private void OnDisable() {
		this.isReset = false;
	}
	
	public enum TrophyTypes {
		BRONZE,
		SILVER,
		GOLD,
		PLATINUM,
		DIAMOND
	}
}
