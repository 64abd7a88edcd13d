/*
 * Drives one seat slot that shows either a waiting state or a joined player's name and picture.
 * ShowWaiting sets userId to 0 and shows the grey background and chip animation. PlayerJoined
 * stores the id and hides the animation. It then either loads an avatar asynchronously from a URL
 * or shows a hat texture from the asset bundle. showPlayerProfile uses the stored userId.
 */
using System;
using UnityEngine;

public class WaitingAvatarComponent : MonoBehaviour
{
	public GameObject yellowBg;
	public GameObject greyBg;
	public GameObject chipAnimation;
	public UITexture hatTexture;
	public UITexture avatarTexture;
	public UILabel playerName;
	public int userId;
	
	private string fbIdLoading;
	
	void Awake()
	{
	}
	
	void OnDestroy()
	{
	}
	
	public void ShowWaiting()
	{
		userId = 0;
		fbIdLoading = string.Empty;
		NGUITools.SetActive(yellowBg, false);
		NGUITools.SetActive(greyBg, true);
		NGUITools.SetActive(chipAnimation, true);
		NGUITools.SetActive(hatTexture.gameObject, false);
		NGUITools.SetActive(avatarTexture.gameObject, false);
		playerName.text = "---";
	}
	
	public void PlayerJoined(int userId, string playerName, int hatId, string avatarUrl)
	{
			this.userId = userId;

			NGUITools.SetActive(chipAnimation, false);
			this.playerName.text = playerName;
			
			// An empty or null URL falls back to the hat image.
			if(!string.IsNullOrEmpty(avatarUrl))
			{
				NGUITools.SetActive(hatTexture.gameObject, false);
				NGUITools.SetActive(avatarTexture.gameObject, false);
				string s = "avatar_" + userId.ToString();
				// Backslashes are stripped from the URL, and the image is cached under a key built
				// from userId.
				Singleton<ExternalImageLoader>.Instance.LoadImageFromWWWOrCache(avatarUrl.Replace("\\", string.Empty), delegate(Texture tex){
					// The callback can run after this component is destroyed; Unity's null
					// comparison detects that and returns early.
					if(this == null)
					{
						return;
					}
					
					// A null texture leaves both the avatar and the hat hidden.
					if(tex != null)
					{
						NGUITools.SetActive(avatarTexture.gameObject, true);
						avatarTexture.mainTexture = tex;
					}
				},s, true);
				
			}
			else
			{
				NGUITools.SetActive(hatTexture.gameObject, true);
				NGUITools.SetActive(avatarTexture.gameObject, false);
				NGUITools.SetActive(yellowBg.gameObject, true);
				// The hat's image id from ShopController, turned into a string, names the texture
				// in the Hats bundle path.
				hatTexture.mainTexture = com.norvira.unity.assets.AssetBundleController.GetAsset<Texture>(Singleton<ShopController>.Instance.GetImageId(hatId).ToString(), "ex_assets/Hats/");
			}
	}
	
	public void showPlayerProfile()
	{
		// ShowWaiting sets userId to 0, so tapping an empty seat opens no profile.
		if(userId > 0)
		{
			Singleton<TopBarController>.Instance.OpenProfilePopup(userId);
		}
	}
}
