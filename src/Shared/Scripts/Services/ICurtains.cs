using System.Collections;

namespace Shared.Scripts.Services
{
	/// <summary>
	/// Covers the screen while the root scene changes. Null parameters mean the defaults.
	/// </summary>
	public interface ICurtains<TParams> where TParams : class
	{
		void ChangeScene<T>(TParams curtainParams) where T : SceneRoot;

		/// <summary>
		/// Changes to a scene whose root takes a parameter, here named for the one scene that
		/// takes a flag: whether it goes back to the title when it is done.
		/// </summary>
		void ChangeSceneT<T, TP>(TP enableRewind, TParams curtainParams = null) where T : SceneRootT<TP>;

		IEnumerator Close(TParams curtainParams);
	}
}
