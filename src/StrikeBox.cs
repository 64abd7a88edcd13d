/*
 * Shows one of two objects at a time: Disable shows the inactive object and hides the active one,
 * Enable does the reverse.
 */
using UnityEngine;

public class StrikeBox:MonoBehaviour {

	public GameObject inactive;
	public GameObject active;

	private void Start()
	{
		
	}

	private void Update()
	{
		
	}

	public void Disable()
	{
		NGUITools.SetActive(inactive, true);
		NGUITools.SetActive(active, false);
	}

	public void Enable()
	{
		NGUITools.SetActive(inactive, false);
		NGUITools.SetActive(active, true);
	}
}
