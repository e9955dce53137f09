using UnityEngine;

/// <summary>
/// Loops one music track at a time while CalmeFenGlobalSettings.EnableMusic is on. The art is not
/// here, so each track is a blank placeholder clip.
/// </summary>
public class MusicService
{
	public enum Track
	{
		Title,
		Ingame
	}

	private AudioSource _source;

	public Track? CurrentTrack { get; private set; }

	public void PlayTrack(Track track)
	{
		if (!CalmeFenGlobalSettings.EnableMusic || CurrentTrack == track)
		{
			return;
		}

		if (_source == null)
		{
			var go = new GameObject("Music");
			Object.DontDestroyOnLoad(go);
			_source = go.AddComponent<AudioSource>();
			_source.loop = true;
		}

		CurrentTrack = track;
		_source.clip = new AudioClip { name = track.ToString() };
		_source.Play();
	}
}
