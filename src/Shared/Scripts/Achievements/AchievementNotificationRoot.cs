/*
 * Unlocks are queued and shown one at a time: Enqueue starts the display only when nothing is
 * showing, each one is hidden after DisplaySeconds, and ShowNext, run once the transition out
 * completes, takes the next one or stops when the queue is empty. Subclasses supply the display
 * and both transitions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Shared.Scripts.Achievements
{
	/// <summary>
	/// The achievement pop-up: unlocks are queued and shown one at a time; the next shows once the
	/// previous one has transitioned out.
	/// </summary>
	public abstract class AchievementNotificationRoot : MonoBehaviour, IInitializable
	{
		private const float DisplaySeconds = 2f;

		[Inject]
		protected AchievementService _achievements;
		[Inject]
		private CoroutineRunner _runner;

		private readonly Queue<Achievement> _queue = new Queue<Achievement>();
		private bool _showing;

		public void Initialize()
		{
			_achievements.OnAchievementUnlocked += Enqueue;
		}

		private void Enqueue(Achievement achievement)
		{
			_queue.Enqueue(achievement);
			if (!_showing)
			{
				ShowNext();
			}
		}

		private void ShowNext()
		{
			// _showing stays true from the first dequeue until a call finds the queue empty, so
			// unlocks that arrive meanwhile only wait in the queue.
			_showing = _queue.Count > 0;
			if (_showing)
			{
				UpdateDisplayedAchievement(_queue.Dequeue());
				TransitionIn();
				_runner.Run(HideAfter(DisplaySeconds));
			}
		}

		private IEnumerator HideAfter(float seconds)
		{
			yield return new WaitForSeconds(seconds);
			TransitionOut(ShowNext);
		}

		protected abstract void UpdateDisplayedAchievement(Achievement achievement);
		protected abstract void TransitionIn();
		protected abstract void TransitionOut(Action onComplete);
	}
}
