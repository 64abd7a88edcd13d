/*
 * Chat balloon: Show sets the text and restarts a three-second timer, and Update deactivates the
 * object once the timer runs out.
 */
using UnityEngine;

public class GUIElementChatInfo : MonoBehaviour
{
	public UILabel label;
	public UISprite sprite;

	[HideInInspector]
	public int seatId = 0;
	[HideInInspector]
	public bool isActive = false;

	private float time = 0;
	private float duration = 3;

	/// <summary>
	/// Does not activate the object itself; Update only ticks while the object is active.
	/// </summary>
	public void Show(string _message)
	{
		isActive = true;
		time = 0;

		label.text = _message;
	}

	void Update()
	{
		if (isActive) {
			if (time >= duration) {
				isActive = false;
				time = 0;
				HideChatBalloon();
			} else {
				time += Time.deltaTime;
			}
		}
	}
	
	private void HideChatBalloon()
	{
		isActive = false;
		
		NGUITools.SetActive(this.gameObject, false );
	}
}
