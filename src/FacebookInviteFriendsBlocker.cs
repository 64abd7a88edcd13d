/*
 * Shows or hides a loading screen object on request.
 */
using UnityEngine;

public class FacebookInviteFriendsBlocker : MonoBehaviour 
{
	public GameObject LoadingScreen;

	public void ShowLoading(bool show)
	{
		NGUITools.SetActive(LoadingScreen, show);
	}
}
