/*
 * Check/fold preselect checkbox kept exclusive with call-any: each toggle shows the tick and
 * reports its state to this table's poker events, and an "on" report from the other box turns this
 * one off.
 */
using UnityEngine;

public class GUIButtonPreselectFold : MonoBehaviour 
{
	public GameObject checkObject;
	
	private bool check = false;
	
	void Start()
	{
		// Reset reports false to the poker events before this box subscribes to the other box's
		// reports.
		Reset();
        PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnCallAnyPreSelect += this.checkStatus;
	}

	public void Reset()
	{
		this.check = false;
		NGUITools.SetActive(this.checkObject, this.check);
        PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).CheckFoldPreselect( this.check );
	}
	
	public void ButtonPressed()
	{
		this.check = !this.check;
		toggle( this.check );
	}
	
	private void checkStatus(bool _otherButtonStatus)
	{
		// Only reacts when both boxes would be on; an "off" report from the other box changes
		// nothing here.
		if(_otherButtonStatus == true && this.check == true)
		{
			this.check = false;
			toggle( this.check );
		}
	}
	
	private void toggle(bool _on)
	{
		NGUITools.SetActive(this.checkObject, _on);
        PokerEventHandler.Instance.GetPokerEvents(transform.root.GetInstanceID()).CheckFoldPreselect( _on );
	}
	
	void OnDestroy ()
	{
	}
}
