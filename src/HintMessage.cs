/*
 * A hint that also closes on any left mouse press, checking for the next popup.
 */
using UnityEngine;

public class HintMessage : HintBase
{
	public override void Update ()
	{
		base.Update ();

		if (Input.GetMouseButtonDown(0))
		{
			CloseHint(true);
		}
	}

}
