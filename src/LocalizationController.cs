using System.Collections.Generic;

/// <summary>
/// Localizes label texts through NGUI's Localization: the text of the key, with {0}, {1}, ... replaced by the
/// arguments in order. Callers assign the result to the label themselves.
/// </summary>
public class LocalizationController : Singleton<LocalizationController>
{
	public string Localize(UILabel label, string key, List<string> args = null)
	{
		string text = Localization.Get(key);
		if (args != null)
			for (int i = 0; i < args.Count; i++)
				text = text.Replace("{" + i + "}", args[i]);
		return text;
	}
}
