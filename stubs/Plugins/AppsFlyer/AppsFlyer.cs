// Stand-in for the AppsFlyer attribution SDK: tracking calls are accepted and sent nowhere; no conversion data comes back.
using System.Collections.Generic;

public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key) { }
	public static void setAppID(string appleAppId) { }
	public static void setCurrencyCode(string currencyCode) { }
	public static void setIsDebug(bool isDebug) { }
	public static void setCustomerUserID(string customerUserID) { }
	public static void setGCMProjectNumber(string googleGCMNumber) { }
	public static void trackAppLaunch() { }
	public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod) { }
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) { }
}
