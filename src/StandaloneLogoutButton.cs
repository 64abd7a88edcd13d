/*
 * Loads the logout scene on the first Logout call only, and hides this button unless the build
 * platform is standalone.
 */
using UnityEngine;

public class StandaloneLogoutButton : MonoBehaviour {
	private bool loggedout = false;
	public void Logout(){
		if(loggedout==true){
			return;
		}else{
			loggedout = true;
		}
		Application.LoadLevel ("LogoutScene");
	}
	void Awake(){
		if (Singleton<YConfig>.Instance.Config.buildPlatform == "standalone")
			return;
		NGUITools.SetActive (gameObject,false);
	}
}
