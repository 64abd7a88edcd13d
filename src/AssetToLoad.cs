/*
 * Builds a record of version, identifier and URL from a JSON object's string fields.
 */
using System;
using UnityEngine;

public class AssetToLoad
{

	public int    version;
	public string identifier;
	public string url;
	
	public AssetToLoad(JSONObject data)
	{
		version    = Convert.ToInt32(data["version"].str);
		identifier = data["identifier"].str;
		url        = data["url"].str;
	}
}
