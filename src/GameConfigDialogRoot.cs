using CatGame.Scripts.Logic;
using Shared.Scripts;
using Zenject;

/// <summary>
/// The custom game setup: the player and message controls change each player's type and AI
/// difficulty, then Play gives that config and Cancel gives none.
/// </summary>
public class GameConfigDialogRoot : DialogRoot<GameConfig>, IGameMessageHandler
{
	[Inject]
	private LocalisationService _localisation;

	private GameConfig _config;

	public override AsyncTaskStatusT<GameConfig> RunDialog()
	{
		_config = GameConfig.DefaultConfig;
		_config.Players[0].name = _localisation.GetText("name_you");
		_config.Players[1].name = _localisation.GetText("name_player_x").Replace("{n}", "2");
		return base.RunDialog();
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
