using System.Collections;
using Zenject;

namespace Shared.Scripts
{
	/// <summary>
	/// A dialog scene that is hidden until RunDialog shows it, and hides again once its result is
	/// given. Back cancels it, unless the dialog handles back itself.
	/// </summary>
	public abstract class DialogRoot<T> : SceneRoot
	{
		[Inject]
		protected BackButtonManager _backBtnMgr;

		protected AsyncTask<T> _result;

		public void Awake()
		{
			gameObject.SetActive(false);
		}

		public virtual AsyncTaskStatusT<T> RunDialog()
		{
			gameObject.SetActive(true);
			_result = new AsyncTask<T>();
			StartCoroutine(RunDialogRoutine(_result));
			return _result;
		}

		private IEnumerator RunDialogRoutine(AsyncTask<T> result)
		{
			_backBtnMgr.Push(Back);
			yield return result;
			_backBtnMgr.Pop(Back);
			gameObject.SetActive(false);
		}

		protected virtual void Back()
		{
			_result.Cancel();
		}
	}
}
