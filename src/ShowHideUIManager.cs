using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Show hide UI manager.
/// </summary>
public class ShowHideUIManager : MonoBehaviour
{
	public GameObject ButtonShowCards;
	public GameObject ButtonHideCards;
	public TimerComponent timer;
	
	[HideInInspector]
	public bool isActive = false;
	private Vector3 showUIPos;
	private Vector3 hideUIPos;
	
	private float time;
	private int maxTime;
	
	void Start()
	{
		hideDone();
	}
	
	/// <summary>
	/// Show this UI module.
	/// </summary>
	public void Show( int _time)
	{
		// The timer hides the module by itself when it runs out, so Hide must also stop it for
		// manual closes.
		timer.StartTimer( _time, () => {
			Hide (  );
		} );
		NGUITools.SetActive(ButtonShowCards, true);
		NGUITools.SetActive(ButtonHideCards, true);
		NGUITools.SetActive(timer.gameObject, true);
		isActive = true;
	}
	
	/// <summary>
	/// Hide this UI module.
	/// </summary>
	public void Hide()
	{
		// Hide always runs, even when already hidden, so calling it twice is harmless.
		isActive = false;
		hideDone();
		timer.StopTimer();
	}

	/// <summary>
	/// Walk-around for hiding UI 'module'
	/// </summary>
	private void hideDone()
	{
		NGUITools.SetActive(ButtonShowCards, false);
		NGUITools.SetActive(ButtonHideCards, false);
		NGUITools.SetActive(timer.gameObject, false);
	}
}
