/*
 * Manager that passes its proxy config list straight to ApiManagerSub and exposes an OnDataLoaded
 * callback taking an event name.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Api manager social.
/// </summary>
public class ApiManagerSocial: ApiManagerSub
{
	public delegate void delegateDataLoaded(string eventName);

	public delegateDataLoaded OnDataLoaded;

	public ApiManagerSocial (List<ApiProxyConfig> _apiList) : base (_apiList)
	{
	}
}
