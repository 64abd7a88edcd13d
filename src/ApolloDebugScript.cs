/*
 * At startup, converts a fixed Unix timestamp to local time and logs it, formatted with invariant
 * culture, as an error-level message.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug=UnityEngine.Debug;


public class ApolloDebugScript : MonoBehaviour
{
	public UISprite test;
	public string asset;
	
	void Start()
	{
		Debug.LogError(UnixTimeStampToDateTime(1424797033.204).ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture));
	}


	public System.DateTime UnixTimeStampToDateTime( double unixTimeStamp ) 
	{
		// Unix timestamp is seconds past epoch
		System.DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		// The timestamp is added to the UTC epoch first and then converted to the device's local
		// zone.
		dateTime = dateTime.AddSeconds(unixTimeStamp).ToLocalTime();
		return dateTime;
	}
}
