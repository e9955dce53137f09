using TMPro;
using UnityEngine;

namespace CatGame.Scripts.UI.Decks
{
	/// <summary>
	/// The face-down deck, showing how many cards are left.
	/// </summary>
	public class GridGameDeck : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI _label;

		public void SetCount(int count)
		{
			_label.text = count.ToString();
		}
	}
}
