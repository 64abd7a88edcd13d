// Stand-in for the Heyzap ads SDK: no video ad is ever available, so a fetch reports "fetch_failed".
using UnityEngine;

namespace Heyzap
{
	public static class HeyzapAds
	{
		public static void start(string publisherId, int options) { }
	}

	public static class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string state, string tag);

		static AdDisplayListener listener;

		public static void SetDisplayListener(AdDisplayListener l) { listener = l; }

		// Both answer on the next frame, as the SDK does.
		public static void Fetch() { Report("fetch_failed"); }
		public static void Show() { Report("failed"); }

		static void Report(string state)
		{
			AdDisplayListener l = listener;
			if (l != null) Frames.Post(() => l(state, null));
		}
	}
}
