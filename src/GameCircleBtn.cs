/*
 * Shows an achievements button only on amazon_kindle devices, opening Amazon GameCircle
 * achievements when that service reports ready; earlier presses do nothing.
 */
using UnityEngine;

public class GameCircleBtn : MonoBehaviour 
{
	public UISprite buttonBg;
	Color32 inactiveBgColor = new Color32(109, 109, 109, 255);
	Color32 activeBgColor = new Color32(156,179,44,255);

	// Use this for initialization
	void Awake () 
	{
		buttonBg.color = activeBgColor;
		NGUITools.SetActive(this.gameObject, false);

		if(Singleton<YConfig>.Instance.Config.deviceProvider == "amazon_kindle")
		{
			NGUITools.SetActive(this.gameObject, true);
		}
	}
	
	public void ButtonPressed()
	{
		if(Singleton<AmazonGameCircle>.Instance.IsReady())
		{
			Singleton<AmazonGameCircle>.Instance.OpenAchievements();
		}
	}
}
