/*
 * Drives a loading overlay and tracks the auth-token timing. Init instantiates the overlay prefab
 * from Resources and keeps its component. The other overlay methods call into that component, so
 * Init must run before them.
 */
using UnityEngine;

public class ConnectionManager : Singleton<ConnectionManager>
{
	public bool tokenIsSet = false;
	private double tokenExpireTime;

	// loading component
	private LoadingOverlayComponent loc;

	public void Init()
	{
		// Create loading overlay component
		GameObject loadingOverlay = Instantiate(Resources.Load<GameObject>("general/Loading Overlay"), Vector3.zero, Quaternion.identity) as GameObject;
		loc = loadingOverlay.GetComponent<LoadingOverlayComponent>();
	}

	public void StopLoadingTimeout()
	{
		loc.IsActive = false;
	}

	public void ResumeLoadingTimeout()
	{
		loc.IsActive = true;
	}

	public void EnableRestartScreen(string message)
	{
		loc.EnableRestartScreen(message);
	}

	public void EnableConnectionProblemPopup(string message)
	{
		loc.EnableConnectionProblemPopup(message);
	}

	public void DisableConnectionProblemPopup()
	{
		loc.DisableConnectionProblemPopup();
	}

	void Update()
	{
	}

	public void ResetTokenExpiringTime()
	{
		tokenExpireTime = Singleton<TimeManager>.Instance.serverTime;
	}

	public double GetTokenExpireTime()
	{
		if (!tokenIsSet)
		{
			return 0;
		}
		// Time elapsed since ResetTokenExpiringTime, with both server times divided by 1000. For
		// example, 125000 and 5000 give 120. Returns 0 while tokenIsSet is false.
		return (Singleton<TimeManager>.Instance.serverTime/1000) - (tokenExpireTime/1000);
	}

	void OnDestroy()
	{
	}
}
