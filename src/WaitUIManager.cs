using UnityEngine;

/// <summary>
/// Wait UI manager.
/// </summary>
public class WaitUIManager : MonoBehaviour
{
	public GameObject ButtonCallAny;
	public GameObject ButtonCheckFold;
	
	[HideInInspector]
	public bool isActive = false;
	private Vector3 showUIPos;
	private Vector3 hideUIPos;
	
	void Start()
	{
		hideDone();
	}
	
	/// <summary>
	/// Show this UI module.
	/// </summary>
	public void Show(bool _preSelectFold, bool _preSelectCall)
	{
		// Reset the checkboxes
		if(!_preSelectFold)
			ButtonCheckFold.GetComponent<GUIButtonPreselectFold>().Reset();
		if(!_preSelectCall)
			ButtonCallAny.GetComponent<GUIButtonPreselectCall>().Reset();
		
		// Show the waitare elements 
		NGUITools.SetActive(ButtonCallAny, true);
		NGUITools.SetActive(ButtonCheckFold, true);
		
		isActive = true;
	}
	
	/// <summary>
	/// Hide this UI module.
	/// </summary>
	public void Hide()
	{
		isActive = false;
		hideDone();
	}
	
	/// <summary>
	/// Walk-around for hiding UI 'module'
	/// </summary>
	private void hideDone()
	{
		NGUITools.SetActive(ButtonCallAny, false);
		NGUITools.SetActive(ButtonCheckFold, false);
	}
}
