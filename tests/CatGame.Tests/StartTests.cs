/*
 * Checks the started program and the Player process: sign-in and remote config at start, scene
 * changes through the curtains and the scene director, pause and resume reaching remote settings,
 * and the minimum-version check. Most tests use the shared program in the Program collection; the
 * version cases each start their own server and Player process.
 */
using System.Linq;
using DragonBones;
using Shared.Scripts.Services;
using Shared.Scripts.Services.pribevex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace CatGame.Tests
{
	[Collection("Program")]
	public class StartTests
	{
		[Fact]
		public void StartSignsInSyncsConfigAndOpensTheTitleInTheSceneContainer()
		{
			// The player id saved in PlayerPrefs is the one the backend service reports, and
			// NumAIGames comes from the server data, which the fixture set to 4.
			Assert.NotEmpty(PlayerPrefs.GetString("pid"));
			Assert.Equal(PlayerPrefs.GetString("pid"), ProgramFixture.Container.Resolve<INBSService>().PlayerId);
			Assert.Equal(4, CatGameGlobalSettings.NumAIGames);

			var title = ProgramFixture.Find<CatSceneRoot>();
			Assert.Equal("SceneContainer", title.gameObject.scene.name);
			// The last loaded scene holds the services and curtains roots, apart from the scene
			// container.
			var persistent = SceneManager.LoadedScenes.Last().GetRootGameObjects().Select(r => r.name).ToList();
			Assert.Contains(ServicesRoot.Name, persistent);
			Assert.Contains(CatCurtainsScene.SceneName, persistent);
		}

		[Fact]
		public void CurtainsWithNullParametersCloseOnTheCatThenOpenOntoTheNewScene()
		{
			var oldTitle = ProgramFixture.Find<CatSceneRoot>();
			var cat = ProgramFixture.Find<CatCurtainsScene>().GetComponentInChildren<UnityArmatureComponent>(true);
			var closedOnCat = false;
			ProgramFixture.Container.Resolve<ICurtains<CatCurtainsParams>>().ChangeScene<CatSceneRoot>(null);
			Harness.Pump(() =>
			{
				// The defaults show the cat while the curtains close over the old scene.
				closedOnCat |= oldTitle != null && ProgramFixture.Curtain().gameObject.activeSelf && cat.gameObject.activeInHierarchy && cat.dbanimation.isPlaying;
				// oldTitle compares equal to null once the engine has destroyed it, which ends the
				// pump.
				return oldTitle == null;
			});
			ProgramFixture.WaitForTitle();
			Assert.True(closedOnCat);
		}

		[Fact]
		public void ResumeReachesTheRemoteConfigService()
		{
			var resumed = false;
			RemoteSettings.UpdatedEventHandler onUpdate = () => resumed = true;
			RemoteSettings.Updated += onUpdate;
			CatGame.Player.Host.Execute("pause");
			Assert.False(resumed);
			// Updated fires during the resume command itself, as no frame is pumped between.
			CatGame.Player.Host.Execute("resume");
			RemoteSettings.Updated -= onUpdate;
			Assert.True(resumed);
		}

		public class LonelyRoot : SceneRoot
		{
		}

		public class TwinRoot : SceneRoot
		{
		}

		[Fact]
		public void TheSceneDirectorRefusesASceneWithoutItsRootOrWithTwoRoots()
		{
			var director = ProgramFixture.Container.Resolve<SceneDirector>();
			// LonelyRoot's scene is registered with a Canvas in place of its root, and the
			// sceneLoaded handler adds a second root object to TwinRoot's scene.
			SceneManager.Register(nameof(LonelyRoot), typeof(Canvas));
			SceneManager.Register(nameof(TwinRoot), typeof(TwinRoot));
			System.Action<Scene, LoadSceneMode> addTwin = (scene, mode) =>
			{
				if (scene.name == nameof(TwinRoot)) SceneManager.MoveGameObjectToScene(new GameObject("Twin"), scene);
			};
			SceneManager.sceneLoaded += addTwin;
			var lacking = director.AddNewScene<LonelyRoot>();
			var twins = director.AddNewScene<TwinRoot>();
			SceneManager.sceneLoaded -= addTwin;
			var frames = 0;
			// Gives the director five frames in which it must accept neither scene.
			Harness.Pump(() => ++frames > 5);

			Assert.True(lacking.keepWaiting);
			Assert.True(twins.keepWaiting);
			// Neither root was moved into the scene container.
			Assert.Equal(1, SceneManager.GetSceneByName(nameof(LonelyRoot)).rootCount);
			Assert.Equal(2, SceneManager.GetSceneByName(nameof(TwinRoot)).rootCount);
			// Unloading both leaves the shared program as it was.
			SceneManager.UnloadSceneAsync(SceneManager.GetSceneByName(nameof(LonelyRoot)));
			SceneManager.UnloadSceneAsync(SceneManager.GetSceneByName(nameof(TwinRoot)));
		}

		// The build is 1.0.
		[Theory]
		[InlineData(2, 0, "ForceUpdateRoot")]
		[InlineData(1, 1, "ForceUpdateRoot")]
		[InlineData(1, 0, "CatSceneRoot")]
		public void OnlyAVersionBelowTheRemoteMinimumGoesToForceUpdate(int major, int minor, string scene)
		{
			var server = Harness.StartServer(d =>
			{
				d["configs"]["main"]["LowestMajorVersion"] = major;
				d["configs"]["main"]["LowestMinorVersion"] = minor;
			});
			using (var player = new PlayerProcess(server))
			{
				// The search for the scene listing starts at this line, so an earlier log line
				// cannot match it.
				var at = player.WaitFor("Possessing scene: " + scene);
				player.Send("scenes");
				Assert.Equal("scene SceneContainer: " + scene, player.Line(player.WaitFor("scene SceneContainer", at)));
			}
			server.StopAsync().Wait();
		}
	}
}
