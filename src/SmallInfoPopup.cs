/*
 * Scales the popup up from zero over half a second on each enable; close hides it.
 */
using UnityEngine;

public class SmallInfoPopup : MonoBehaviour
{
	void OnEnable()
	{
		iTween.ScaleFrom (this.gameObject, Vector3.zero, 0.5f);
	}

	public void close()
	{
		NGUITools.SetActive(this.gameObject, false);
	}
}
