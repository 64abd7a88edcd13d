using UnityEngine;
using com.norvira.unity.assets;

public class AssetBundleTest : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Version 0 is passed as the cache version for this streaming assets file.
		AssetBundleController.AddSource(AssetBundleController.streamingAssetsPath + "/gopassets.gopasset", 0);
		// OnComplete runs after every source was attempted, even if some failed.
		AssetBundleController.PreloadAll(OnComplete);
	}

	void OnComplete()
	{
	
		Debug.Log("Complete");
	}
	// Update is called once per frame
	void Update () {
	
	}
}
