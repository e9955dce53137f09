/*
 * Sets the banner's label, replacing its text.
 */
using TMPro;
using UnityEngine;

namespace Shared.Scripts.Utils
{
	/// <summary>
	/// A title banner.
	/// </summary>
	public class UIBanner : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI _label;

		public void SetText(string text)
		{
			_label.text = text;
		}
	}
}
