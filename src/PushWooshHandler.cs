/*
 * Registers the app with the Pushwoosh push service and keeps what it reports back. Init must run
 * first: it sets the application code and subscribes to the registration and receipt events before
 * asking to register. A successful registration stores the token for getPushToken, which returns
 * an empty string until then, and registration failures are ignored.
 */
using UnityEngine;

public class PushWooshHandler : Singleton<PushWooshHandler> {

	public JSONObject payloadData;

	private string pushToken = string.Empty;

	public void Init(string pwApplicationCode)
	{
		Pushwoosh.ApplicationCode = pwApplicationCode;

		Pushwoosh.Instance.OnRegisteredForPushNotifications += OnRegisteredForPushNotifications;                                   
		Pushwoosh.Instance.OnFailedToRegisteredForPushNotifications += OnFailedToRegisteredForPushNotifications;                   
		Pushwoosh.Instance.OnPushNotificationsReceived += OnPushNotificationsReceived;

		Pushwoosh.Instance.RegisterForPushNotifications();
	}

	private void OnRegisteredForPushNotifications(string token)                                                                 
	{                                                                                                                           
		Debug.Log("HWID: " + Pushwoosh.Instance.HWID);                                                                          
		Debug.Log("PushToken: " + Pushwoosh.Instance.PushToken);

		// The stored token is read from the Pushwoosh instance rather than from the callback
		// argument.
		pushToken = Pushwoosh.Instance.PushToken;
	}

	public string getPushToken()                                                                                                
	{                                                                                                                                                                                       
		// Callers must allow for the empty string returned before registration succeeds.
		return pushToken;                                                                                                       
	}                                                                                                                           
	
	private void OnFailedToRegisteredForPushNotifications(string error)                                                         
	{                                                                                                                           
	}                                                                                                                           
	
	private void OnPushNotificationsReceived(string payload)                                                                    
	{ 
		// Only the latest payload is kept; each new notification overwrites the previous parsed
		// JSON.
		payloadData = new JSONObject(payload);
	}
}
