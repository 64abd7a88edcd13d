/*
 * Holds the login providers built from server JSON and answers queries about them by name.
 * InitConnectProviders must run first to build the list, and InitPrelaunchActions then starts each
 * provider's SDK work. The two lookups scan the list linearly.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConnectProviderController : Singleton<ConnectProviderController>
{
	public List<ConnectProvider> connectProviders = new List<ConnectProvider>();

	public void InitConnectProviders(List<JSONObject> _connectProviders)
	{
		// A fresh list is built on each call, so providers from an earlier call are dropped rather
		// than merged.
		connectProviders = new List<ConnectProvider>();

		for(int i = 0; i < _connectProviders.Count; i++)
		{
			ConnectProvider connectProvider = new ConnectProvider( _connectProviders[i] );
			connectProviders.Add( connectProvider );
		}
	}

	public void InitPrelaunchActions()
	{
		for(int i = 0; i < connectProviders.Count; i++)
		{
			ConnectProvider actProvider = connectProviders[i];
			actProvider.InitPrelaunchActions();
		}
	}

	/// <summary>
	/// True when the name is configured at all, whether or not its SDK is ready.
	/// </summary>
	public bool IsProviderProviderConnected(string provider)
	{
		for(int i = 0; i < connectProviders.Count; i++)
		{
			ConnectProvider actProvider = connectProviders[i];
			if(actProvider.provider == provider) {
				return true;
			}
		}
		return false;
	}

	public bool IsProviderProviderConnectedAndInitiated(string provider)
	{
		for(int i = 0; i < connectProviders.Count; i++)
		{
			ConnectProvider actProvider = connectProviders[i];
			// Duplicate entries with the same name are all checked; any one active entry is
			// enough.
			if(actProvider.provider == provider && actProvider.IsProviderActive()) {
				return true;
			}
		}
		return false;
	}
}
