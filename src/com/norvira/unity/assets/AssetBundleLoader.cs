/*
 * Downloads one asset bundle through Unity's versioned cache on its own GameObject and tracks a
 * status that moves from NONE to STARTING and DOWNLOADING, then to SUCCESS or ERROR. New sets the
 * fields right after AddComponent, before Start runs, and Start launches the Load coroutine. Each
 * callback is cleared after firing, and destruction disposes the request.
 */
namespace com.norvira.unity.assets {

	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	internal class AssetBundleLoader : MonoBehaviour {
		public delegate void EventDelegate(AssetBundleLoader source, object data);
		
		public EventDelegate OnError;
		public EventDelegate OnSuccess;
		
		public enum STATE {
			NONE,
			STARTING,
			DOWNLOADING,
			SUCCESS,
			ERROR
		}
		
		STATE mStatus;

		public STATE status {
			get { return mStatus; }
		}
		
		[SerializeField]
		public string uid;
		
		[SerializeField]
		public string url;
		
		[SerializeField]
		public int version;
		
		[SerializeField]
		public uint crc;

		public bool IsDone {
			get {
				if (mWww == null) {
					return false;
				}
				return mWww.isDone;
			}
		}
		
		WWW mWww;
		
		public WWW www {
			get { return mWww; }
		}
		
		public float progress {
			get {
				if (mWww != null) {
					return mWww.progress;
				}
				return 0f;
			}
		}
		
		public AssetBundleLoader()
		{
		
		}

		public static AssetBundleLoader New(string uid, string url, int version, uint crc) {
			GameObject go = new GameObject("Asset Loader: " + url);
			AssetBundleLoader abl = go.AddComponent<AssetBundleLoader>();
			abl.url = url;
			abl.version = version;
			abl.crc = crc;
			abl.uid = uid;
			return abl;
		}

		void Start () {
			mStatus = STATE.STARTING;
			// Without a URL the loader marks itself as failed and destroys its GameObject instead
			// of downloading.
			if (url == null) {
				Debug.LogError("No url assigned to loader!");
				mStatus = STATE.ERROR;
				DestroyImmediate();
				return;
			}
			if (mStatus == STATE.STARTING) {
				StartCoroutine(Load());
			}
		}

		public IEnumerator Load()
		{	
			Debug.Log("Getting assetbundle from server or cache: " + url);
			while (!Caching.ready) { yield return null; }
			mWww = WWW.LoadFromCacheOrDownload(url, version);
			mStatus = STATE.DOWNLOADING;
			while (!mWww.isDone) {
				yield return mWww;
			}
			
			// When the first request yields no bundle, the same URL and version are requested once
			// more before the result is checked.
			if (mWww.assetBundle == null) {
				mWww = WWW.LoadFromCacheOrDownload(url, version);
			}
			
			while (!mWww.isDone) {
				yield return mWww;
			}
			
			Debug.Log("finished streaming from: " + url);
			
			if (mWww.error != null) {
				Debug.Log("ERROR: " + url + " - " + mWww.error);
				mStatus = STATE.ERROR;
				if (OnError != null) {
					OnError(this, mWww.error);
				}
				OnError = null;
			}
			else {
				AssetBundle assetBundle = mWww.assetBundle;
				
				// All assets are loaded before OnSuccess receives the bundle; afterwards
				// Unload(false) frees the bundle while keeping the objects already loaded.
				assetBundle.LoadAllAssets();
				Debug.Log("Asset bundle loaded:" + assetBundle.mainAsset);
				
				mStatus = STATE.SUCCESS;
				if (OnSuccess != null) {
					OnSuccess(this, mWww.assetBundle);
				}
				
				assetBundle.Unload(false);
				OnSuccess = null;
			}
		}
		
		void DestroyImmediate() {
			if (mWww != null) {
				// While the request is still downloading and a success listener is attached, the
				// status becomes ERROR and OnError is told. A finished request has its bundle
				// unloaded along with its objects before the request is disposed.
				if (!IsDone) {
					if (OnSuccess != null) {
						mStatus = STATE.ERROR;
						OnError(this, "GameObject destroyed before dowload completed.");
					}
				}
				else
				{
					mWww.assetBundle.Unload(true);
				}
				mWww.Dispose();
				mWww = null;
			}
			Debug.LogError("Loader removed: " + name);
			OnSuccess = null;
			OnError   = null;
			GameObject.DestroyImmediate(gameObject);
		}

		void OnDestroy()
		{
			if (mWww != null) {
				if (!IsDone) {
					if (OnSuccess != null) {
						mStatus = STATE.ERROR;
						OnError(this, "GameObject destroyed before dowload completed.");
					}
				}
				mWww.Dispose();
				mWww = null;
			}
			OnSuccess = null;
			OnError   = null;
		}
	}
}
