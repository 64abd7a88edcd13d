/*
 * Shows a notification count on the settings button, fed by SettingsController's
 * OnNotificationCount event. The label is visible only for counts above zero.
 */
using UnityEngine;
using System.Diagnostics;

using Debug=UnityEngine.Debug;

using com.norvira.gop_tt.communications;



public class SettingsButtonComponent : MonoBehaviour
{
	public UILabel amountLabel;

	private int amount = 0;

	private void Awake()
	{
		SetAmount(0);
		Singleton<SettingsController>.Instance.OnNotificationCount += SetNotificationCount;
	}

	public void SetNotificationCount(int count)
	{
		SetAmount(count);
	}

	public void SetAmount(int _amount)
	{
		// Zero or negative counts hide the label, but its text is still updated.
		if (_amount > 0)
		{
			amountLabel.gameObject.SetActive(true);
		} else
		{
			amountLabel.gameObject.SetActive(false);
		}
		amountLabel.text = _amount.ToString();
	}

	public void AnimateSetAmount(int _amount)
	{
		// The amount is kept in a field so that AnimDone, called after the 0.2s scale-up to 1.5,
		// can apply it before scaling back to 1.
		amount = _amount;
		iTween.ScaleTo(amountLabel.gameObject,iTween.Hash("scale", new Vector3(1.5f, 1.5f, 1f), "time", 0.2f, "easetype", "easeInQuad", "oncomplete", "AnimDone", "oncompletetarget", gameObject));
	}
	private void AnimDone()
	{
		SetAmount(amount);

		iTween.ScaleTo(amountLabel.gameObject,iTween.Hash("scale", Vector3.one, "time", 0.2f, "easetype", "easeOutQuad"));
	}
}
