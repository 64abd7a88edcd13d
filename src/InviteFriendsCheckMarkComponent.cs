/*
 * Two-state check mark. Setting status shows either the active or the inactive object, and Toggle
 * flips the state and returns the new value.
 */
using UnityEngine;

public class InviteFriendsCheckMarkComponent : MonoBehaviour 
{
	public GameObject active; 
	public GameObject inactive;
	private bool _status = false;

	public bool status
	{
		get
		{
			return _status;
		}
		set
		{
			_status = value;
			
			// The visuals are applied on every assignment, so setting the current value again
			// brings the two objects back in line with it.
			if (_status == true)
			{
				NGUITools.SetActive(active, true);
				NGUITools.SetActive(inactive, false);
			}
			else
			{
				NGUITools.SetActive(active, false);
				NGUITools.SetActive(inactive, true);
			}
		}
	}

	public bool Toggle()
	{
		if (status == false)
		{
			status = true;
		}
		else
		{
			status = false;
		}

		return status;
	}
	
	// Callback on the component itself
	public void TogglePublic()
	{
		Toggle();
	}

	// Getter for the receiving containers
	public bool GetStatus()
	{
		return status;
	}
}
