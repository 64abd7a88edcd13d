using UnityEngine;
using System.Collections.Generic;


#region --- Api Profile List ---
/// <summary>
/// class for keep list of detail Value<br/>
/// Ex. ProfileName: High<br/>
/// |_ ApiStorage - Xml<br/>
/// |_ ApiAnalytic - Local
/// </summary>
[System.Serializable]
public class ApiProfileList
{
	public string Name;
	public List<ApiProxyConfig> StorageApiList;
	public List<ApiProxyConfig> AnalyticApiList;
	public List<ApiProxyConfig> PurchageApiList;
	public List<ApiProxyConfig> AdvertisementApiList;
	public List<ApiProxyConfig> SocialApiList;
}


[System.Serializable]
public class ApiProxyConfig
{
	public ApiProxy apiProxyClass;
	/// <summary>
	/// Pairs in a list, not a dictionary, because Unity does not serialize dictionaries; nothing
	/// here rejects duplicate or empty keys.
	/// </summary>
	public List<KeyValuePair> settings;
}

[System.Serializable]
public class KeyValuePair
{
	public string key;
	public string value;
}
#endregion
