/*
 * Hooks into Zenject's startup as an IInitializable; Initialize performs no work.
 */
using CatGame.Scripts.Services;
using Zenject;

public class PushWooshService : IInitializable
{
	public void Initialize ()
	{
	}
}
