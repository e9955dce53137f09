/*
 * Message types that name a player by index, with the new player type or AI difficulty to apply.
 */
using CatGame.Scripts.Logic;

public class ChangePlayerTypeMessage : IGameMessage{
	public int playerIndex;
	public GameConfig.PlayerType type;
}

public class ChangeAIDifficultyMessage : IGameMessage{
	public int playerIndex;
	public GameConfig.AIDifficulty difficulty;
}
