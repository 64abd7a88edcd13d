using UnityEngine;

public class ClearPlayerPrefs : MonoBehaviour {

	public bool clearPlayerPrefs = false;
	public bool clearCache = false;
	// Use this for initialization
	void Awake () 
	{
		if(clearPlayerPrefs)
		{
			PlayerPrefs.DeleteAll();
		}
		if(clearCache)
		{
			Caching.CleanCache();
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
