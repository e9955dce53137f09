// Part of the stand-in for the card game's rules, which are not in this code (see Scripts/Logic/GameStateManager.cs).
using System;
using System.Collections;
using CatGame.Scripts.Audio;
using CatGame.Scripts.Logic;
using CatGame.Scripts.UI.Decks;
using UnityEngine;

/// <summary>
/// What the controller shows of the game. As a base it shows nothing, and a human's pick is the
/// first card.
/// </summary>
public abstract class CatGameUIDelegate
{
	public GameStateManager Game { get; set; }

	public virtual IEnumerator ShowAITurn(int player)
	{
		yield break;
	}

	public virtual IEnumerator ShowTake(int player, string card)
	{
		yield break;
	}

	public virtual IEnumerator ChooseCard(Action<int> pick)
	{
		pick(0);
		yield break;
	}
}

/// <summary>Shows nothing: for games with no board, and for catching up a resumed game.</summary>
public class CatGameNullUIDelegate : CatGameUIDelegate
{
}

/// <summary>
/// Shows the game on the board: the deck, the market on the grid, the last adopted cat, whose turn
/// it is and each player's cattery. A human picks with the grid.
/// </summary>
public class CatGameControllerDelegate : CatGameUIDelegate
{
	private GridGameDeck _deck;
	private CatGrid _grid;
	private StrayCatRow _strayRow;
	private CatteryUI _cattery;
	private CatTokenManager _token;
	private CatSFXService _sfx;

	public void Init(GridGameDeck deck, CatGrid grid, StrayCatRow strayRow, CatteryUI cattery, CatTokenManager token, CatSFXService sfx)
	{
		_deck = deck;
		_grid = grid;
		_strayRow = strayRow;
		_cattery = cattery;
		_token = token;
		_sfx = sfx;
	}

	private void Show()
	{
		var current = Game.CurrentState.Current;
		var config = Game.CurrentState.Persistent.Config;
		_deck.SetCount(current.Deck.Count);
		_grid.ShowMarket(current.Market);
		_token.SetCurrentPlayer(config.PlayerName(current.CurrentPlayer));
		_cattery.ShowCatteries(config, current.Scores, current.Cats);
	}

	public IEnumerator RunIntro()
	{
		Show();
		yield return new WaitForSeconds(0.5f);
	}

	public override IEnumerator ShowAITurn(int player)
	{
		Show();
		yield return new WaitForSeconds(0.4f);
	}

	public override IEnumerator ShowTake(int player, string card)
	{
		_sfx.PlayEffect(CatSFXRepo.EventSoundEffect.CardTaken);
		_strayRow.ShowAdopted(Game.CurrentState.Persistent.Config.PlayerName(player), card);
		Show();
		yield return new WaitForSeconds(0.2f);
	}

	public override IEnumerator ChooseCard(Action<int> pick)
	{
		Show();
		var picked = -1;
		_grid.OnPick = index => picked = index;
		Debug.Log("Your turn: pick a cat from the market with CatGrid Pick <index>");
		while (picked < 0 || picked >= Game.CurrentState.Current.Market.Count)
		{
			yield return null;
		}

		_grid.OnPick = null;
		pick(picked);
	}

	/// <summary>The winner is shown in the game-end dialog.</summary>
	public IEnumerator RunOuttro()
	{
		Show();
		var dialog = _grid.transform.root.GetComponent<CatGameBoardRoot>().GameEndDialog;
		var winner = Scoring.CalcPlayerResults(Game.CurrentState)[0].playerIndex;
		Debug.Log("Game over, the winner is " + Game.CurrentState.Persistent.Config.PlayerName(winner));
		var run = dialog.StartCoroutine(dialog.RunDialog(winner));
		if (CatGameGlobalSettings.AutoPlay)
		{
			dialog.Close();
		}

		yield return run;
	}

	public void Deactivate()
	{
		_grid.transform.root.gameObject.SetActive(false);
		_cattery.transform.root.gameObject.SetActive(false);
	}
}
