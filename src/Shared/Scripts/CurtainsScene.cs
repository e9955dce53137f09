using System;
using System.Collections;
using Shared.Scripts.Services;
using UnityEngine;
using Zenject;

namespace Shared.Scripts
{
	/// <summary>
	/// Changing scene closes the curtains, runs OnStartLoading, loads the new root scene through the
	/// SceneDirector, then opens them. _isClosed is true between the close and the open.
	/// </summary>
	public abstract class CurtainsScene<TParams> : MonoBehaviour, ICurtains<TParams> where TParams : class
	{
		[Inject]
		protected SceneDirector _director;

		protected bool _isClosed;

		protected abstract TParams _defaultParams { get; }

		public abstract void DoLayout();
		protected abstract IEnumerator CloseRoutine(TParams curtainParams);
		protected abstract IEnumerator OpenRoutine(TParams curtainParams);
		protected abstract IEnumerator OnStartLoading(TParams curtainParams);

		public void ChangeScene<T>(TParams curtainParams) where T : SceneRoot
		{
			StartCoroutine(ChangeSceneRoutine(curtainParams, () => _director.LoadNewRootScene<T>()));
		}

		public void ChangeSceneT<T, TP>(TP enableRewind, TParams curtainParams = null) where T : SceneRootT<TP>
		{
			StartCoroutine(ChangeSceneRoutine(curtainParams, () => _director.LoadNewRootSceneT<T, TP>(enableRewind)));
		}

		/// <summary>
		/// Curtains that are already closed, as after a game's results, are not closed again.
		/// </summary>
		public IEnumerator Close(TParams curtainParams)
		{
			if (!_isClosed)
			{
				yield return CloseRoutine(curtainParams ?? _defaultParams);
				_isClosed = true;
			}
		}

		private IEnumerator ChangeSceneRoutine(TParams curtainParams, Func<CustomYieldInstruction> load)
		{
			curtainParams = curtainParams ?? _defaultParams;
			yield return Close(curtainParams);
			yield return OnStartLoading(curtainParams);
			yield return load();
			_isClosed = false;
			yield return OpenRoutine(curtainParams);
		}
	}
}
