// Game server stand-in: answers the MiniCombat client's requests on loopback TCP, using the game's own
// packet classes, Zallelor framing and the MiniCombatServer.CommonData tables from src/Resources/Data.
namespace GameServer;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using game;
using MiniCombatProtocol;
using MiniCombatServer.CommonData;
using Zallelor;

static partial class Program
{
	// Elo step of a match result (standard Elo factor); the gold of a win comes from ArenaInfoTable.
	const int EloK = 32;

	static readonly object Gate = new object(); // guards every record, the waiting list and the open matches
	static readonly Random Rnd = new Random();
	static Store _store;
	static string _receipts;
	static int _relayPort;
	static Version _minVersion; // older clients are told to update; null accepts every version
	static int _nextMatchId = 1;
	static readonly List<Waiter> Waiting = new List<Waiter>();
	static readonly Dictionary<int, Match> Matches = new Dictionary<int, Match>();

	class Waiter { public Conn Conn; public Player Player; public string Type; public DateTime Since; }
	class Match { public MatchPlayer P1, P2; public readonly HashSet<long> Open = new HashSet<long>(); } // Open: humans yet to report

	static void Main()
	{
		int port = int.Parse(Env("GAME_SERVER_PORT", "5000"));
		_relayPort = int.Parse(Env("RELAY_PORT", "5001"));
		_minVersion = Env("MIN_APP_VERSION", null) is string min ? new Version(min) : null;
		_receipts = Path.GetFullPath(Env("IAP_RECEIPTS", "receipts.txt"));
		_store = new Store(Env("GAME_SERVER_DATA", "players.txt"));
		LoadTables();
		ProtocolFactory.Register<NewPlayerReq>();
		ProtocolFactory.Register<LoginReq>();
		ProtocolFactory.Register<NameReq>();
		ProtocolFactory.Register<SaveDeckReq>();
		ProtocolFactory.Register<UnitRefreshReq>();
		ProtocolFactory.Register<UnitRefreshByGoldReq>();
		ProtocolFactory.Register<SubscriptionReq>();
		ProtocolFactory.Register<PurchaseReq>();
		ProtocolFactory.Register<GoldByAdvertisementReq>();
		ProtocolFactory.Register<MatchReq>();
		ProtocolFactory.Register<MatchCancelReq>();
		ProtocolFactory.Register<MatchEndReq>();

		var listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(MatchTimer) { IsBackground = true }.Start();
		StartRelay(); // the pvp relay (pvp/ protocol) on RELAY_PORT, in Relay.cs
		Console.WriteLine("game server stand-in on 127.0.0.1:" + port + ", players " + _store.FilePath + " (" + _store.Players.Count + "), receipts " + _receipts);
		while (true)
		{
			var tcp = listener.AcceptTcpClient();
			new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
		}
	}

	static string Env(string name, string def)
	{
		var v = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(v) ? def : v;
	}

	// The build copies src/Resources beside the game assembly; the tables load through their own Initialize.
	static void LoadTables()
	{
		string dir = Path.Combine(AppContext.BaseDirectory, "Resources", "Data");
		Func<string, JNode> j = name => JNode.LoadFromString(File.ReadAllText(Path.Combine(dir, name + ".json")));
		PlayerLevelUpTable.Initialize(j("PlayerLevelUpTable"));
		ArenaInfoTable.Initialize(j("ArenaInfoTable"));
		CardGradeInfoTable.Initialize(j("CardGradeInfoTable"));
		GoldShopTable.Initialize(j("GoldShopTable"));
		SubscriptionTable.Initialize(j("SubscriptionTable"));
		CardShopTable.Initialize(j("CardShopTable"));
		PurchaseTable.Initialize(j("PurchaseTable"));
		CardUpGradeTable.Initialize(j("CardUpGradeTable"));
		CrateInfoTable.Initialize(j("CrateInfoTable"));
	}

	// One connection: frames as Zallelor/Session.cs reads them, [uint32 payload length][uint32 cmd][payload].
	class Conn
	{
		public readonly NetworkStream Stream;
		public Player Player;

		public Conn(TcpClient tcp) { tcp.NoDelay = true; Stream = tcp.GetStream(); }

		// One whole frame a write; the lock keeps a match reply from the timer thread apart from others.
		public void Write(byte[] frame)
		{
			lock (this)
				Stream.Write(frame, 0, frame.Length);
		}
	}

	class Outbox : List<KeyValuePair<Conn, byte[]>>
	{
		public void Add(Conn c, IPacket p)
		{
			var ms = Serialization.ToMemoryStream(p);
			Add(new KeyValuePair<Conn, byte[]>(c, ms.ToArray()));
			Console.WriteLine("  -> " + p.CmdString + " " + ms.Length + " bytes" + (ms.Length > ConstValues.DefaultMemorySize ? " TOO BIG FOR THE CLIENT" : ""));
		}

		public void Flush()
		{
			foreach (var kv in this)
			{
				try { kv.Key.Write(kv.Value); }
				catch (Exception e) { Console.WriteLine("  write failed: " + e.Message); }
			}
		}
	}

	static void Serve(TcpClient tcp)
	{
		var c = new Conn(tcp);
		var head = new byte[Header.Size];
		try
		{
			while (ReadFull(c.Stream, head))
			{
				uint length = BitConverter.ToUInt32(head, 0), cmd = BitConverter.ToUInt32(head, 4);
				if (length > ConstValues.DefaultMemorySize - Header.Size)
					break;
				var body = new byte[length];
				if (!ReadFull(c.Stream, body))
					break;
				IPacket req;
				try { req = ProtocolFactory.Create(cmd); }
				catch (KeyNotFoundException) { Console.WriteLine("unknown cmd " + cmd); continue; }
				req.Deserialize(new BinaryReader(new MemoryStream(body)));
				var outbox = new Outbox();
				lock (Gate)
				{
					Console.WriteLine("<- " + req.CmdString + (c.Player != null ? " from " + c.Player.Data.DbId : ""));
					if (c.Player == null && !(req is NewPlayerReq || req is LoginReq))
						Console.WriteLine("  ignored: not logged in");
					else
						Answer(c, req, outbox);
				}
				outbox.Flush();
			}
		}
		catch (Exception e) { Console.WriteLine("connection error: " + e.Message); }
		finally
		{
			lock (Gate) Waiting.RemoveAll(w => w.Conn == c);
			tcp.Close();
		}
	}

	static bool ReadFull(Stream s, byte[] buf)
	{
		for (int n = 0, r; n < buf.Length; n += r)
			if ((r = s.Read(buf, n, buf.Length - n)) == 0)
				return false;
		return true;
	}

	static void Answer(Conn c, IPacket req, Outbox outbox)
	{
		var now = DateTime.UtcNow;
		var d = c.Player == null ? null : c.Player.Data;
		switch (req)
		{
			case NewPlayerReq _:
				{
					d = new GameData
					{
						DbId = _store.NextDbId(), Gold = PlayerLevelUpTable.Get(1).Gold, Elo = PlayerInfo.DUMMY_ELO,
						Nation = Nation.USA, UnitRefreshTime = now.AddDays(ConstValues.UnitRefreshDays), SubscriptionTime = now,
					};
					Roll(d);
					var p = new Player { Guid = Guid.NewGuid().ToString(), Data = d };
					_store.Players.Add(p.Guid, p);
					_store.Save();
					outbox.Add(c, new NewPlayerAck { Result = true, Guid = p.Guid });
					break;
				}
			case LoginReq r:
				{
					string guid = r.Guid.Trim();
					Player p;
					if (_minVersion != null && new Version(r.Version) < _minVersion)
						outbox.Add(c, new LoginFailAck { Result = LoginFailReason.NeedAppUpdate });
					else if (!Guid.TryParse(guid, out _))
						outbox.Add(c, new LoginFailAck { Result = LoginFailReason.InvalidGuidFormat });
					else if (!_store.Players.TryGetValue(guid, out p))
						outbox.Add(c, new LoginFailAck { Result = LoginFailReason.NoPlayerData });
					else
					{
						c.Player = p;
						d = p.Data;
						Rotate(d, now);
						outbox.Add(c, new LoginSuccessAck { SessionKey = Rnd.Next(), Subscription = Remain(d.SubscriptionTime, now), UnitRefresh = Remain(d.UnitRefreshTime, now), Data = d });
					}
					break;
				}
			case NameReq r:
				{
					bool ok = !_store.Players.Values.Any(p => p != c.Player && p.Data.Name == r.Name);
					if (ok)
					{
						d.Name = r.Name;
						d.EventFlag.SetValue((int)EventFlag.FirstNameSetting);
						_store.Save();
					}
					outbox.Add(c, new NameAck { Result = ok, Name = d.Name, EventId = (int)EventFlag.FirstNameSetting });
					break;
				}
			case SaveDeckReq r:
				{
					bool sub = d.SubscriptionTime > now;
					bool ok = (r.Nation == Nation.USA || r.Nation == Nation.DEU) && DeckOk(d, Nation.USA, r.DeckUSA, sub) && DeckOk(d, Nation.DEU, r.DeckDEU, sub);
					if (ok)
					{
						d.Nation = r.Nation;
						d.DeckUSA.Clear();
						d.DeckUSA.AddRange(r.DeckUSA);
						d.DeckDEU.Clear();
						d.DeckDEU.AddRange(r.DeckDEU);
						_store.Save();
					}
					outbox.Add(c, new SaveDeckAck { Result = ok });
					break;
				}
			case UnitRefreshReq _:
				{
					Rotate(d, now);
					var ack = new UnitRefreshAck { DeckUSA = d.DeckUSA, DeckDEU = d.DeckDEU, InventoryUSA = d.InventoryUSA, InventoryDEU = d.InventoryDEU, Duration = Remain(d.UnitRefreshTime, now) };
					outbox.Add(c, ack);
					break;
				}
			case UnitRefreshByGoldReq _:
				{
					if (d.Gold >= ConstValues.UnitRefreshGold)
					{
						d.Gold -= ConstValues.UnitRefreshGold;
						Roll(d);
						d.UnitRefreshTime = now.AddDays(ConstValues.UnitRefreshDays);
						_store.Save();
					}
					var ack = new UnitRefreshByGoldAck { DeckUSA = d.DeckUSA, DeckDEU = d.DeckDEU, InventoryUSA = d.InventoryUSA, InventoryDEU = d.InventoryDEU, Duration = Remain(d.UnitRefreshTime, now), Gold = d.Gold };
					outbox.Add(c, ack);
					break;
				}
			case SubscriptionReq r:
				{
					SubscriptionItem item = null;
					try { item = SubscriptionTable.Get(r.ProductId); }
					catch (KeyNotFoundException) { Console.WriteLine("  unknown subscription " + r.ProductId); }
					if (item != null && d.Gold >= item.Gold)
					{
						d.Gold -= item.Gold;
						d.SubscriptionTime = (d.SubscriptionTime > now ? d.SubscriptionTime : now).AddDays(item.Days);
						_store.Save();
					}
					outbox.Add(c, new SubscriptionAck { ProductId = r.ProductId, Gold = d.Gold, Duration = Remain(d.SubscriptionTime, now) });
					break;
				}
			case PurchaseReq r:
				{
					// Granted only for a transaction id the billing stand-in wrote as paid, and only once.
					var item = PurchaseTable.Get(r.ProductId);
					if (item != null && !_store.UsedReceipts.Contains(r.TransactionId) && Paid(r.TransactionId))
					{
						d.Gold += item.Gold;
						_store.UsedReceipts.Add(r.TransactionId);
						_store.Save();
					}
					else
						Console.WriteLine("  not granted: " + r.ProductId + " " + r.TransactionId);
					outbox.Add(c, new PurchaseAck { ProductId = r.ProductId, Gold = d.Gold });
					break;
				}
			case GoldByAdvertisementReq _:
				d.Gold += ConstValues.AdvertisementGold;
				_store.Save();
				outbox.Add(c, new GoldByAdvertisementAck { FreeGold = ConstValues.AdvertisementGold, Gold = d.Gold });
				break;
			case MatchReq r:
				{
					// The reply waits until a second player within MatchRange asks, or MatchWaitingSeconds pass.
					var w = Waiting.FirstOrDefault(o => o.Type == r.MatchType && o.Player != c.Player && Math.Abs(o.Player.Data.Elo - d.Elo) <= ConstValues.MatchRange);
					if (w == null)
						Waiting.Add(new Waiter { Conn = c, Player = c.Player, Type = r.MatchType, Since = now });
					else
					{
						Waiting.Remove(w);
						var ack = NewMatch(false, MatchPlayerOf(w.Player.Data), MatchPlayerOf(d));
						outbox.Add(w.Conn, ack);
						outbox.Add(c, ack);
					}
					break;
				}
			case MatchCancelReq r:
				outbox.Add(c, new MatchCancelAck { Result = Waiting.RemoveAll(w => w.Conn == c && w.Type == r.MatchType) > 0 });
				break;
			case MatchEndReq r:
				{
					bool first = r.Player1DbId == d.DbId;
					int mine = first ? r.Player1Score : r.Player2Score, theirs = first ? r.Player2Score : r.Player1Score;
					var ack = new MatchEndAck { MatchId = r.MatchId };
					Match m;
					if (Matches.TryGetValue(r.MatchId, out m) && m.Open.Remove(d.DbId))
					{
						if (m.Open.Count == 0)
							Matches.Remove(r.MatchId);
						MatchPlayer me = m.P1.DbId == d.DbId ? m.P1 : m.P2, other = me == m.P1 ? m.P2 : m.P1;
						double score = mine > theirs ? 1 : mine < theirs ? 0 : 0.5;
						int delta = (int)Math.Round(EloK * (score - 1 / (1 + Math.Pow(10, (other.Elo - me.Elo) / 400.0))));
						ack.MatchElo = Math.Max(0, d.Elo + delta) - d.Elo;
						ack.MatchGold = mine > theirs ? ArenaInfoTable.GetByElo(d.Elo).Gold : 0;
						d.Elo += ack.MatchElo;
						d.Gold += ack.MatchGold;
						_store.Save();
					}
					else
						Console.WriteLine("  no open match " + r.MatchId + " for " + d.DbId);
					ack.Elo = d.Elo;
					ack.Gold = d.Gold;
					outbox.Add(c, ack);
					break;
				}
		}
	}

	// Players alone past MatchWaitingSeconds get their MatchAck with an AI opponent.
	static void MatchTimer()
	{
		while (true)
		{
			Thread.Sleep(100);
			var outbox = new Outbox();
			lock (Gate)
			{
				var due = DateTime.UtcNow.AddSeconds(-ConstValues.MatchWaitingSeconds);
				foreach (var w in Waiting.Where(o => o.Since <= due).ToList())
				{
					Waiting.Remove(w);
					Console.WriteLine("AI match for " + w.Player.Data.DbId);
					outbox.Add(w.Conn, NewMatch(true, MatchPlayerOf(w.Player.Data), AiOpponent(w.Player.Data)));
				}
			}
			outbox.Flush();
		}
	}

	static MatchAck NewMatch(bool ai, MatchPlayer p1, MatchPlayer p2)
	{
		var ack = new MatchAck { MatchId = _nextMatchId++, IsAIPlay = ai, Player1 = p1, Player2 = p2 };
		ack.ArenaLevel = ArenaInfoTable.GetByElo(ai ? p1.Elo : (p1.Elo + p2.Elo) / 2).Level;
		if (!ai)
			ack.RelayAddress = "127.0.0.1:" + _relayPort;
		var m = new Match { P1 = p1, P2 = p2 };
		m.Open.Add(p1.DbId);
		if (!ai)
			m.Open.Add(p2.DbId);
		Matches[ack.MatchId] = m;
		return ack;
	}

	// GameData holds no experience, so every player is at the first PlayerLevelUpTable level.
	static int Level() { return PlayerLevelUpTable.Get(1).Level; }

	static MatchPlayer MatchPlayerOf(GameData d)
	{
		var mp = new MatchPlayer { DbId = d.DbId, Name = d.Name, Level = Level(), Elo = d.Elo, Nation = d.Nation };
		var inv = Inventory(d, d.Nation);
		foreach (int id in Deck(d, d.Nation))
			mp.Deck.Add(inv.ContainsKey(id) ? inv[id] : new Card { Id = id });
		return mp;
	}

	// An AI opponent: a random nation and DeckCount distinct cards of it, elo within MatchRange.
	static MatchPlayer AiOpponent(GameData me)
	{
		var nation = Rnd.Next(2) == 0 ? Nation.USA : Nation.DEU;
		int elo = Math.Max(0, me.Elo + Rnd.Next(-ConstValues.MatchRange, ConstValues.MatchRange + 1));
		var mp = new MatchPlayer { DbId = PlayerInfo.AI_DB_ID, Name = "AI", Level = Level(), Elo = elo, Nation = nation };
		foreach (int id in Shuffled(Cards(nation)).Take(ConstValues.DeckCount))
			mp.Deck.Add(new Card { Id = id, IsFree = true });
		return mp;
	}

	// Card ids a nation may hold: its own UIDs and the neutral ones that UIDExtensions.Check allows.
	static List<int> Cards(Nation n)
	{
		return Enum.GetValues(typeof(UID)).Cast<UID>().Where(u => u.Check() && (n == Nation.USA ? u.IsAllies() : u.IsAxis())).Select(u => (int)u).ToList();
	}

	static IEnumerable<int> Shuffled(IEnumerable<int> ids)
	{
		return ids.OrderBy(_ => Rnd.Next()).ToList();
	}

	static Dictionary<int, Card> Inventory(GameData d, Nation n) { return n == Nation.USA ? d.InventoryUSA : d.InventoryDEU; }
	static List<int> Deck(GameData d, Nation n) { return n == Nation.USA ? d.DeckUSA : d.DeckDEU; }

	static bool DeckOk(GameData d, Nation n, List<int> deck, bool subscribed)
	{
		var cards = Cards(n);
		return deck.Count == ConstValues.DeckCount && deck.Distinct().Count() == deck.Count
			&& deck.All(id => cards.Contains(id) && (subscribed || Inventory(d, n).ContainsKey(id)));
	}

	static void Rotate(GameData d, DateTime now)
	{
		if (now < d.UnitRefreshTime)
			return;
		Roll(d);
		d.UnitRefreshTime = now.AddDays(ConstValues.UnitRefreshDays);
		_store.Save();
	}

	// A new rotation: MaxFreeInventory free cards per nation beside the paid ones; each deck keeps the
	// cards still held (all while subscribed) and is filled up to DeckCount from the inventory.
	static void Roll(GameData d)
	{
		bool subscribed = d.SubscriptionTime > DateTime.UtcNow;
		foreach (var n in new[] { Nation.USA, Nation.DEU })
		{
			var inv = Inventory(d, n);
			var deck = Deck(d, n);
			foreach (int id in inv.Where(kv => !kv.Value.IsPaid).Select(kv => kv.Key).ToList())
				inv.Remove(id);
			foreach (int id in Shuffled(Cards(n).Where(id => !inv.ContainsKey(id))).Take(ConstValues.MaxFreeInventory))
				inv[id] = new Card { Id = id, IsFree = true };
			if (!subscribed)
				deck.RemoveAll(id => !inv.ContainsKey(id));
			foreach (int id in Shuffled(inv.Keys.Where(id => !deck.Contains(id))).Take(ConstValues.DeckCount - deck.Count))
				deck.Add(id);
		}
	}

	static TimeSpan Remain(DateTime until, DateTime now)
	{
		return until > now ? until - now : TimeSpan.Zero;
	}

	static bool Paid(string transactionId)
	{
		if (transactionId.Length == 0 || !File.Exists(_receipts))
			return false;
		using (var reader = new StreamReader(new FileStream(_receipts, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			return reader.ReadToEnd().Split('\n').Any(l => l.Trim() == transactionId);
	}
}
