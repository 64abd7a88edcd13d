/*
 * Shows one achievement from JSON data. Completed achievements show the active icon, and
 * unfinished ones show the inactive icon. Textures load from the achievements asset folder. A
 * click passes the stored languageKeyTitle and this transform to OnClick.
 */
using UnityEngine;
using System;
using com.norvira.unity.assets;

public class ProfileAchievementComponent : MonoBehaviour
{
	public UITexture inactiveIcon;
	public UITexture activeIcon;

	public UISprite border;

	string languageKeyTitle;

	public Action<string, Transform> OnClick;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	public void CloseInfoBox()
	{
	}

	public void ShowInfoBox ()
	{
		if (OnClick != null) {
			OnClick.Invoke (languageKeyTitle, transform);
		}
	}

	public void Init( JSONObject data )
	{

		bool completed = data["completed"].b;
			
		// Image ids arrive as JSON numbers and become texture names through ToString.
		string inactiveImage = data["achievementLevelImage"].n.ToString();

		string activeImage = data["achievementImage"].n.ToString();

		languageKeyTitle = data ["languageKeyTitle"].str;

		int achievementLevel = (int)data ["level"].n;
		// Cleared first, so a reused component keeps no old border unless the level-border branch
		// sets one.
		border.spriteName = String.Empty;
		if (completed) {
			// A level image of "0" means achievementImage is shown framed by a level-based border.
			if (inactiveImage != "0") {
				activeImage = inactiveImage;
			} else {
				border.spriteName = AchievementsController.Instance.GetAchievementBorderImage (achievementLevel);
			}

			activeIcon.mainTexture = AssetBundleController.GetAsset<Texture> (activeImage, "ex_assets/Achievements/");
			NGUITools.SetActive(activeIcon.gameObject, true);
			NGUITools.SetActive(inactiveIcon.gameObject, false);
		
		} else {
			// Unfinished achievements show achievementImage on the inactive icon.
			inactiveIcon.mainTexture = AssetBundleController.GetAsset<Texture> (activeImage, "ex_assets/Achievements/");
			NGUITools.SetActive(activeIcon.gameObject,  false);
			NGUITools.SetActive(inactiveIcon.gameObject, true);
		}

	}
	
}
