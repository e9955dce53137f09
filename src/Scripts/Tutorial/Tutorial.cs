// Part of the stand-in for the card game's rules, which are not in this code (see Scripts/Logic/GameStateManager.cs).
using System.Collections;
using System.Collections.Generic;
using CatGame.Scripts.Logic;

namespace CatGame.Scripts.Tutorial
{
	/// <summary>
	/// Shows the tutorial's hints, in the current language, on the players' catteries.
	/// </summary>
	public class TutorialUI
	{
		private readonly LocalisationService _localisation;
		private readonly CatteryUI _cattery;

		public TutorialUI(SceneDirector director, LocalisationService localisation, CatGameRoot root, CatteryUI cattery,
			CatGrid grid, StrayCatRow strayRow, CatTokenManager token)
		{
			_localisation = localisation;
			_cattery = cattery;
		}

		public void ShowHint(string key)
		{
			_cattery.ShowHint(_localisation.GetText(key));
		}
	}

	/// <summary>
	/// Introduces the tutorial's game type, then shows the next hint on each of the human's turns,
	/// logging each step to analytics.
	/// </summary>
	public class TutorialController
	{
		public static readonly string[] Hints = { "tutorial_hint_take", "tutorial_hint_points", "tutorial_hint_end" };

		private readonly TutorialUI _ui;
		private readonly CatGameController _controller;
		private readonly GameStateManager _game;
		private readonly AmplitudeAnalytics _analytics;
		private readonly Queue<int> _humanTurns = new Queue<int>();

		public TutorialController(TutorialUI ui, CatGameController controller, GameStateManager game, AmplitudeAnalytics analytics)
		{
			_ui = ui;
			_controller = controller;
			_game = game;
			_analytics = analytics;
		}

		public IEnumerator SetupTutorial()
		{
			switch (_game.CurrentState.Persistent.Config.gameType)
			{
				case QuickTutorialGameType _:
					_ui.ShowHint("tutorial_select_introduction");
					break;
				case BasicGameType _:
					_ui.ShowHint("tutorial_select_basic");
					break;
				case IntermediateGameType _:
					_ui.ShowHint("tutorial_select_intermediate");
					break;
				default:
					_ui.ShowHint("tutorial_select_full");
					break;
			}

			_analytics.LogTutorialStep(_game, 0);
			yield break;
		}

		public void OnHumanTurn(int turnId)
		{
			_humanTurns.Enqueue(turnId);
		}

		public IEnumerator RunTutorial()
		{
			for (int step = 0; step < Hints.Length; step++)
			{
				while (_humanTurns.Count == 0)
				{
					if (_controller.gameEnded)
					{
						yield break;
					}

					yield return null;
				}

				_humanTurns.Dequeue();
				_ui.ShowHint(Hints[step]);
				_analytics.LogTutorialStep(_game, step + 1);
			}
		}
	}

	/// <summary>
	/// Tells the tutorial when a human's turn begins.
	/// </summary>
	public class TutorialEventListener
	{
		public TutorialEventListener(TutorialController tutorial, GameStateManager game, CatGameController controller)
		{
			GameEventHandler.AddHandler(evt =>
			{
				if (evt is TurnStartedEvent turn && !game.CurrentState.Current.IsAI(turn.player))
				{
					tutorial.OnHumanTurn(turn.turnId);
				}
			});
		}
	}
}
