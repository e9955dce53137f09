// Stand-in for the Unity engine's player loop: frames, coroutines, yield instructions and time.
// The host calls PlayerLoop.RunFrame; each frame runs Start, Update, coroutines and tweens.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		public static void RunFrame()
		{
			Time.NextFrame();
			foreach (var go in GameObject.live.ToList())
			{
				foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
				{
					if (b.destroyed || !b.awoken || !b.isActiveAndEnabled) continue;
					if (!b.started)
					{
						b.started = true;
						if (Lifecycle.Send(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
					}
					else Lifecycle.Send(b, "Update");
				}
			}
			Coroutine.ResumeAll();
			DG.Tweening.Tweener.UpdateAll(Time.deltaTime);
			Input.EndFrame();
		}

		/// <summary>Sends OnApplicationPause to every live behaviour.</summary>
		public static void Pause(bool paused)
		{
			foreach (var b in GameObject.live.ToList().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
				if (b.awoken && !b.destroyed) Lifecycle.Send(b, "OnApplicationPause", paused);
		}
	}

	public static class Time
	{
		private static readonly Stopwatch _clock = Stopwatch.StartNew();
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup => (float)_clock.Elapsed.TotalSeconds;

		private static float _lastFrame;

		/// <summary>As in Unity, a frame counts at most a third of a second of game time.</summary>
		internal static void NextFrame()
		{
			var now = realtimeSinceStartup;
			deltaTime = Math.Min(now - _lastFrame, 1f / 3);
			_lastFrame = now;
			time += deltaTime;
			frameCount++;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>Waits while keepWaiting is true; as in Unity it is an IEnumerator itself.</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		private static readonly List<Coroutine> _running = new List<Coroutine>();
		private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		private readonly MonoBehaviour _owner;
		private object _wait;
		private float _resumeAt;
		private int _frame;
		internal bool done;

		private Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			_owner = owner;
			_stack.Push(routine);
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine(owner, routine);
			c.Resume();
			if (!c.done) _running.Add(c);
			return c;
		}

		internal static void ResumeAll()
		{
			foreach (var c in _running.ToList())
			{
				if (c._owner.destroyed) c.done = true;
				if (!c.done && c.Ready()) c.Resume();
			}
			_running.RemoveAll(c => c.done);
		}

		private bool Ready()
		{
			switch (_wait)
			{
				case WaitForSeconds _: return Time.time >= _resumeAt;
				case Coroutine other: return other.done;
				case AsyncOperation op: return op.isDone;
				default: return Time.frameCount > _frame;
			}
		}

		private void Resume()
		{
			try
			{
				while (_stack.Count > 0)
				{
					var top = _stack.Peek();
					if (!top.MoveNext())
					{
						_stack.Pop();
						continue;
					}
					var yielded = top.Current;
					if (yielded is IEnumerator nested && !(top is CustomYieldInstruction))
					{
						_stack.Push(nested);
						continue;
					}
					_wait = yielded;
					_frame = Time.frameCount;
					if (yielded is WaitForSeconds w) _resumeAt = Time.time + w.seconds;
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			done = true;
		}
	}
}
