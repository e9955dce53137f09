using UnityEngine;

namespace Shared.Scripts
{
	/// <summary>
	/// The outcome of a task that ends later; yield on it to wait until it is complete or cancelled.
	/// </summary>
	public abstract class AsyncTaskStatusT<T> : CustomYieldInstruction
	{
		public T Result { get; protected set; }
		public bool Cancelled { get; protected set; }
		public bool Done { get; protected set; }

		public override bool keepWaiting => !Done;
	}

	public class AsyncTask<T> : AsyncTaskStatusT<T>
	{
		public void Complete(T result)
		{
			Result = result;
			Done = true;
		}

		public void Cancel()
		{
			Cancelled = true;
			Done = true;
		}
	}
}
