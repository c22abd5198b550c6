/// <summary>
/// The texts of the current language, as Localization holds them: the language file loaded by
/// _Main.InitLocalizationLanguage, with the server's extra texts that UIHelper merges in.
/// </summary>
public class LangConf
{
	/// <summary>
	/// The text of key. Without one it gives defaultText when that is set, else the key itself, so
	/// a caller that formats the result still gets a string to show.
	/// </summary>
	public static string GetText(string key, string defaultText = null)
	{
		if (Has(key))
		{
			return Localization.instance.Get(key);
		}
		return defaultText ?? key;
	}

	public static bool Has(string key)
	{
		return Localization.instance.Has(key);
	}
}
