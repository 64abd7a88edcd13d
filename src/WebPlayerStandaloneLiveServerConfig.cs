/// <summary>
/// Overrides SetVariables to fill the BaseConfig fields for a standalone web-player build that
/// talks to the live API: the endpoints, package and app ids, analytics and tracking keys, asset
/// and build settings, and debug switches that are all off. buildVersion is built from appVersion,
/// so appVersion must already be set when SetVariables runs.
/// </summary>
public class WebPlayerStandaloneLiveServerConfig : BaseConfig
{
    public override void SetVariables()
    {
        name =  "WebPlayerStandaloneLiveServer";
        apiUrl = "https://api-live.pokerclient.example/api/";
        packageName = "com.norvira.gop3multiplayer";
        gameDebug = false;
        cleanCache = false;
        dynamicAssets = true;
        disableFacebookButtons = true;
        apiManagerProfile = "gopmp_standalone";
        assetVersion = 4;
        versionSuffix = "l";
        buildVersion = "webplayer_v" + appVersion;
        buildPlatform = "standalone";
        deviceProvider = "web";
        appsflyerDevkey = "APPSFLYER_DEV_KEY";
        appId = "com.norvira.gop3multiplayer";
        gameAnalyticsGameKey = "GAMEANALYTICS_GAME_KEY";
        gameAnalyticsSecretKey = "GAMEANALYTICS_SECRET_KEY";
        envKey = "DELTADNA_ENV_KEY";
        collectUrl = "https://COLLECT_ID.deltadna.net/collect/api";
        engageUrl = "https://ENGAGE_ID.deltadna.net";
        instantPoker = false;
        location = "r0a1l2";
        randomUser = false;
        autoPoker = false;
        skipTutorial = false;
        urlForgotPassword = "https://auth-live.pokerclient.example/?forgot=open";
    }
}
