/*
 * Holds one replay's header data: its number, time and two per-side records. MakeMeLeft reorders
 * the sides, Compare orders replays, and DebugDisplay prints the sides.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using game;

public class ReplaySummary
{
	public int replayNo;
	public DateTime dateTime;
	/// <summary>
	/// Starts with two non-null entries, so index 0 and 1 are valid.
	/// </summary>
	public Side[] sides = new Side[2]{new Side(), new Side()};

	public class Side
	{
		public SIDE side;
		public long dbid;
		public string name;
		public int level;
		public int elo;
		public NATION nation;
		public bool win;
		public List<Deck.Card> cards = new List<Deck.Card>();
	}

	/// <summary>
	/// Swaps only when side 1 matches MemoryStorage.DbId. Otherwise the order is unchanged,
	/// including when neither side matches.
	/// </summary>
	public void MakeMeLeft()
	{
		if(sides[1].dbid == MemoryStorage.DbId)
		{
			Side side = sides[1];
			sides[1] = sides[0];
			sides[0] = side;
		}
	}

	public static int Compare(ReplaySummary a, ReplaySummary b)
	{
		// Sorts descending: with a=3 and b=5 it returns 2, so a goes after b.
		return b.replayNo - a.replayNo;
	}

	public void DebugDisplay()
	{
		for(int i = 0; i < sides.Length; i++)
		{
			Side side = sides[i];
			Debug.Log("dbid:" + side.dbid);
			Debug.Log("name:" + side.name);
			Debug.Log("level:" + side.level);
			Debug.Log("nation:" + side.nation);
			foreach(var card in side.cards)
			{
				Debug.Log("card.id:" + card.id);
				Debug.Log("card.level:" + card.level);
			}
		}
	}
}
