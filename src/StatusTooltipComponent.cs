/*
 * Fills five tooltip labels once at start. The first four put the chip threshold of the shark,
 * highroler, vip and vip_plus statuses, short-formatted with a base of 1000, into the
 * profile_statustooltipinfo text. The fifth shows the elite text with no arguments.
 */
using UnityEngine;

public class StatusTooltipComponent : MonoBehaviour {

	public UILabel status1;
	public UILabel status2;
	public UILabel status3;
	public UILabel status4;
	public UILabel status5;

	void Start () {
		// The results of GetPlayerStatus are dereferenced without checks, so each of these status
		// ids has to be known to PlayerStatusController before Start runs.
		PlayerStatusInfo status1Stat = Singleton<PlayerStatusController>.Instance.GetPlayerStatus("shark");
		PlayerStatusInfo status2Stat = Singleton<PlayerStatusController>.Instance.GetPlayerStatus("highroler");
		PlayerStatusInfo status3Stat = Singleton<PlayerStatusController>.Instance.GetPlayerStatus("vip");
		PlayerStatusInfo status4Stat = Singleton<PlayerStatusController>.Instance.GetPlayerStatus("vip_plus");
		
		status1.text = Singleton<LocalizationController>.Instance.Localize (status1, "profile_statustooltipinfo", new System.Collections.Generic.List<string>{UITools.ShortFormatNumber(status1Stat.chipsHt,1000)});
		status2.text = Singleton<LocalizationController>.Instance.Localize (status2, "profile_statustooltipinfo", new System.Collections.Generic.List<string>{UITools.ShortFormatNumber(status2Stat.chipsHt,1000)});
		status3.text = Singleton<LocalizationController>.Instance.Localize (status3, "profile_statustooltipinfo", new System.Collections.Generic.List<string>{UITools.ShortFormatNumber(status3Stat.chipsHt,1000)});
		status4.text = Singleton<LocalizationController>.Instance.Localize (status3, "profile_statustooltipinfo", new System.Collections.Generic.List<string>{UITools.ShortFormatNumber(status4Stat.chipsHt,1000)});
		
		status5.text = Singleton<LocalizationController>.Instance.Localize (status3, "profile_statustooltipinfo_elite", null);
	}
	
	void Update () {
	
	}
}
