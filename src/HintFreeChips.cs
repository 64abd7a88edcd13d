/*
 * A hint that, once shown, pays out the chips HintsController held back during the tutorial and
 * then closes itself. A coroutine waits half a second, reports initial balances for new users,
 * credits the held-back chips, waits two more seconds and closes, which lets the tutorial move to
 * its next step.
 */
using UnityEngine;
using com.norvira.gop_tt.communications.api;
using System.Collections;


public class HintFreeChips : HintBase
{
	private int mInitialChips = 30000;
	private bool startUpdate = false;
	private bool initialDelayCompleted = false;
	private bool seccondDelayCompleted = false;
	private float timePassed = 0;


	public override void ShowHint()
	{
		base.ShowHint();

		giveChips();
	}

	private void giveChips()
	{
		StartCoroutine(giveChipsEnum(0.5f));
	}

	private IEnumerator giveChipsEnum(float _delay)
	{
		yield return new WaitForSeconds(_delay);
		// mInitialChips is reported as the starting balance for both currencies, and only for new
		// users. The amount actually credited comes from HoldedBackChips.
		if (UserGameInfo.Instance.isNew)
		{
			
			AnalyticsHandler.Instance.DeltaEconomyBalanceEvent ("GRIND", "initial_balance", mInitialChips);
			AnalyticsHandler.Instance.DeltaEconomyBalanceEvent ("PREMIUM_GRIND", "initial_balance", mInitialChips);
		}

		// Passes the held-back chip count as the second argument, with zeros in the first and
		// third.
		UserGameInfo.Instance.AddGolChipsXp(0, HintsController.Instance.HoldedBackChips, 0, null, new Vector3(0.45f,0.35f,0f));
		yield return new WaitForSeconds(2);
		// Closing here reports FreeChips to HintsController, which then shows the area hints.
		CloseHint();
	}

	private void giveChipsDirect()
	{
		startUpdate = true;
	}

	private void FixedUpdate()
	{
		if (startUpdate)
		{
			timePassed += Time.unscaledDeltaTime;
			Debug.Log("timePassed:" + timePassed);

			if (timePassed > 0.5)
			{
				if (!initialDelayCompleted)
				{
					if (UserGameInfo.Instance.isNew)
					{
						
						AnalyticsHandler.Instance.DeltaEconomyBalanceEvent ("GRIND", "initial_balance", mInitialChips);
						AnalyticsHandler.Instance.DeltaEconomyBalanceEvent ("PREMIUM_GRIND", "initial_balance", mInitialChips);
					}
					
					UserGameInfo.Instance.AddGolChipsXp(0, HintsController.Instance.HoldedBackChips, 0, null, new Vector3(0.45f,0.35f,0f));
					initialDelayCompleted = true;
				} else if (!seccondDelayCompleted)
				{
					if (timePassed >= 2.5)
					{
						CloseHint();
						seccondDelayCompleted = true;
						startUpdate = false;
					}
				}
			}
		}
	}
}
