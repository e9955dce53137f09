using System;

namespace CatGame.Scripts.Logic
{
	/// <summary>
	/// One player's score at the end of a game; the leaderboard keeps each player's best total.
	/// </summary>
	[Serializable]
	public class PlayerScoreDetails
	{
		public int total;
		public int cards;
	}
}
