/*
 * Empty behaviour; the view only switches its game object on and off.
 */
using UnityEngine;

public class LeaderBoardInfoComponent : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
