/*
 * Wraps one asset bundle URL in a component on its own GameObject, downloads it through Unity's
 * versioned cache and answers asset lookups from the loaded bundle. New creates the GameObject
 * under the controller and Load starts the download coroutine. The stored AssetBundle decides
 * isLoaded, progress and lookups until Unload.
 */
namespace com.norvira.unity.assets {
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Networking;
	using System;

	public class AssetBundleEntry : MonoBehaviour {
		public delegate void AssetBundleEntryEventDelegate(AssetBundleEntry source);

		string mUid;
		string mUrl;
		string mAddUrl;
		uint mCrc;
		int mVersion;
		bool mWasCachedDownload;
		AssetBundle mAssetBundle;
		string mAssetName = string.Empty;

		public double timeStart;
		
		public AssetBundleEntryEventDelegate OnLoaded;

		protected AssetBundleEntry(string url, int version)
		{
			mUrl = url;
			mVersion = version;
		}

		public string uid {
			get { return mUid; }
		}

		public string url {
			get { return mUrl; }
			set { mUrl = value; }
		}

		public string addUrl {
			get { return mAddUrl; }
			set { mAddUrl = value; }
		}

		public uint crc {
			get { return mCrc; }
		}

		public int version {
			get { return mVersion; }
			set { mVersion = value; }
		}

		public bool wasCachedDownload {
			get { return mWasCachedDownload; }
			set { mWasCachedDownload = value; }
		}

		/// <summary>
		/// Recomputed from the URL on each read as the text after the last slash, so
		/// "path/gopassets.gopasset" gives "gopassets.gopasset".
		/// </summary>
		public string assetName {
			get {
				string[] parts = url.Split("/"[0]);
				string assetName = parts[parts.Length - 1];
				mAssetName = assetName;
				return mAssetName;
			}
		}

		public bool isLoaded
		{
		
			get{ return mAssetBundle != null;}
		}

		public float progress
		{
			get { return GetProgress(); }
		}
		WWW www;
		public Coroutine Load(AssetBundleEntryEventDelegate onLoaded, AssetBundleEntryEventDelegate onFail)
		{
		
			return StartCoroutine(DownloadAssetBundle(onLoaded, onFail));
		}

		/// <summary>
		/// The entry is attached with AddComponent to a fresh GameObject named after the URL and
		/// parented under the controller's transform.
		/// </summary>
		public static AssetBundleEntry New(string url, int version)
		{
		
			GameObject bucket = new GameObject(url);
			bucket.transform.parent = AssetBundleController.transform;
			AssetBundleEntry b = bucket.AddComponent<AssetBundleEntry>();
			b.addUrl = url;
			b.url = url;
			b.version = version;
			return b;
		}

		public bool ContainsAsset(string name)
		{
		
			if (!isLoaded) {
				Debug.LogWarning("Asset bundle not loaded");
				return false;
			}
			
			return mAssetBundle.Contains(name);
		}

		public T GetAsset<T>(string name) where T : UnityEngine.Object
		{
			if (mAssetBundle == null) {
				Debug.LogError("Asset bundle not loaded.");
				return null;
			}
			if (!mAssetBundle.Contains(name)) {
				return null;
			}
			// If T cannot be loaded directly, the asset is loaded as a GameObject and T is taken
			// as a component on it, for example a script type on a prefab.
			T asset = mAssetBundle.LoadAsset(name, typeof(T)) as T;
			T component = null;
			if(asset == null)
			{	
				GameObject go = mAssetBundle.LoadAsset(name) as GameObject;
				if(go != null)
					component = go.GetComponent(typeof(T)) as T;
			}
			if(asset !=null)
			{
				return asset;
			}
			else if(component != null)
			{
				return component;
			}
			
			Debug.LogError("Asset found with name: " + name + " could not be returned as type: " + typeof(T).FullName);
			return null;
		}

		public IEnumerator DownloadAssetBundle(AssetBundleEntryEventDelegate onSuccess, AssetBundleEntryEventDelegate onFail)
		{
			// An entry that is already loaded reports success at once without downloading again.
			if (isLoaded)
			{
				onSuccess(this);
				yield break;
			}

			while (!Caching.ready) { yield return null; }
			// This is checked before the request, so it records whether this URL and version were
			// already in the cache.
			wasCachedDownload = Caching.IsVersionCached(url, version);
			www = WWW.LoadFromCacheOrDownload(url, version);
			yield return www;
			Debug.Log("DOWNLOAD COMPLETE:" + assetName);

			
			if (www.error != null) {
				Debug.LogError("ERROR: " + uid + " - " + www.error);
				if(onFail != null)
					onFail(this);
			}
			else {
				
				
				
				mAssetBundle = www.assetBundle;
				
				if(onSuccess != null)
					onSuccess(this);
			}
		}

		public void Unload()
		{
		
			if (mAssetBundle != null) {
				mAssetBundle.Unload(true);
			}
		}

		float GetProgress()
		{
		
			if (isLoaded) {
				if (mAssetBundle != null)
				{
					return 1f;
				}
			}

			if (www != null) {
				// Scaled to at most 0.99 so the entry reads 1 only after the bundle has been
				// stored, not merely when the request finishes.
				return www.progress * .99f;
			}

			return 0f;
		}
		void Update () {
			 
		}
	}
}
