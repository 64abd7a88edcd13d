using UnityEngine;

/// <summary>
/// Has no behaviour yet; both callbacks are empty.
/// </summary>
public class LeaderBoardController : Singleton<LeaderBoardController> {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
