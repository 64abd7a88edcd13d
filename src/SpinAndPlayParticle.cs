/*
 * Moves one falling, spinning particle after Init gives it a start point and a stop height. Update
 * does nothing until Init runs, and it stops for good once the particle falls to the stop height.
 */
using UnityEngine;

public class SpinAndPlayParticle : MonoBehaviour
{
	private float speed;
	private float rSpeed;
	private float mYvalueMax;
	private bool active;
	private Vector3 mPos;

	// Use this for initialization
	public void Init (float _xPos, float _yPos, float _maxYpos)
	{
		transform.position = new Vector3 (_xPos, _yPos, 0);
		// Movement is applied in local space from this cached position, but the stop test compares
		// the world y position with _maxYpos.
		mPos = transform.localPosition;
		mYvalueMax = _maxYpos;
		speed = 358;
		rSpeed = 1;

		Vector3 r = transform.eulerAngles;
		r.z = Random.Range (0, 360);
		transform.eulerAngles = r;

		active = true;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (active)
		{
			// The particle falls 358 units per second on unscaled time, so it keeps moving even
			// when Time.timeScale is 0.
			mPos.y -= speed * Time.unscaledDeltaTime;
			transform.localPosition = mPos;

			Vector3 r = transform.eulerAngles;
			// The particle spins one degree per frame, so how fast it spins depends on the frame
			// rate.
			r.z += rSpeed;
			transform.eulerAngles = r;

			if (transform.position.y <= mYvalueMax)
			{
				active = false;
			}
		}
	}
}
