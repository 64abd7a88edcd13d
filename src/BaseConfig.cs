/// <summary>
/// The settings of one build and server; a subclass's SetVariables assigns its own values, any field it leaves out
/// keeps the default here (empty text, false).
/// </summary>
public class BaseConfig
{
	public string name = string.Empty;
	public string apiUrl = string.Empty;
	public string apiManagerProfile = string.Empty;
	// Holds its value before SetVariables runs, because configs build buildVersion from it.
	public string appVersion = GameConfig.version;
	public string versionSuffix = string.Empty;
	public string buildVersion = string.Empty;
	public string buildPlatform = string.Empty;
	public string deviceProvider = string.Empty;
	public string packageName = string.Empty;
	public string appId = string.Empty;
	public string appUrl = string.Empty;
	public int assetVersion;
	public bool gameDebug, cleanCache, dynamicAssets, disableFacebookButtons, isTeaser;
	public bool instantPoker, randomUser, autoPoker, skipTutorial;
	public string location = string.Empty;
	public string appsflyerDevkey = string.Empty;
	public string gameAnalyticsGameKey = string.Empty, gameAnalyticsSecretKey = string.Empty;
	public string envKey = string.Empty, collectUrl = string.Empty, engageUrl = string.Empty;
	public string pwApplicationCode = string.Empty;
	public string helpShiftApiKey = string.Empty, helpShiftDomain = string.Empty, helpshiftAppId = string.Empty;
	// The three support links come from the server's general game data.
	public string urlForgotPassword = string.Empty, urlSupport = string.Empty, urlContact = string.Empty, urlLegal = string.Empty;

	public virtual void SetVariables()
	{
	}
}
