/*
 * Plays whole games through the running program. Start clicks through the title's dialogs to the
 * human's first turn, and PlayUntil answers each human turn with the Hard AI's pick. FinishToTitle
 * walks the game-end dialog, results and achievements back to the title. Game state is read from
 * CatGameRoot's private GameStateManager, and saved games from the currentGame key in PlayerPrefs,
 * which tests delete or check. The last tests run the player as a separate process against a local
 * server whose main config turns on the AI test or autoplay, and follow it through its log lines.
 */
using System.Linq;
using System.Reflection;
using CatGame.Player;
using CatGame.Scripts.Logic;
using CatGame.Scripts.UI.Overlays;
using Newtonsoft.Json.Linq;
using Shared.Scripts.Achievements;
using Shared.Scripts.Services;
using Shared.Scripts.Services.pribevex;
using Shared.Scripts.Services.pribevex.Requests;
using Shared.Scripts.Utils;
using TMPro;
using UnityEngine;
using Xunit;

namespace CatGame.Tests
{
	[Collection("Program")]
	public class GameTests
	{
		private readonly ProgramFixture _program;

		public GameTests(ProgramFixture program)
		{
			_program = program;
		}

		private static T Find<T>() where T : Component => ProgramFixture.Find<T>();

		/// <summary>
		/// Reads CatGameRoot's private _gameStateManager by reflection, so it works only while the
		/// game scene is loaded.
		/// </summary>
		private static GameStateManager Game() => (GameStateManager)typeof(CatGameRoot)
			.GetField("_gameStateManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Find<CatGameRoot>());

		/// <summary>
		/// The human's turn is recognised by CatGrid having an OnPick handler; with no CatGrid the
		/// answer is false.
		/// </summary>
		private static bool HumanTurn() => Find<CatGrid>()?.OnPick != null;

		/// <summary>
		/// Clicks each button with a 0.1 wait after it, then pumps until the human's first turn,
		/// giving Pump a limit of 20.
		/// </summary>
		private static void Start(params string[] clicks)
		{
			foreach (var click in clicks)
			{
				Host.Execute("click " + click);
				Host.Execute("wait 0.1");
			}
			Harness.Pump(HumanTurn, 20);
		}

		private static void StartCustomGame() => Start("CatSceneRoot Play", "GameModeSelectDialogRoot PlayCustom", "GameConfigDialogRoot Play");

		/// <summary>The human takes the market's best card on each turn until the condition holds.</summary>
		private static void PlayUntil(System.Func<bool> done)
		{
			// done is checked before any pick, so nothing is clicked once it holds; on AI turns
			// the step only waits.
			Harness.Pump(() =>
			{
				if (done()) return true;
				if (HumanTurn())
				{
					var current = Game().CurrentState.Current;
					// The human plays whatever AIPick chooses at Hard difficulty for the current
					// state.
					Host.Execute("click CatGrid Pick " + CatGameController.AIPick(current, Game().Repository, GameConfig.AIDifficulty.Hard));
				}
				return false;
			}, 60);
		}

		/// <summary>From the game's end through the game-end dialog and the results to the title.</summary>
		private static void FinishToTitle()
		{
			PlayUntil(() => Find<GameEndDialogRoot>() != null);
			Host.Execute("click GameEndDialogRoot Close");
			// Results are clicked only once that scene is up and the curtain has gone.
			Harness.Pump(() => Find<GameResultsSceneRoot>() != null && !ProgramFixture.Curtain().gameObject.activeSelf);
			Host.Execute("click GameResultsSceneRoot CloseResults");
			// The wait ends either when the achievements scene is ready or when the title is
			// already back.
			Harness.Pump(() => Find<AchievementSceneRoot>()?.Ready.Signalled == true || Find<CatSceneRoot>() != null);
			Host.Execute("click AchievementSceneRoot Close");
			ProgramFixture.WaitForTitle();
		}

		[Fact]
		public void ANewGameIsPlayedToItsEndThenTheWinnerAndTheResultsAreShown()
		{
			using (var log = new Harness.Log())
			{
				var director = ProgramFixture.Container.Resolve<SceneDirector>();
				var changes = new System.Collections.Generic.List<string>();
				SceneDirector.SceneChangedHandler onChange = changes.Add;
				director.OnSceneChanged += onChange;
				StartCustomGame();
				director.OnSceneChanged -= onChange;
				// From title to first human turn the director reports a single scene change, to
				// CatGameRoot.
				Assert.Equal(new[] { nameof(CatGameRoot) }, changes);
				var config = Game().CurrentState.Persistent.Config;
				Assert.Equal(new[] { GameConfig.PlayerType.Human, GameConfig.PlayerType.AI }, config.Players.Select(p => p.type));
				PlayUntil(() => HumanTurn() && Game().CurrentState.Current.Market.Count == 1);
				Host.Execute("click CatGrid Pick 1");
				Host.Execute("wait 0.1");
				PlayUntil(() => Find<GameEndDialogRoot>() != null);
				var game = Game().CurrentState;
				Assert.True(game.Current.IsOver);
				Assert.Equal(15, game.Current.CurrentTurn.TurnId);
				var results = Scoring.CalcPlayerResults(game);
				var banner = Find<GameEndDialogRoot>().GetComponentInChildren<UIBanner>(true).GetComponentInChildren<TextMeshProUGUI>(true);
				// results[0] is the winner, and index 0 shows as "Player 1".
				Assert.Equal("Player " + (results[0].playerIndex + 1), banner.text);
				FinishToTitle();
				Assert.True(log.Has($"Results 1. {config.PlayerName(results[0].playerIndex)}: {results[0].score.total} ({results[0].score.cards})"));
				Assert.True(log.Has($"Results 2. {config.PlayerName(results[1].playerIndex)}: {results[1].score.total} ({results[1].score.cards})"));
				// A game played to its end leaves no saved game.
				Assert.False(PlayerPrefs.HasKey("currentGame"));
			}
		}

		[Fact]
		public void ARankedGameSubmitsTheHumansScoreToTheLeaderboard()
		{
			var facebook = ProgramFixture.Container.Resolve<FacebookService>();
			// Ranked play needs a sign-in, so one is made if missing.
			if (!facebook.IsLoggedIn) facebook.Login();
			Start("CatSceneRoot Play", "GameModeSelectDialogRoot PlayRanked");
			Assert.True(Game().CurrentState.Persistent.Config.Ranked);
			PlayUntil(() => Find<GameEndDialogRoot>() != null);
			var human = Scoring.CalcPlayerResults(Game().CurrentState).Single(r => r.playerIndex == 0).score.total;
			FinishToTitle();

			var nbs = ProgramFixture.Container.Resolve<INBSService>();
			var board = new LeaderboardRequest(LeaderboardRequest.Type.Global);
			ProgramFixture.Container.Resolve<CoroutineRunner>().RunToEnd(nbs.RequestRoutine(board));
			// The global board holds an entry with this player's id and the human's final total.
			Assert.Contains(board.Response.entries, e => e.pid == nbs.PlayerId && e.score == human);
		}

		[Fact]
		public void PauseResumesOrQuitsWithASaveThatContinueResumesAndPlaysToItsEnd()
		{
			StartCustomGame();
			PlayUntil(() => Game().CurrentState.Current.CurrentTurn.TurnId >= 2 && HumanTurn());
			Host.Execute("back");
			Harness.Pump(() => Find<PauseMenuSceneRoot>() != null);
			Host.Execute("click PauseMenuSceneRoot Resume");
			Harness.Pump(() => Find<PauseMenuSceneRoot>() == null);
			PlayUntil(() => Game().CurrentState.Current.CurrentTurn.TurnId >= 4 && HumanTurn());
			// Snapshot of the state at turn 4 or later, compared after quitting and again after
			// continuing.
			var before = JObject.Parse(Game().ToJson())["State"]["Current"];

			Host.Execute("back");
			Harness.Pump(() => Find<PauseMenuSceneRoot>() != null);
			Host.Execute("click PauseMenuSceneRoot Quit");
			ProgramFixture.WaitForTitle();
			Assert.True(JToken.DeepEquals(before, JObject.Parse(PlayerPrefs.GetString("currentGame"))["State"]["Current"]));

			Host.Execute("click CatSceneRoot Continue");
			Harness.Pump(HumanTurn, 20);
			// Continue restores the saved state unchanged.
			Assert.True(JToken.DeepEquals(before, JObject.Parse(Game().ToJson())["State"]["Current"]));
			FinishToTitle();
			Assert.False(PlayerPrefs.HasKey("currentGame"));
		}

		[Fact]
		public void ExitAsksFirstThenNoKeepsTheGameAndYesLeavesWithItSaved()
		{
			StartCustomGame();
			Host.Execute("click CatGameRoot ExitGameInProgress true");
			Harness.Pump(() => Find<MessageDialogRoot>() != null);
			Host.Execute("click MessageDialogRoot No");
			PlayUntil(() => Game().CurrentState.Current.CurrentTurn.TurnId >= 2 && HumanTurn());

			Host.Execute("click CatGameRoot ExitGameInProgress true");
			Harness.Pump(() => Find<MessageDialogRoot>() != null);
			Host.Execute("click MessageDialogRoot Yes");
			ProgramFixture.WaitForTitle();
			// The save is the game at turn 2, when Yes was answered. The key is then deleted so
			// later tests find no save.
			Assert.Equal(2, JObject.Parse(PlayerPrefs.GetString("currentGame"))["State"]["Current"]["CurrentTurn"]["TurnId"]);
			PlayerPrefs.DeleteKey("currentGame");
		}

		[Fact]
		public void AGameLeftOnItsFirstTurnIsNotSaved()
		{
			PlayerPrefs.DeleteKey("currentGame");
			StartCustomGame();
			Host.Execute("click CatGameRoot ExitGameInProgress false");
			ProgramFixture.WaitForTitle();
			Assert.False(PlayerPrefs.HasKey("currentGame"));
		}

		/// <summary>
		/// Each row gives a tutorial button, its deck size and the first hint logged; e.g.
		/// PlayBasic starts with 6 cards across deck and market.
		/// </summary>
		[Theory]
		[InlineData("PlayIntroduction", 4, "Introduction: take cats from the market.")]
		[InlineData("PlayBasic", 6, "Basic: every cat scores its points.")]
		[InlineData("PlayIntermediate", 9, "Intermediate: watch what your rival takes.")]
		[InlineData("PlayFull", 12, "Full game: play a whole game.")]
		public void EachTutorialPlaysItsOwnDeckWithHintsAndLeavesNothingSaved(string choice, int cards, string intro)
		{
			PlayerPrefs.DeleteKey("currentGame");
			using (var log = new Harness.Log())
			{
				Start("CatSceneRoot Play", "GameModeSelectDialogRoot ShowTutorialDialog", "TutorialSelectDialogRoot " + choice);
				var current = Game().CurrentState.Current;
				Assert.Equal(cards, current.Deck.Count + current.Market.Count);
				Assert.True(log.Has("Hint: " + intro));
				// The pick hint follows the intro. After card 0 is picked, the points hint appears
				// and the turn comes back to the human.
				Harness.Pump(() => log.Has("Hint: Pick a cat from the market."));
				Host.Execute("click CatGrid Pick 0");
				Harness.Pump(() => log.Has("Hint: Cats with more points raise your score.") && HumanTurn());
			}

			Host.Execute("click CatGameRoot ExitGameInProgress false");
			ProgramFixture.WaitForTitle();
			Assert.False(PlayerPrefs.HasKey("currentGame"));
		}

		[Fact]
		public void FinishingAndWinningUnlockAchievementsThatPopUpAndAreListedOnce()
		{
			var achievements = ProgramFixture.Container.Resolve<AchievementService>();
			foreach (var a in achievements.Achievements) PlayerPrefs.DeleteKey("achievement_" + a.achievementID);
			var popup = Resources.FindObjectsOfTypeAll<CatGameAchievementNotificationRoot>().Single().GetComponentInChildren<TextMeshProUGUI>(true);
			var popped = false;
			StartCustomGame();
			PlayUntil(() => Find<GameEndDialogRoot>() != null);
			Host.Execute("click GameEndDialogRoot Close");
			// popped stays true once the popup has shown "First game" in any frame, because the
			// popup may have moved on by the time the results are up. Until then the && keeps the
			// wait going.
			Harness.Pump(() => (popped |= popup.text == "First game") && Find<GameResultsSceneRoot>() != null && !ProgramFixture.Curtain().gameObject.activeSelf);
			var humanWon = Scoring.CalcPlayerResults(Game().CurrentState)[0].playerIndex == 0;
			Assert.True(achievements.IsUnlocked("first_game"));
			// first_win is unlocked exactly when the human, player 0, ranks first.
			Assert.Equal(humanWon, achievements.IsUnlocked("first_win"));

			Host.Execute("click GameResultsSceneRoot CloseResults");
			Harness.Pump(() => Find<AchievementSceneRoot>()?.Ready.Signalled == true);
			var list = Find<AchievementSceneRoot>().GetComponentInChildren<TextMeshProUGUI>(true).text;
			Assert.Contains("First game", list);
			Assert.Equal(humanWon, list.Contains("First win"));
			Assert.False(achievements.HasNewProgress());
			Host.Execute("click AchievementSceneRoot Close");
			ProgramFixture.WaitForTitle();
		}

		private static PlayerProcess StartPlayer(Microsoft.AspNetCore.Builder.WebApplication server, params string[] clicks)
		{
			// The player runs as its own process against the server. Clicks go out only after the
			// tutorial picker is possessed and a further second has passed, with 0.2 between
			// clicks.
			var player = new PlayerProcess(server);
			player.WaitFor("Possessing scene: TutorialSelectDialogRoot");
			player.Send("wait 1");
			foreach (var click in clicks)
			{
				player.Send("click " + click);
				player.Send("wait 0.2");
			}
			return player;
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TheAITestPlaysItsGamesHeadlessOrOneOnTheBoard(bool noUI)
		{
			// The main config turns on the AI test with three AI players and two games, headless
			// or not.
			var server = Harness.StartServer(d =>
			{
				var settings = d["configs"]["main"];
				settings["AITest"] = true;
				settings["AITestNoUI"] = noUI;
				settings["NumAIPlayers"] = 3;
				settings["NumAIGames"] = 2;
			});
			using (var player = StartPlayer(server, "CatSceneRoot Play", "GameModeSelectDialogRoot PlayCustom", "GameConfigDialogRoot Play"))
			{
				// WaitFor returns where the line was found, and later waits search only from
				// there.
				var start = player.WaitFor("Starting game: AI (Hard), AI (Hard), AI (Hard)");
				if (noUI)
				{
					var last = player.WaitFor("AI test game 2/2: ", start);
					// Splitting on "(Hard)" gives one more part than there are matches: three Hard
					// AIs give four parts, so 3.
					Assert.Equal(3, player.Line(last).Split("(Hard)").Length - 1);
				}
				else
				{
					// With the board shown, only one game is played, ending in the game-end dialog
					// and a third place in the results.
					var end = player.WaitFor("AI test game 1/1: ", start);
					player.WaitFor("Game over, the winner is", end);
					player.Send("click GameEndDialogRoot Close");
					player.WaitFor("Results 3. ", end);
				}
			}
			// Stopped here rather than by using, after the player process is disposed.
			server.StopAsync().Wait();
		}

		[Fact]
		public void AutoplayPlaysAIGamesToTheirResultsAndGoesOnWithoutInput()
		{
			var server = Harness.StartServer(d => d["configs"]["main"]["AutoPlay"] = true);
			using (var player = new PlayerProcess(server))
			{
				var first = player.WaitFor("Starting game: AI");
				// The first AI game reaches its results within a limit of 60, and the next starts
				// without any command sent.
				var results = player.WaitFor("Results 2. ", first, 60);
				player.WaitFor("Starting game: AI", results, 60);
			}
			server.StopAsync().Wait();
		}
	}
}
