/*
 * Singleton that relays inventory events. OnItemButtonPressed forwards a row's type and id to
 * OnItemButtonPressedEvent subscribers. After Initialize, item-used replies from the user service
 * reach OnItemUsedEvent with only their call id, and the JSON payload is dropped.
 */
using System;
using com.norvira.gop_tt.communications.api;
using UnityEngine;

public class InventoryController : Singleton<InventoryController>
{
	public Action<int> OnItemUsedEvent;

	public event InventoryController.ItemButtonPressedDelegate OnItemButtonPressedEvent;

	public void OnItemButtonPressed(string _type, int _itemId)
	{
		if (this.OnItemButtonPressedEvent == null)
		{
			return;
		}
		this.OnItemButtonPressedEvent(_type, _itemId);
	}

	public void Initialize()
	{
		// Routes to the singleton instance, so the subscription lands on the shared object
		// whichever instance is called.
		Singleton<InventoryController>.Instance.initialize();
	}

	private void initialize()
	{
		Singleton<ExternalCommunicator>.Instance.userService.OnItemUsed += this.OnItemUsed;
	}

	private void OnItemUsed(int _callId, JSONObject obj)
	{
		if (this.OnItemUsedEvent != null)
		{
			this.OnItemUsedEvent(_callId);
		}
	}

	private void OnDestroy()
	{
		if (Singleton<ExternalCommunicator>.HasInstance())
		{
			Singleton<ExternalCommunicator>.Instance.userService.OnItemUsed -= this.OnItemUsed;
		}
	}

	public delegate void ItemButtonPressedDelegate(string _type, int _itemId);
}
