using System.Collections;
using System.Collections.Generic;
using JMExtensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

/// <summary>
/// Persistent root holding the services. _isAlive is static, so it is set once per run.
/// </summary>
public class ServicesRoot : MonoBehaviour
{
    public static string Name = "GameRoot";
    
    private static bool _isAlive;
    private static ServicesRoot Instance { get; set; }

    [Inject] private List<AsyncService> _services;
    [Inject] private List<IApplicationSuspendHandler> _suspendHandlers;

    void OnEnable()
    {
        _isAlive = true;
    }

    IEnumerator Start()
    {
        
        DontDestroyOnLoad(gameObject);
        // Loaded one after another, in binding order, as each needs the ones before it.
        foreach (var service in _services)
        {
            yield return service.Load();
        }
        Instance = this;
        
        yield return null;
    }

    void OnApplicationPause(bool paused)
    {
        foreach (var handler in _suspendHandlers)
        {
            if (paused)
                handler.OnSuspend();
            else
                handler.OnResume();
        }
    }

    public static IEnumerator EnsureLoaded()
    {
        if (_isAlive)
        {
            yield return WaitForServices();
            yield break;
        }

        // Set before loading so a second caller does not load the scene again, and waits with the
        // first instead.
        _isAlive = true;
        
        SceneManager.LoadScene(Name, LoadSceneMode.Additive);
        yield return WaitForServices();
    }

    /// <summary>
    /// Waits until the loaded root's Start has run and set Instance.
    /// </summary>
    public static IEnumerator WaitForServices()
    {
        while (Instance == null)
        {
            yield return null;
        }
    }
}
