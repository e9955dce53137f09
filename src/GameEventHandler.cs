// Part of the stand-in for the card game's rules, which are not in this code (see Scripts/Logic/GameStateManager.cs).
using System;
using System.Collections.Generic;
using CatGame.Scripts.Logic;

public interface IGameEvent
{
}

/// <summary>A player's turn begins.</summary>
public class TurnStartedEvent : IGameEvent
{
	public int player;
	public int turnId;
}

/// <summary>A player took a card from the market.</summary>
public class CardTakenEvent : IGameEvent
{
	public int player;
	public string card;
}

/// <summary>The game is scored; results are best first.</summary>
public class ScoringCompleteEvent : IGameEvent
{
	public List<PlayerScoreData> results;
}

/// <summary>
/// Hands game events to the listeners of the game in progress; the game drops them all by setting
/// eventHandlers to null when it ends.
/// </summary>
public static class GameEventHandler
{
	public static List<Action<IGameEvent>> eventHandlers;

	public static void AddHandler(Action<IGameEvent> handler)
	{
		eventHandlers = eventHandlers ?? new List<Action<IGameEvent>>();
		eventHandlers.Add(handler);
	}

	public static void TriggerEvent(IGameEvent evt)
	{
		if (eventHandlers == null)
		{
			return;
		}

		foreach (var handler in eventHandlers.ToArray())
		{
			handler(evt);
		}
	}
}
