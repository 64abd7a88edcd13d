/*
 * Displays a long amount as currency without symbol and keeps the raw number for GetValue.
 */
using UnityEngine;

public class SpinningWheelValue : MonoBehaviour 
{
	public UILabel ValueLabel;
	public UIDragScrollView DragView;
	public UIDragObject DragObject;

	private long mValue = 0;

	public void SetValue(long _value)
	{
		mValue = _value;
		ValueLabel.text = UITools.StringFormatCurrencyWithoutSymbol(mValue);
	}

	public long GetValue()
	{
		return mValue;
	}

	/// <summary>
	/// Clears only the label; mValue is kept, so GetValue still returns the last amount.
	/// </summary>
	public void ResetValue()
	{
		ValueLabel.text = string.Empty;
	}

	/// <summary>
	/// Enables or disables both drag components together.
	/// </summary>
	public void ToggleDrag(bool _toggle)
	{
		DragView.enabled = _toggle;
		DragObject.enabled = _toggle;
    }

    public void SetColor(Color _color)
    {
        ValueLabel.color = _color;
    }
}
