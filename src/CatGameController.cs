// Part of the stand-in for the card game's rules, which are not in this code (see Scripts/Logic/GameStateManager.cs).
using System.Collections;
using System.Linq;
using CatGame.Scripts.Logic;
using Shared.Scripts.Services;
using UnityEngine;

/// <summary>
/// Plays a game through the manager's pending queue: on each turn the current player picks a
/// market card, an AI by its difficulty and a human through the UI delegate.
/// </summary>
public class CatGameController
{
	protected GameStateManager _game;
	protected CatGameUIDelegate _ui;
	protected DialogService _dialogs;
	protected LocalisationService _localisation;
	protected AmplitudeAnalytics _analytics;

	public bool paused;
	public bool gameEnded { get; protected set; }

	/// <summary>Seconds played, pauses left out.</summary>
	public float PlayTime { get; private set; }

	public void Init(GameStateManager game, CatGameUIDelegate ui, DialogService dialogs, LocalisationService localisation, AmplitudeAnalytics analytics)
	{
		_game = game;
		_dialogs = dialogs;
		_localisation = localisation;
		_analytics = analytics;
		SetDelegate(ui);
	}

	public void SetDelegate(CatGameUIDelegate ui)
	{
		_ui = ui;
		_ui.Game = _game;
	}

	public void Tick(float deltaTime)
	{
		if (!paused)
		{
			PlayTime += deltaTime;
		}
	}

	public IEnumerator RunAction()
	{
		var player = _game.CurrentState.Current.CurrentPlayer;
		if (_game.RunAction() is TakeCard take)
		{
			GameEventHandler.TriggerEvent(new CardTakenEvent { player = player, card = take.Card });
			yield return _ui.ShowTake(player, take.Card);
		}
	}

	public virtual IEnumerator RunGame()
	{
		while (true)
		{
			while (paused)
			{
				yield return null;
			}

			if (_game.HasPendingAction())
			{
				yield return RunAction();
				continue;
			}

			var current = _game.CurrentState.Current;
			if (current.IsOver)
			{
				break;
			}

			var player = current.CurrentPlayer;
			GameEventHandler.TriggerEvent(new TurnStartedEvent { player = player, turnId = current.CurrentTurn.TurnId });
			var pick = 0;
			if (current.IsAI(player))
			{
				yield return _ui.ShowAITurn(player);
				pick = AIPick(current, _game.Repository, current.Config.Players[player].difficulty);
			}
			else
			{
				yield return _ui.ChooseCard(index => pick = index);
			}

			_game.EnqueAction(new TakeCard { Index = pick });
		}

		gameEnded = true;
		Debug.Log($"Game over after {PlayTime:0} seconds of play");
	}

	/// <summary>Easy picks at random, Medium the best card half the time, Hard always the best.</summary>
	public static int AIPick(CurrentGameState current, CatCardDataRepository cards, GameConfig.AIDifficulty difficulty)
	{
		var points = current.Market.Select(id => cards.Get(id).points).ToList();
		var best = points.IndexOf(points.Max());
		var random = Random.Range(0, points.Count);
		switch (difficulty)
		{
			case GameConfig.AIDifficulty.Easy:
				return random;
			case GameConfig.AIDifficulty.Medium:
				return Random.value < 0.5f ? best : random;
			default:
				return best;
		}
	}
}

/// <summary>
/// Plays numGames AI games one after another and logs each one's results.
/// </summary>
public class AICatGameController : CatGameController
{
	public int numGames;

	public AICatGameController(int numGames)
	{
		this.numGames = numGames;
	}

	public override IEnumerator RunGame()
	{
		for (int i = 1; i <= numGames; i++)
		{
			if (i > 1)
			{
				_game.Restart();
			}

			yield return base.RunGame();
			var config = _game.CurrentState.Persistent.Config;
			Debug.Log($"AI test game {i}/{numGames}: " + string.Join(", ", Scoring.CalcPlayerResults(_game.CurrentState)
				.Select(r => $"{config.PlayerName(r.playerIndex)} ({config.Players[r.playerIndex].difficulty}) {r.score.total}")));
		}
	}
}

/// <summary>
/// An AI-only game that needs no input: its end is not shown, the curtains close at once.
/// </summary>
public class AutoPlayController : CatGameController
{
	private readonly ICurtains<CatCurtainsParams> _curtains;

	public AutoPlayController(ICurtains<CatCurtainsParams> curtains)
	{
		_curtains = curtains;
	}

	public override IEnumerator RunGame()
	{
		yield return base.RunGame();
		yield return _curtains.Close(new CatCurtainsParams { showCatOnClose = false });
	}
}
