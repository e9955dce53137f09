/*
 * Lists each result as a line on the label, 0.3 seconds apart, then waits until CloseResults sets
 * _closed. The back handler is pushed before the listing and popped only after the close, so
 * Escape during the listing is kept and the routine ends right after the last line.
 */
using System.Collections;
using System.Collections.Generic;
using CatGame.Scripts.Logic;
using Shared.Scripts;
using TMPro;
using UnityEngine;
using Zenject;

namespace CatGame.Scripts.UI.Overlays
{
	/// <summary>
	/// Shows each position with its score, then waits for CloseResults, which may come first.
	/// </summary>
	public class GameResultsSceneRoot : SceneRoot
	{
		[Inject]
		private BackButtonManager _backBtnMgr;
		[Inject]
		private LocalisationService _localisation;

		[SerializeField]
		private TextMeshProUGUI _positions;

		private bool _closed;

		public IEnumerator RunResultsRoutine(List<PlayerScoreData> results, GameStateManager game)
		{
			_backBtnMgr.Push(CloseResults);
			Debug.Log(_localisation.GetText("results_title"));
			var config = game.CurrentState.Persistent.Config;
			for (int i = 0; i < results.Count; i++)
			{
				// Positions follow the list's order; for example, entry 0 with a total of 42 and 7
				// cards gives "1. name: 42 (7)".
				var line = $"{i + 1}. {config.PlayerName(results[i].playerIndex)}: {results[i].score.total} ({results[i].score.cards})";
				_positions.text += line + "\n";
				Debug.Log("Results " + line);
				yield return new WaitForSeconds(0.3f);
			}

			while (!_closed)
			{
				yield return null;
			}

			_backBtnMgr.Pop(CloseResults);
		}

		public void CloseResults()
		{
			_closed = true;
		}
	}
}
