// Part of the stand-in for the card game's rules, which are not in this code (see Scripts/Logic/GameStateManager.cs).
using System.Linq;
using CatGame.Scripts.Logic;

/// <summary>
/// Shuffles the repository's cards with a new seed, kept in the state, and lays out the market.
/// </summary>
public class StartGame : GameAction
{
	public override void Apply(GameStateManager game)
	{
		var state = game.CurrentState;
		state.Persistent.Seed = UnityEngine.Random.Range(1, int.MaxValue);
		var random = new System.Random(state.Persistent.Seed);
		state.Current.Deck = game.Repository.cards.Select(c => c.id).OrderBy(id => random.Next()).ToList();
		state.Current.Market.Clear();
		state.Current.CurrentTurn.TurnId = 0;
		game.RefillMarket();
	}
}
