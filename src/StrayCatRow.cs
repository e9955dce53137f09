using TMPro;
using UnityEngine;

/// <summary>
/// The row of strays: it shows the cat adopted last, and by whom.
/// </summary>
public class StrayCatRow : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _label;

	public void ShowAdopted(string playerName, string card)
	{
		_label.text = playerName + ": " + card;
		Debug.Log("Adopted by " + playerName + ": " + card);
	}
}
