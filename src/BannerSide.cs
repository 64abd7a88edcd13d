/*
 * Sets a shop banner's background sprite and localized message from a shop type code. For each
 * type it picks between two text variants using the scalableShopBanner flag on the UserGameInfo
 * singleton.
 */
using UnityEngine;

public class BannerSide : MonoBehaviour
{
	public UILabel 				MessageLabel;
	public UISprite				BackgroundSprite;

	private string 				mBgGradient1 = "cur_banner_gradient01";
	private string				mBgGradient2 = "cur_banner_gradient02";

	/// <summary>
	/// Only types 1 and 2 are handled. Any other value leaves the sprite and the label unchanged.
	/// </summary>
	public void SetBanner(int _shopType)
	{
		switch(_shopType)
		{
			case 2:
				BackgroundSprite.spriteName = mBgGradient1;
				if(Singleton<UserGameInfo>.Instance.scalableShopBanner)
				{
					MessageLabel.text = Localization.Get("shopcurrency_messagechips");
				}
				else
				{
					MessageLabel.text = Localization.Get("shopcurrency_messagechips2");
				}
				break;
			case 1:
				BackgroundSprite.spriteName = mBgGradient2;
				if(Singleton<UserGameInfo>.Instance.scalableShopBanner)
				{
					MessageLabel.text = Localization.Get("shopcurrency_messagegold");	
				}
				else
				{
					MessageLabel.text = Localization.Get("shopcurrency_messagegold2");
				}
				break;
		}
	}
}
