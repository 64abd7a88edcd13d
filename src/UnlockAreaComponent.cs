/*
 * Unlock popup variant whose action button asks for travel to the location's area instead of
 * starting a poker game.
 */
using UnityEngine;

public class UnlockAreaComponent : UnlockDefaultSaloonComponent
{
	public override void ActionPressed()
	{
		TriggerPopupEvent(PopupActions.TravelToArea);
	}
}
