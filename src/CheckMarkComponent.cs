/*
 * Shows a check mark for a boolean option and reports each change upward by message, using
 * OptionName as the method name and the new status as the argument.
 */
using UnityEngine;

public class CheckMarkComponent : MonoBehaviour
{
    public GameObject check;
    public UILabel Label;
    public string OptionName;
    public string LanguageKey;

    private bool _status;

    public bool status
    {
        get { return _status; }
        set
        {
		    _status = value;
            // DontRequireReceiver means a missing handler up the hierarchy causes no error.
            NGUITools.SetActive(check, _status);
            SendMessageUpwards(OptionName, status, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void Start()
    {
        // Applies the initial status without sending a message, because the backing field is used
        // directly rather than the setter.
        NGUITools.SetActive(check, status);
        if (Label != null)
        {
            Label.text = Singleton<LocalizationController>.Instance.Localize(Label, LanguageKey);
        }
    }
    
    public void Toggle()
    {
        // Goes through the setter, so a toggle both redraws and notifies.
        status = !status;
    }

    public bool GetStatus () {
        return status;
    }
}
