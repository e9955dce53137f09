// Stand-in for the DOTween library: a tween moves its value over its duration in the frame loop,
// ends on the exact end value, then calls OnComplete. Easing is drawing only, so every ease is linear.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// Only five easing names are defined here, while DOTween has many more, such as OutQuad and
	/// InOutSine.
	/// </summary>
	public enum Ease { Linear, InSine, InBack, OutBack, OutElastic }

	public class Tweener
	{
		private static readonly List<Tweener> _active = new List<Tweener>();
		private readonly UnityEngine.Object _target;
		private readonly float _duration;
		private readonly Func<Action<float>> _begin;
		private Action<float> _apply;
		private Action _onComplete;
		private float _delay, _elapsed;

		/// <param name="begin">Reads the start value when the tween starts and gives the setter for 0..1.</param>
		internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
		{
			_target = target;
			_duration = duration;
			_begin = begin;
			_active.Add(this);
		}

		public Tweener SetEase(Ease ease) => this;
		public Tweener SetDelay(float delay) { _delay = delay; return this; }
		public Tweener OnComplete(Action action) { _onComplete = action; return this; }

		internal static void UpdateAll(float deltaTime)
		{
			foreach (var t in _active.ToList())
			{
				if (t._target == null) { _active.Remove(t); continue; }
				if ((t._delay -= deltaTime) > 0) continue;
				t._apply = t._apply ?? t._begin();
				t._elapsed += deltaTime;
				var done = t._elapsed >= t._duration;
				t._apply(done ? 1f : t._elapsed / t._duration);
				if (!done) continue;
				_active.Remove(t);
				t._onComplete?.Invoke();
			}
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOFade(this CanvasGroup target, float end, float duration) =>
			new Tweener(target, duration, () => { var from = target.alpha; return t => target.alpha = from + (end - from) * t; });

		public static Tweener DOLocalMove(this Transform target, Vector3 end, float duration) =>
			new Tweener(target, duration, () => { var from = target.localPosition; return t => target.localPosition = Vector3.Lerp(from, end, t); });

		public static Tweener DOScale(this Transform target, Vector3 end, float duration) =>
			new Tweener(target, duration, () => { var from = target.localScale; return t => target.localScale = Vector3.Lerp(from, end, t); });

		public static Tweener DOScale(this Transform target, float end, float duration) => target.DOScale(Vector3.one * end, duration);

		public static Tweener DOAnchorPosY(this RectTransform target, float end, float duration) =>
			new Tweener(target, duration, () =>
			{
				var from = target.anchoredPosition.y;
				return t => target.anchoredPosition = new Vector2(target.anchoredPosition.x, from + (end - from) * t);
			});
	}
}
