using System.Collections;
using UnityEngine;
using Zenject;

namespace Shared.Scripts.Services
{
	/// <summary>
	/// Asks the player a question in a message dialog spawned over the current scene.
	/// </summary>
	public class DialogService
	{
		[Inject]
		private SceneDirector _director;
		[Inject]
		private CoroutineRunner _runner;

		/// <summary>
		/// Result is true for yes and false for no; back cancels only a cancellable dialog.
		/// </summary>
		public AsyncTaskStatusT<bool> RunDialog(object owner, string title, string message, string yes, string no, bool cancellable)
		{
			var result = new AsyncTask<bool>();
			Debug.Log($"Dialog for {owner.GetType().Name}: {title}: {message}");
			_runner.Run(RunDialogRoutine(result, title, message, yes, no, cancellable));
			return result;
		}

		public AsyncTaskStatusT<bool> RunOKDialog(string title, string message)
		{
			var result = new AsyncTask<bool>();
			Debug.Log($"Dialog: {title}: {message}");
			_runner.Run(RunDialogRoutine(result, title, message, null, null, true));
			return result;
		}

		private IEnumerator RunDialogRoutine(AsyncTask<bool> result, string title, string message, string yes, string no, bool cancellable)
		{
			var load = _director.SpawnDialog<MessageDialogRoot>();
			yield return load;
			yield return load.Root.RunDialog(result, title, message, yes, no, cancellable);
			Object.Destroy(load.Root.gameObject);
		}
	}
}
