/*
 * Plays a PVP match against a second copy of the game. The copy runs as a child dotnet process
 * with its own data folder and GAME_SERVER_HOST. It is driven by command lines written to its
 * standard input and watched through its standard output, while this process drives its own side
 * through EngineLoop and Harness. Both sides join the same match, stall together at a sync frame,
 * and must record the same deploys. The second test packs and unpacks the relay messages with
 * ProtocolManager and the pvp types, with no server involved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Player against player through the relay stand-in: this process plays one side, the player program
// (UnityPlayer.dll, fed its commands as it goes) the other; then the codec the relay messages rest on.
[Collection("game")]
public class PvpTests
{
    static bool Active(string path)
    {
        GameObject go = EngineLoop.Find(path);
        return go != null && go.activeInHierarchy;
    }

    static string Text(string path) { return EngineLoop.Find(path).GetComponent<Text>().text; }

    /// <summary>
    /// Skips the first two lines of the single recording, then keeps only deploy lines, which
    /// contain a space, as in "30 30/US_M10/DOWN/1/100,-600". The closing result line has no space
    /// and is dropped.
    /// </summary>
    static string[] Units(string dir)
    {
        return File.ReadAllLines(Directory.GetFiles(dir, "input*.log").Single()).Skip(2).Where(l => l.Contains(' ')).ToArray();
    }

    [Fact]
    public void TwoPlayers_PlayInLockstepThroughTheRelay()
    {
        Harness.SignIn();
        int elo = MemoryStorage.Elo;

        string otherDir = Path.Combine(Harness.Root, Guid.NewGuid().ToString("N"));
        // UseShellExecute must be false for standard input and output to be redirected.
        var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "UnityPlayer.dll") + "\"") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
        psi.Environment["UNITY_DATA_PATH"] = otherDir;
        psi.Environment["GAME_SERVER_HOST"] = "127.0.0.1";
        var other = Process.Start(psi);
        var output = new List<string>();
        // The handler runs on another thread, so the list is locked. A null line at end of stream
        // is stored as "".
        other.OutputDataReceived += (s, e) => { lock (output) output.Add(e.Data ?? ""); };
        other.BeginOutputReadLine();
        Func<string, bool> said = text => { lock (output) return output.Any(l => l.StartsWith(text)); };
        try
        {
            // Both ask for a battle within MatchWaitingSeconds.
            while (!said("OnSaveDeckAck"))
            {
                other.StandardInput.WriteLine("frames 5");
                Thread.Sleep(100);
            }
            // Both battle requests are sent back to back, so they fall within the same matching
            // window.
            other.StandardInput.WriteLine("call /LobbyHandler OnBattleButtonClicked");
            EngineLoop.Call("/LobbyHandler", "OnBattleButtonClicked", null);
            Harness.Until(() => EngineLoop.SceneName == "Game01", 10);
            Assert.Equal(GAME_MODE.PVP, MatchInfo._gameMode);
            Assert.Equal(PLAYER_MODE.NETWORK, MatchInfo.Opponent._playerMode);

            // The other player deploys its first card once every card has cooled down, and sends an emoticon.
            other.StandardInput.WriteLine("frames 900\ncall /UICanvas/Deck/Deck1/Unit OnButtonClick\nmouse down 2 -6\nframes 1\nmouse up 2 -6");
            other.StandardInput.WriteLine("call /UICanvas SetNewEmoticon 2\nframes 50\nshow /UICanvas/MyEmoticon");
            bool emoticon = false;
            // The |= keeps emoticon true once the popup has been seen, even if it hides before the
            // other program prints MyEmoticon.
            Harness.Until(() => (emoticon |= Active("/UICanvas/OpponentEmoticon")) && said("MyEmoticon"), 40);

            // While the other player runs no frames, the simulation waits at a sync frame.
            Harness.Wait(1);
            int frame = GameLogic.Frame;
            Harness.Wait(1);
            // With the other program running no frames, this side stops advancing. The frame where
            // it stops must be a multiple of 5.
            Assert.Equal(frame, GameLogic.Frame);
            Assert.Equal(0, frame % 5);
            // The other program runs 25 more frames and then quits. This side then moves past the
            // stalled frame and reports that the opponent left.
            other.StandardInput.WriteLine("frames 25\nquit");
            Harness.Until(() => GameLogic.Frame > frame);
            Assert.True(other.WaitForExit(10000));
            Harness.Until(() => Active("/UICanvas/BigTimedMessagePopup"));
            Assert.Equal("The opponent has left.", Text("/UICanvas/BigTimedMessagePopup/Message"));
        }
        finally
        {
            // Kills the child if an assert failed while it was still running, so no stray process
            // is left behind.
            if (!other.HasExited) other.Kill();
        }

        // The other side's headquarters falls here; the relay answers EndReq with the reward.
        var hqs = d2.Physics._units.Cast<BaseUnit>().Where(u => u.Uid == UID.Headquarter).ToList();
        // My side is not fixed in PVP, so both headquarters are picked through MatchInfo._mySide
        // and MatchInfo._oppSide.
        BaseUnit mine = hqs.Single(u => u.Side == MatchInfo._mySide), theirs = hqs.Single(u => u.Side == MatchInfo._oppSide);
        var damage = new Damage(mine);
        for (int i = 0; i < 100000 && theirs.State != BaseUnit.STATE.DEAD; i++) theirs.Hit(damage);
        Harness.Until(() => Active("/UICanvas/EndPopup"));
        Assert.Equal("VICTORY", Text("/UICanvas/EndPopup/Victory"));
        Assert.True(MemoryStorage.Elo > elo);
        Assert.Equal("+" + (MemoryStorage.Elo - elo), Text("/UICanvas/EndPopup/Trophy"));

        // The other player's deploys were made in both games on the same frames.
        string[] units = Units(otherDir);
        Assert.NotEmpty(units);
        Assert.Equal(units, Units(Application.persistentDataPath));
        // Every deploy line must repeat its first token right after the space, as in "30 30/…".
        Assert.All(units, l => Assert.StartsWith(l.Split(' ')[0] + " " + l.Split(' ')[0] + "/", l));
    }

    [Fact]
    public void RelayMessages_RoundTripThroughTheCodec()
    {
        var units = new List<NewUnit> { new NewUnit(10, UID.US_M10, SIDE.DOWN, 2, new d2.Vector(150, -600), 3) };
        var req = new pvp.GameReq();
        // Builds a request with match 7, sync frame 10, one new unit, dead id 4 and emoticon 2,
        // then reads it back through pvp.GameReq.
        req.Unpack(new BinaryReader(new MemoryStream(ProtocolManager.CreateGameReq(7, 10, units, new List<int> { 4 }, 2))));
        Assert.Equal(new[] { 7, 10, 1, 4, 2 }, new[] { req.matchid, req.syncframe, req.newbie.Count, req.dead.Single(), req.emoticon });

        var res = new pvp.GameRes { result = true, syncframe = req.syncframe, online = false, emoticon2 = req.emoticon };
        res.newbie.AddRange(req.newbie);
        var ms = new MemoryStream();
        res.Pack(new BinaryWriter(ms));
        var got = new List<NewUnit>();
        // ParseGameRes fills got with the new units and returns the other fields through out
        // parameters.
        Assert.True(ProtocolManager.ParseGameRes(ms.ToArray(), got, new object(), out int syncFrame, out bool online, out sbyte emoticon1, out sbyte emoticon2));
        // emoticon1 was never set on res, and it parses as -1.
        Assert.Equal(new[] { 10, -1, 2 }, new[] { syncFrame, emoticon1, emoticon2 });
        Assert.False(online);
        NewUnit u = got.Single();
        // The position comes back as the integers 150 and -600, with no scaling.
        Assert.Equal(new object[] { 10, UID.US_M10, SIDE.DOWN, 2, 150, -600, 3 }, new object[] { u.frame, u.uid, u.side, u.level, u.pos._x, u.pos._y, u.tempObjId });

        var end = new pvp.EndReq();
        end.Unpack(new BinaryReader(new MemoryStream(ProtocolManager.CreateEndReq(7, 1, 0))));
        var endRes = new pvp.EndRes { result = true, upscore = end.upscore, downscore = end.downscore };
        endRes.reward.elo = -16;
        endRes.reward.gold = 10;
        ms = new MemoryStream();
        endRes.Pack(new BinaryWriter(ms));
        Assert.True(ProtocolManager.ParseEndRes(ms.ToArray(), out int up, out int down, out int elo, out int winpoint, out int gold, out int crate));
        // The scores 1 and 0 come from the EndReq. winpoint and crate were never set, and they
        // come back as 0.
        Assert.Equal(new[] { 1, 0, -16, 0, 10, 0 }, new[] { up, down, elo, winpoint, gold, crate });
    }
}
