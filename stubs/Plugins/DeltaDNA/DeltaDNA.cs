// Stand-in for the DeltaDNA analytics SDK: events are built as in the SDK but recorded nowhere; an engagement
// request answers with no response on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DeltaDNA
{
	/// <summary>
	/// StartSDK sets a new GUID session ID and StopSDK clears it; EventBuilder.ToDictionary turns
	/// nested builders into dictionaries, and ProductBuilder keeps one real currency, replaced on
	/// each call, plus lists of wrapped virtual currencies and items.
	/// </summary>
	public class Singleton<T> where T : class, new()
	{
		static T instance;
		public static T Instance { get { return instance ?? (instance = new T()); } }
	}

	public class Settings
	{
		public const string EVENT_TIMESTAMP_FORMAT = "yyyy-MM-dd HH:mm:ss.fff";
		public bool DebugMode;
		public bool OnFirstRunSendNewPlayerEvent = true;
		public int BackgroundEventUploadRepeatRateSeconds = 60;
	}

	public static class ClientInfo
	{
		// The device's country is not known off the device.
		public static string CountryCode { get { return null; } }
	}

	public class DDNA : Singleton<DDNA>
	{
		public Settings Settings = new Settings();
		public string ClientVersion;
		public string SessionID { get; private set; }
		Func<DateTime?> timestampFunc;

		public void SetTimestampFunc(Func<DateTime?> func) { timestampFunc = func; }
		/// <summary>
		/// The key, URLs and user ID are ignored here, whereas the SDK uses them to reach its
		/// services and identify the player.
		/// </summary>
		public void StartSDK(string envKey, string collectURL, string engageURL, string userID) { SessionID = Guid.NewGuid().ToString(); }
		public void StopSDK() { SessionID = null; }

		public void RecordEvent(string eventName, Dictionary<string, object> eventParams) { }
		public void RecordEvent(string eventName, EventBuilder eventParams) { }

		public void RequestEngagement(string decisionPoint, Dictionary<string, object> engageParams, Action<Dictionary<string, object>> callback)
		{
			if (callback != null) Frames.Post(() => callback(null));
		}
	}

	public class EventBuilder
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public EventBuilder AddParam(string key, object value) { values[key] = value; return this; }

		// Nested builders become nested dictionaries.
		public Dictionary<string, object> ToDictionary()
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			foreach (KeyValuePair<string, object> kv in values)
				d[kv.Key] = kv.Value is EventBuilder e ? e.ToDictionary() : kv.Value is ProductBuilder p ? p.ToDictionary() : kv.Value;
			return d;
		}
	}

	public class ProductBuilder
	{
		Dictionary<string, object> realCurrency;
		readonly List<object> virtualCurrencies = new List<object>();
		readonly List<object> items = new List<object>();

		public ProductBuilder AddRealCurrency(string currencyType, int currencyAmount)
		{
			realCurrency = new Dictionary<string, object> { { "realCurrencyType", currencyType }, { "realCurrencyAmount", currencyAmount } };
			return this;
		}

		public ProductBuilder AddVirtualCurrency(string currencyName, string currencyType, int currencyAmount)
		{
			virtualCurrencies.Add(new Dictionary<string, object> { { "virtualCurrency", new Dictionary<string, object> {
				{ "virtualCurrencyName", currencyName }, { "virtualCurrencyType", currencyType }, { "virtualCurrencyAmount", currencyAmount } } } });
			return this;
		}

		public ProductBuilder AddItem(string itemName, string itemType, int itemAmount)
		{
			items.Add(new Dictionary<string, object> { { "item", new Dictionary<string, object> {
				{ "itemName", itemName }, { "itemType", itemType }, { "itemAmount", itemAmount } } } });
			return this;
		}

		public Dictionary<string, object> ToDictionary()
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			if (realCurrency != null) d["realCurrency"] = realCurrency;
			if (virtualCurrencies.Count > 0) d["virtualCurrencies"] = virtualCurrencies;
			if (items.Count > 0) d["items"] = items;
			return d;
		}
	}
}
