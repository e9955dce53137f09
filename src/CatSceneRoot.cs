using System.Collections;
using CatGame.Scripts.Logic;
using UnityEngine;
using Zenject;

/// <summary>
/// The title scene. Play asks for a game mode, and for a custom setup when the mode gives no
/// config.
/// </summary>
public class CatSceneRoot : SceneRoot
{
	[Inject]
	private MusicService _music;
	[Inject]
	private SceneDirector _director;

	[SerializeField]
	private TextLocalizer _playLabel;

	private GameModeSelectDialogRoot _modeDialog;
	private GameConfigDialogRoot _customDialog;
	private bool _choosing;

	protected override void Go()
	{
		_music.PlayTrack(MusicService.Track.Title);
	}

	protected override IEnumerator GoRoutine()
	{
		var modeLoad = _director.AddNewScene<GameModeSelectDialogRoot>();
		var customLoad = _director.AddNewScene<GameConfigDialogRoot>();
		yield return modeLoad;
		yield return customLoad;
		_modeDialog = modeLoad.Root;
		_customDialog = customLoad.Root;
	}

	public void Play()
	{
		if (!_choosing)
		{
			StartCoroutine(PlayRoutine());
		}
	}

	private IEnumerator PlayRoutine()
	{
		_choosing = true;
		var mode = _modeDialog.RunDialog();
		yield return mode;
		var config = mode.Result;
		if (!mode.Cancelled && config == null)
		{
			var custom = _customDialog.RunDialog();
			yield return custom;
			config = custom.Result;
		}

		_choosing = false;
		if (config != null)
		{
			StartGame(config);
		}
	}

	private void StartGame(GameConfig config)
	{
		Debug.Log("Chosen game: " + string.Join(", ", System.Array.ConvertAll(config.Players, p => p.name + " " + p.type + " " + p.difficulty))
		          + (config.Ranked ? " (ranked)" : "") + (config.IsTutorial ? " (tutorial " + config.gameType.GetType().Name + ")" : ""));
	}
}
