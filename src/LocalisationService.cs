/*
 * Loads and holds the active language's string table and answers text lookups against it.
 * LoadRoutine reads the saved language from PlayerPrefs, with English when none is stored, and
 * passes it to SetLanguageInternal. That method stores the choice, loads the matching prefab from
 * the "locale" asset bundle and initialises its LanguageData. Every lookup method reads
 * m_currentLanguage, so none can be used before loading finishes. SetLanguage does the same switch
 * and then hands each TextLocalizer its key again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using Zenject;

public class LocalisationService : AsyncService
{
	private static readonly String current_language_key = "current_language";

	[Inject]
	private AssetBundleService _assetBundles;
	
	/// <summary>
	/// GetSupportedLanguages hands out this shared instance, not a copy.
	/// </summary>
	private static readonly List<NMLocalize.NMSystemLanguage> _supportedLanguages = new List<NMLocalize.NMSystemLanguage>()
	{
		NMLocalize.NMSystemLanguage.English,
		NMLocalize.NMSystemLanguage.Japanese,
		NMLocalize.NMSystemLanguage.SimplifiedChinese,
		NMLocalize.NMSystemLanguage.French,
		NMLocalize.NMSystemLanguage.German,
		NMLocalize.NMSystemLanguage.Italian,
		NMLocalize.NMSystemLanguage.Spanish,
		NMLocalize.NMSystemLanguage.Portuguese
	};

	public NMLocalize.NMSystemLanguage CurrentLanguage => m_currentLanguage.m_language;
	public LanguageData m_currentLanguage { get; private set; }
	
	public LocalisationService()
	{
	}

	protected override IEnumerator LoadRoutine()
	{
		// The stored value is an int cast back to the enum; with no saved key the English value is
		// used.
		int lang = PlayerPrefs.GetInt(current_language_key, (int)GetDefaultLanguage());

		SetLanguageInternal((NMLocalize.NMSystemLanguage)lang, false);
		yield return null;
	}

	NMLocalize.NMSystemLanguage GetDefaultLanguage()
	{
		return NMLocalize.NMSystemLanguage.English;
	}

	public bool TermExists(string key)
	{
		return m_currentLanguage.m_dictionary.ContainsKey(key);
	}

	public string GetKey(int idx)
	{
		if (idx < m_currentLanguage.m_langItems.m_items.Count)
		{
			return m_currentLanguage.m_langItems.m_items[idx].m_text;
		}

		return null;
	}

	public string GetText(string key)
	{
		var text = m_currentLanguage.GetTerm(key);
		// A missing term comes back wrapped in asterisks, e.g. "title" gives "*title*", so gaps
		// show on screen. A found term has literal backslash-n sequences turned into real line
		// breaks.
		return text != null ? text.Replace("\\n", "\n") : ("*" + key + "*");
	}

	public string GetText(string key, params LocaleParam[] values)
	{
		var txt = this.GetText(key);
		
		var final = txt;
		if(values != null)
		{
			var builder = new StringBuilder(txt);
			for(int i = 0; i < values.Length; i++)
			{
				var val = values[i];
				// Replaces every occurrence of each token in order, so a later parameter's token
				// can also match text inserted by an earlier value.
				builder.Replace(val.ParamToken, val.Value.ToString());
			}
			
			final = builder.ToString();
		}

		return final;
	}

	private void SetLanguageInternal(NMLocalize.NMSystemLanguage language, bool broadcast)
	{
		if (CatGameGlobalSettings.LocalisationLogs)
		{
			Debug.Log("Setting language: " + language);
		}
		
		// Saved before the asset loads, so the next start uses this language.
		PlayerPrefs.SetInt(current_language_key, (int)language);
		PlayerPrefs.Save();
		
		// The asset name is the ISO code followed by "LangPrefab"; a code of "fr" would give
		// "frLangPrefab".
		var go = _assetBundles.LoadAsset<GameObject>("locale", language.IsoCode() + "LangPrefab");
		m_currentLanguage = go.GetComponent<LanguageData>();
		m_currentLanguage.Init();

		if (broadcast)
		{
			// FindObjectsOfTypeAll also returns inactive objects, so hidden labels are included.
			var textLocalizers = Resources.FindObjectsOfTypeAll<TextLocalizer>();
			foreach (var textLocalizer in textLocalizers)
			{
				// Each label is handed its own current key again; no key changes here.
				textLocalizer.SetKey(textLocalizer.GetKey());
			}
		}
	}

	public void SetLanguage(NMLocalize.NMSystemLanguage language)
	{
		SetLanguageInternal(language, true);
	}

	public static List<NMLocalize.NMSystemLanguage> GetSupportedLanguages()
	{
		return _supportedLanguages;
	}
}
