/// <summary>
/// Always use these final keys, creating new ones does not work.
/// </summary>
public class ReportPlayer : PopupBase
{
	public const string REPORTED_USER_NICKNAME = "OFFENSIVE_NICKNAME";
	public const string REPORTED_USER_FOUL_LANGUAGE = "FOUL_LANGUAGE";
	public const string REPORTED_USER_HARASSMENT = "HARASSMENT";
	public const string REPORTED_USER_SPAM = "SPAM";
		
	/// <summary>
	/// Set in CustomStart; every report from this popup is sent for this id.
	/// </summary>
	private int userId;
	private string nickName;
	
	public UILabel subTitleText;
	// -------------------------------------------------------------------------
	// MonoBehaviour
	// -------------------------------------------------------------------------	
	void Start()
	{
	}

	/// <summary>
	/// _object must be a Dictionary&lt;string, object&gt; holding a boxed int under userId and a
	/// string under nickName. The nickname fills the localized subtitle before the base start runs.
	/// </summary>
	public override void CustomStart(object _object = null)
	{
		var rawData = (System.Collections.Generic.Dictionary<string, object>)_object;
		userId = (int)rawData["userId"]; 
		nickName = (string)rawData["nickName"];

		subTitleText.text = Singleton<LocalizationController>.Instance.Localize(subTitleText, "report_player_subtitle", new System.Collections.Generic.List<string>{ nickName });

		base.CustomStart(_object);
	}
	
	void Update()
	{
	
	}

	// INTERNAL START --------------------------------------------------------------
	public void ReportNickname()
	{
		CallReportService(REPORTED_USER_NICKNAME);
	}

	public void ReportFoulLang()
	{
		CallReportService(REPORTED_USER_FOUL_LANGUAGE);
	}

	public void ReportHarrasment()
	{
		CallReportService(REPORTED_USER_HARASSMENT);
	}

	public void ReportSpamm()
	{
		CallReportService(REPORTED_USER_SPAM);
	}

	/// <summary>
	/// Shared by the four report buttons: it logs the reason to analytics, sends it with userId
	/// through the user service, then closes the popup.
	/// </summary>
	private void CallReportService(string key)
	{
		Singleton<AnalyticsHandler>.Instance.DeltaReportPlayer(key, userId);
		Singleton<com.norvira.gop_tt.communications.api.ExternalCommunicator>.Instance.userService.ReportPlayer(userId, key);

		Close();
	}
	// INTERNAL END --------------------------------------------------------------
}
