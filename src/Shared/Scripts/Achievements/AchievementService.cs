using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace Shared.Scripts.Achievements
{
	/// <summary>
	/// The game's achievements. Each one's state is kept in PlayerPrefs: 1 once unlocked, 2 once the
	/// player has been shown it.
	/// </summary>
	public class AchievementService
	{
		[Inject]
		private LocalisationService _localisation;

		public readonly List<Achievement> Achievements = new List<Achievement>
		{
			new Achievement("first_game"),
			new Achievement("first_win"),
			new Achievement("big_cattery")
		};

		public event Action<Achievement> OnAchievementUnlocked;

		private static string Key(string id)
		{
			return "achievement_" + id;
		}

		public bool IsUnlocked(string id)
		{
			return PlayerPrefs.GetInt(Key(id)) > 0;
		}

		public void Unlock(string id)
		{
			if (IsUnlocked(id))
			{
				return;
			}

			PlayerPrefs.SetInt(Key(id), 1);
			PlayerPrefs.Save();
			Debug.Log("Achievement unlocked: " + id);
			OnAchievementUnlocked?.Invoke(Achievements.First(a => a.achievementID == id));
		}

		public bool HasNewProgress()
		{
			return Achievements.Any(a => PlayerPrefs.GetInt(Key(a.achievementID)) == 1);
		}

		/// <summary>
		/// The achievements unlocked since they were last taken, now marked as shown.
		/// </summary>
		public List<Achievement> TakeNewProgress()
		{
			var fresh = Achievements.Where(a => PlayerPrefs.GetInt(Key(a.achievementID)) == 1).ToList();
			foreach (var a in fresh)
			{
				PlayerPrefs.SetInt(Key(a.achievementID), 2);
			}

			PlayerPrefs.Save();
			return fresh;
		}

		public string GetLocalisedName(string id)
		{
			return _localisation.GetText(Key(id));
		}
	}
}
