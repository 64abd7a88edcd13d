/*
 * Shows one small badge slot in the Sit & Go badge row as hidden, dimmed, or checked as won. Reset
 * must run before the other calls, because it restores visibility and opacity.
 */
using UnityEngine;

public class SitNGoSmallBadgeComponent : MonoBehaviour
{
	public GameObject checkMark;
	public UITexture image;

	// Use this for initialization
	void Start ()
	{
	}

	public void Reset (Texture texture)
	{
		NGUITools.SetActive (gameObject, true);
		image.mainTexture = texture;
		NGUITools.SetActive (checkMark, false);
		image.color = new Color32 (255, 255, 255, 255);
	}

	public void ShowWon ()
	{
		NGUITools.SetActive (checkMark, true);
	}

	public void ShowInactive ()
	{
		NGUITools.SetActive (checkMark, false);
		// An alpha of 70 out of 255 leaves the badge at about 27% opacity.
		image.color = new Color32 (255, 255, 255, 70);
	}

	/// <summary>
	/// The whole slot stays hidden until the next Reset turns it back on.
	/// </summary>
	public void Hide ()
	{
		NGUITools.SetActive (gameObject, false);
	}
}
