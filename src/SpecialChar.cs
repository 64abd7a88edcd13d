using System.Globalization;
using System.Text.RegularExpressions;

/// <summary>
/// Text helpers for server and Facebook replies: turns "\uXXXX" escape sequences back into the characters they stand for.
/// </summary>
public static class SpecialChar
{
	public static string DecodeEncodedNonAsciiCharacters(string value)
	{
		return Regex.Replace(value, @"\\u(?<Value>[a-fA-F0-9]{4})", m => ((char)int.Parse(m.Groups["Value"].Value, NumberStyles.HexNumber)).ToString());
	}
}
