// Stand-in for the Facebook Unity SDK: initializes, but nobody is ever logged in; logins, shares and requests answer
// "cancelled", Graph calls answer an OAuth error, Canvas payments answer unpaid unless a test marked one paid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	/// <summary>
	/// Every call that takes a callback builds a fixed Result and hands it to Result.Send, which
	/// delivers it through Frames.Post; a Canvas payment answers the text stored by TestMarkPaid
	/// once, then clears it.
	/// </summary>
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult { string Error { get; } string RawResult { get; } bool Cancelled { get; } }
	public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
	public interface IGraphResult : IResult { }
	public interface IAppRequestResult : IResult { }
	public interface IAppInviteResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IPayResult : IResult { }

	class Result : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult, IShareResult, IPayResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
		public bool Cancelled { get; set; }
		public AccessToken AccessToken { get { return null; } }

		public static Result Cancel() { return new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" }; }

		// Answers on the next frame, as the SDK does.
		public static void Send<T>(FacebookDelegate<T> callback, Result r) where T : IResult
		{
			if (callback != null) Frames.Post(() => callback((T)(IResult)r));
		}
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; private set; }
		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return false; } }
		public static string AppId { get; private set; }

		/// <summary>
		/// Init ignores onHideUnity and authResponse and leaves AppId null, whereas the SDK takes
		/// the app ID from its settings.
		/// </summary>
		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (onInitComplete != null) Frames.Post(() => onInitComplete());
		}

		/// <summary>
		/// ActivateApp, LogPurchase and LogOut do nothing here, unlike the SDK, which logs app
		/// events and ends the session.
		/// </summary>
		public static void ActivateApp() { }
		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null) { }
		public static void LogOut() { }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) { Result.Send(callback, Result.Cancel()); }
		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) { Result.Send(callback, Result.Cancel()); }

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null) { Result.Send(callback, NoToken()); }
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData) { Result.Send(callback, NoToken()); }

		static Result NoToken()
		{
			return new Result { Error = "An active access token must be used to query information about the current user.",
				RawResult = "{\"error\":{\"message\":\"An active access token must be used to query information about the current user.\",\"type\":\"OAuthException\",\"code\":2500}}" };
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
			int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{ Result.Send(callback, Result.Cancel()); }

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{ Result.Send(callback, Result.Cancel()); }

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null) { Result.Send(callback, Result.Cancel()); }
		}

		public static class Canvas
		{
			static string paidResult;

			// Test hook: the next Pay answers this raw result (e.g. {"payment_id":1,"status":"completed",...}) instead of unpaid.
			public static void TestMarkPaid(string rawResult) { paidResult = rawResult; }

			public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null,
				string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
			{
				Result r = paidResult != null ? new Result { RawResult = paidResult }
					: new Result { Error = "Payment not completed", RawResult = "{\"error_code\":1383010,\"error_message\":\"Payment not completed\"}" };
				paidResult = null;
				Result.Send(callback, r);
			}
		}
	}
}
