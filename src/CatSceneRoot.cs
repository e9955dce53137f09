using UnityEngine;
using Zenject;

/// <summary>
/// The title scene.
/// </summary>
public class CatSceneRoot : SceneRoot
{
	[Inject]
	private MusicService _music;

	[SerializeField]
	private TextLocalizer _playLabel;

	protected override void Go()
	{
		_music.PlayTrack(MusicService.Track.Title);
	}
}
