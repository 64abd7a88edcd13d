using System;
using UnityEngine;

/// <summary>
/// The age gate of the login screen. While it is open the loading waits; only the player's
/// confirmation on its button closes it, and that confirmation is kept in the "general" user data
/// (ageLockedConfirmed), so the gate is asked once.
/// </summary>
public class AgeLockComponent : MonoBehaviour
{
	public event Action OnClosed;

	public void OpenPopup()
	{
		NGUITools.SetActive(gameObject, true);
	}

	// The confirm button's handler.
	public void ConfirmAge()
	{
		Singleton<UserGameInfo>.Instance.getUserData("general", false).SetField("ageLockedConfirmed", true);
		Singleton<UserGameInfo>.Instance.savePlayerData("general");
		NGUITools.SetActive(gameObject, false);
		if (OnClosed != null)
			OnClosed();
	}
}
