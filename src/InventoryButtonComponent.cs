/*
 * Shows or hides the "new" marker on the inventory button and opens the inventory popup. ToggleNew
 * sets the marker's visibility and plays a pulse: it scales to 1.5 in 0.2 s, then AnimDone scales
 * it back to 1 in another 0.2 s.
 */
using UnityEngine;

public class InventoryButtonComponent : MonoBehaviour 
{
    public UILabel amountLabel;

    void Awake()
    {
        NGUITools.SetActive(amountLabel.gameObject, false);
    }

    public void ToggleNew(bool _on)
    {
        NGUITools.SetActive(amountLabel.gameObject, _on);
        // The pulse plays on hide as well as on show.
        AnimateSetAmount();
    }

	public void AnimateSetAmount()
	{
		iTween.ScaleTo(amountLabel.gameObject, iTween.Hash("scale", new Vector3(1.5f, 1.5f, 1), "time", 0.2f, "easetype", "easeInQuad", "oncomplete", "AnimDone", "oncompletetarget", gameObject));
	}

	/// <summary>
	/// Runs when iTween calls it by name at the end of the scale-up.
	/// </summary>
	private void AnimDone()
	{
		iTween.ScaleTo(amountLabel.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "easetype", "easeOutQuad"));
	}

    public void ButtonPressed()
    {
        Singleton<PopupManager>.Instance.AddToQueue("InventoryMenu");
    }
}
