/*
 * Keeps a static, ordered list of asset bundle entries, loads them one by one and serves assets
 * from Resources or from the loaded bundles. Callers register URLs with AddSource and then call
 * PreloadAll, whose coroutine waits on each entry in turn and finally runs the completion
 * callback. The static members forward to Instance, while the entry list and the preloaded flag
 * are shared statics. Bundle content is only found once its entry has finished loading.
 */
namespace com.norvira.unity.assets {
	using UnityEngine;
	using UnityEngine.Networking;
	using UnityEngine.SceneManagement;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Object = UnityEngine.Object;

	public class AssetBundleController : Singleton<AssetBundleController> {
		public delegate void AssetBundleEventDelegate();

		public delegate void AssetBundleProgressDelegate(float progress);

		public AssetBundleEventDelegate OnReady;

		private static List<AssetBundleEntry> mAssetBundleList = new List<AssetBundleEntry>();
		protected static bool preloaded = false;

		public static float loadProgress {
			get {
				return Instance.progress;
			}
		}

		public static string streamingAssetsPath {
			get
			{
				return Instance.GetStreamingAssetsDirectory();
			}
		}

		public static Transform transform {
			get {
				return Instance.gameObject.transform;
			}
		}

		public static void PreloadAll(AssetBundleEventDelegate onDone)
		{
		
			Instance.LoadAllAssetBundlesInCoroutine(onDone);
		}

		public static T GetAsset<T>(string assetName, params string[] paths) where T : Object
		{
		
			
			return Instance.TryGetAsset<T>(assetName, paths);
		}

		public static bool CheckIfAvailable(string assetName)
		{
		
		
			return Instance.checkIfAvailable(assetName);
		}

		protected float progress {
			get { return CalcProgress(); }
		}

		public bool loadingStarted = false;

		public static void AddSource(string url, int version) {
			Instance.Add(url, version);
		}

		void Awake() {
		
		}

		/// <summary>
		/// Averages entry progress; for example, three entries at 1, 0.5 and 0 give 1.5 / 3 = 0.5.
		/// Once loading has started, an empty list reports 1.
		/// </summary>
		protected float CalcProgress()
		{
		
			if (mAssetBundleList.Count == 0 && loadingStarted) {
				return 1f;
			}

			float total = 0f;
			int assetCount = 0;
			foreach(AssetBundleEntry ber in mAssetBundleList)
			{
				assetCount++;
				total += ber.progress;
			}
			return total / assetCount;
		}

		protected AssetBundleEntry Add(string url, int version)
		{
		
			AssetBundleEntry abe = AssetBundleEntry.New(url, version);
			// Duplicates are matched by the file name at the end of the URL alone, so a second
			// source ending in the same name returns the existing entry instead of adding one.
			if (AssetBundleEntryExists(abe.assetName, version)) {
				Debug.Log("Asset bundle entry exists for: " + url);
				return GetAssetBundleEntry(abe.assetName, version);
			}
			mAssetBundleList.Add(abe);
			return abe;
		}

		protected bool AssetBundleEntryExists(string assetName, int version)
		{
		
			return GetAssetBundleEntry(assetName, version) != null;
		}

		protected AssetBundleEntry GetAssetBundleEntry(string assetName, int version)
		{
		
			for (int i = 0; i < mAssetBundleList.Count; i++) {
				AssetBundleEntry abe = mAssetBundleList[i];
				if (abe.assetName == assetName) {
					return abe;
				}
			}
			return null;
		}

		protected void LoadAllAssetBundlesInCoroutine(AssetBundleEventDelegate onComplete)
		{
		
			StartCoroutine(LoadAllAssetBundles(onComplete));
		}

		IEnumerator LoadAllAssetBundles(AssetBundleEventDelegate onComplete) {
		
			loadingStarted = true;
			int _completed = 0;

			double totalTimeLoaded = 0;
			bool allContentDownloaded = true;
			
			// Yielding the entry's Coroutine makes this loop wait for each download to finish, so
			// bundles load strictly one at a time.
			foreach (AssetBundleEntry abe in mAssetBundleList) {
				abe.timeStart = UITools.UnixTimeNowMs();
				AnalyticsHandler.Instance.DeltaLoadingSingleFile("loadingSingleFileStart",0,abe.assetName,false);
				Debug.Log("Loading - _abe.assetName:"+abe.assetName);
				yield return abe.Load
				(
					delegate(AssetBundleEntry source)
					{
						int deltaTime = (int)(UITools.UnixTimeNowMs() - abe.timeStart);
						// Time is summed only for fresh downloads; a single cached entry marks the
						// whole run as not fully downloaded.
						if(!source.wasCachedDownload)
						{
							totalTimeLoaded+=deltaTime;
						}
						else
						{
							allContentDownloaded = false;
						}
							
						AnalyticsHandler.Instance.DeltaLoadingSingleFile("loadingSingleFileFinished",deltaTime,abe.assetName,source.wasCachedDownload);
					},
					delegate(AssetBundleEntry source)
					{
						
					}
				);
							                 
				_completed++;
			}

			AnalyticsHandler.Instance.DeltaLoadingContent("loadingFinished",(int)(totalTimeLoaded),allContentDownloaded);

			
			int _failCount = 0;
			// Failures are counted here from isLoaded rather than in the per-entry callbacks;
			// preloaded is set and onComplete runs even when some bundles failed.
			foreach(AssetBundleEntry abe in mAssetBundleList)
			{
				if(!abe.isLoaded)
				{
					_failCount++;
					Debug.LogError(" FAILED TO LOAD: " + abe.assetName);
					Debug.LogError(" FAILED TO LOAD: " + abe.url);
				}
			}
			if(_failCount > 0)
			{
				Debug.LogError(_failCount + " asset bundles failed to load.");
			}
			preloaded = true;
			if(onComplete != null)
				onComplete();
		}

		public void 
		UnloadAllAssetBundles() {
		
			// Unloading with true also destroys objects already loaded from each bundle; after the
			// list is cleared, progress reports 1 if loading had started.
			foreach (AssetBundleEntry abe in mAssetBundleList) {
				abe.Unload();
			}
			mAssetBundleList.Clear();
		}

		T TryGetAsset<T>(string assetName, string[] paths) where T : Object
		{
			// Prefixes are joined to the name with no separator, so "Prefabs/" + "Hero" loads
			// "Prefabs/Hero". Resources win over bundles, and among bundles the first one added
			// that holds the name is used.
			for (int i = 0; i < paths.Length; i++) {
				string path = paths[i] + assetName;
				T asset = Resources.Load<T>(path);
				if(asset != null)
				{
					return asset;
				}
			}
			
			foreach (AssetBundleEntry ber in mAssetBundleList) {
				if(ber.ContainsAsset(assetName))
				{
					return ber.GetAsset<T>(assetName);
				}
			}

			if(Debug.isDebugBuild)
				Debug.LogWarning("Failed to get asset: "+assetName + " did you preload sources?");
			return null;
		}

		private bool checkIfAvailable(string assetName)
		{
		
		
			// Only loaded bundles are searched, not Resources, so an asset reachable through
			// GetAsset's paths can still report false here.
			foreach (AssetBundleEntry ber in mAssetBundleList) {
				if(ber.ContainsAsset(assetName))
				{
					return true;
				}
			}
			
			if(Debug.isDebugBuild)
				Debug.LogWarning("Failed to get asset: "+assetName + " did you preload sources?");
			return false;
		}
		
		string GetStreamingAssetsDirectory()
		{
			
			string path = "file://" + Application.streamingAssetsPath;
			path = Application.streamingAssetsPath;
			return path;
		}
	}
}
