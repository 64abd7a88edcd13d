using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Sit out manager.
/// </summary>
public class SitOutManager : MonoBehaviour
{
	public GameObject ButtonSitOut;
	
	[HideInInspector]
	public bool isActive = false;
	
	void Start()
	{
		NGUITools.SetActive(ButtonSitOut, false);
	}
	
	/// <summary>
	/// Show this UI module.
	/// </summary>
	public void Show()
	{
		NGUITools.SetActive(ButtonSitOut, true);
		isActive = true;
	}
	
	/// <summary>
	/// Hide this UI module.
	/// </summary>
	public void Hide()
	{
		// Does nothing when already hidden, so repeated calls skip the redundant deactivation.
		if(!isActive)
			return;
		isActive = false;
		
		NGUITools.SetActive(ButtonSitOut, false);
	}
}
