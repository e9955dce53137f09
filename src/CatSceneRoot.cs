/*
 * Go starts the title track and shows Continue only if a game is saved under "currentGame" in
 * PlayerPrefs. GoRoutine loads both dialog scenes before any choice can open them. Each way into a
 * game, whether Play, Continue or autoplay, ends in the curtains changing to CatGameRoot with a
 * GameParams.
 */
using System.Collections;
using CatGame.Scripts.Logic;
using Shared.Scripts.Services;
using UnityEngine;
using Zenject;

/// <summary>
/// The title scene. Play asks for a game mode, and for a custom setup when the mode gives no
/// config, then starts the game; Continue resumes the saved game. Autoplay starts games by itself.
/// </summary>
public class CatSceneRoot : SceneRoot
{
	[Inject]
	private MusicService _music;
	[Inject]
	private SceneDirector _director;
	[Inject]
	private ICurtains<CatCurtainsParams> _curtains;

	[SerializeField]
	private TextLocalizer _playLabel;
	[SerializeField]
	private GameObject _continueButton;

	private GameModeSelectDialogRoot _modeDialog;
	private GameConfigDialogRoot _customDialog;
	/// <summary>
	/// Set while the dialogs run, so a second Play press does not start a second PlayRoutine.
	/// </summary>
	private bool _choosing;

	protected override void Go()
	{
		_music.PlayTrack(MusicService.Track.Title);
		_continueButton.SetActive(PlayerPrefs.HasKey("currentGame"));
	}

	protected override IEnumerator GoRoutine()
	{
		// Both loads are started before either is awaited, so the two scenes load side by side.
		var modeLoad = _director.AddNewScene<GameModeSelectDialogRoot>();
		var customLoad = _director.AddNewScene<GameConfigDialogRoot>();
		yield return modeLoad;
		yield return customLoad;
		_modeDialog = modeLoad.Root;
		_customDialog = customLoad.Root;
		if (CatGameGlobalSettings.AutoPlay)
		{
			StartGame(GameConfig.DefaultConfig);
		}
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
		// A mode that completes without a config asks for a custom setup; a cancelled mode skips
		// it.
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
		// False marks a new game rather than a resumed one.
		_curtains.ChangeSceneT<CatGameRoot, CatGameRoot.GameParams>(new CatGameRoot.GameParams(false, config));
	}

	public void Continue()
	{
		if (PlayerPrefs.HasKey("currentGame"))
		{
			// No card repository is passed, because only the saved config is read here.
			var saved = GameStateManager.FromJson(PlayerPrefs.GetString("currentGame"), null);
			_curtains.ChangeSceneT<CatGameRoot, CatGameRoot.GameParams>(new CatGameRoot.GameParams(true, saved.CurrentState.Persistent.Config));
		}
	}
}
