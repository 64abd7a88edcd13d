using UnityEngine;

/**
 * This class is used as a component for the chat button prefab.
 * This class manages which GameObjects to enable and disable. For example, 
 * when in unread mode, if the chat button is touched, the red 'unread' notification indicator
 * (a red asterick) should disappear and show the 'read' tab.
 */
public class ChatButtonComponent : MonoBehaviour {
	public GameObject active; // The turquoise/normal chat button
	public GameObject inactive; // The red/unread chat button 

	/// <summary>
	/// Shows the normal button and hides the unread one; the two are kept mutually exclusive.
	/// </summary>
	public void setActive() {
		NGUITools.SetActive(active, true);
		NGUITools.SetActive(inactive, false);
	}

	public void setInactive() {
		NGUITools.SetActive(inactive, true);
		NGUITools.SetActive(active, false);
	}
}
