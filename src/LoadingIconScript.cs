/*
 * Spins a loading icon in 45-degree steps and closes the named popup after TimeOut seconds. A
 * TimeOut of 0 or less disables the closing.
 */
using UnityEngine;

public class LoadingIconScript : MonoBehaviour
{
	public float TimeOut = 10f;
	public string NameOfPopup;
	private float mUpdateInterval = 0.05f;
	private float mRotateTimer;
	private float mTimer;
	private Vector3 rotation;
	
	private void Update()
	{
		if (this.TimeOut > 0 && mTimer >= this.TimeOut)
		{
			mTimer = 0;
			mRotateTimer = 0;
			Singleton<PopupManager>.Instance.ClosePopup(this.NameOfPopup);
		}
		
		if (this.mRotateTimer >= this.mUpdateInterval)
		{
			base.transform.localEulerAngles = this.rotation;
			this.rotation.z -= 45f;
			this.mRotateTimer = 0f;
		}
		// Unscaled time keeps the icon turning and the timeout counting even when the game's time
		// scale is 0.
		this.mRotateTimer += Time.unscaledDeltaTime;
		this.mTimer += Time.unscaledDeltaTime;
	}
}
