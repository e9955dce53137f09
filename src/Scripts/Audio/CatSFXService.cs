/*
 * Plays each effect as a one-shot on a single AudioSource, which is made on first use on an object
 * kept across scene loads. Each clip comes from a repository that caches one clip per effect.
 */
using UnityEngine;

namespace CatGame.Scripts.Audio
{
	/// <summary>
	/// Plays the game's sound effects while CalmeFenGlobalSettings.EnableSFX is on.
	/// </summary>
	public class CatSFXService
	{
		private readonly CatSFXRepo _repo = new CatSFXRepo();
		private AudioSource _source;

		public void PlayEffect(CatSFXRepo.EventSoundEffect effect)
		{
			if (!CalmeFenGlobalSettings.EnableSFX)
			{
				return;
			}

			if (_source == null)
			{
				var go = new GameObject("SFX");
				Object.DontDestroyOnLoad(go);
				_source = go.AddComponent<AudioSource>();
			}

			_source.PlayOneShot(_repo.GetClip(effect));
		}
	}
}
