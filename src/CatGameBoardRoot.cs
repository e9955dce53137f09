using System.Collections;
using CatGame.Scripts.UI.Decks;
using DG.Tweening;
using UnityEngine;
using Zenject;

/// <summary>
/// The game board: deck, market grid, stray row and turn token, and the game-end dialog.
/// </summary>
public class CatGameBoardRoot : SceneRoot
{
	[Inject]
	private SceneDirector _director;

	[SerializeField]
	private GridGameDeck _deck;
	[SerializeField]
	private CatGrid _grid;
	[SerializeField]
	private StrayCatRow _strayRow;
	[SerializeField]
	private CatTokenManager _token;

	public GameEndDialogRoot GameEndDialog { get; private set; }

	protected override IEnumerator GoRoutine()
	{
		var load = _director.AddNewScene<GameEndDialogRoot>();
		yield return load;
		GameEndDialog = load.Root;
	}

	public void RunIntro()
	{
		transform.localScale = Vector3.zero;
		transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack);
	}
}
