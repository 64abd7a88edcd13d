/*
 * Holds a serialized list of named entries, each mapping platform strings to Unity objects.
 * GetListingForPlatform resolves one object per entry and falls back to the "Default" platform
 * when the requested one has no usable asset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AssetBundleListing : ScriptableObject
{
	public List<AssetBundleEntry> assets;
	public bool gatherDependencies = true;
	public bool compressed = true;

	public List<UnityEngine.Object> GetListingForPlatform(string platform)
	{
		return assets.ConvertAll(x => {
            UnityEngine.Object obj = x.GetAssetForPlatform(platform);
            // Unity's object-to-bool conversion also treats destroyed objects as missing. If
            // "Default" is absent too, that index of the result is null.
            if(!obj)
                return x.GetAssetForPlatform("Default");
            return obj;
        }).ToList();
	}
}


[Serializable]
public class AssetBundleEntry
{
    public string name = string.Empty;
    public List<PlatformAssetPair> platformToAsset = new List<PlatformAssetPair>();

	public void Add(UnityEngine.Object obj, string platform)
    {
		// The first object added names the entry; later adds keep that name.
		if(name == string.Empty)
			name = obj.name;

        PlatformAssetPair pair = platformToAsset.FirstOrDefault(x => x.platform == platform);

        // An existing pair for the platform is reused, so Add never creates a second pair for the
        // same platform.
        if(pair == null)
        {
			pair = new PlatformAssetPair();
            platformToAsset.Add(pair);
        }

        pair.platform = platform;
        pair.asset = obj;
    }

    public UnityEngine.Object  GetAssetForPlatform(string platform)
    {
        if(platformToAsset == null)
            platformToAsset = new List<PlatformAssetPair>();

        PlatformAssetPair pair = platformToAsset.FirstOrDefault(x => x.platform == platform);

        return pair != null ? pair.asset : null;
    }
}

[Serializable]
public class PlatformAssetPair
{
    public string platform;
    public UnityEngine.Object asset;
}
