using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The market: the face-up cats on the board. A human picks one with Pick.
/// </summary>
public class CatGrid : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _label;

	public Action<int> OnPick;

	public void ShowMarket(List<string> cards)
	{
		_label.text = string.Join("  ", cards);
	}

	public void Pick(int index)
	{
		OnPick?.Invoke(index);
	}
}
