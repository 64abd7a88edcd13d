/*
 * Shows a message count on a button and opens the notification popup. SetAmount hides the label
 * for zero or below. AnimateSetAmount stores the count and scales the label up; AnimDone applies
 * the stored count at the peak and scales it back down.
 */
using UnityEngine;

public class MessageButtonComponent : MonoBehaviour 
{
	public UILabel amountLabel;
	private int amount;

	public void SetAmount(int _amount)
	{
        if (_amount <= 0)
        {
            amountLabel.gameObject.SetActive(false);
        }
        else
        {
            amountLabel.gameObject.SetActive(true);
        }

		// The text is set even when the label is hidden.
		amountLabel.text = _amount.ToString();
	}

	public void AnimateSetAmount(int _amount)
	{
		// If this runs again before AnimDone fires, the latest value is the one displayed.
		amount = _amount;
		
		iTween.ScaleTo(amountLabel.gameObject, iTween.Hash("scale", new Vector3(1.5f, 1.5f, 1), "time", 0.2f, "easetype", "easeInQuad", "oncomplete", "AnimDone", "oncompletetarget", gameObject));
	}
	
	private void AnimDone()
	{
		SetAmount(amount);
		iTween.ScaleTo(amountLabel.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "easetype", "easeOutQuad"));
	}

	public void ButtonPressed()
	{
		Singleton<PopupManager>.Instance.AddToQueue("NotificationMenu");
	}
}
