/*
 * Checks the title's dialogs inside the running program shared through the Program collection.
 * Host.Execute clicks buttons, presses back or sends messages, and Harness.Pump runs frames until
 * the awaited dialog shows or hides. Several tests open a dialog directly with RunDialog, then
 * read the returned task's keepWaiting, Cancelled and Result once Wait has pumped it to
 * completion. Because the program stays up between tests, tests reset state they rely on, such as
 * sign-in or achievement keys, and remove what they add, such as the loaded game-end scene.
 */
using System.Linq;
using CatGame.Player;
using CatGame.Scripts.Logic;
using Shared.Scripts;
using Shared.Scripts.Achievements;
using Shared.Scripts.Services;
using Shared.Scripts.Utils;
using TMPro;
using UnityEngine;
using Xunit;

namespace CatGame.Tests
{
	/// <summary>
	/// Tests in one xUnit collection run one after another, so these share the running program
	/// without overlapping.
	/// </summary>
	[Collection("Program")]
	public class DialogTests
	{
		private static T Find<T>() where T : Component => ProgramFixture.Find<T>();
		private static bool Shown<T>() where T : Component => Find<T>() != null;
		/// <summary>
		/// FindObjectsOfTypeAll also finds inactive objects, so the dialog is reached even while
		/// hidden. Single throws unless exactly one exists.
		/// </summary>
		private static GameModeSelectDialogRoot ModeDialog => Resources.FindObjectsOfTypeAll<GameModeSelectDialogRoot>().Single();

		/// <summary>
		/// Pumps frames until the dialog's task stops waiting, so Result and Cancelled are final.
		/// </summary>
		private static void Wait<T>(AsyncTaskStatusT<T> task) => Harness.Pump(() => !task.keepWaiting);

		[Fact]
		public void PlayOnTheTitleShowsTheModeDialogThatBackOrCancelCancels()
		{
			Host.Execute("click CatSceneRoot Play");
			Assert.True(Shown<GameModeSelectDialogRoot>());
			Host.Execute("back");
			Harness.Pump(() => !Shown<GameModeSelectDialogRoot>());

			var result = ModeDialog.RunDialog();
			Host.Execute("click GameModeSelectDialogRoot Cancel");
			Wait(result);
			Assert.True(result.Cancelled);
			Harness.Pump(() => !Shown<GameModeSelectDialogRoot>());
		}

		[Fact]
		public void PlayCustomGivesNoConfigSoTheTitleOpensTheCustomSetup()
		{
			Host.Execute("click CatSceneRoot Play");
			Host.Execute("click GameModeSelectDialogRoot PlayCustom");
			Harness.Pump(() => Shown<GameConfigDialogRoot>());
			Host.Execute("click GameConfigDialogRoot Cancel");
			// Cancelling the custom setup also leaves the mode dialog closed.
			Harness.Pump(() => !Shown<GameConfigDialogRoot>() && !Shown<GameModeSelectDialogRoot>());
		}

		[Fact]
		public void TheTutorialPickerGivesItsConfigAndCancellingItKeepsTheModeDialogOpen()
		{
			var result = ModeDialog.RunDialog();
			Host.Execute("click GameModeSelectDialogRoot ShowTutorialDialog");
			Host.Execute("back");
			Harness.Pump(() => !Shown<TutorialSelectDialogRoot>());
			// Backing out of the tutorial picker leaves the mode dialog open and its task still
			// waiting.
			Assert.True(result.keepWaiting);
			Assert.True(Shown<GameModeSelectDialogRoot>());

			Host.Execute("click GameModeSelectDialogRoot ShowTutorialDialog");
			Host.Execute("click TutorialSelectDialogRoot PlayIntermediate");
			Wait(result);
			Assert.True(result.Result.IsTutorial);
			Assert.IsType<IntermediateGameType>(result.Result.gameType);
			Harness.Pump(() => !Shown<GameModeSelectDialogRoot>());
		}

		[Fact]
		public void RankedAsksToSignInLinksTheTokenAndThenGivesTheRankedConfig()
		{
			var facebook = ProgramFixture.Container.Resolve<FacebookService>();
			// Signed out, whatever an earlier test did: the service has no sign-out of its own.
			typeof(FacebookService).GetProperty("Token").SetValue(facebook, string.Empty);
			var result = ModeDialog.RunDialog();

			Host.Execute("click GameModeSelectDialogRoot PlayRanked");
			Harness.Pump(() => Shown<MessageDialogRoot>());
			Host.Execute("click MessageDialogRoot No");
			Harness.Pump(() => !Shown<MessageDialogRoot>());
			// Answering No to the sign-in prompt leaves the player signed out.
			Assert.False(facebook.IsLoggedIn);

			using (var log = new Harness.Log())
			{
				Host.Execute("click GameModeSelectDialogRoot PlayRanked");
				Harness.Pump(() => Shown<MessageDialogRoot>());
				Host.Execute("click MessageDialogRoot Yes");
				// Yes signs in: the log shows the Facebook link request succeeding and then the
				// confirming message.
				Harness.Pump(() => log.Has("Dialog: Sign in: You are signed in."));
				Assert.True(log.Has("NBS: POST /api/facebook/me/fb -> 200"));
			}
			Assert.True(facebook.IsLoggedIn);
			Host.Execute("click MessageDialogRoot Yes");
			// Signing in does not pick ranked; the task keeps waiting until PlayRanked is clicked
			// again.
			Assert.True(result.keepWaiting);

			Host.Execute("click GameModeSelectDialogRoot PlayRanked");
			Wait(result);
			var config = result.Result;
			Assert.True(config.Ranked);
			Assert.Equal(new[] { "You", "Champion Cat" }, config.Players.Select(p => p.name));
			Assert.Equal(GameConfig.PlayerType.Human, config.Players[0].type);
			Assert.Equal(GameConfig.PlayerType.AI, config.Players[1].type);
			// The ranked config pits the human against a Hard AI named Champion Cat.
			Assert.Equal(GameConfig.AIDifficulty.Hard, config.Players[1].difficulty);
			Harness.Pump(() => !Shown<GameModeSelectDialogRoot>());
		}

		[Fact]
		public void PlayRankedIsIgnoredOnceAChoiceIsMade()
		{
			var result = ModeDialog.RunDialog();
			Host.Execute("click GameModeSelectDialogRoot PlayCustom");
			Host.Execute("click GameModeSelectDialogRoot PlayRanked");
			Wait(result);
			// PlayCustom ends the task with no config. The later PlayRanked does nothing, so no
			// sign-in prompt appears.
			Assert.Null(result.Result);
			Assert.False(Shown<MessageDialogRoot>());
			Harness.Pump(() => !Shown<GameModeSelectDialogRoot>());
		}

		[Fact]
		public void TheCustomSetupChangesTheGivenPlayerThenPlayGivesThatConfig()
		{
			var dialog = Resources.FindObjectsOfTypeAll<GameConfigDialogRoot>().Single();
			var result = dialog.RunDialog();
			Host.Execute("send ChangePlayerTypeMessage playerIndex=0 type=AI");
			Host.Execute("send ChangeAIDifficultyMessage playerIndex=1 difficulty=Hard");
			Host.Execute("click GameConfigDialogRoot Play");
			Wait(result);
			Assert.Equal(new[] { GameConfig.PlayerType.AI, GameConfig.PlayerType.AI }, result.Result.Players.Select(p => p.type));
			// Player 0, now AI, shows Easy, and player 1 shows the Hard that was sent.
			Assert.Equal(new[] { GameConfig.AIDifficulty.Easy, GameConfig.AIDifficulty.Hard }, result.Result.Players.Select(p => p.difficulty));
		}

		[Fact]
		public void TheDialogServiceIgnoresBackWhenNotCancellable()
		{
			var dialogs = ProgramFixture.Container.Resolve<DialogService>();
			var result = dialogs.RunDialog(this, "Title", "Question", "Yes", "No", false);
			Harness.Pump(() => Shown<MessageDialogRoot>());
			Host.Execute("back");
			// Lets frames run until the frame count is a multiple of five, giving back a chance to
			// act before the task is checked.
			Harness.Pump(() => Time.frameCount % 5 == 0);
			Assert.True(result.keepWaiting);
			Host.Execute("click MessageDialogRoot Yes");
			Wait(result);
			Assert.True(result.Result);
			Assert.False(result.Cancelled);
			Harness.Pump(() => !Shown<MessageDialogRoot>());
		}

		[Fact]
		public void TheGameEndDialogNamesThePlayerAndClosesOnCloseOrBack()
		{
			// The game-end dialog is loaded as a scene of its own for this test and destroyed in
			// finally.
			var load = ProgramFixture.Container.Resolve<SceneDirector>().AddNewScene<GameEndDialogRoot>();
			Harness.Pump(() => !load.keepWaiting);
			var dialog = load.Root;
			var runner = ProgramFixture.Container.Resolve<CoroutineRunner>();
			try
			{
				foreach (var close in new[] { "click GameEndDialogRoot Close", "back" })
				{
					var done = false;
					// RunDialog(1) names the second player, so index 1 shows as "Player 2". Then
					// sets done when the routine ends, since runner.Run only starts it.
					runner.Run(Harness.Then(dialog.RunDialog(1), () => done = true));
					Assert.Equal("Player 2", dialog.GetComponentInChildren<UIBanner>(true).GetComponentInChildren<TextMeshProUGUI>(true).text);
					Host.Execute(close);
					Harness.Pump(() => done);
				}
			}
			finally
			{
				Object.Destroy(dialog.gameObject);
			}
		}

		[Fact]
		public void TwoUnlocksPopUpOneAfterTheOtherThenThePopUpHides()
		{
			var achievements = ProgramFixture.Container.Resolve<AchievementService>();
			var popup = Resources.FindObjectsOfTypeAll<CatGameAchievementNotificationRoot>().Single();
			var label = popup.GetComponentInChildren<TextMeshProUGUI>(true);
			var icon = popup.GetComponentInChildren<UnityEngine.UI.Image>(true);
			// Clearing the stored unlocks makes both unlocks new, so each one pops up.
			foreach (var a in achievements.Achievements) PlayerPrefs.DeleteKey("achievement_" + a.achievementID);
			try
			{
				achievements.Unlock("first_game");
				achievements.Unlock("first_win");
				Assert.True(popup.gameObject.activeSelf);
				Assert.Equal("First game", label.text);
				Assert.Same(achievements.Achievements[0].Icon, icon.sprite);
				// The second unlock waits for the first popup to finish, then replaces its text
				// and icon.
				Harness.Pump(() => label.text == "First win");
				Assert.Same(achievements.Achievements[1].Icon, icon.sprite);
				Assert.True(popup.gameObject.activeSelf);
				Harness.Pump(() => !popup.gameObject.activeSelf);
			}
			finally
			{
				// Sits in finally, so it runs even when an assert fails, taking the progress these
				// unlocks left.
				achievements.TakeNewProgress();
			}
		}
	}
}
