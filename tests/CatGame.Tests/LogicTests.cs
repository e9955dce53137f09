/*
 * Exercises the game logic without the running program: AI card choice at each difficulty, the
 * ranking of results, a whole AI-only game stepped by hand, and a game saved to JSON mid-turn and
 * loaded back. Repositories are built on the fly with ids c0, c1, and so on, and games start by
 * running a queued StartGame action.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CatGame.Scripts.Logic;
using UnityEngine;
using Xunit;
using D = CatGame.Scripts.Logic.GameConfig.AIDifficulty;

namespace CatGame.Tests
{
	public class LogicTests
	{
		static CatCardDataRepository Repo(params int[] points)
		{
			var repo = new GameObject("Cards").AddComponent<CatCardDataRepository>();
			for (int i = 0; i < points.Length; i++)
				repo.cards.Add(new CatCardDataRepository.CatCardData { id = "c" + i, points = points[i] });
			return repo;
		}

		static GameStateManager Start(CatCardDataRepository repo, GameConfig config)
		{
			var game = new GameStateManager(config, repo);
			game.EnqueAction(new StartGame());
			game.RunAction();
			return game;
		}

		static GamePlayerConfig AI(D d, string name = null) => new GamePlayerConfig(GameConfig.PlayerType.AI, d, name);

		/// <summary>
		/// The repository gives c0 1 point, c1 9 and c2 4, so c1 is the best card wherever it lies;
		/// the result is an index into the market list.
		/// </summary>
		static int Pick(D d, params string[] market) =>
			CatGameController.AIPick(new CurrentGameState { Market = market.ToList() }, Repo(1, 9, 4), d);

		[Fact]
		public void AIPickHardAlwaysTakesTheBestCard()
		{
			// Each pair is a market and the index of c1 in it, or of c2 when c1 is absent; 30
			// tries per market catch a choice that is only sometimes right.
			foreach (var (m, best) in new[] { (new[] { "c1", "c0", "c2" }, 0), (new[] { "c0", "c2", "c1" }, 2), (new[] { "c2", "c1", "c0" }, 1), (new[] { "c0", "c2" }, 1) })
				for (int i = 0; i < 30; i++)
					Assert.Equal(best, Pick(D.Hard, m));
		}

		[Fact]
		public void AIPickEasyIsRandomAndMediumPrefersTheBestWithoutAlwaysTakingIt()
		{
			var easy = Enumerable.Range(0, 300).Select(_ => Pick(D.Easy, "c0", "c1", "c2")).ToList();
			var medium = Enumerable.Range(0, 300).Count(_ => Pick(D.Medium, "c0", "c1", "c2") == 1);
			// From 300 picks among three cards, a uniform choice averages 100 per index; medium
			// must take c1 between 160 and 260 times, above chance but short of every time.
			Assert.All(new[] { 0, 1, 2 }, i => Assert.InRange(easy.Count(p => p == i), 50, 150));
			Assert.InRange(medium, 160, 260);
		}

		[Fact]
		public void ScoringRanksByPointsThenCatsThenTurnOrder()
		{
			var state = new GameState();
			state.Current.Scores = new[] { 5, 7, 7, 8, 7, 5 };
			state.Current.Cats = new[] { 1, 2, 3, 1, 2, 1 };
			var results = Scoring.CalcPlayerResults(state);
			// Player 3 leads with 8; among the 7s player 2 has the most cats (3), players 1 and 4
			// tie on 2 cats so turn order puts 1 first, and players 0 and 5 tie on both and follow
			// in turn order.
			Assert.Equal(new[] { 3, 2, 1, 4, 0, 5 }, results.Select(r => r.playerIndex));
			Assert.All(results, r => Assert.Equal((state.Current.Scores[r.playerIndex], state.Current.Cats[r.playerIndex]), (r.score.total, r.score.cards)));
		}

		[Fact]
		public void HeadlessGameTakesEveryCardOnceOnePerTurnAndScoresThem()
		{
			var repo = Repo(3, 1, 4, 1, 5, 9, 2, 6, 5, 3);
			var game = Start(repo, new GameConfig(new[] { AI(D.Hard), AI(D.Easy), AI(D.Medium) }));
			var taken = new List<CardTakenEvent>();
			GameEventHandler.AddHandler(e => { if (e is CardTakenEvent t) taken.Add(t); });
			try
			{
				var c = new CatGameController();
				c.Init(game, new CatGameNullUIDelegate(), null, null, null);
				var steps = 0;
				// Steps the coroutine without the engine: a yielded IEnumerator is pushed and run
				// to its end first, any other yielded value is stepped past at once, and the step
				// cap ends a game that would never finish.
				var stack = new Stack<IEnumerator>(new[] { c.RunGame() });
				while (stack.Count > 0 && ++steps < 10000)
					if (!stack.Peek().MoveNext()) stack.Pop();
					else if (stack.Peek().Current is IEnumerator nested) stack.Push(nested);
				var cur = game.CurrentState.Current;
				Assert.True(c.gameEnded);
				Assert.Equal(10, cur.CurrentTurn.TurnId);
				Assert.Empty(cur.Deck);
				Assert.Empty(cur.Market);
				Assert.Equal(repo.cards.Select(x => x.id).OrderBy(x => x), taken.Select(t => t.card).OrderBy(x => x));
				Assert.Equal(Enumerable.Range(0, 10).Select(i => i % 3), taken.Select(t => t.player));
				for (int p = 0; p < 3; p++)
				{
					var mine = taken.Where(t => t.player == p).Select(t => repo.Get(t.card).points).ToList();
					Assert.Equal((mine.Sum(), mine.Count), (cur.Scores[p], cur.Cats[p]));
				}
				// All 39 points of the deck end up in the scores.
				Assert.Equal(repo.cards.Sum(x => x.points), cur.Scores.Sum());
			}
			finally { GameEventHandler.eventHandlers = null; }
		}

		static void AssertSame(GameState a, GameState b)
		{
			Assert.Equal(a.Persistent.Seed, b.Persistent.Seed);
			Assert.Equal(a.Current.Deck, b.Current.Deck);
			Assert.Equal(a.Current.Market, b.Current.Market);
			Assert.Equal(a.Current.Scores, b.Current.Scores);
			Assert.Equal(a.Current.Cats, b.Current.Cats);
			Assert.Equal(a.Current.CurrentTurn.TurnId, b.Current.CurrentTurn.TurnId);
		}

		[Fact]
		public void JsonRoundTripKeepsAMidGameAndItsPendingAction()
		{
			var repo = Repo(3, 1, 4, 1, 5, 9, 2, 6);
			var game = Start(repo, new GameConfig(new[] { AI(D.Easy, "Ann"), AI(D.Hard, "Bob") }, true) { gameType = new BasicGameType() });
			// One card is taken, then a second TakeCard is queued but not run, so the saved JSON
			// holds a pending action.
			game.EnqueAction(new TakeCard { Index = 1 });
			game.RunAction();
			game.EnqueAction(new TakeCard { Index = 2 });
			var copy = GameStateManager.FromJson(game.ToJson(), repo);
			var cfg = copy.CurrentState.Persistent.Config;
			Assert.Equal(new[] { ("Ann", D.Easy), ("Bob", D.Hard) }, cfg.Players.Select(p => (p.name, p.difficulty)));
			Assert.True(cfg.Ranked && cfg.Players.All(p => p.type == GameConfig.PlayerType.AI));
			Assert.IsType<BasicGameType>(cfg.gameType);
			// After loading, the current state shares the persistent state's config instance
			// instead of holding a second copy.
			Assert.Same(cfg, copy.CurrentState.Current.Config);
			AssertSame(game.CurrentState, copy.CurrentState);
			Assert.True(copy.HasPendingAction());
			Assert.Equal(((TakeCard)game.RunAction()).Card, ((TakeCard)copy.RunAction()).Card);
			Assert.False(copy.HasPendingAction());
			Assert.Equal(2, copy.CurrentState.Current.CurrentTurn.TurnId);
			AssertSame(game.CurrentState, copy.CurrentState);
		}
	}
}
