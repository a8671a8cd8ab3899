// Relay stand-in: the pvp relay server, which seats the two players of a match the game server made,
// answers their StartReq, merges their GameReqs of each sync frame into one GameRes and ends the match.
namespace GameServer;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using pvp;

static partial class Program
{
	// One player of a relayed match; Req is its GameReq of the sync frame not answered yet.
	class Seat { public TcpClient Tcp; public Player Player; public GameReq Req; public bool Gone; }

	static readonly Dictionary<int, Seat[]> Rooms = new Dictionary<int, Seat[]>(); // match id -> UP and DOWN seats, guarded by Gate

	static void StartRelay()
	{
		var listener = new TcpListener(IPAddress.Loopback, _relayPort);
		listener.Start();
		Console.WriteLine("relay stand-in on 127.0.0.1:" + _relayPort);
		new Thread(() =>
		{
			while (true)
			{
				var tcp = listener.AcceptTcpClient();
				new Thread(() => Relay(tcp)) { IsBackground = true }.Start();
			}
		}) { IsBackground = true }.Start();
	}

	// Frames as NetworkManager writes them: [int32 payload length][int32 COMMAND][payload], little endian.
	static void Relay(TcpClient tcp)
	{
		tcp.NoDelay = true;
		var head = new byte[8];
		Seat[] room = null;
		int side = -1;
		try
		{
			while (ReadFull(tcp.GetStream(), head))
			{
				int length = BitConverter.ToInt32(head, 0);
				var cmd = (COMMAND)BitConverter.ToInt32(head, 4);
				var body = new byte[length];
				if (!ReadFull(tcp.GetStream(), body))
					break;
				var reader = new BinaryReader(new MemoryStream(body));
				lock (Gate)
				{
					if (cmd != COMMAND.GAME_REQ)
						Console.WriteLine("relay <- " + cmd + (room != null ? " from " + room[side].Player.Data.DbId : ""));
					switch (cmd)
					{
						case COMMAND.START_REQ:
							{
								var req = new StartReq();
								req.Unpack(reader);
								Match m;
								if (!Matches.TryGetValue(req.matchid, out m) || (req.userid != m.P1.DbId.ToString() && req.userid != m.P2.DbId.ToString()))
								{
									Send(tcp, COMMAND.START_RES, new StartRes { result = false, user = new User { userid = req.userid, name = "" } }.Pack);
									break;
								}
								// Player1 plays UP, as the client's lobby seats it.
								side = req.userid == m.P1.DbId.ToString() ? 0 : 1;
								if (!Rooms.TryGetValue(req.matchid, out room))
									Rooms[req.matchid] = room = new Seat[2];
								room[side] = new Seat { Tcp = tcp, Player = _store.Players.Values.First(p => p.Data.DbId.ToString() == req.userid) };
								if (room[1 - side] != null)
									for (int s = 0; s < 2; s++)
									{
										var other = room[1 - s].Player.Data;
										var user = new User { userid = other.DbId.ToString(), name = other.Name ?? "", level = Level(), nation = (int)other.Nation };
										Send(room[s].Tcp, COMMAND.START_RES, new StartRes { result = true, user = user }.Pack);
									}
								break;
							}
						case COMMAND.GAME_REQ:
							{
								room[side].Req = new GameReq();
								room[side].Req.Unpack(reader);
								Merge(room);
								break;
							}
						case COMMAND.END_REQ:
							{
								var req = new EndReq();
								req.Unpack(reader);
								// The reward is the game server's own answer to this player's MatchEndReq.
								var d = room[side].Player.Data;
								int elo = d.Elo, gold = d.Gold;
								var end = new MiniCombatProtocol.MatchEndReq { MatchId = req.matchid, Player1DbId = room[0].Player.Data.DbId, Player1Score = req.upscore, Player2DbId = room[1].Player.Data.DbId, Player2Score = req.downscore };
								Answer(new Conn(tcp) { Player = room[side].Player }, end, new Outbox());
								var res = new EndRes { result = true, upscore = req.upscore, downscore = req.downscore };
								res.reward.elo = d.Elo - elo;
								res.reward.gold = d.Gold - gold;
								Send(tcp, COMMAND.END_RES, res.Pack);
								break;
							}
					}
				}
			}
		}
		catch (Exception e) { Console.WriteLine("relay connection error: " + e.Message); }
		finally
		{
			lock (Gate)
				if (room != null)
				{
					room[side].Gone = true;
					Merge(room);
				}
			tcp.Close();
		}
	}

	// A sync frame is answered once each seat still there has sent its GameReq: one GameRes to each,
	// UP's units first, emoticon1 UP's and emoticon2 DOWN's; online is false once a player has gone.
	static void Merge(Seat[] room)
	{
		if (room.Any(s => s == null || (!s.Gone && s.Req == null)) || room.All(s => s.Req == null))
			return;
		var res = new GameRes { result = true, online = !room.Any(s => s.Gone) };
		foreach (var s in room.Where(s => s.Req != null))
		{
			res.syncframe = s.Req.syncframe;
			res.newbie.AddRange(s.Req.newbie);
			res.dead.AddRange(s.Req.dead);
		}
		res.emoticon1 = room[0].Req != null ? room[0].Req.emoticon : (sbyte)-1;
		res.emoticon2 = room[1].Req != null ? room[1].Req.emoticon : (sbyte)-1;
		foreach (var s in room)
		{
			if (!s.Gone)
				Send(s.Tcp, COMMAND.GAME_RES, res.Pack);
			s.Req = null;
		}
	}

	static void Send(TcpClient tcp, COMMAND cmd, Action<BinaryWriter> pack)
	{
		var ms = new MemoryStream();
		var writer = new BinaryWriter(ms);
		writer.Write(0);
		writer.Write((int)cmd);
		pack(writer);
		writer.Flush();
		var frame = ms.ToArray();
		BitConverter.GetBytes(frame.Length - 8).CopyTo(frame, 0);
		try { tcp.GetStream().Write(frame, 0, frame.Length); }
		catch (Exception e) { Console.WriteLine("  relay write failed: " + e.Message); }
	}
}
