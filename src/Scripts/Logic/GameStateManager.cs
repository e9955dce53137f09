// Stand-in for the card game's rules, which are not in this code: a plain game that still plays
// from its input. Cards are shuffled at StartGame with a seed kept in the state; three face-up cards
// form the market; on each turn the current player takes one and scores its points, the market
// refills and the turn passes; the game ends when the deck and the market are empty.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace CatGame.Scripts.Logic
{
	public class PersistentState
	{
		public GameConfig Config;
		public int Seed;
	}

	public class TurnInfo
	{
		/// <summary>The number of turns taken so far.</summary>
		public int TurnId;
	}

	public class CurrentGameState
	{
		public const int MarketSize = 3;

		public List<string> Deck = new List<string>();
		public List<string> Market = new List<string>();
		public int[] Scores;
		public int[] Cats;
		public TurnInfo CurrentTurn = new TurnInfo();

		[JsonIgnore]
		public GameConfig Config;

		public int CurrentPlayer => CurrentTurn.TurnId % Scores.Length;
		public bool IsOver => Deck.Count == 0 && Market.Count == 0;

		public bool IsAI(int playerIndex)
		{
			return Config.Players[playerIndex].type == GameConfig.PlayerType.AI;
		}
	}

	public class GameState
	{
		public PersistentState Persistent = new PersistentState();
		public CurrentGameState Current = new CurrentGameState();
	}

	/// <summary>A change to the game; actions wait in the manager's pending queue until run.</summary>
	public abstract class GameAction
	{
		public abstract void Apply(GameStateManager game);
	}

	/// <summary>The current player takes the market card at Index.</summary>
	public class TakeCard : GameAction
	{
		public int Index;
		public string Card;

		public override void Apply(GameStateManager game)
		{
			var current = game.CurrentState.Current;
			var player = current.CurrentPlayer;
			Card = current.Market[Index];
			var card = game.Repository.Get(Card);
			current.Market.RemoveAt(Index);
			current.Scores[player] += card.points;
			current.Cats[player]++;
			game.RefillMarket();
			current.CurrentTurn.TurnId++;
		}
	}

	public class GameStateManager
	{
		private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

		public GameState CurrentState { get; private set; }
		public CatCardDataRepository Repository { get; private set; }

		private Queue<GameAction> _pending = new Queue<GameAction>();

		public GameStateManager(GameConfig config, CatCardDataRepository repository)
		{
			Repository = repository;
			CurrentState = NewState(config);
		}

		private static GameState NewState(GameConfig config)
		{
			var state = new GameState();
			state.Persistent.Config = config;
			state.Current.Config = config;
			state.Current.Scores = new int[config.Players.Length];
			state.Current.Cats = new int[config.Players.Length];
			return state;
		}

		/// <summary>A new game with the same config and cards.</summary>
		public void Restart()
		{
			CurrentState = NewState(CurrentState.Persistent.Config);
			_pending.Clear();
			EnqueAction(new StartGame());
		}

		public void EnqueAction(GameAction action)
		{
			_pending.Enqueue(action);
		}

		public bool HasPendingAction()
		{
			return _pending.Count > 0;
		}

		public GameAction RunAction()
		{
			var action = _pending.Dequeue();
			action.Apply(this);
			return action;
		}

		public void RefillMarket()
		{
			var current = CurrentState.Current;
			while (current.Market.Count < CurrentGameState.MarketSize && current.Deck.Count > 0)
			{
				current.Market.Add(current.Deck[0]);
				current.Deck.RemoveAt(0);
			}
		}

		/// <summary>Keeps the config, seed, deck, market, scores, turn and the pending actions.</summary>
		public string ToJson()
		{
			return JsonConvert.SerializeObject(new SavedGame { State = CurrentState, Pending = _pending.ToList() }, JsonSettings);
		}

		public static GameStateManager FromJson(string json, CatCardDataRepository repository)
		{
			var saved = JsonConvert.DeserializeObject<SavedGame>(json, JsonSettings);
			var game = new GameStateManager(saved.State.Persistent.Config, repository) { CurrentState = saved.State };
			saved.State.Current.Config = saved.State.Persistent.Config;
			saved.Pending.ForEach(game.EnqueAction);
			return game;
		}

		private class SavedGame
		{
			public GameState State;
			public List<GameAction> Pending;
		}
	}

	public class PlayerScoreData
	{
		public int playerIndex;
		public PlayerScoreDetails score;
	}

	public static class Scoring
	{
		/// <summary>Each player's score, best first: most points, then most cats, then turn order.</summary>
		public static List<PlayerScoreData> CalcPlayerResults(GameState state)
		{
			return Enumerable.Range(0, state.Current.Scores.Length)
			                 .Select(i => new PlayerScoreData
			                 {
				                 playerIndex = i,
				                 score = new PlayerScoreDetails { total = state.Current.Scores[i], cards = state.Current.Cats[i] }
			                 })
			                 .OrderByDescending(p => p.score.total).ThenByDescending(p => p.score.cards).ThenBy(p => p.playerIndex)
			                 .ToList();
		}
	}
}
