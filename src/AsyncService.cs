using System.Collections;
using CatGame.Scripts.Services;

/// <summary>
/// A service that loads in the background. Load runs LoadRoutine, then signals Ready.
/// </summary>
public abstract class AsyncService
{
	public WaitSignal Ready { get; } = new WaitSignal();

	public IEnumerator Load()
	{
		yield return LoadRoutine();
		Ready.Signal();
	}

	protected abstract IEnumerator LoadRoutine();
}
