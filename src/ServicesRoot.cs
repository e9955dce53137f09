using System.Collections;
using JMExtensions;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent root holding the services. _isAlive is static, so it is set once per run.
/// </summary>
public class ServicesRoot : MonoBehaviour
{
    public static string Name = "GameRoot";
    
    private static bool _isAlive;
    private static ServicesRoot Instance { get; set; }

    void OnEnable()
    {
        _isAlive = true;
    }

    IEnumerator Start()
    {
        
        DontDestroyOnLoad(gameObject);
        Instance = this;
        
        yield return null;
    }

    public static IEnumerator EnsureLoaded()
    {
        if (_isAlive)
        {
            yield break;
        }

        // Set before loading so a second caller does not load the scene again while the first is
        // waiting.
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
