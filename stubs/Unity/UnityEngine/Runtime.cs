// Stand-in for the Unity engine's runtime services: Debug (to the console), PlayerPrefs (in memory,
// saved to the JSON file named by the PLAYERPREFS_PATH environment variable), JsonUtility (on
// Newtonsoft, with Unity's field rules), Random, Application, RemoteSettings, Screen, Input,
// Resources and the vector types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("WARNING: " + message);
		public static void LogError(object message) => Console.WriteLine("ERROR: " + message);
		public static void LogException(Exception exception) => Console.WriteLine("EXCEPTION: " + exception);
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, JToken> _values;

		public static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH")
		                                 ?? Path.Combine(AppContext.BaseDirectory, "playerprefs.json");

		private static Dictionary<string, JToken> Values
		{
			get
			{
				if (_values == null)
				{
					_values = File.Exists(FilePath)
						? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath))
						: new Dictionary<string, JToken>();
				}
				return _values;
			}
		}

		public static string GetString(string key, string defaultValue = "") =>
			Values.TryGetValue(key, out var v) && v.Type == JTokenType.String ? (string)v : defaultValue;
		public static int GetInt(string key, int defaultValue = 0) =>
			Values.TryGetValue(key, out var v) && v.Type == JTokenType.Integer ? (int)v : defaultValue;
		public static void SetString(string key, string value) => Values[key] = value;
		public static void SetInt(string key, int value) => Values[key] = value;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) => Values.Remove(key);
		public static void DeleteAll() => Values.Clear();
		public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
	}

	public static class JsonUtility
	{
		/// <summary>Unity's rule: public fields and [SerializeField] private fields, no properties.</summary>
		private class UnityFieldResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type type) =>
				type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)))
				    .Cast<MemberInfo>().ToList();

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				return p;
			}
		}

		internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
		{
			ContractResolver = new UnityFieldResolver(),
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore
		});

		public static string ToJson(object obj)
		{
			var writer = new StringWriter();
			Serializer.Serialize(writer, obj);
			return writer.ToString();
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

		public static object FromJson(string json, Type type) =>
			Serializer.Deserialize(new JsonTextReader(new StringReader(json)), type);
	}

	public static class Random
	{
		private static readonly System.Random _random = new System.Random();
		public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);
		/// <summary>As in Unity, both ends can come up.</summary>
		public static float Range(float min, float max) => min + (float)(_random.Next(int.MaxValue) / (double)(int.MaxValue - 1)) * (max - min);
		public static float value => (float)_random.NextDouble();
	}

	public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, WindowsEditor, OSXEditor, Android, IPhonePlayer }

	public static class Application
	{
		/// <summary>
		/// These values are fixed here. Unity reports whether the editor is running, the real
		/// platform and the version from the player settings.
		/// </summary>
		public static bool isEditor => false;
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		/// <summary>The build's version, as Unity's player settings give it.</summary>
		public static string version => "1.0";
		/// <summary>Folder of the scenes' data files; the host may point it elsewhere.</summary>
		public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Scenes");
		/// <summary>Folder that holds one folder per asset bundle.</summary>
		public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "AssetBundles");
		/// <summary>
		/// Unlike Unity, which ends the player, this only saves PlayerPrefs and returns, so code
		/// after the call still runs.
		/// </summary>
		public static void Quit()
		{
			PlayerPrefs.Save();
		}
	}

	/// <summary>Unity's own remote-settings server is not here: ForceUpdate only raises Updated.</summary>
	public static class RemoteSettings
	{
		public delegate void UpdatedEventHandler();
		public static event UpdatedEventHandler Updated;

		public static void ForceUpdate()
		{
			Debug.Log("RemoteSettings: ForceUpdate");
			Updated?.Invoke();
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Both are settable here; in Unity, width and height are read-only.
		/// </summary>
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}

	public enum KeyCode { None, Escape }

	public static class Input
	{
		private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
		/// <summary>Stand-in only: the host presses a key for the next frame.</summary>
		public static void PressKey(KeyCode key) => _down.Add(key);
		internal static void EndFrame() => _down.Clear();
	}

	public static class Resources
	{
		/// <summary>
		/// Here this finds only components on live objects. Unity's version also returns
		/// GameObjects, assets and any other Object type.
		/// </summary>
		public static T[] FindObjectsOfTypeAll<T>() =>
			GameObject.live.SelectMany(g => g.components).OfType<T>().ToArray();
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public override string ToString() => $"({x:0.##}, {y:0.##})";
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) =>
			new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}
}

namespace UnityEngine.UI
{
	public class Image : Behaviour
	{
		public Sprite sprite { get; set; }
	}
}
