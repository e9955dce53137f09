// Part of the stand-in for the card game's rules, which are not in this code (see Scripts/Logic/GameStateManager.cs).
using System;

namespace CatGame.Scripts.Logic
{
	/// <summary>
	/// Who plays a game, which game it is, and whether it is ranked or a tutorial.
	/// </summary>
	[Serializable]
	public class GameConfig
	{
		public enum PlayerType
		{
			Human,
			AI
		}

		public enum AIDifficulty
		{
			Easy,
			Medium,
			Hard
		}

		public GamePlayerConfig[] Players;
		public bool Ranked;
		public bool IsTutorial;
		public GameType gameType = new FullGameType();

		public GameConfig()
		{
		}

		public GameConfig(GamePlayerConfig[] players, bool ranked = false)
		{
			Players = players;
			Ranked = ranked;
		}

		public string PlayerName(int index)
		{
			return Players[index].name ?? "Player " + (index + 1);
		}

		/// <summary>
		/// A human against a medium AI.
		/// </summary>
		public static GameConfig DefaultConfig => new GameConfig(new[]
		{
			new GamePlayerConfig(PlayerType.Human, AIDifficulty.Easy),
			new GamePlayerConfig(PlayerType.AI, AIDifficulty.Medium)
		});

		/// <summary>
		/// The player against an easy AI, learning the given game type.
		/// </summary>
		public static GameConfig CreateTutorialConfig(GameType type, LocalisationService localisation)
		{
			return new GameConfig(new[]
			{
				new GamePlayerConfig(PlayerType.Human, AIDifficulty.Easy, localisation.GetText("name_you")),
				new GamePlayerConfig(PlayerType.AI, AIDifficulty.Easy, localisation.GetText("name_player_x").Replace("{n}", "2"))
			})
			{
				IsTutorial = true,
				gameType = type
			};
		}
	}

	[Serializable]
	public class GamePlayerConfig
	{
		public GameConfig.PlayerType type;
		public GameConfig.AIDifficulty difficulty;
		public string name;

		public GamePlayerConfig()
		{
		}

		public GamePlayerConfig(GameConfig.PlayerType type, GameConfig.AIDifficulty difficulty, string name = null)
		{
			this.type = type;
			this.difficulty = difficulty;
			this.name = name;
		}
	}
}
