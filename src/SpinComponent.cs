using UnityEngine;

/// <summary>
/// Turns toSpin in 45-degree steps, clockwise around z, instead of rotating smoothly.
/// </summary>
public class SpinComponent : MonoBehaviour {

	public Transform toSpin;
	public float updateInterval = 0.007f;
	private float timer;
	private Vector3 rotation;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

		if(timer >= updateInterval)
		{

			toSpin.localEulerAngles = rotation;
			rotation.z -=45f;
			timer = 0f;
		}
		else
		{
			// Unscaled time keeps the spinner moving while Time.timeScale is 0, such as when the
			// game is paused.
			timer += Time.unscaledDeltaTime;
		}
	}
}
