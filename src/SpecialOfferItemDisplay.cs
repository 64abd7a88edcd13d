/*
 * Fills one item tile of a special offer. Chips and gold items get a localized value text with
 * every '*' replaced by a shortened amount, each using its own second argument to
 * ShortFormatNumber. Chest items hide the text, overlay and background. Every tile then loads its
 * offer image asynchronously, and the image is shown when it arrives.
 */
using UnityEngine;

public class SpecialOfferItemDisplay : MonoBehaviour 
{
	public UITexture image;
	public UILabel valueText;
	public GameObject overlay;
	public GameObject background;
	
	public void Init(ItemData itemData)
	{
		// Resets the tile so a reused object shows no old texture or text; other item types keep
		// empty text and visible backgrounds.
		image.mainTexture = null;
		valueText.text = string.Empty;

		NGUITools.SetActive(image.gameObject, false);
		NGUITools.SetActive(valueText.gameObject, true);
		
		NGUITools.SetActive(overlay.gameObject, true);
		NGUITools.SetActive(background.gameObject, true);

		string langKey = string.Empty;
			
		if(itemData.currencyType.Equals("chips"))
		{
			NGUITools.SetActive(valueText.gameObject, true);
			
			int amount = itemData.amount;
			langKey = Localization.Get("offer_chipsvalue");
			string tempStringMoney = UITools.ShortFormatNumber(amount, 1000);
			valueText.text = langKey.Replace("*", tempStringMoney);
		}
		else if(itemData.currencyType.Equals("gold"))
		{
			NGUITools.SetActive(valueText.gameObject, true);
			
			int amount = itemData.amount;
			langKey = Localization.Get("offer_goldvalue");
			string tempStringMoney = UITools.ShortFormatNumber(amount, 100000);
			valueText.text = langKey.Replace("*", tempStringMoney);
		}
		else if(itemData.type.Equals("chest"))
		{
			NGUITools.SetActive(image.gameObject, false);
			NGUITools.SetActive(valueText.gameObject, false);
			NGUITools.SetActive(overlay.gameObject, false);
			NGUITools.SetActive(background.gameObject, false);
		}

		ExternalImageLoader.Instance.LoadImageFromWWWOrCache(itemData.offerImageUrl, delegate(Texture tex) 
		{
			// The callback may run after the tile is destroyed; Unity's overloaded equality makes
			// a destroyed image compare equal to null, so the callback returns early then.
			if (this.image == null) 
			{
				return;
			}

			NGUITools.SetActive(image.gameObject, true);
			this.image.enabled = true;
			this.image.mainTexture = tex;
			this.image.MakePixelPerfect();
		});
	}
	
}
