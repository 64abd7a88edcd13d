/*
 * Sets the toggle button's icon to the other currency: the chips shop shows the gold icon and the
 * gold shop shows chips. Any other shop type leaves the icon unchanged.
 */
using UnityEngine;

public class ButtonSwitch : MonoBehaviour 
{
	public UISprite Icon;

	private string mSpriteChips = "int_icon_chipdeal";
	private string mSpriteGold = "int_icon_golddeal";

	public void SetButton(int _shopType)
	{
		switch (_shopType)
		{
			case ShopData.CHIPS:
				Icon.spriteName = mSpriteGold;
				break;
			case ShopData.GOLD:
				Icon.spriteName = mSpriteChips;
				break;
		}
	}
}
