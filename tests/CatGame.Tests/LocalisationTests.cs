/*
 * Checks the localisation service in the running game: the stored language, a missing key, a key
 * with a parameter, and that switching language rewrites labels, is saved to PlayerPrefs and is
 * picked up by a newly started Player.
 */
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;
using Language = NMLocalize.NMSystemLanguage;

namespace CatGame.Tests
{
	[Collection("Program")]
	public class LocalisationTests
	{
		private readonly ProgramFixture _program;

		public LocalisationTests(ProgramFixture program)
		{
			_program = program;
		}

		[Fact]
		public void TheStoredLanguageLoadsAndSetLanguageUpdatesEveryLabelAndTheNextStart()
		{
			var localisation = ProgramFixture.Container.Resolve<LocalisationService>();
			Assert.Equal(Language.English, localisation.CurrentLanguage);
			Assert.Equal("You", localisation.GetText("name_you"));
			Assert.Equal("*no_such_key*", localisation.GetText("no_such_key"));
			Assert.Equal("Player 2", localisation.GetText("name_player_x", new LocaleParam("{n}", 2)));

			var label = ProgramFixture.Find<CatSceneRoot>().GetComponentInChildren<TextLocalizer>(true);
			var text = label.GetComponentInChildren<TextMeshProUGUI>(true);
			Assert.Equal("Play", text.text);
			// The label is switched off first, so the French text checked below shows that
			// SetLanguage reaches inactive labels too.
			label.gameObject.SetActive(false);
			try
			{
				localisation.SetLanguage(Language.French);
				Assert.Equal("Jouer", text.text);
				Assert.Equal((int)Language.French, PlayerPrefs.GetInt("current_language"));

				var prefs = Path.GetTempFileName();
				File.Copy(PlayerPrefs.FilePath, prefs, true);
				using (var player = new PlayerProcess(_program.Server, prefs))
				{
					player.WaitFor("Setting language: French");
				}
			}
			finally
			{
				// Restores English and the label so the shared program is left as the other tests
				// in the collection expect.
				localisation.SetLanguage(Language.English);
				label.gameObject.SetActive(true);
			}
		}
	}
}
