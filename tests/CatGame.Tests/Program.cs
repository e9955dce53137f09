using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CatGame.Player;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace CatGame.Tests
{
	/// <summary>
	/// The game started in this process the way the Player starts it, once: the engine's statics live
	/// as long as the process. Its tests leave it on the title.
	/// </summary>
	public sealed class ProgramFixture : IDisposable
	{
		public readonly WebApplication Server;

		public ProgramFixture()
		{
			PlayerPrefs.DeleteAll();
			Server = Harness.StartServer(d => d["configs"]["main"]["NumAIGames"] = 4);
			Environment.SetEnvironmentVariable(Host.BackendUrlVariable, Server.Urls.First());
			Host.Boot();
			WaitForTitle(30);
		}

		/// <summary>Until the title is up and the curtains have opened onto it.</summary>
		public static void WaitForTitle(double seconds = 15) =>
			Harness.Pump(() => Find<CatSceneRoot>()?.Ready.Signalled == true && !Curtain().gameObject.activeSelf, seconds);

		public static RectTransform Curtain() =>
			(RectTransform)Find<CatCurtainsScene>().transform.Cast<Transform>().Single(t => t.name == "_curtainsTop");

		public static T Find<T>() where T : Component =>
			Resources.FindObjectsOfTypeAll<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);

		public static DiContainer Container => Resources.FindObjectsOfTypeAll<SceneContext>()[0].Container;

		public void Dispose()
		{
			CatGameGlobalSettings.NumAIGames = 10;
			Server.StopAsync().Wait();
		}
	}

	[CollectionDefinition("Program")]
	public class ProgramCollection : ICollectionFixture<ProgramFixture>
	{
	}

	/// <summary>The Player as a child process: commands on its standard input, its log read back.</summary>
	public sealed class PlayerProcess : IDisposable
	{
		private readonly Process _process;
		private readonly List<string> _log = new List<string>();

		public PlayerProcess(WebApplication server, string prefsPath = null)
		{
			var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Player.dll"))
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				Environment =
				{
					[Host.BackendUrlVariable] = server.Urls.First(),
					["PLAYERPREFS_PATH"] = prefsPath ?? Path.Combine(Path.GetTempPath(), $"catgame-player-{Guid.NewGuid():N}.json")
				}
			};
			_process = Process.Start(start);
			_process.OutputDataReceived += (s, e) => { lock (_log) _log.Add(e.Data); };
			_process.BeginOutputReadLine();
		}

		public void Send(string command) => _process.StandardInput.WriteLine(command);

		/// <summary>The first line from <paramref name="from"/> on that holds the text.</summary>
		public int WaitFor(string text, int from = 0, double seconds = 30)
		{
			var end = DateTime.UtcNow.AddSeconds(seconds);
			while (DateTime.UtcNow < end)
			{
				lock (_log)
				{
					for (int i = from; i < _log.Count; i++)
						if (_log[i]?.Contains(text) == true) return i;
				}
				System.Threading.Thread.Sleep(50);
			}
			lock (_log) throw new TimeoutException($"'{text}' not logged:\n" + string.Join("\n", _log));
		}

		public string Line(int index)
		{
			lock (_log) return _log[index];
		}

		public void Dispose()
		{
			Send("quit");
			if (!_process.WaitForExit(5000)) _process.Kill();
		}
	}
}
