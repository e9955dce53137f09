/*
 * Each public method starts from the shared GameProperties dictionary, adds its own keys and hands
 * the result to LogEvent, which writes the event name and every property as one Debug.Log line.
 */
using System.Collections.Generic;
using System.Linq;
using CatGame.Scripts.Logic;
using UnityEngine;

/// <summary>
/// Builds each analytics event's properties from the game state. The analytics service is not here,
/// so events are logged instead of sent.
/// </summary>
public class AmplitudeAnalytics
{
	public void LogGameCheckpoint(GameStateManager game, string checkpoint)
	{
		LogEvent(checkpoint, GameProperties(game));
	}

	public void LogGameComplete(GameStateManager game)
	{
		var properties = GameProperties(game);
		// Results come back best first, sorted by points, then cats, then lower player index, so
		// with scores 5/5 and cats 2/3 the entry at index 0 is player 1.
		var results = Scoring.CalcPlayerResults(game.CurrentState);
		properties["winner"] = results[0].playerIndex;
		// Scores are joined in player order, so two players on 7 and 4 give "7/4".
		properties["scores"] = string.Join("/", game.CurrentState.Current.Scores);
		LogEvent("game_complete", properties);
	}

	public void LogTutorialStep(GameStateManager game, int step)
	{
		var properties = GameProperties(game);
		properties["step"] = step;
		LogEvent("tutorial_step", properties);
	}

	private static Dictionary<string, object> GameProperties(GameStateManager game)
	{
		var state = game.CurrentState;
		// For a human against a medium AI, players reads "Human/AI Medium"; game_type is the
		// runtime class name of the config's gameType; turn is the number of turns taken so far.
		return new Dictionary<string, object>
		{
			["players"] = string.Join("/", state.Persistent.Config.Players.Select(p => p.type == GameConfig.PlayerType.AI ? "AI " + p.difficulty : "Human")),
			["game_type"] = state.Persistent.Config.gameType.GetType().Name,
			["tutorial"] = state.Persistent.Config.IsTutorial,
			["ranked"] = state.Persistent.Config.Ranked,
			["turn"] = state.Current.CurrentTurn.TurnId
		};
	}

	private static void LogEvent(string name, Dictionary<string, object> properties)
	{
		// Values print through string concatenation, so a tutorial step might log as "Analytics:
		// tutorial_step {players: Human/AI Easy, game_type: FullGameType, tutorial: True, ranked:
		// False, turn: 2, step: 3}".
		Debug.Log("Analytics: " + name + " {" + string.Join(", ", properties.Select(p => p.Key + ": " + p.Value)) + "}");
	}
}
