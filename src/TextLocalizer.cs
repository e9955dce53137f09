using TMPro;
using UnityEngine;
using Zenject;

/// <summary>
/// A label that shows its key's text in the current language.
/// </summary>
public class TextLocalizer : MonoBehaviour
{
	[Inject]
	private LocalisationService _localisation;

	[SerializeField]
	private string _key;
	[SerializeField]
	private TextMeshProUGUI _label;

	private void Start()
	{
		SetKey(_key);
	}

	public string GetKey()
	{
		return _key;
	}

	public void SetKey(string key)
	{
		_key = key;
		_label.font = _localisation.m_currentLanguage.m_font;
		_label.text = _localisation.GetText(key);
	}
}
