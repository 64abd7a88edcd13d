/*
 * Adjusts the top anchor for narrow aspect ratios at start and leaves the room when pressed.
 */
using UnityEngine;

public class GUIButtonLeave : MonoBehaviour
{
	void Start ()
	{
		Camera cam = NGUITools.FindCameraForLayer(this.gameObject.layer);
		UIWidget widget = GetComponent<UIWidget>();
		if (cam.aspect < 16.0f / 10.0f)
		{
			widget.topAnchor.absolute = -342;
		}
		// Below 1.5, the -375 offset overwrites the -342 set above.
		if (cam.aspect < 1.5f)
		{
			widget.topAnchor.absolute = -375;
		}
	}
	
	public void ButtonPressed()
	{
		PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).LeaveRoom();
	}
}
