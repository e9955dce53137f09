/*
 * For each ScoringCompleteEvent it checks the finished game's results against the live state's
 * player types. Achievements are granted only when at least one human played.
 */
using System.Linq;
using CatGame.Scripts.Logic;
using Shared.Scripts.Achievements;

namespace CatGame.Scripts.Achievements
{
	/// <summary>
	/// Unlocks achievements from the game's events: finishing a game, winning it, and adopting
	/// BigCattery cats in one game.
	/// </summary>
	public class AchievementEventListener
	{
		public const int BigCattery = 8;

		private readonly AchievementService _achievements;
		private readonly GameStateManager _game;

		public AchievementEventListener(AchievementService achievements, GameStateManager game, CatGameController controller)
		{
			_achievements = achievements;
			_game = game;
			// Registering with GameEventHandler keeps this listener alive until the game clears
			// the handler list.
			GameEventHandler.AddHandler(OnGameEvent);
		}

		private void OnGameEvent(IGameEvent evt)
		{
			if (!(evt is ScoringCompleteEvent scoring))
			{
				return;
			}

			var current = _game.CurrentState.Current;
			var humans = scoring.results.Where(r => !current.IsAI(r.playerIndex)).ToList();
			if (humans.Count == 0)
			{
				return;
			}

			_achievements.Unlock("first_game");
			// The first result is the winner, so this unlocks only when a human ranks first.
			if (!current.IsAI(scoring.results[0].playerIndex))
			{
				_achievements.Unlock("first_win");
			}

			// score.cards is the number of cats the player adopted, so a human with 8 or more
			// qualifies.
			if (humans.Any(h => h.score.cards >= BigCattery))
			{
				_achievements.Unlock("big_cattery");
			}
		}
	}
}
