// Stand-in for the JSONObject library: a JSON tree with real parsing (via System.Text.Json) and compact/pretty printing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public double d;
	public long i;
	public bool useInt;
	public bool b;

	public float n { get { return (float)d; } }
	public int Count { get { return list == null ? -1 : list.Count; } }
	public bool IsNull { get { return type == Type.NULL; } }
	public bool IsNumber { get { return type == Type.NUMBER; } }
	public bool IsString { get { return type == Type.STRING; } }
	public bool IsBool { get { return type == Type.BOOL; } }
	public bool IsObject { get { return type == Type.OBJECT; } }
	public bool IsArray { get { return type == Type.ARRAY; } }

	public JSONObject() { }

	// The extra arguments (maxDepth, storeExcessLevels, strict, ...) are accepted and ignored.
	public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false, bool unused = false)
	{
		if (string.IsNullOrWhiteSpace(str)) return;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(str, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				Absorb(From(doc.RootElement));
		}
		catch (JsonException) { }
	}

	static JSONObject From(JsonElement e)
	{
		JSONObject o = new JSONObject();
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				o.type = Type.OBJECT; o.keys = new List<string>(); o.list = new List<JSONObject>();
				foreach (JsonProperty p in e.EnumerateObject()) o.SetField(p.Name, From(p.Value));
				break;
			case JsonValueKind.Array:
				o.type = Type.ARRAY; o.list = new List<JSONObject>();
				foreach (JsonElement c in e.EnumerateArray()) o.list.Add(From(c));
				break;
			case JsonValueKind.String: o.type = Type.STRING; o.str = e.GetString(); break;
			case JsonValueKind.Number:
				o.type = Type.NUMBER;
				o.d = e.GetDouble();
				if (e.TryGetInt64(out long l)) { o.i = l; o.useInt = true; } else o.i = (long)o.d;
				break;
			case JsonValueKind.True: o.type = Type.BOOL; o.b = true; break;
			case JsonValueKind.False: o.type = Type.BOOL; o.b = false; break;
		}
		return o;
	}

	void Absorb(JSONObject o)
	{
		type = o.type; list = o.list; keys = o.keys; str = o.str; d = o.d; i = o.i; useInt = o.useInt; b = o.b;
	}

	static JSONObject Num(double v, long l, bool isInt) { return new JSONObject { type = Type.NUMBER, d = v, i = l, useInt = isInt }; }
	// A float keeps its shortest decimal form, so 0.1f prints as 0.1.
	static JSONObject Num(float v) { double dv = double.Parse(v.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture); return Num(dv, (long)dv, false); }
	static JSONObject Str(string s) { return s == null ? new JSONObject() : new JSONObject { type = Type.STRING, str = s }; }
	static JSONObject Bool(bool v) { return new JSONObject { type = Type.BOOL, b = v }; }

	// ---- arrays ----
	public void Add(JSONObject obj)
	{
		if (type != Type.ARRAY) { type = Type.ARRAY; list = new List<JSONObject>(); keys = null; }
		// A null argument is added as a NULL element, whereas the library's Add and AddField skip
		// a null object.
		list.Add(obj ?? new JSONObject());
	}
	public void Add(string v) { Add(Str(v)); }
	public void Add(bool v) { Add(Bool(v)); }
	public void Add(float v) { Add(Num(v)); }
	public void Add(int v) { Add(Num(v, v, true)); }
	public void Add(long v) { Add(Num(v, v, true)); }

	public JSONObject this[int index]
	{
		get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
		set { list[index] = value; }
	}

	// ---- objects ----
	public JSONObject this[string name]
	{
		get { return GetField(name); }
		set { SetField(name, value); }
	}

	// AddField and SetField both store under the name, replacing an earlier value of that name.
	public void AddField(string name, JSONObject obj) { SetField(name, obj); }
	public void AddField(string name, string v) { SetField(name, Str(v)); }
	public void AddField(string name, bool v) { SetField(name, Bool(v)); }
	public void AddField(string name, float v) { SetField(name, Num(v)); }
	public void AddField(string name, double v) { SetField(name, Num(v, (long)v, false)); }
	public void AddField(string name, int v) { SetField(name, Num(v, v, true)); }
	public void AddField(string name, long v) { SetField(name, Num(v, v, true)); }

	public void SetField(string name, string v) { SetField(name, Str(v)); }
	public void SetField(string name, bool v) { SetField(name, Bool(v)); }
	public void SetField(string name, float v) { SetField(name, Num(v)); }
	public void SetField(string name, double v) { SetField(name, Num(v, (long)v, false)); }
	public void SetField(string name, int v) { SetField(name, Num(v, v, true)); }
	public void SetField(string name, long v) { SetField(name, Num(v, v, true)); }
	public void SetField(string name, JSONObject obj)
	{
		if (type != Type.OBJECT) { type = Type.OBJECT; keys = new List<string>(); list = new List<JSONObject>(); }
		obj = obj ?? new JSONObject();
		int at = keys.IndexOf(name);
		if (at >= 0) list[at] = obj;
		else { keys.Add(name); list.Add(obj); }
	}

	public JSONObject GetField(string name)
	{
		if (type != Type.OBJECT || keys == null) return null;
		int at = keys.IndexOf(name);
		return at >= 0 ? list[at] : null;
	}

	public bool HasField(string name) { return type == Type.OBJECT && keys != null && keys.Contains(name); }

	public void RemoveField(string name)
	{
		if (type != Type.OBJECT || keys == null) return;
		int at = keys.IndexOf(name);
		if (at >= 0) { keys.RemoveAt(at); list.RemoveAt(at); }
	}

	public void Clear()
	{
		type = Type.NULL; list = null; keys = null; str = null; d = 0; i = 0; useInt = false; b = false;
	}

	// Fields of obj go into this object (nested objects merge, other values replace); a null object takes obj whole.
	public void Merge(JSONObject obj)
	{
		if (obj == null) return;
		if (type == Type.NULL) { Absorb(obj.Copy()); return; }
		// Two arrays are left unmerged here, whereas the library merges arrays element by element
		// when the right one is no longer than the left.
		if (type != Type.OBJECT || obj.type != Type.OBJECT) return;
		for (int k = 0; k < obj.keys.Count; k++)
		{
			JSONObject mine = GetField(obj.keys[k]);
			if (mine != null && mine.type == Type.OBJECT && obj.list[k].type == Type.OBJECT) mine.Merge(obj.list[k]);
			else SetField(obj.keys[k], obj.list[k].Copy());
		}
	}

	public JSONObject Copy() { return new JSONObject(ToString()); }

	// String, number and bool fields as text; nested objects and arrays are left out.
	public Dictionary<string, string> ToDictionary()
	{
		if (type != Type.OBJECT) return null;
		Dictionary<string, string> result = new Dictionary<string, string>();
		for (int k = 0; k < keys.Count; k++)
		{
			JSONObject v = list[k];
			if (v.type == Type.STRING) result[keys[k]] = v.str;
			else if (v.type == Type.NUMBER) result[keys[k]] = NumText(v);
			else if (v.type == Type.BOOL) result[keys[k]] = v.b ? "true" : "false";
		}
		return result;
	}

	// (bool)obj is true when the object exists, as in the original library.
	public static explicit operator bool(JSONObject o) { return (object)o != null; }

	// ---- printing ----
	public override string ToString() { return Print(false); }
	public string ToString(bool pretty) { return Print(pretty); }

	public string Print(bool pretty = false)
	{
		StringBuilder sb = new StringBuilder();
		Write(sb, pretty, 0);
		return sb.ToString();
	}

	static string NumText(JSONObject v)
	{
		if (v.useInt) return v.i.ToString(CultureInfo.InvariantCulture);
		// NaN and infinities print as null here; the library writes them as quoted marker strings.
		if (double.IsNaN(v.d) || double.IsInfinity(v.d)) return "null";
		if (v.d == Math.Floor(v.d) && Math.Abs(v.d) < 1e15) return ((long)v.d).ToString(CultureInfo.InvariantCulture);
		return v.d.ToString("R", CultureInfo.InvariantCulture);
	}

	void Write(StringBuilder sb, bool pretty, int depth)
	{
		switch (type)
		{
			case Type.STRING: Quote(sb, str); break;
			case Type.NUMBER: sb.Append(NumText(this)); break;
			case Type.BOOL: sb.Append(b ? "true" : "false"); break;
			case Type.BAKED: sb.Append(str); break;
			case Type.OBJECT:
			case Type.ARRAY:
				bool obj = type == Type.OBJECT;
				sb.Append(obj ? '{' : '[');
				for (int k = 0; k < list.Count; k++)
				{
					if (k > 0) sb.Append(',');
					if (pretty) { sb.Append('\n').Append('\t', depth + 1); }
					if (obj) { Quote(sb, keys[k]); sb.Append(pretty ? ": " : ":"); }
					list[k].Write(sb, pretty, depth + 1);
				}
				if (pretty && list.Count > 0) { sb.Append('\n').Append('\t', depth); }
				sb.Append(obj ? '}' : ']');
				break;
			default: sb.Append("null"); break;
		}
	}

	static void Quote(StringBuilder sb, string s)
	{
		sb.Append('"');
		foreach (char c in s ?? string.Empty)
		{
			switch (c)
			{
				case '"': sb.Append("\\\""); break;
				case '\\': sb.Append("\\\\"); break;
				case '\n': sb.Append("\\n"); break;
				case '\r': sb.Append("\\r"); break;
				case '\t': sb.Append("\\t"); break;
				case '\b': sb.Append("\\b"); break;
				case '\f': sb.Append("\\f"); break;
				default:
					if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
					else sb.Append(c);
					break;
			}
		}
		sb.Append('"');
	}
}
