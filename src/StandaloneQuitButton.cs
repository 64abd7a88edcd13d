/*
 * Quits the application on the first call only, and hides this button on every build platform
 * other than steam.
 */
using UnityEngine;

public class StandaloneQuitButton : MonoBehaviour {
	private bool quit = false;
	public void Logout(){
		if (quit == true) {
			return;
		} else {
			quit = true;
		}
		Application.Quit ();
	}
	void Awake(){
		if (Singleton<YConfig>.Instance.Config.buildPlatform != "steam")
			NGUITools.SetActive (gameObject,false);
	}
}
