using UnityEngine;

namespace CatGame.Scripts.Services
{
	/// <summary>
	/// A yield instruction that waits until Signal is called.
	/// </summary>
	public class WaitSignal : CustomYieldInstruction
	{
		public bool Signalled { get; private set; }

		public void Signal()
		{
			Signalled = true;
		}

		public override bool keepWaiting => !Signalled;
	}
}
