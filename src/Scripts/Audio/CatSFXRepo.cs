using System.Collections.Generic;
using UnityEngine;

namespace CatGame.Scripts.Audio
{
	/// <summary>
	/// The sound effect clip of each game event. The art is not here, so each clip is a blank
	/// placeholder named after its effect.
	/// </summary>
	public class CatSFXRepo
	{
		public enum EventSoundEffect
		{
			SceneTransition,
			DialogueTransition,
			ButtonClick,
			CardTaken,
			AchievementUnlocked
		}

		private readonly Dictionary<EventSoundEffect, AudioClip> _clips = new Dictionary<EventSoundEffect, AudioClip>();

		public AudioClip GetClip(EventSoundEffect effect)
		{
			if (!_clips.TryGetValue(effect, out var clip))
			{
				clip = new AudioClip { name = effect.ToString() };
				_clips[effect] = clip;
			}

			return clip;
		}
	}
}
