/*
 * Shows a running pot total next to a chip image and keeps the background sized to the label text.
 * Init sets the label to "0" and places the object, AddAmount adds to the stored total and
 * reformats the label, and Reset sets the total back to zero. SetRound swaps the chip texture by
 * round index.
 */
using UnityEngine;

public class GUIElementPotInfo : MonoBehaviour
{
	public UILabel			amount;
	public UISprite			background;
	public UITexture		chip;
	
	/// <summary>
	/// Running total, cleared only by Reset; Init changes the label text but keeps this value.
	/// </summary>
	private long currentAmount;
	
	public void Init(Vector3 _pos)
	{
		amount.text = "0";
		// Width is the label width plus 28 pixels and height stays 67, so the background grows
		// with longer text.
		background.GetComponent<UIWidget>().SetDimensions((int)(amount.localSize.x + 28),67);
		transform.position = _pos;
	}
	
	public void SetRound(int _round)
	{
		// Rounds outside 0 to 5 leave the current chip texture unchanged.
		switch(_round)
		{
			case 0: chip.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>("298", "ex_assets/Blackjack/"); break;
			case 1: chip.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>("299", "ex_assets/Blackjack/"); break;
			case 2: chip.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>("300", "ex_assets/Blackjack/"); break;
			case 3: chip.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>("301", "ex_assets/Blackjack/"); break;
			case 4: chip.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>("302", "ex_assets/Blackjack/"); break;
			case 5: chip.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>("303", "ex_assets/Blackjack/"); break;
		}
	}
	
	public void AddAmount(long _amount)
	{
		currentAmount = currentAmount + _amount;
		
		// Totals of one million or more go through ShortFormatNumber with a divisor of 1000000;
		// for example, 2,500,000 takes this branch and 999,999 takes the currency branch.
		if(currentAmount >= 1000000)
		{
			amount.text = "$" + UITools.ShortFormatNumber(currentAmount, 1000000);
		}
		else
		{
			amount.text = UITools.StringFormatCurrency(currentAmount);
		}
		
		background.GetComponent<UIWidget>().SetDimensions((int)(amount.localSize.x + 28),67);
	}
	
	public void Reset()
	{
		currentAmount = 0;	
		
		if(currentAmount >= 1000000)
		{
			amount.text = "$" + UITools.ShortFormatNumber(currentAmount, 1000000);
		}
		else
		{
			amount.text = UITools.StringFormatCurrency(currentAmount);
		}
		
		background.GetComponent<UIWidget>().SetDimensions((int)(amount.localSize.x + 28),67);
	}
	
	public void ToggleChip(bool _on)
	{
		NGUITools.SetActive(chip.gameObject, _on);
	}
}
