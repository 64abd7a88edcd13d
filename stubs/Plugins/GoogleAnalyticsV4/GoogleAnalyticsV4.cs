// Stand-in for the Google Analytics v4 component: hits are accepted and sent nowhere.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public string bundleVersion;

	public void SetUserIDOverride(string userID) { }
	public void StartSession() { }
	public void LogScreen(string title) { }
	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) { }
	public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping) { }
}
