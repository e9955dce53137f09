using TMPro;
using UnityEngine;

/// <summary>
/// The token that marks whose turn it is.
/// </summary>
public class CatTokenManager : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _label;

	public void SetCurrentPlayer(string playerName)
	{
		_label.text = playerName;
	}
}
