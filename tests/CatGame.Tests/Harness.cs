using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using Shared.Scripts.Services.pribevex;
using Shared.Scripts.Services.pribevex.Core;
using UnityEngine;
using Zenject;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CatGame.Tests
{
	/// <summary>Test helpers: the backend stand-in on a free loopback port, frames, and the backend client.</summary>
	public static class Harness
	{
		[ModuleInitializer]
		internal static void Init() =>
			Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), $"catgame-prefs-{Guid.NewGuid():N}.json"));

		/// <summary>The default data file, with <paramref name="change"/> applied to it.</summary>
		public static string WriteData(Action<JObject> change = null)
		{
			var data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "nbs-data.json")));
			change?.Invoke(data);
			var path = Path.Combine(Path.GetTempPath(), $"nbs-data-{Guid.NewGuid():N}.json");
			File.WriteAllText(path, data.ToString());
			return path;
		}

		public static WebApplication StartServer(Action<JObject> change = null)
		{
			var app = NBSServer.Server.Create(new[] { "--urls", "http://127.0.0.1:0", "--data", WriteData(change) });
			app.StartAsync().Wait();
			return app;
		}

		public static void Pump(Func<bool> until, double seconds = 15)
		{
			var end = DateTime.UtcNow.AddSeconds(seconds);
			while (!until())
			{
				if (DateTime.UtcNow > end) throw new TimeoutException("condition not met in time");
				PlayerLoop.RunFrame();
				Thread.Sleep(2);
			}
		}

		/// <summary>Yields <paramref name="wait"/> (a routine, a coroutine, ...) on the runner and pumps frames until it ends.</summary>
		public static void RunToEnd(this CoroutineRunner runner, object wait, double seconds = 15)
		{
			var done = false;
			runner.Run(Wrap(wait, () => done = true));
			Pump(() => done, seconds);
		}

		public static IEnumerator Then(object wait, Action then) => Wrap(wait, then);

		private static IEnumerator Wrap(object wait, Action then)
		{
			yield return wait;
			then();
		}

		/// <summary>The backend client and its services as the installer joins them, NBSService loaded against the server.</summary>
		public static DiContainer Backend(WebApplication server, bool load = true)
		{
			var go = new GameObject("GameRoot");
			var runner = go.AddComponent<CoroutineRunner>();
			var connections = go.AddComponent<NBSConnectionList>();
			connections.Localhost = go.AddComponent<NBSConnectionData>();
			connections.Localhost.URL = server.Urls.First();
			connections.Localhost.ClientId = "catgame-dev";
			connections.Localhost.ClientSecret = "catgame-dev-secret";
			var c = new DiContainer();
			c.Bind<CoroutineRunner>().FromInstance(runner);
			c.Bind<NBSConnectionList>().FromInstance(connections);
			c.Bind(typeof(AsyncService), typeof(INBSService)).To<NBSService>().AsSingle();
			c.Bind(typeof(AsyncService), typeof(NBSConfigService)).To<NBSConfigService>().AsSingle();
			c.Bind(typeof(AsyncService), typeof(NBSCloudSaveService)).To<NBSCloudSaveService>().AsSingle();
			if (load) runner.RunToEnd(c.Resolve<INBSService>().As<AsyncService>().Load());
			return c;
		}

		public static T As<T>(this object o) => (T)o;

		/// <summary>What is written to the console (the game's and the server's log) while it is not disposed.</summary>
		public sealed class Log : IDisposable
		{
			private readonly TextWriter _console = Console.Out;
			private readonly StringWriter _text = new StringWriter();

			public Log() => Console.SetOut(TextWriter.Synchronized(_text));
			public bool Has(string line) => _text.ToString().Contains(line);
			public void Dispose() => Console.SetOut(_console);
		}
	}
}
