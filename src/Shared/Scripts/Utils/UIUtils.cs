using DG.Tweening;
using UnityEngine;

namespace Shared.Scripts.Utils
{
	public static class UIUtils
	{
		/// <summary>
		/// The screen's size in the canvas's units.
		/// </summary>
		public static float GetScaledScreenHeight(Canvas canvas)
		{
			return Screen.height / canvas.scaleFactor;
		}

		public static float GetScaledScreenWidth(Canvas canvas)
		{
			return Screen.width / canvas.scaleFactor;
		}

		/// <summary>
		/// Each element in turn, delay apart, grows to scale and back over duration.
		/// </summary>
		public static void TweenPunch(Transform[] elements, float delay, float duration, float scale)
		{
			for (int i = 0; i < elements.Length; i++)
			{
				var element = elements[i];
				var origScale = element.localScale;
				element.DOScale(origScale * scale, duration / 2).SetDelay(i * delay).OnComplete(() =>
					element.DOScale(origScale, duration / 2));
			}
		}
	}
}
