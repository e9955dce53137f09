// Part of the stand-in for the card game's rules, which are not in this code (see Scripts/Logic/GameStateManager.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A deck of cat cards, as the game scene's data holds it: each card's id and the points it scores.
/// </summary>
public class CatCardDataRepository : MonoBehaviour
{
	[Serializable]
	public class CatCardData
	{
		public string id;
		public int points;
	}

	public List<CatCardData> cards = new List<CatCardData>();

	public CatCardData Get(string id)
	{
		return cards.First(c => c.id == id);
	}
}
