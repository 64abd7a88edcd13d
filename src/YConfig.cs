using System;
using System.Collections.Generic;

/// <summary>
/// Holds the config of the running build. InitWithServerType takes the name of a GameRunner.ServerType member and
/// creates the config class of that name; "LiveServerConfig" is the standalone live config, the one live config here.
/// </summary>
public class YConfig : Singleton<YConfig>
{
	static readonly Dictionary<string, Type> configs = new Dictionary<string, Type>
	{
		{ "LocalServerConfig", typeof(LocalServerConfig) },
		{ "LiveServerConfig", typeof(WebPlayerStandaloneLiveServerConfig) },
	};

	public BaseConfig Config;

	public void InitWithServerType(string serverType)
	{
		Type type;
		if (!configs.TryGetValue(serverType, out type))
			throw new ArgumentException("No config for server type " + serverType);
		Config = (BaseConfig)Activator.CreateInstance(type);
		Config.SetVariables();
	}
}
