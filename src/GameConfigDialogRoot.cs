using System.Collections;
using CatGame.Scripts.Logic;
using Shared.Scripts;
using Zenject;

/// <summary>
/// The custom game setup: the player and message controls change each player's type and AI
/// difficulty, then Play gives that config and Cancel gives none.
/// </summary>
public class GameConfigDialogRoot : SceneRoot, IGameMessageHandler
{
	[Inject]
	private BackButtonManager _backBtnMgr;
	[Inject]
	private LocalisationService _localisation;

	private AsyncTask<GameConfig> _result;
	private GameConfig _config;

	public void Awake()
	{
		gameObject.SetActive(false);
	}

	public AsyncTaskStatusT<GameConfig> RunDialog()
	{
		gameObject.SetActive(true);
		_config = GameConfig.DefaultConfig;
		_config.Players[0].name = _localisation.GetText("name_you");
		_config.Players[1].name = _localisation.GetText("name_player_x").Replace("{n}", "2");
		_result = new AsyncTask<GameConfig>();
		StartCoroutine(RunDialogRoutine(_result));
		return _result;
	}

	private IEnumerator RunDialogRoutine(AsyncTask<GameConfig> result)
	{
		_backBtnMgr.Push(Cancel);
		yield return result;
		_backBtnMgr.Pop(Cancel);
		gameObject.SetActive(false);
	}

	public bool HandleMessage(IGameMessage msg)
	{
		switch (msg)
		{
			case ChangePlayerTypeMessage m:
				_config.Players[m.playerIndex].type = m.type;
				return true;
			case ChangeAIDifficultyMessage m:
				_config.Players[m.playerIndex].difficulty = m.difficulty;
				return true;
		}

		return false;
	}

	public void Play()
	{
		_result.Complete(_config);
	}

	public void Cancel()
	{
		_result.Cancel();
	}
}
