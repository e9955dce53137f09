using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// One language's texts, as held by its locale prefab: the font that draws it and its items, each
/// a key and its text.
/// </summary>
public class LanguageData : MonoBehaviour
{
	[Serializable]
	public class LangItem
	{
		public string m_text;
		public string m_value;
	}

	[Serializable]
	public class LangItems
	{
		public List<LangItem> m_items = new List<LangItem>();
	}

	public NMLocalize.NMSystemLanguage m_language;
	public TMP_FontAsset m_font;
	public LangItems m_langItems = new LangItems();

	public Dictionary<string, string> m_dictionary { get; private set; } = new Dictionary<string, string>();

	public void Init()
	{
		m_dictionary = new Dictionary<string, string>();
		foreach (var item in m_langItems.m_items)
		{
			m_dictionary[item.m_text] = item.m_value;
		}
	}

	/// <summary>
	/// The text of a key, or null when the language lacks it.
	/// </summary>
	public string GetTerm(string key)
	{
		return m_dictionary.TryGetValue(key, out var text) ? text : null;
	}
}
