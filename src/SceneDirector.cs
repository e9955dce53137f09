/*
 * Loads game scenes from asset bundles and moves each one's single root object into a persistent
 * container scene. At startup it loads the container additively, moves the active scene's first
 * root into it, unloads the emptied scene and runs that root's SceneInit. The public load calls
 * start a coroutine on the shared runner and return a SceneLoadOp the caller can yield on, which
 * stops waiting once the root has been initialised. A root load first reloads the container in
 * Single mode and raises OnSceneChanged, then adds the new scene the same way an additive load
 * does.
 */
using System;
using System.Collections;
using JMExtensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using Object = UnityEngine.Object;

public class SceneDirector : IInitializable
{
    [Inject] private CoroutineRunner _coroutineRunner;
    [Inject] private AssetBundleService _assetBundleManager;

    public void Initialize()
    {
        // Initialize returns at once, and the work continues across frames on the runner.
        _coroutineRunner.Run(InitializeRoutine());
    }

    IEnumerator InitializeRoutine()
    {
        // Additive mode keeps the start scene loaded, so its root can still be moved into the
        // container.
        yield return ResetScenes(LoadSceneMode.Additive);
        var startScene = SceneManager.GetActiveScene();
        // Waits until the start scene reports loaded before reading its root objects.
        while (!startScene.isLoaded)
        {
            yield return null;
        }
        // The component is fetched before PossesScene unloads the start scene, and it survives
        // because its object is moved into the container first.
        var root = startScene.GetRootGameObjects()[0];
        var sceneRoot = root.GetComponent<SceneRoot>();
        yield return PossesScene(startScene);
        yield return sceneRoot.SceneInit();
    }
    
    IEnumerator PossesScene(Scene scene)
    {
        // Only the first root object is moved, and any other roots are unloaded with their scene.
        var root = scene.GetRootGameObjects()[0];
        if (root == null)
        {
            Debug.LogError("Could not find valid root object in the scene");
            yield break;
        }
        
        if (CatGameGlobalSettings.SceneManagerLogs)
        {
            Debug.Log("SceneDirector: Possessing scene: " + scene.name);
        }

        // The move has to come before the unload, or the root would be destroyed along with its
        // scene.
        SceneManager.MoveGameObjectToScene(root.gameObject, _currentRoot);
        yield return SceneManager.UnloadSceneAsync(scene);
    }

    /// <summary>
    /// The container scene, looked up again by each ResetScenes, and the target of every
    /// PossesScene move.
    /// </summary>
    private Scene _currentRoot;

    IEnumerator ResetScenes(LoadSceneMode mode = LoadSceneMode.Single)
    {    
        yield return _assetBundleManager.LoadSceneAsync("SceneContainer", mode, true);
        // Looked up by name after the load, so later moves go into the freshly loaded container.
        _currentRoot = SceneManager.GetSceneByName("SceneContainer");
    }

    /// <summary>
    /// keepWaiting stays true until Complete is called. Each failure branch in the add routines
    /// returns without calling it, so a coroutine yielding on a failed load keeps waiting
    /// indefinitely.
    /// </summary>
    public class SceneLoadOp<T> : CustomYieldInstruction where T : SceneRoot
    {
        // Private Fields
        private readonly string _sceneName;
        private bool _complete = false;

        // Public Fields
        public T Root { get; private set; }

        // Constructors
        public SceneLoadOp(String sceneName)
        {
            _sceneName = sceneName;
        }

        public void Complete(T root)
        {
            Root = root;
            _complete = true;
        }

        public  override bool keepWaiting => !_complete;
    }

    IEnumerator LoadNewRootSceneRoutine<T>(SceneLoadOp<T> result, string sceneName) where T : SceneRoot
    {
        //Wipe the scenes and bring the container back to live
        yield return ResetScenes();

        // Raised after the container is reset but before the new scene is loaded or initialised.
        if(OnSceneChanged != null)
            OnSceneChanged(sceneName);
        
        yield return AddNewSceneRoutine<T>(result, sceneName);
    }

    IEnumerator LoadNewRootSceneRoutineT<T, TP>(SceneLoadOp<T> result, string sceneName, TP param) where T : SceneRootT<TP>
    {
        //Wipe the scenes and bring the container back to live
        yield return ResetScenes();

        if(OnSceneChanged != null)
            OnSceneChanged(sceneName);

        yield return AddNewSceneRoutineT<T, TP>(result, sceneName, param);
    }

    IEnumerator AddNewSceneRoutine<T>(SceneLoadOp<T> result, string sceneName) where T : SceneRoot
    {
        if (CatGameGlobalSettings.SceneManagerLogs)
        {
            Debug.Log("SceneDirector: Loading scene " + sceneName);
        }

        yield return _assetBundleManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive, false);
        var loadedScene = SceneManager.GetSceneByName(sceneName);
        // IsValid is false when no loaded scene has that name.
        if (!loadedScene.IsValid())
        {
            Debug.LogError("Failed to load scene: " + loadedScene.name);
            yield break;
        }

        // Exactly one root object is required, since only the first one is moved into the
        // container.
        if (loadedScene.rootCount != 1)
        {
            Debug.LogError("Root count of scene not 1");
            yield break;
        }

        // A null result means the single root has no component of type T.
        var root = loadedScene.GetRootGameObjects()[0].GetComponent<T>();

        if (root == null)
        {
            Debug.LogError("Could not find valid root object in the scene");
            yield break;
        }

        yield return PossesScene(loadedScene);

        // SceneInit runs after the move, so the root is already inside the container while it
        // initialises.
        yield return root.SceneInit();

        // Complete is the last step and is reached only when every check above has passed.
        result.Complete(root);
    }

    /// <summary>
    /// Follows the same steps as AddNewSceneRoutine, except that the root is initialised with
    /// SceneInitT(param).
    /// </summary>
    IEnumerator AddNewSceneRoutineT<T, TP>(SceneLoadOp<T> result, string sceneName, TP param) where T : SceneRootT<TP>
    {
        if (CatGameGlobalSettings.SceneManagerLogs)
        {
            Debug.Log("SceneDirector: Loading scene " + sceneName);
        }

        yield return _assetBundleManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive, false);
        var loadedScene = SceneManager.GetSceneByName(sceneName);
        if (!loadedScene.IsValid())
        {
            Debug.LogError("Failed to load scene: " + loadedScene.name);
            yield break;
        }

        if (loadedScene.rootCount != 1)
        {
            Debug.LogError("Root count of scene not 1");
            yield break;
        }

        var root = loadedScene.GetRootGameObjects()[0].GetComponent<T>();

        if (root == null)
        {
            Debug.LogError("Could not find valid root object in the scene");
            yield break;
        }
        yield return PossesScene(loadedScene);

        yield return root.SceneInitT(param);

        result.Complete(root);
    }

    public SceneLoadOp<T> LoadNewRootSceneT<T, TP>(TP param) where T : SceneRootT<TP>
    {
        SceneLoadOp<T> result = new SceneLoadOp<T>(typeof(T).Name);
        // Starts the routine and returns the op at once. Root is set only when the op completes.
        _coroutineRunner.Run(
            this.LoadNewRootSceneRoutineT<T, TP>(result, JMExtensions.SceneManagerExt.GetSceneName<T>(), param));
        return result;
    }
    
    public SceneLoadOp<T> LoadNewRootScene<T>() where T : SceneRoot
    {
        SceneLoadOp<T> result = new SceneLoadOp<T>(typeof(T).Name);
        _coroutineRunner.Run(
            this.LoadNewRootSceneRoutine<T>(result, JMExtensions.SceneManagerExt.GetSceneName<T>()));
        return result;
    }

    public SceneLoadOp<T> AddNewScene<T>() where T : SceneRoot
    {
        SceneLoadOp<T> result = new SceneLoadOp<T>(typeof(T).Name);
        _coroutineRunner.Run(
            this.AddNewSceneRoutine<T>(result, JMExtensions.SceneManagerExt.GetSceneName<T>()));
        return result;
    }

    /// <summary>
    /// Loads the dialog's scene over the current one, as AddNewScene does.
    /// </summary>
    public SceneLoadOp<T> SpawnDialog<T>() where T : SceneDialogRoot
    {
        return AddNewScene<T>();
    }

    public delegate void SceneChangedHandler(string sceneName);

    /// <summary>
    /// Raised only by the two root-scene loads, never by AddNewScene or SpawnDialog.
    /// </summary>
    public event SceneChangedHandler OnSceneChanged;
}
