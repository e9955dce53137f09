using System.Collections;
using CatGame.Scripts.Services;
using UnityEngine;

/// <summary>
/// The one root component of a scene. SceneInit waits for the services, then runs PreGo, Go and
/// GoRoutine, and signals Ready.
/// </summary>
public abstract class SceneRoot : MonoBehaviour
{
	public WaitSignal Ready { get; } = new WaitSignal();

	/// <summary>
	/// Whichever scene starts first brings up the persistent services.
	/// </summary>
	protected IEnumerator Start()
	{
		yield return ServicesRoot.EnsureLoaded();
	}

	protected void Update()
	{
		RunUpdate();
	}

	public IEnumerator SceneInit()
	{
		yield return ServicesRoot.WaitForServices();
		PreGo();
		Go();
		yield return GoRoutine();
		Ready.Signal();
	}

	protected virtual void PreGo()
	{
	}

	protected virtual void Go()
	{
	}

	protected virtual IEnumerator GoRoutine()
	{
		yield break;
	}

	protected virtual void RunUpdate()
	{
	}
}
