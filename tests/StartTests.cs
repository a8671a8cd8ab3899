/*
 * Drives the client start-up end to end through Harness and EngineLoop against a test server:
 * creating and reusing a player guid, retrying with no server, and failing logins. The remaining
 * tests exercise smaller pieces directly: the Session reading split network frames, the arena
 * table with the JNode parser, and balance records packed into bytes and loaded back as
 * level-scaled Props.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using MiniCombatProtocol;
using MiniCombatServer.CommonData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zallelor;

public class StartTests
{
    [Fact]
    public void FirstStartCreatesAPlayerAndASecondStartSignsInWithItsGuid()
    {
        string folder = Harness.Boot();
        Harness.Until(() => EngineLoop.SceneName == "Main");
        // The first boot stores the new player's guid in data.dat in the boot folder.
        string guid = File.ReadAllText(Path.Combine(folder, "data.dat")).Trim();
        Assert.True(Guid.TryParse(guid, out _));
        Assert.Equal(1, Harness.Count("OnNewPlayerAck"));
        long dbId = MemoryStorage.DbId;
        Assert.Equal(8, MemoryStorage.GetCurrentDeck().Count);
        Assert.True(MemoryStorage.GetRemainUnitRefreshTime() > TimeSpan.Zero);

        // Booting again in the same folder must sign in with the stored guid: no new-player ack,
        // and the same user id and database id. Harness.Count starts from zero on each boot.
        Harness.Boot(folder);
        Harness.Until(() => EngineLoop.SceneName == "Main");
        Assert.Equal(0, Harness.Count("OnNewPlayerAck"));
        Assert.Equal(guid, MemoryStorage.Userid);
        Assert.Equal(dbId, MemoryStorage.DbId);
    }

    [Fact]
    public void WithoutAServerTheDisconnectedWindowOffersARetry()
    {
        // Nothing listens on this loopback address.
        Harness.Boot(host: "127.0.0.2");
        EngineLoop.Seconds(0.5f);
        GameObject window = EngineLoop.Find("/Starter/DisconnectedWindow");
        Assert.True(window.activeSelf);
        Assert.Equal(Localization.Get("RETRY_CONNECT"), window.transform.Find("MessageBackground/Message").GetComponent<Text>().text);
        Assert.Equal("Start", EngineLoop.SceneName);

        Starter first = Harness.Find<Starter>();
        // Retrying reloads the start scene with a new Starter. That attempt fails again, so there
        // is one OnError per attempt.
        EngineLoop.Call("/Starter", "LoadStartScene", null);
        EngineLoop.Seconds(1.5f);
        Assert.NotSame(first, Harness.Find<Starter>());
        Assert.True(EngineLoop.Find("/Starter/DisconnectedWindow").activeSelf);
        Assert.Equal(2, Harness.Count("OnError"));
    }

    [Fact]
    public void AnUnknownGuidFailsToLogIn()
    {
        string folder = Path.Combine(Harness.Root, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        // A guid the server has never seen.
        File.WriteAllText(Path.Combine(folder, "data.dat"), Guid.NewGuid() + "\n");
        Harness.Boot(folder);
        Harness.Until(() => Harness.Count("OnLoginFailAck") == 1);
        // One extra frame lets the fail ack reach the status text before it is read.
        EngineLoop.Frame();
        Assert.Equal(Localization.Get("FAILED_TO_LOGIN"), EngineLoop.Find("/Starter/StatusMessage").GetComponent<Text>().text);
        Assert.Equal("Start", EngineLoop.SceneName);

        // A server that wants a newer version than the client's asks for an update first.
        Harness.RestartServer("1.1");
        try
        {
            Harness.Boot(folder);
            Harness.Until(() => Harness.Count("OnLoginFailAck: NeedAppUpdate") == 1);
            EngineLoop.Frame();
            GameObject window = EngineLoop.Find("/Starter/UpdateWindow");
            Assert.True(window.activeSelf);
            Assert.Equal(Localization.Get("UPGRADE_APP"), window.transform.Find("MessageBackground/Message").GetComponent<Text>().text);
            Assert.Equal(Localization.Get("YES"), window.transform.Find("OkButton/Text").GetComponent<Text>().text);
            EngineLoop.Call("/Starter", "QuitApplication", null);
            Assert.True(EngineLoop.QuitRequested);
        }
        finally
        {
            // Restores the default server so later tests are not asked for an update.
            Harness.RestartServer(null);
        }
    }

    // Two frames in one read, then a frame split over two reads: each reaches the handler once, whole.
    [Fact]
    public void SessionReadsEveryFrameOfAStream()
    {
        // Port 0 lets the system pick a free loopback port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var handler = new Collect();
        var session = new Session(handler);
        Assert.True(session.Connect((IPEndPoint)listener.LocalEndpoint));
        using (Socket server = listener.AcceptSocket())
        {
            // NameReq is registered before any bytes arrive so the session can decode the frames.
            ProtocolFactory.Register<NameReq>();
            byte[] a = Frame("first"), b = Frame("second"), c = Frame("third");
            // The first send carries two whole frames plus the first 5 bytes of the third. The
            // pause lets those be read before the rest of the third frame arrives.
            server.Send(a.Concat(b).Concat(c.Take(5)).ToArray());
            System.Threading.Thread.Sleep(200);
            server.Send(c.Skip(5).ToArray());
            // Waits up to about one second for all three names.
            for (int i = 0; i < 50 && handler.Names.Count < 3; i++) System.Threading.Thread.Sleep(20);
        }
        listener.Stop();
        Assert.Equal(new[] { "first", "second", "third" }, handler.Names);
    }

    static byte[] Frame(string name)
    {
        return Serialization.ToMemoryStream(new NameReq { Name = name }).ToArray();
    }

    class Collect : IProtocolHandler
    {
        public readonly System.Collections.Generic.List<string> Names = new System.Collections.Generic.List<string>();
        public void OnConnected(Session session) { }
        public void OnDisconnected(Session session) { }
        public void OnError(Session session, Exception e) { }
        public void OnDispatch(Session session, IPacket packet) { lock (Names) Names.Add(((NameReq)packet).Name); }
    }

    [Fact]
    public void ArenaTableFindsTheArenaOfAnElo()
    {
        ArenaInfoTable.Initialize(JNode.LoadFromString("[{\"level\":1,\"name\":\"A\",\"image\":\"a\",\"elo\":1200,\"gold\":10},{\"level\":2,\"name\":\"B\",\"image\":\"b\",\"elo\":99999,\"gold\":20}]"));
        // An arena's elo is its upper bound: 1199 falls in level 1, 1200 already in level 2, and
        // anything up to 99999 stays in level 2.
        Assert.Equal(1, ArenaInfoTable.GetByElo(1199).Level);
        Assert.Equal(2, ArenaInfoTable.GetByElo(1200).Level);
        Assert.Equal(20, ArenaInfoTable.GetByElo(5000).Gold);

        // An escaped quote stays in its string, a fraction reads the same in a comma-decimal
        // culture, and an unclosed document leaves nothing behind for the next one.
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            JNode node = JNode.LoadFromString("{\"name\":\"say \\\"hi\\\", [go]\",\"rate\":0.5}");
            // The escaped quotes come back as written, backslashes included. The comma and
            // brackets inside the string do not end it, and "0.5" still reads as one half under
            // de-DE.
            Assert.Equal("say \\\"hi\\\", [go]", node.GetNode("name").GetStringValue());
            Assert.Equal(0.5, node.GetNode("rate").GetDoubleValue());
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        // After this unclosed array, the next parse must still see exactly its own two elements.
        JNode.LoadFromString("[{\"level\":1}");
        Assert.Equal(2, JNode.LoadFromString("[1,2]").GetArraySize());
    }

    [Fact]
    public void BalanceRecordsBecomePropsScaledByLevel()
    {
        var stats = new stat.Stats();
        // A single US_M10 record; an empty deploy string loads as UID.None.
        stats.stats.Add(new stat.Stat { uid = "US_M10", type = "M", attackType = "C", hp = 1000, damage = 100, spawnRectType = "H", spawnCircleType = "N", deploy = "" });
        var bytes = new MemoryStream();
        stats.Pack(new BinaryWriter(bytes));
        try
        {
            Assert.True(game.Stat.LoadData(bytes.ToArray()));
            game.Props props = game.Stat.Get(game.UID.US_M10, 3);
            // Base hp 1000 comes back as 1200 at level 3, while GetRef keeps the unscaled 1000.
            Assert.Equal(1200, props._hp);
            Assert.Equal(game.NATION.USA, props._nation);
            Assert.Equal(game.UID.None, props._deploy);
            Assert.Equal(1000, game.Stat.GetRef(game.UID.US_M10)._hp);

            // An unknown type string makes the whole load fail.
            stats.stats[0].type = "TANK";
            bytes = new MemoryStream();
            stats.Pack(new BinaryWriter(bytes));
            Assert.False(game.Stat.LoadData(bytes.ToArray()));
        }
        finally
        {
            // Stat is global, so the real balance data is reloaded for the other tests whether or
            // not the asserts above passed.
            game.Stat.LoadData(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "balance.bytes")));
        }
    }
}
