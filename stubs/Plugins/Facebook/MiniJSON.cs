// Stand-in for Facebook.MiniJSON: JSON text to and from Dictionary<string,object>, List<object>, long, double, string, bool.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	/// <summary>
	/// Deserialize walks a System.Text.Json document recursively, giving long for numbers that fit
	/// and double otherwise; Serialize writes numbers in invariant culture, non-finite ones as
	/// null, and other objects as their quoted ToString text.
	/// </summary>
	public static class Json
	{
		// Null gives null; text that is not JSON throws.
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			using (JsonDocument doc = JsonDocument.Parse(json))
				return From(doc.RootElement);
		}

		static object From(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = From(p.Value);
					return d;
				case JsonValueKind.Array:
					List<object> l = new List<object>();
					foreach (JsonElement c in e.EnumerateArray()) l.Add(From(c));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long v) ? (object)v : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object o)
		{
			if (o == null) sb.Append("null");
			else if (o is string s) sb.Append(JsonSerializer.Serialize(s));
			else if (o is bool b) sb.Append(b ? "true" : "false");
			else if (o is char ch) sb.Append(JsonSerializer.Serialize(ch.ToString()));
			else if (o is IDictionary dict)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry kv in dict)
				{
					if (!first) sb.Append(',');
					first = false;
					sb.Append(JsonSerializer.Serialize(kv.Key.ToString())).Append(':');
					Write(sb, kv.Value);
				}
				sb.Append('}');
			}
			else if (o is IList list)
			{
				sb.Append('[');
				for (int k = 0; k < list.Count; k++) { if (k > 0) sb.Append(','); Write(sb, list[k]); }
				sb.Append(']');
			}
			else if (o is float f) sb.Append(double.IsFinite(f) ? f.ToString("R", CultureInfo.InvariantCulture) : "null");
			else if (o is double dv) sb.Append(double.IsFinite(dv) ? dv.ToString("R", CultureInfo.InvariantCulture) : "null");
			else if (o.GetType().IsPrimitive || o is decimal) sb.Append(Convert.ToString(o, CultureInfo.InvariantCulture));
			else sb.Append(JsonSerializer.Serialize(o.ToString()));
		}
	}
}
