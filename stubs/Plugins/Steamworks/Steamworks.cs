// Stand-in for Steamworks.NET: Steam is not running, so SteamManager never initializes and no callback arrives,
// except a micro-transaction authorization that a test reports with SteamManager.TestMarkPaid.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
	public struct MicroTxnAuthorizationResponse_t
	{
		public uint m_unAppID;
		public ulong m_ulOrderID;
		public byte m_bAuthorized;
	}

	public struct UserStatsReceived_t { }
	public struct UserStatsStored_t { }
	public struct UserAchievementStored_t { }

	public class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		static readonly List<Callback<T>> registered = new List<Callback<T>>();
		DispatchDelegate func;

		public static Callback<T> Create(DispatchDelegate func)
		{
			Callback<T> c = new Callback<T> { func = func };
			registered.Add(c);
			return c;
		}

		internal static void Dispatch(T param)
		{
			foreach (Callback<T> c in registered.ToArray()) c.func(param);
		}
	}
}

public class SteamManager : MonoBehaviour
{
	public static bool Initialized { get { return false; } }

	// Test hook: Steam reports on the next frame that the user authorized the order.
	public static void TestMarkPaid(ulong orderId, uint appId)
	{
		Steamworks.MicroTxnAuthorizationResponse_t r = new Steamworks.MicroTxnAuthorizationResponse_t { m_unAppID = appId, m_ulOrderID = orderId, m_bAuthorized = 1 };
		Frames.Post(() => Steamworks.Callback<Steamworks.MicroTxnAuthorizationResponse_t>.Dispatch(r));
	}
}
