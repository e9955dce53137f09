// Stand-in for Unity's scenes and asset bundles. No scene files: a scene is built when loaded, as
// one root object carrying the component types registered for its name (by default the
// MonoBehaviour type of that name). Null serialized references are filled with new child objects,
// then <Application.dataPath>/<scene>.json is laid on: {"TypeName": {field: value, child: {...}}}.
// An asset bundle is a folder; LoadAsset<GameObject>(name) builds an object from <name>.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	internal class SceneData
	{
		internal string name;
		internal bool loaded = true;
		internal readonly List<GameObject> roots = new List<GameObject>();
	}

	public struct Scene
	{
		internal readonly SceneData data;
		internal Scene(SceneData data) { this.data = data; }
		public string name => data?.name;
		public bool isLoaded => data != null && data.loaded;
		public bool IsValid() => data != null && data.loaded;
		public int rootCount => data?.roots.Count ?? 0;
		public GameObject[] GetRootGameObjects() => data?.roots.ToArray() ?? new GameObject[0];
	}

	public static class SceneManager
	{
		private static readonly Dictionary<string, Type[]> _registered = new Dictionary<string, Type[]>();
		private static readonly List<SceneData> _scenes = new List<SceneData>();
		private static SceneData _active;
		internal static readonly SceneData persistent = new SceneData { name = "DontDestroyOnLoad" };
		internal static int building;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		/// <summary>Stand-in only: the component types that the root of a scene carries.</summary>
		public static void Register(string sceneName, params Type[] rootComponents) => _registered[sceneName] = rootComponents;

		/// <summary>Stand-in only: the loaded scenes, the persistent one last.</summary>
		public static IEnumerable<Scene> LoadedScenes => _scenes.Concat(new[] { persistent }).Select(s => new Scene(s));

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (!_registered.TryGetValue(sceneName, out var types))
			{
				var type = Builder.FindType(sceneName);
				if (type == null)
				{
					Debug.LogError($"Scene '{sceneName}' couldn't be loaded: it is not registered");
					return;
				}
				types = new[] { type };
			}
			if (mode == LoadSceneMode.Single)
			{
				foreach (var s in _scenes.ToList()) Unload(s);
			}
			var scene = new SceneData { name = sceneName };
			_scenes.Add(scene);
			if (mode == LoadSceneMode.Single || _active == null) _active = scene;

			if (types.Length > 0)
			{
				building++;
				var root = new GameObject(sceneName);
				MoveToScene(root, scene);
				foreach (var t in types) root.AddComponent(t);
				Builder.Fill(root);
				Builder.LayFile(root, Path.Combine(Application.dataPath, sceneName + ".json"));
				building--;
				Lifecycle.WakeTree(root);
			}
			sceneLoaded?.Invoke(new Scene(scene), mode);
		}

		/// <summary>
		/// The scene is loaded before this returns. Unity's version loads over later frames, so
		/// code right after the call sees the scene here but not in Unity.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			LoadScene(sceneName, mode);
			return new AsyncOperation();
		}

		/// <summary>
		/// The scene is gone as soon as this returns, unlike Unity, where unloading finishes on a
		/// later frame.
		/// </summary>
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			if (scene.data != null) Unload(scene.data);
			return new AsyncOperation();
		}

		private static void Unload(SceneData scene)
		{
			foreach (var root in scene.roots.ToList()) root.DestroyTree();
			scene.loaded = false;
			_scenes.Remove(scene);
			if (_active == scene) _active = _scenes.FirstOrDefault();
		}

		public static Scene GetSceneByName(string name) => new Scene(_scenes.FirstOrDefault(s => s.name == name));
		public static Scene GetActiveScene() => new Scene(_active);

		public static void MoveGameObjectToScene(GameObject go, Scene scene) => MoveToScene(go, scene.data);

		internal static void MoveToScene(GameObject go, SceneData scene)
		{
			go.sceneData?.roots.Remove(go);
			go.sceneData = scene;
			scene.roots.Add(go);
		}

		internal static bool IsAsset(GameObject go) => go.transform.root.gameObject.sceneData == null;
	}
}

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		private string _folder;

		public static AssetBundle LoadFromFile(string path) =>
			Directory.Exists(path) ? new AssetBundle { _folder = path, name = Path.GetFileName(path) } : null;

		/// <summary>A GameObject carrying one component per type named in the asset's file.</summary>
		public T LoadAsset<T>(string assetName) where T : Object
		{
			var file = Path.Combine(_folder, assetName + ".json");
			// Only GameObjects can be loaded from a bundle here. Unity's LoadAsset gives any asset
			// type, such as a sprite or texture.
			if (typeof(T) != typeof(GameObject) || !File.Exists(file)) return null;
			var data = JObject.Parse(File.ReadAllText(file));
			SceneManager.building++;
			var go = new GameObject(assetName);
			foreach (var p in data.Properties()) go.AddComponent(Builder.FindType(p.Name));
			Builder.Fill(go);
			Builder.Lay(go, data);
			SceneManager.building--;
			return go as T;
		}
	}

	internal static class Builder
	{
		private static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsDefined(typeof(Zenject.InjectAttribute)))
						yield return f;
		}

		private static FieldInfo FindField(Type type, string name) => SerializedFields(type).FirstOrDefault(f => f.Name == name);

		internal static Type FindType(string name) =>
			AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
			         .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);

		private static bool Fillable(Type t) => t == typeof(GameObject) || typeof(Object).IsAssignableFrom(t) && !t.IsAbstract;

		private static Object NewChild(GameObject parent, string name, Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
				return (Object)Activator.CreateInstance(type, true);
			var child = new GameObject(name);
			child.transform.SetParent(parent.transform);
			if (type == typeof(GameObject)) return child;
			var c = typeof(Transform).IsAssignableFrom(type) ? child.transform : child.AddComponent(type);
			Fill(child);
			return c;
		}

		/// <summary>Gives every null serialized reference a new child object, as a scene would hold it.</summary>
		internal static void Fill(GameObject go, int depth = 0)
		{
			if (depth > 6) return;
			foreach (var c in go.components.ToList())
			{
				foreach (var f in SerializedFields(c.GetType()))
				{
					if (f.GetValue(c) != null) continue;
					if (Fillable(f.FieldType))
						f.SetValue(c, NewChild(go, f.Name, f.FieldType));
					else if (f.FieldType.IsArray && Fillable(f.FieldType.GetElementType()))
					{
						var array = Array.CreateInstance(f.FieldType.GetElementType(), 1);
						array.SetValue(NewChild(go, f.Name, f.FieldType.GetElementType()), 0);
						f.SetValue(c, array);
					}
				}
			}
		}

		internal static void LayFile(GameObject root, string file)
		{
			if (File.Exists(file)) Lay(root, JObject.Parse(File.ReadAllText(file)));
		}

		internal static void Lay(GameObject go, JObject data)
		{
			foreach (var p in data.Properties())
			{
				var c = go.components.FirstOrDefault(x => x.GetType().Name == p.Name);
				if (c == null) Debug.LogWarning($"{go.name} has no component {p.Name}");
				else Lay(c, (JObject)p.Value);
			}
		}

		private static void Lay(Object target, JObject values)
		{
			foreach (var p in values.Properties())
			{
				var f = FindField(target.GetType(), p.Name);
				if (f == null)
				{
					Debug.LogWarning($"{target.GetType().Name} has no serialized field {p.Name}");
					continue;
				}
				var type = f.FieldType;
				if (typeof(Component).IsAssignableFrom(type) && p.Value is JObject child)
					Lay((Object)f.GetValue(target), child);
				else if (type.IsArray && typeof(Component).IsAssignableFrom(type.GetElementType()) && p.Value is JArray items)
				{
					var old = (Array)f.GetValue(target);
					var array = Array.CreateInstance(type.GetElementType(), items.Count);
					for (int i = 0; i < items.Count; i++)
					{
						var item = i < old.Length ? old.GetValue(i) : NewChild(((Component)target).gameObject, p.Name, type.GetElementType());
						Lay((Object)item, (JObject)items[i]);
						array.SetValue(item, i);
					}
					f.SetValue(target, array);
				}
				else f.SetValue(target, p.Value.ToObject(type, JsonUtility.Serializer));
			}
		}
	}
}
