// Stand-in for the Helpshift support SDK: no support screens and no remote log; every call is accepted and dropped.
using System.Collections.Generic;

namespace Helpshift
{
	public class HelpshiftSdk
	{
		static readonly HelpshiftSdk instance = new HelpshiftSdk();
		public static HelpshiftSdk getInstance() { return instance; }

		public void install(string apiKey, string domainName, string appId, Dictionary<string, object> config) { }
		public void registerSessionDelegates() { }
		public int getNotificationCount(bool isAsync) { return 0; }
		public void registerDeviceToken(string deviceToken) { }
		public void setUserIdentifier(string identifier) { }
		public void updateMetaData(Dictionary<string, object> metaData) { }
		public void showFAQsWithMeta(Dictionary<string, object> metaData) { }
		public void showConversationWithMeta(Dictionary<string, object> metaData) { }
	}

	public static class HelpshiftLog
	{
		public static int d(string tag, string log) { return 0; }
	}
}
