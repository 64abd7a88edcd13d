/*
 * Adds rSpeed degrees to the z rotation every frame, so the spin rate follows the frame rate.
 */
using UnityEngine;

public class RotateSprite : MonoBehaviour
{
  public float rSpeed;

  private void Start()
  {
  }

  private void Update()
  {
    Vector3 eulerAngles = transform.eulerAngles;
    eulerAngles.z += this.rSpeed;
    transform.eulerAngles = eulerAngles;
  }
}
