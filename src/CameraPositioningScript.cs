/*
 * Once, in Awake, sets this object's x to a viewport fraction of the UI camera plus a world
 * offset, keeping its y and z.
 */
using UnityEngine;

public class CameraPositioningScript : MonoBehaviour
{
	public UICamera uiCamera;
	public float viewPortX;
	public float offsetX;

	private void Awake()
	{
		if (this.uiCamera == null)
		{
			return;
		}
		Vector3 position = new Vector3(this.viewPortX, 0f, 0f);
		Vector3 vector = this.uiCamera.GetComponent<Camera>().ViewportToWorldPoint(position);
		vector.x += this.offsetX;
		base.transform.position = new Vector3(vector.x, base.transform.position.y, base.transform.position.z);
	}
}
