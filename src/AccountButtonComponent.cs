/*
 * Fills one account-choice button from an AccountInfo: nickname, localized level and chip counts,
 * and a source label looked up in UserGameInfo.DeviceIds by device id. SetupButton stores the
 * device id and hat id that the other methods read, so it must run before SetIcon or a press.
 * Pressing the button sends the stored device id up the hierarchy as AccountChosen.
 */
using System.Collections.Generic;
using UnityEngine;
using com.norvira.unity.assets;

public class AccountButtonComponent : MonoBehaviour {
	public UILabel Name;
	public UILabel Level;
	public UILabel Chips;
	public UILabel Source;
	public UITexture Icon;

	private int mHatId;
	private string mDeviceId = string.Empty;
	private string mCachedFbId = string.Empty;
	
	public void SetupButton(AccountInfo _info)
	{
		mDeviceId = _info.DeviceId;
		mHatId = _info.HatId;
		Name.text = _info.Nickname;
		Source.text = getSource();

		List<string> tagList = new List<string>();
		tagList.Add(_info.Level.ToString());
		// The level is passed as the only tag for the localized "chooseaccountbutton_level"
		// template; chips below follow the same pattern.
		Level.text = LocalizationController.Instance.Localize(this.Level, "chooseaccountbutton_level", tagList);

		List<string> tagList2 = new List<string>();
		tagList2.Add(_info.Chips.ToString());
		this.Chips.text = LocalizationController.Instance.Localize(this.Chips, "chooseaccountbutton_chips", tagList2);
	}
	
	public void SetIcon(string _facebookId)
	{
		if(_facebookId == string.Empty){
			// With no Facebook id, the icon is the shop image for the hat id stored by
			// SetupButton.
			int imageId = ShopController.Instance.GetImageId(mHatId);
			this.Icon.alpha = 1;
			this.Icon.mainTexture = AssetBundleController.GetAsset<Texture>(imageId.ToString(), new string[]{"ex_assets/Hats/"});
		}
		else
		{
			string fbImageUrl = mCachedFbId;
			// Only the first non-empty id is cached; later calls keep it, and
			// OnImageLoadedComplete applies a texture only when its id matches this cache.
			if (fbImageUrl == string.Empty) fbImageUrl = mCachedFbId = _facebookId;
		}
		
		
	}
	
	private void OnImageLoadedComplete(Texture2D t, string fbId)
	{
		if(fbId == mCachedFbId){
			this.Icon.mainTexture = t;
		}
	}
	
	/// <summary>
	/// Linear scan of the device id map: returns the value whose key equals mDeviceId, or an empty
	/// string when no key matches.
	/// </summary>
	private string getSource()
	{
		string result = string.Empty;

		foreach (KeyValuePair<string, string> obj in UserGameInfo.Instance.DeviceIds)
		{
			if (obj.Key == mDeviceId)
			{
				return obj.Value;
			}
		}
		return result;
	}
	
	public void AccountButtonPressed()
	{
		SendMessageUpwards("AccountChosen", mDeviceId);
	}

}
