// The host example: the part of the Unity player that runs the game. It registers the scenes whose
// names are not a type's, points the engine at the data under the output, boots the game, runs
// frames, and takes typed commands as a player's touches, one a line.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Scripts.Services.pribevex.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace CatGame.Player
{
	public static class Host
	{
		public const string BackendUrlVariable = "CATGAME_BACKEND_URL";
		public static bool Quit { get; private set; }

		public static void Boot()
		{
			SceneManager.Register(ServicesRoot.Name, typeof(ServicesRoot), typeof(SceneContext), typeof(CatGameInstaller));
			SceneManager.Register(CatCurtainsScene.SceneName, typeof(CatCurtainsScene), typeof(Canvas));
			SceneManager.Register("SceneContainer");
			Application.dataPath = Path.Combine(AppContext.BaseDirectory, "Scenes");
			Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "AssetBundles");
			var url = Environment.GetEnvironmentVariable(BackendUrlVariable) ?? "http://127.0.0.1:5080";
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				if (scene.name == ServicesRoot.Name)
					scene.GetRootGameObjects()[0].GetComponentInChildren<NBSConnectionList>(true).Localhost.URL = url;
			};
			SceneManager.LoadScene(nameof(BootSceneRoot));
		}

		public static void Frame()
		{
			PlayerLoop.RunFrame();
			Thread.Sleep(15);
		}

		public static void Execute(string line)
		{
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) return;
			Console.WriteLine("> " + line);
			try
			{
				Run(words);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		private static void Run(string[] words)
		{
			switch (words[0])
			{
				case "click": Click(words[1], words[2], words.Skip(3).ToArray()); break;
				case "send": Send(words[1], words.Skip(2).ToArray()); break;
				case "back": Input.PressKey(KeyCode.Escape); break;
				case "pause": PlayerLoop.Pause(true); break;
				case "resume": PlayerLoop.Pause(false); break;
				case "scenes": PrintScenes(); break;
				case "wait":
					var end = Time.realtimeSinceStartup + float.Parse(words[1]);
					while (Time.realtimeSinceStartup < end) Frame();
					break;
				case "quit":
					Application.Quit();
					Quit = true;
					break;
				default: Console.WriteLine("Unknown command: " + words[0]); break;
			}
		}

		private static object Convert(string word, Type type) =>
			type.IsEnum ? Enum.Parse(type, word, true) : System.Convert.ChangeType(word, type);

		/// <summary>A public method of the active component of that type: a button.</summary>
		private static void Click(string typeName, string methodName, string[] args)
		{
			var target = Resources.FindObjectsOfTypeAll<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == typeName && c.isActiveAndEnabled);
			var method = target?.GetType().GetMethods().FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
			if (method == null)
			{
				Console.WriteLine($"No active {typeName} with a button {methodName}");
				return;
			}
			method.Invoke(target, method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray());
		}

		/// <summary>An IGameMessage handed to the active message handlers: a UI control.</summary>
		private static void Send(string typeName, string[] fields)
		{
			var type = typeof(IGameMessage).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName && typeof(IGameMessage).IsAssignableFrom(t));
			if (type == null)
			{
				Console.WriteLine("No message " + typeName);
				return;
			}
			var message = (IGameMessage)Activator.CreateInstance(type);
			foreach (var pair in fields.Select(f => f.Split('=')))
			{
				var field = type.GetField(pair[0]);
				field.SetValue(message, Convert(pair[1], field.FieldType));
			}
			var handled = Resources.FindObjectsOfTypeAll<MonoBehaviour>().OfType<IGameMessageHandler>()
			                       .Where(h => ((MonoBehaviour)h).isActiveAndEnabled).ToList().Count(h => h.HandleMessage(message));
			Console.WriteLine($"{typeName} handled by {handled}");
		}

		private static void PrintScenes()
		{
			foreach (var scene in SceneManager.LoadedScenes)
				Console.WriteLine($"scene {scene.name}: " + string.Join(", ", scene.GetRootGameObjects().Where(r => r.activeSelf).Select(r => r.name)));
		}

		public static void Main()
		{
			Boot();
			var lines = new BlockingCollection<string>();
			Task.Run(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null) lines.Add(line);
				lines.Add("quit");
			});
			while (!Quit)
			{
				if (lines.TryTake(out var line)) Execute(line);
				Frame();
			}
		}
	}
}
