/*
 * One row of the results popup. SetInfo fills it from a player's result: text style by whether the
 * player is the local user, up to five card slots, the summed winnings, the localised hand name,
 * and an avatar loaded from a URL or, without one, a hat texture from an asset bundle. Rows are
 * reused, so SetInfo also switches off card slots and replaces the avatar left by the previous
 * player.
 */
using UnityEngine;
using System.Collections.Generic;
using com.norvira.unity.assets;

public class ResultInfoComponent : MonoBehaviour
{
	public UILabel	Place;
	public UILabel	Name;
	public UILabel	HandType;
	public UILabel	Amount;
	public UITexture Avatar;
	public GameObject BgOverlay;
	public GameObject BgOverlayYou;
	
	public List<GameObject> CardList = new List<GameObject>();
	
	private long	winAmount;
	private List<PokerCard> mCardList = new List<PokerCard>();
	private List<PokerCard> mPocketCardList = new List<PokerCard>();
	private string 	cachedFbId;
	private string 	avatarKey;

	private Color32 textColor = new Color32( 49, 44, 48, 255 );
	private Color32 textColorYou = new Color32( 251, 245, 212, 255 );

	void Awake()
	{

	}

	public void SetInfo ( int _place, WinningPlayerData _data, bool _showBg )
	{
		NGUITools.SetActive (BgOverlay, _showBg );
		mCardList = _data.cards;
		mPocketCardList = _data.pocketCards;
		// Compares against the signed-in user's id to choose the highlighted style.
		setMine ( (_data.userId == Singleton<UserGameInfo>.Instance.userId ) ? true : false );

		int active = 0;
		int count = mCardList.Count;
		bool hideCards = false;
		// With no cards known, two face-down cards are shown in the first two slots.
		if (count == 0) {
			count = 2;
			hideCards = true;
		}
		// Relies on CardList having at least five slots and the card list holding at most five
		// cards.
		for (int i=0; i<count; i++ ) {
			GameObject card = CardList[active];
			CardGUIComponent cardGUI = card.GetComponent<CardGUIComponent>();

			if( !NGUITools.GetActive ( cardGUI.gameObject ) )
				NGUITools.SetActive(cardGUI.gameObject, true);

			if (hideCards) {
				cardGUI.HideCard();
			} else {
				cardGUI.ShowCard(mCardList[i].suitNumber , mCardList[i].valueNumber);
			}

			active ++;
		} 
		// Remaining slots up to five are switched off; three shown cards disable the fourth and
		// fifth slots.
		int difference = 5 - active;
		for (int i=0; i< difference; i ++) {
			GameObject card = CardList[active];
			CardGUIComponent cardGUI = card.GetComponent<CardGUIComponent>();
			NGUITools.SetActive(cardGUI.gameObject, false);
			active ++;
		}
         
		winAmount = 0;
		// Total winnings are the sum of every win entry; zero or less shows a dash.
		for( int i=0; i<_data.win.Count; i++ ) {
			winAmount += _data.win[i].winAmount;
		}
		cachedFbId = _data.facebookId;
		Place.text = string.Empty + _place;
		Name.text = _data.name;
		HandType.text = getNiceTypeName(_data.handType);
		Amount.text = winAmount <= 0 ? "-" : UITools.ShortFormatNumber(winAmount, 10000);

		string url = _data.avatarUrl;
		string avatarUrlCacheKey = "avatar_" + _data.userId;

		// Stored on the row so the download callback can tell whether the row still shows this
		// player.
		avatarKey = avatarUrlCacheKey;
		if (url != string.Empty) {
			// Clears the previous player's picture while the download runs; backslashes are
			// stripped from the URL first.
			Avatar.mainTexture = null;
			Singleton<ExternalImageLoader>.Instance.LoadImageFromWWWOrCache(url.Replace ("\\", string.Empty), (tex) => {
				// The row may be destroyed before the download finishes; a destroyed Unity object
				// compares equal to null. A row reused for another player is left alone.
				if( this == null || avatarKey != avatarUrlCacheKey)
					return;
				
				if( tex != null )
				{
					Avatar.mainTexture = tex;
					Avatar.height = 60;
					Avatar.width = 60;
				}
			}, avatarUrlCacheKey);
		} else {
			// With no URL, the hat id is mapped to an image id, which is used as the asset name
			// under ex_assets/Hats/.
			int hatImageId = Singleton<ShopController>.Instance.GetImageId(_data.hatId);

			Avatar.mainTexture = AssetBundleController.GetAsset<Texture>(hatImageId.ToString(), "ex_assets/Hats/");
			Avatar.height = 60;
			Avatar.width = 60;
		}
	}

	private void setMine( bool _toggle ) 
	{
		// The local player's row gets light text with a shadow and the BgOverlayYou highlight
		// instead of BgOverlay.
		Color32 color = (_toggle) ? textColorYou : textColor;
		UILabel.Effect effect = (_toggle) ? UILabel.Effect.Shadow : UILabel.Effect.None;
		Place.color = color;
		Place.effectStyle = effect;
		Name.color = color;
		Name.effectStyle = effect;
		HandType.color = color;
		HandType.effectStyle = effect;
		Amount.color = color;
		Amount.effectStyle = effect;
		NGUITools.SetActive(BgOverlay.gameObject, !_toggle);
		NGUITools.SetActive(BgOverlayYou.gameObject, _toggle);
	}

	private bool checkIfPocketCard( int _suit, int _value ) {
		int totalPocketCards = mPocketCardList .Count;
		for( int i=0; i<totalPocketCards; i++ ) {
			if( (mPocketCardList[i].suitNumber == _suit) && (mPocketCardList[i].valueNumber == _value) ) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Maps a hand-type key to its localised name; unknown keys give an empty string.
	/// </summary>
	private string getNiceTypeName(string _type)
	{		
		string niceName = string.Empty;
		switch( _type )
		{ 
		case "highcard" :
			niceName = Localization.Get("handranks_highcard");
			break;
		case "pair" :
			niceName = Localization.Get("handranks_pair");
			break;
		case "twopairs" :
			niceName = Localization.Get("handranks_twopair");
			break;
		case "trips" :
			niceName = Localization.Get("handranks_threeofakind");
			break;
		case "straight" :
			niceName = Localization.Get("handranks_straight");
			break;
		case "flush" :
			niceName = Localization.Get("handranks_flush");
			break;
		case "fullhouse" :
			niceName = Localization.Get("handranks_fullhouse");
			break;
		case "quads" :
			niceName = Localization.Get("handranks_fourofkind");
			break;
		case "straightflush" :
			niceName = Localization.Get("handranks_straightflush");
			break;
		case "royalflush" :
			niceName = Localization.Get("handranks_royalflush");
			break;
		default:
			return string.Empty;
		}
				
		return niceName;
	}

	void OnDestroy()
	{
	}
}
