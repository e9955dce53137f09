using System.Linq;
using CatGame.Scripts.Logic;
using TMPro;
using UnityEngine;

/// <summary>
/// Each player's cattery: points and cats adopted; and the tutorial's hints.
/// </summary>
public class CatteryUI : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _label;
	[SerializeField]
	private TextMeshProUGUI _hint;

	public void ShowCatteries(GameConfig config, int[] scores, int[] cats)
	{
		_label.text = string.Join("\n", scores.Select((s, i) => $"{config.PlayerName(i)}: {s} ({cats[i]})"));
	}

	public void ShowHint(string text)
	{
		_hint.text = text;
		Debug.Log("Hint: " + text);
	}
}
