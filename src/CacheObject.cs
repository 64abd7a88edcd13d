/*
 * Plain class with no fields and two empty parameterless methods.
 */
using UnityEngine;


public class CacheObject {
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
