using UnityEngine;

public class ScrollTest : MonoBehaviour 
{
	private UITexture uiTexture;

	// Use this for initialization
	void Start () {
		uiTexture = GetComponent<UITexture>();
	}
	
	// Update is called once per frame
	void Update () {
		// Moves V by 0.03 each frame, so scroll speed follows the frame rate.
		uiTexture.uvRect = new Rect(uiTexture.uvRect.x, uiTexture.uvRect.y + 0.03f, 2f, 1f);
	}
}
