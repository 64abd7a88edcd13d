/*
 * Sets a divider's title label to the localized text for a given key.
 */
using UnityEngine;

public class SettingsDividerComponent : MonoBehaviour 
{

	public UILabel title;

	public void InitButton(string _title)
	{
        title.text = Singleton<LocalizationController>.Instance.Localize(title,_title);
	}
}
