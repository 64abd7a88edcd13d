/*
 * Close handler that deactivates the help popup's own GameObject.
 */
using UnityEngine;

public class GUIElementHelpPopup : MonoBehaviour {

	public void ClosePressed() {
		NGUITools.SetActive(gameObject, false);
	}
}
