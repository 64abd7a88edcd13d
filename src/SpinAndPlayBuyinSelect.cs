/*
 * Shows one selectable buy-in option in the Spin & Play setup. init fills its labels, and Select
 * and Deselect swap the colors and check mark. Only Select reports back, through OnSelected, so a
 * parent can deselect the other options from that callback without looping.
 */
using UnityEngine;
using System;

public class SpinAndPlayBuyinSelect : MonoBehaviour
{
	public UISprite checkBackground;
	public UISprite background;
	public UISprite border;
	public UILabel txtBBuyin;
	public UILabel txtMaxPrice;
	public Color32 inactiveBackgroundColor;
	public Color32 inactiveBorderColor;
	public Color32 activeBackgroundColor;
	public Color32 activeBorderColor;
	public Color32 activeBuyinTxtColor;
	public Color32 inactiveBuyinTxtColor;
	public GameObject check;
	/// <summary>
	/// This must be assigned before Select is called, because Select invokes it without a null
	/// check.
	/// </summary>
	public Action<SpinAndPlayBuyinSelect> OnSelected;
	public long buyin;

	public void init (long _buyin, long maxPrize)
	{
		buyin = _buyin;
		txtBBuyin.text = Singleton <LocalizationController>.Instance.Localize (txtBBuyin, "spinandplay_buyin", new System.Collections.Generic.List<string>() { UITools.ShortFormatNumber (buyin, 1000) });
		txtMaxPrice.text = UITools.ShortFormatNumber (maxPrize, 1000);
	}
	// Use this for initialization
	void Awake ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	public void Deselect ()
	{
		background.color = inactiveBackgroundColor;
		border.color = inactiveBorderColor;
		txtBBuyin.color = inactiveBuyinTxtColor;
		NGUITools.SetActive (check, false);
	}

	public void Select ()
	{
		background.color = activeBackgroundColor;
		border.color = activeBorderColor;
		txtBBuyin.color = activeBuyinTxtColor;
		NGUITools.SetActive (check, true);

		// The callback runs after the visuals are updated, so the listener already sees this
		// option as selected.
		OnSelected (this);
	}
}
