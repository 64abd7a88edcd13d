/*
 * Controls one card sprite: the face or back it shows, its highlight, shadow and overlay children,
 * its sorting layers and orders, and a small sideways spread for other players' cards. Face
 * sprites are found by name in the cards array, with the name built from suit and value. ShowCard
 * and HideCard shift other players' cards by opposite offsets, so showing and then hiding a card
 * leaves it where it started. ResetCard clears the role flags before a card is reused.
 */
using UnityEngine;

public class CardComponent : MonoBehaviour {

	public SpriteRenderer Card;
	public Transform Highlight;
	public Transform Shadow;
	public Transform Overlay;
	public Sprite[] cards;

	[HideInInspector]
	public int cardId;
	[HideInInspector]
	public int handId;
	[HideInInspector]
	public int suit;
	[HideInInspector]
	public int value;
	[HideInInspector]
	public bool highLight;
	[HideInInspector]
	public bool isMe;
	[HideInInspector]
	public bool isTable;
	[HideInInspector]
	public bool isBjCard;
	[HideInInspector]
	public bool isGUI;
	[HideInInspector]
	public bool isFaded;

	private bool isOpen;

	private Vector3 newPos;
	private Vector3 scale;
	/// <summary>
	/// These are the scale and sideways offset used when another player's card is hidden. Awake
	/// switches them to full scale and no offset in teaser configuration.
	/// </summary>
	private Vector3 scaleVector = new Vector3(0.8f, 0.8f, 1);
	private float offSetX = 0.05f;

	void Awake() {
		Card.sprite = GetSprite ("card_back_01");
		if(Highlight != null) {
			HighlightCard (false);
		}
		if(Overlay != null) {
			ToggleOverlay (false);
		}

		scale = transform.localScale;
		if (Singleton<YConfig>.Instance.Config.isTeaser) {
			scaleVector = new Vector3(1, 1, 1);
			offSetX = 0f;
		}
	}

	public void ShowCard(bool _faded = false) {
		if (isBjCard) {
			scale = new Vector3 (1, 1, 1);
		}
		newPos = transform.localPosition;

		// Set card sprite.
		Card.sprite = GetSprite ("card_suit" + suit + "_value" + value);

		transform.localScale = scale;

		if (_faded) {
			Color newColor = Card.color;
			newColor.a = 0.5f;
			Card.color = newColor;
		}

		// Distribute cards. ( Other players )
		if (!isMe && !isTable && !isOpen && !isBjCard && !isGUI) {
			if(handId == 0) {
				newPos = newPos - transform.right * offSetX;
			} else {
				newPos = newPos + transform.right * offSetX;
			}
			transform.localPosition = newPos;
			transform.localScale = scale;
		}

		// if other player is doing showdown update layerdepth.
		if (!isMe && !isBjCard && !isGUI) {
			Card.sortingLayerName = "Showdown";
			if(Highlight != null) {
				Highlight.GetComponent<SpriteRenderer> ().sortingLayerName = "Showdown";
			}
		}

		isOpen = true;
	}

	public void HideCard(bool _noScale = false) {
		
		if (isBjCard) {
			scale = new Vector3 (1, 1, 1);
			transform.localScale = scale;
		}

		newPos = transform.localPosition;

		// Set to empty card skin.
		Card.sprite = GetSprite ("card_back_01");
		HighlightCard (false);
		ToggleOverlay (false);

		// make card opaque in case it was faded.
		Color newColor = Card.color;
		newColor.a = 1f;
		Card.color = newColor;

		// Distribute cards back to center of table. ( Other players )
		if (!isMe && !_noScale && !isGUI) {
			transform.localScale = scaleVector;
			if(handId == 0) {
				newPos = newPos + transform.right * offSetX;
			} else {
				newPos = newPos - transform.right * offSetX;
			}
			transform.localPosition = newPos;
		}

		if (!isGUI) {
			// reset layerDepth.
			Card.sortingLayerName = "Cards";
			Highlight.GetComponent<SpriteRenderer> ().sortingLayerName = "Cards";
		}

		isOpen = false;
	}

	public void ResetCard() {
		// Logic
		Card.sprite = GetSprite ("card_back_01");
		HighlightCard (false);
		ToggleOverlay (false);

		// make card opaque in case it was faded.
		Color newColor = Card.color;
		newColor.a = 1f;
		Card.color = newColor;

		transform.localScale = scale;
		if (isBjCard) {
			scale = new Vector3 (1, 1, 1);
		}

		if(!isGUI) {
			// Graphic.
			Card.sortingLayerName = "Cards";
			if(Highlight != null) {
				Highlight.GetComponent<SpriteRenderer> ().sortingLayerName = "Cards";
			}
		}

		// Logic
		isTable = false;
		isOpen = false;
		isBjCard = false;
		isGUI = false;
	}

	public void SetLayerDepth(int _layerDepth) {
		int newLayer = _layerDepth;
		Card.sortingOrder = newLayer;
		Highlight.GetComponent<SpriteRenderer> ().sortingOrder = newLayer + 1;
		// The highlight and overlay draw one order above the card and the shadow one below it.
		// With depth 4 the orders are 5, 4 and 3.
		Shadow.GetComponent<SpriteRenderer> ().sortingOrder = newLayer - 1;
		Overlay.GetComponent<SpriteRenderer> ().sortingOrder = newLayer + 1;
	}

	public void HighlightCard(bool _on) {
		if (Highlight == null) {
			return;
		}
		highLight = _on;
		Highlight.gameObject.SetActive (_on);
		if (isBjCard) {
			Shadow.gameObject.SetActive (_on);
		}
	}

	public void ToggleOverlay(bool _on) {
		if(Overlay == null) {
			return;
		}
		// The first card of a hand (handId 0) never shows the overlay.
		if (handId == 0) {
			return;
		}
		Overlay.gameObject.SetActive (_on);
	}

	/// <summary>
	/// Searches the sprites by name in order. A missing name logs an error and returns null, which
	/// leaves the renderer with no sprite.
	/// </summary>
	private Sprite GetSprite(string _name) {
		for (int i = 0; i < cards.Length; i++) {
			if (cards [i].name == _name) {
				return cards [i];
			}
		}
		Debug.LogError ("Cards with name: " + _name + " not found!");
		return null;
	}
}
