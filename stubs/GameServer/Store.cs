// Game server stand-in: the player records, kept in a plain text file (one line a player) so a restart keeps them.
namespace GameServer;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniCombatProtocol;

class Player
{
	public string Guid;
	public GameData Data;
}

class Store
{
	public readonly Dictionary<string, Player> Players = new Dictionary<string, Player>();
	// Transaction ids already granted, so a paid receipt pays out once.
	public readonly HashSet<string> UsedReceipts = new HashSet<string>();
	public readonly string FilePath;

	// Lines: "player <tab> guid, dbid, name, email, gold, elo, nation, deckUSA, deckDEU, inventoryUSA,
	// inventoryDEU, event flags (hex), unit refresh and subscription time (UTC ticks)" and "receipt <tab> id".
	public Store(string path)
	{
		FilePath = Path.GetFullPath(path);
		if (!File.Exists(FilePath))
			return;
		foreach (var line in File.ReadAllLines(FilePath))
		{
			var f = line.Split('\t');
			if (f[0] == "receipt")
				UsedReceipts.Add(f[1]);
			else if (f[0] == "player")
				Players[f[1]] = Parse(f);
		}
	}

	public long NextDbId()
	{
		return Players.Count == 0 ? 1 : Players.Values.Max(p => p.Data.DbId) + 1;
	}

	public void Save()
	{
		var lines = Players.Values.Select(Format).Concat(UsedReceipts.Select(r => "receipt\t" + r));
		File.WriteAllLines(FilePath + ".tmp", lines);
		File.Move(FilePath + ".tmp", FilePath, true);
	}

	static string Format(Player p)
	{
		var d = p.Data;
		return string.Join("\t", "player", p.Guid, d.DbId, Uri.EscapeDataString(d.Name), Uri.EscapeDataString(d.Email),
			d.Gold, d.Elo, (int)d.Nation, string.Join(",", d.DeckUSA), string.Join(",", d.DeckDEU),
			Inventory(d.InventoryUSA), Inventory(d.InventoryDEU), Convert.ToHexString(d.EventFlag.GetBuffer()),
			d.UnitRefreshTime.Ticks, d.SubscriptionTime.Ticks);
	}

	// A card is "id/free/paid" with 0 or 1 for the flags.
	static string Inventory(Dictionary<int, Card> inv)
	{
		return string.Join(",", inv.Values.Select(c => c.Id + "/" + (c.IsFree ? 1 : 0) + "/" + (c.IsPaid ? 1 : 0)));
	}

	static Player Parse(string[] f)
	{
		var d = new GameData
		{
			DbId = long.Parse(f[2]), Name = Uri.UnescapeDataString(f[3]), Email = Uri.UnescapeDataString(f[4]),
			Gold = int.Parse(f[5]), Elo = int.Parse(f[6]), Nation = (Nation)int.Parse(f[7]),
			UnitRefreshTime = new DateTime(long.Parse(f[13]), DateTimeKind.Utc),
			SubscriptionTime = new DateTime(long.Parse(f[14]), DateTimeKind.Utc),
		};
		d.DeckUSA.AddRange(Ints(f[8]));
		d.DeckDEU.AddRange(Ints(f[9]));
		ParseInventory(f[10], d.InventoryUSA);
		ParseInventory(f[11], d.InventoryDEU);
		d.EventFlag.Deserialize(new BinaryReader(new MemoryStream(Convert.FromHexString(f[12]))));
		return new Player { Guid = f[1], Data = d };
	}

	static IEnumerable<int> Ints(string s)
	{
		return s.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse);
	}

	static void ParseInventory(string s, Dictionary<int, Card> inv)
	{
		foreach (var c in s.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(e => e.Split('/')))
			inv[int.Parse(c[0])] = new Card { Id = int.Parse(c[0]), IsFree = c[1] == "1", IsPaid = c[2] == "1" };
	}
}
