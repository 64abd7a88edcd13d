// Stand-in for the Pushwoosh push SDK: off the device, registration fails and no push arrives; local notifications
// are not shown.
using UnityEngine;

public class Pushwoosh
{
	public delegate void RegistrationSuccessHandler(string token);
	public delegate void RegistrationErrorHandler(string error);
	public delegate void NotificationHandler(string payload);

	public static string ApplicationCode;
	public static readonly Pushwoosh Instance = new Pushwoosh();

	public event RegistrationSuccessHandler OnRegisteredForPushNotifications;
	public event RegistrationErrorHandler OnFailedToRegisteredForPushNotifications;
	public event NotificationHandler OnPushNotificationsReceived;

	public string HWID { get { return SystemInfo.deviceUniqueIdentifier; } }
	public string PushToken { get { return string.Empty; } }

	public void RegisterForPushNotifications()
	{
		Frames.Post(() => OnFailedToRegisteredForPushNotifications?.Invoke("Push notifications are not available"));
	}

	public void ScheduleLocalNotification(string text, int seconds) { }
	public void ClearLocalNotifications() { }
}
