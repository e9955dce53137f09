// Part of the stand-in for the card game's rules, which are not in this code (see Scripts/Logic/GameStateManager.cs).
using System;
using Newtonsoft.Json;

namespace CatGame.Scripts.Logic
{
	/// <summary>
	/// The kind of game: the full game, or one of the tutorials that teach it step by step. Each
	/// tutorial plays with its own deck.
	/// </summary>
	[Serializable]
	[JsonConverter(typeof(GameTypeConverter))]
	public abstract class GameType
	{
	}

	public class QuickTutorialGameType : GameType
	{
	}

	public class BasicGameType : GameType
	{
	}

	public class IntermediateGameType : GameType
	{
	}

	public class FullGameType : GameType
	{
	}

	/// <summary>
	/// A game type is saved as its class name.
	/// </summary>
	public class GameTypeConverter : JsonConverter<GameType>
	{
		public override void WriteJson(JsonWriter writer, GameType value, JsonSerializer serializer)
		{
			writer.WriteValue(value.GetType().Name);
		}

		public override GameType ReadJson(JsonReader reader, Type objectType, GameType existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			return (GameType)Activator.CreateInstance(typeof(GameType).Assembly.GetType(typeof(GameType).Namespace + "." + reader.Value));
		}
	}
}
