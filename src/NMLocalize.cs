/// <summary>
/// The languages the game knows, and their ISO codes, which name each language's locale prefab.
/// </summary>
public static class NMLocalize
{
	public enum NMSystemLanguage
	{
		English,
		Japanese,
		SimplifiedChinese,
		French,
		German,
		Italian,
		Spanish,
		Portuguese
	}

	public static string IsoCode(this NMSystemLanguage language)
	{
		switch (language)
		{
			case NMSystemLanguage.Japanese: return "ja";
			case NMSystemLanguage.SimplifiedChinese: return "zh";
			case NMSystemLanguage.French: return "fr";
			case NMSystemLanguage.German: return "de";
			case NMSystemLanguage.Italian: return "it";
			case NMSystemLanguage.Spanish: return "es";
			case NMSystemLanguage.Portuguese: return "pt";
			default: return "en";
		}
	}
}
