/*
 * Popup hint for a newly unlocked mode that reports an analytic event when shown and on each
 * button, then either leaves the current poker game or counts a decline before closing.
 */
using UnityEngine;

public class HintUnlockedSaloon : HintBase
{
	public HintUnlockedSaloon()
	{
	}

	private void OnEnable()
	{
		this.sendAnalytic("starterFlow_UnlockedSaloonBabeShow");
	}

	public void ButtonLetsGo()
	{
		Singleton<PokerGamesController>.Instance.LeaveCurrentGame();
		this.sendAnalytic("starterFlow_UnlockedSaloonBabeLetsGo");
		base.CloseHint(false);
	}

	public void ButtonNoThanks()
	{
		this.sendAnalytic("starterFlow_UnlockedSaloonBabeNoThanks");
		Singleton<HintsController>.Instance.IncrementHintConditionInt("CheckUnlockPopupDeclined");
		base.CloseHint(false);
	}

	/// <summary>
	/// Only the hint names UnlockedSaloon and UnlockedSitandgo send an event, with suffix 1 or 2
	/// appended; any other name sends nothing.
	/// </summary>
	public void sendAnalytic(string name)
	{
		switch (this.Name)
		{
		case "UnlockedSaloon":
			Singleton<HintsController>.Instance.SendSFAnalyticEvent(name + "1");
			break;
		case "UnlockedSitandgo":
			Singleton<HintsController>.Instance.SendSFAnalyticEvent(name + "2");
			break;
		}
	}
}
