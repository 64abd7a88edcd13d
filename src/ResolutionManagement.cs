/*
 * Chooses and applies screen resolution and fullscreen mode, saves the fullscreen choice in
 * PlayerPrefs under fullscreen, and raises OnComplete when done.
 */
using UnityEngine;

public class ResolutionManagement : Singleton<ResolutionManagement>
{
	public bool fullscreen = false;	
	public System.Action OnComplete;

	// Update is called once per frame
	void Update() 
	{
	
	}
	
	public void ToggleFullscreen()
	{
		FindBestResolution(Screen.fullScreen);

		// Saves the mode being switched to, 1 for entering fullscreen and 0 for leaving it, which
		// is what getFullscreenSave reads back.
		PlayerPrefs.SetInt("fullscreen", (Screen.fullScreen)?0:1);
		Screen.fullScreen = !Screen.fullScreen;
		PlayerPrefs.Save();
	}
	
	public void Init()
	{
		// Requires OnComplete to be set; screens wider than a 1.78 aspect are set to 1920x1080
		// fullscreen.
		if(Camera.main.aspect > 1.78f)
		{
			Screen.SetResolution(1920, 1080, true);
		}
		else
		{
			Screen.fullScreen = true;
		}

		OnComplete();
	}
	
	public bool getFullscreenSave()
	{
		// Defaults to fullscreen when nothing has been saved.
		bool value = true;;
		
		if(PlayerPrefs.HasKey("fullscreen"))
		{
			value = (PlayerPrefs.GetInt("fullscreen") == 1)?true:false;
		}
		
		return value;
	}
	
	void FindBestResolution(bool ignoreCurrentResolution = false) 
	{
		// The screen's aspect is clamped to between 4:3 and 16:9, so 2560x1080 (2.37) becomes
		// 1.78. The widest listed mode no more than 1920 wide with exactly that ratio wins; with
		// no match the resolution is kept but OnComplete still fires.
		float ASPECTRATIO_MAX = 16f/9f;
		float ASPECTRATIO_MIN = 4f/3f;
		
		float targetAspectRatio;
		targetAspectRatio = (float)Screen.currentResolution.width / (float)Screen.currentResolution.height;
		
		if (targetAspectRatio > ASPECTRATIO_MAX) 
		{
			targetAspectRatio = ASPECTRATIO_MAX;
		} 
		else if (targetAspectRatio < ASPECTRATIO_MIN) 
		{
			targetAspectRatio = ASPECTRATIO_MIN;
		}
		
		Resolution bestResolution = new Resolution();
		int bestResolutionIndex = -1;
		
		for (int i = 0; i < Screen.resolutions.Length; i++) 
		{
			Resolution res = Screen.resolutions[i];
			float aspectRatio = (float)res.width / (float)res.height;
			
			
			if (ignoreCurrentResolution && IsCurrentResolution(res))
			{
				continue;
			}
			else if (res.width <= 1920 && aspectRatio == targetAspectRatio && res.width > bestResolution.width) 
			{
				bestResolution = res;
				bestResolutionIndex = i;
			}
		}
		
		Debug.Log("RESOLUTION :" + bestResolution);
		if (bestResolutionIndex != -1) 
		{
			bool value = getFullscreenSave();
			Screen.SetResolution(bestResolution.width, bestResolution.height, value);
		}

		if(OnComplete != null) OnComplete();
	}
	
	public bool IsCurrentResolution(Resolution resolution)
	{
		return (resolution.width == Screen.currentResolution.width && resolution.height == Screen.currentResolution.height);
	}
}
