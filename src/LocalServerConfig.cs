/// <summary>
/// The local server type: the API on this machine (the GameServer stand-in's default port), the standalone build's
/// platform and profile, and no outside host (no analytics keys or links).
/// </summary>
public class LocalServerConfig : BaseConfig
{
	public override void SetVariables()
	{
		name = "LocalServer";
		apiUrl = "http://127.0.0.1:5080/api/";
		apiManagerProfile = "gopmp_standalone";
		buildVersion = "webplayer_v" + appVersion;
		buildPlatform = "standalone";
		deviceProvider = "web";
		disableFacebookButtons = true;
	}
}
