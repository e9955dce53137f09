/*
 * Keeps a stack of back handlers. The first Push starts one endless coroutine, and on each frame
 * Escape is pressed it calls only the newest handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Shared.Scripts
{
	/// <summary>
	/// The back button (Escape) calls the newest pushed handler.
	/// </summary>
	public class BackButtonManager
	{
		[Inject]
		private CoroutineRunner _runner;

		private readonly List<Action> _handlers = new List<Action>();
		private Coroutine _listener;

		public void Push(Action handler)
		{
			_handlers.Add(handler);
			_listener = _listener ?? _runner.Run(ListenRoutine());
		}

		public void Pop(Action handler)
		{
			// LastIndexOf removes the newest copy of a handler pushed twice, and a handler that is
			// not there is ignored.
			var index = _handlers.LastIndexOf(handler);
			if (index >= 0)
			{
				_handlers.RemoveAt(index);
			}
		}

		public void Clear()
		{
			_handlers.Clear();
		}

		private IEnumerator ListenRoutine()
		{
			while (true)
			{
				if (Input.GetKeyDown(KeyCode.Escape) && _handlers.Count > 0)
				{
					_handlers[_handlers.Count - 1]();
				}

				yield return null;
			}
		}
	}
}
