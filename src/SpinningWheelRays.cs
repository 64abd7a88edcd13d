/*
 * Turns this object about z every frame on unscaled time; Rotate sets 10 + 100 × speed degrees per
 * second, so 0.2 gives 30.
 */
using UnityEngine;

public class SpinningWheelRays : MonoBehaviour 
{
	private Vector3 angles = Vector3.zero;
	private float mSpeed = 10;

	public void Rotate(float _speed)
	{
        mSpeed = 10 + _speed * 100;
	}

	private void Update()
	{
        angles = transform.localEulerAngles;
        angles.z += Time.unscaledDeltaTime * mSpeed;
        transform.localEulerAngles = angles;
	}
}
