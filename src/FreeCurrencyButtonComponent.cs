/*
 * Button handler that asks the free-currency controller to open its dialog.
 */
using UnityEngine;

public class FreeCurrencyButtonComponent : MonoBehaviour
{
	void Awake()
	{
	}
	
	public void OpenPopup()
	{
		Singleton<FreeCurrencyController>.Instance.OpenDialog();
	}
}
