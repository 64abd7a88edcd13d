using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's display helpers: clock values, number, money and time texts, colours and layers.
/// Money reads "$12,500", short numbers "12.5K", times "hh:mm:ss".
/// </summary>
public static class UITools
{
	static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	static readonly CultureInfo inv = CultureInfo.InvariantCulture;

	public static readonly Color COLOR_BACKGROUND_RED = HexToColor("ff3737");
	public static readonly Color COLOR_BACKGROUND_BLUE = HexToColor("2f80ed");
	public static readonly Color COLOR_BACKGROUND_ORANGE = HexToColor("ff9a1f");
	public static readonly Color COLOR_BACKGROUND_PURPLE = HexToColor("9b51e0");

	/// <summary>Flag sprite per language key; "EN" is the fallback every caller relies on.</summary>
	public static readonly Dictionary<string, string> LangKeySpriteList = new Dictionary<string, string>
	{
		{ "EN", "flag_en" }, { "DE", "flag_de" }, { "FR", "flag_fr" }, { "ES", "flag_es" },
		{ "IT", "flag_it" }, { "NL", "flag_nl" }, { "PT", "flag_pt" },
	};

	/// <summary>Seconds since 1970 (UTC) on the device clock.</summary>
	public static double UnixTimeNow()
	{
		return (DateTime.UtcNow - epoch).TotalSeconds;
	}

	public static double UnixTimeNowMs()
	{
		return (DateTime.UtcNow - epoch).TotalMilliseconds;
	}

	public static DateTime UnixTimeStampToDateTime(double seconds)
	{
		return epoch.AddSeconds(seconds);
	}

	/// <summary>
	/// From threshold up the value is cut to one decimal of its K, M or B unit (12500 gives "12.5K", 999999 gives
	/// "999.9K"); below it the whole number with thousands separators.
	/// </summary>
	public static string ShortFormatNumber(long value, long threshold = 1000)
	{
		if (value < threshold)
			return value.ToString("N0", inv);
		double unit = 1000d;
		string suffix = "K";
		if (value >= 1000000000L) { unit = 1000000000d; suffix = "B"; }
		else if (value >= 1000000L) { unit = 1000000d; suffix = "M"; }
		return (Math.Floor(value / unit * 10d) / 10d).ToString("0.#", inv) + suffix;
	}

	public static string StringFormatCurrency(double value)
	{
		return "$" + StringFormatCurrencyWithoutSymbol(value);
	}

	public static string StringFormatCurrencyWithoutSymbol(double value)
	{
		return value.ToString("N0", inv);
	}

	/// <summary>Hours, minutes and seconds left ("27:04:05" for 27 hours); negative times read "00:00:00".</summary>
	public static string FormatTimeSeconds(double seconds)
	{
		long s = (long)Math.Max(0d, seconds);
		return string.Format(inv, "{0:00}:{1:00}:{2:00}", s / 3600, s / 60 % 60, s % 60);
	}

	/// <summary>Like FormatTimeSeconds, with whole days in front from one day up: "2d 03:04:05".</summary>
	public static string FormatTimeDays(double seconds)
	{
		long s = (long)Math.Max(0d, seconds);
		string time = FormatTimeSeconds(s % 86400);
		return s >= 86400 ? (s / 86400) + "d " + time : time;
	}

	/// <summary>The name as shown: trimmed, without the backslashes that escape characters in the server's JSON.</summary>
	public static string ReformatName(string name)
	{
		return name == null ? string.Empty : name.Replace("\\", string.Empty).Trim();
	}

	/// <summary>"rrggbb" or "rrggbbaa", with or without a leading "#".</summary>
	public static Color HexToColor(string hex)
	{
		hex = hex.TrimStart('#');
		byte a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
		return new Color32(byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber), byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber),
			byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber), a);
	}

	/// <summary>Wraps the text in NGUI's colour code: [ff3737]text[-].</summary>
	public static string CollorizeBccCode(string hex, string text)
	{
		return "[" + hex + "]" + text + "[-]";
	}

	/// <summary>A zero-padded name prefix, so that alphabetic grid sorting keeps list order: 7 gives "00007".</summary>
	public static string GetOrderId(int index)
	{
		return index.ToString("D5", inv);
	}

	/// <summary>The language key of the server's hand type ("fullhouse" gives "handranks_fullhouse"); unknown gives "".</summary>
	public static string handTypeToReadFormatKeys(string handType)
	{
		switch (handType)
		{
			case "highcard": return "handranks_highcard";
			case "pair": return "handranks_pair";
			case "twopairs": return "handranks_twopair";
			case "trips": return "handranks_threeofakind";
			case "straight": return "handranks_straight";
			case "flush": return "handranks_flush";
			case "fullhouse": return "handranks_fullhouse";
			case "quads": return "handranks_fourofkind";
			case "straightflush": return "handranks_straightflush";
			case "royalflush": return "handranks_royalflush";
		}
		return string.Empty;
	}

	public static void SetLayerRecursively(GameObject go, int layer)
	{
		NGUITools.SetLayer(go, layer);
	}

	public static void SetLayerRecursively(GameObject go, string layerName)
	{
		NGUITools.SetLayer(go, LayerMask.NameToLayer(layerName));
	}
}
