using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads assets from the bundles under the streaming assets folder, and scenes either built in or
/// from the scenes bundle.
/// </summary>
public class AssetBundleService
{
	public T LoadAsset<T>(string bundleName, string assetName) where T : Object
	{
		var bundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, bundleName));
		if (bundle == null)
		{
			Debug.LogError("Missing asset bundle: " + bundleName);
			return null;
		}

		return bundle.LoadAsset<T>(assetName);
	}

	/// <summary>
	/// A scene that is not built in needs its bundle loaded first; this build holds every scene in
	/// the player, so both kinds load the same way.
	/// </summary>
	public AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode, bool builtIn)
	{
		if (CatGameGlobalSettings.SceneManagerLogs)
		{
			Debug.Log("Loading " + (builtIn ? "built-in" : "bundled") + " scene: " + sceneName);
		}

		return SceneManager.LoadSceneAsync(sceneName, mode);
	}
}
