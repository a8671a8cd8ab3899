using System;
using System.IO;
using System.Linq;
using System.Threading;
using game;
using MiniCombatServer.CommonData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zallelor;

// Driving the program the way the player stand-in does: scenes, frames, buttons, touches.
static class Play
{
    /// <summary>
    /// Returns the new folder so a test can read the files a match writes there, such as
    /// input*.log, without seeing recordings from earlier runs.
    /// </summary>
    public static string Reset()
    {
        string dir = Path.Combine(Path.GetTempPath(), "minicombat-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dir);
        Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
        EngineLoop.Reset();
        // Dequeue returning null means the queue is empty, so packets left over from an earlier
        // test are dropped instead of being dispatched into this one.
        while (PacketHandler.Instance.Dequeue() != null) { }
        EngineLoop.SceneBuilder = Scenes.Build;
        return dir;
    }

    // What the Start scene loads and a signed-in player, for matches that need no server.
    public static void Offline()
    {
        Initializer.Init();
        ArenaInfoTable.Initialize(JNode.LoadFromString(Resources.Load<TextAsset>("Data/ArenaInfoTable").text));
        MemoryStorage.data = new MiniCombatProtocol.GameData { DbId = 7, Name = "Me", Elo = 1000 };
    }

    // A training match set up as the lobby sets one up: my USA test deck (DOWN) against DEU (UP);
    // the match id, which seeds the AI, is fixed so that each run plays the same match.
    public static void Training(PLAYER_MODE up, PLAYER_MODE down)
    {
        // A new mission object for every match, so the GameOver state of an earlier match on the
        // same engine does not carry over.
        Mission.Instance = new SiegeMission();
        MatchInfo.Info(SIDE.DOWN).InitTest(down, NATION.USA, 1);
        MatchInfo.Info(SIDE.UP).InitTest(up, NATION.DEU, 1);
        MatchInfo.Setting(GAME_MODE.TRAINING, SIDE.DOWN, 1);
        EngineLoop.Start("Game01");
    }

    // Runs frames until done holds; sleepMs lets the server's replies arrive in real time.
    public static void Until(Func<bool> done, int maxFrames = 12000, int sleepMs = 0)
    {
        // done is checked before every frame, so a condition that already holds runs no frames at
        // all. With maxFrames 10, the eleventh check fails the assert if done is still false.
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < maxFrames, "timed out in scene " + EngineLoop.SceneName);
            EngineLoop.Frame();
            if (sleepMs > 0) Thread.Sleep(sleepMs);
        }
    }

    /// <summary>
    /// Returns false for a missing object as well as an inactive one, so callers can poll a popup
    /// before it has been created.
    /// </summary>
    public static bool Active(string path)
    {
        GameObject go = EngineLoop.Find(path);
        return go != null && go.activeInHierarchy;
    }

    public static string Text(string path) { return EngineLoop.Find(path).GetComponent<Text>().text; }

    // Tap a deck card, then touch the ground at (x, z).
    public static void Deploy(int slot, float x, float z)
    {
        // slot is zero-based: slot 0 taps Deck1 and slot 3 taps Deck4.
        EngineLoop.Call("/UICanvas/Deck/Deck" + (slot + 1) + "/Unit", "OnButtonClick", null);
        EngineLoop.Mouse("down", x, z);
        // The frame between press and release puts the two mouse events in separate frames.
        EngineLoop.Frame();
        EngineLoop.Mouse("up", x, z);
        // Three frames pass before the caller checks coins, units or messages.
        EngineLoop.Frames(3);
    }

    public static int Units(SIDE side, UID uid)
    {
        // Dead units are filtered out, so a unit that has died but is still in the physics list is
        // not counted.
        return d2.Physics._units.Cast<BaseUnit>().Count(u => u.Side == side && u.Uid == uid && u.State != BaseUnit.STATE.DEAD);
    }
}

// The match scene (Game01): against the server's AI and in training through the lobby, then the rules
// under them.
public class MatchTests
{
    [Fact]
    public void MatchAgainstTheAI_EndsThroughTheServer()
    {
        Harness.SignIn();
        // Taken before the match so the trophy text can be checked against the change in Elo.
        int elo = MemoryStorage.Elo;
        // A double tap sends one request.
        EngineLoop.Call("/LobbyHandler", "OnBattleButtonClicked", null);
        EngineLoop.Call("/LobbyHandler", "OnBattleButtonClicked", null);
        // The 10 ms sleep per frame gives the server time to answer in real time. At most 2000
        // frames may pass before the scene changes.
        Play.Until(() => EngineLoop.SceneName == "Game01", 2000, 10);
        // Exactly one MatchAck proves that the second tap sent no second request.
        Assert.Equal(1, Harness.Count("OnDispatch Cmd: MatchAck"));
        Assert.Equal(GAME_MODE.PVP_AI, MatchInfo._gameMode);
        Assert.Equal(PLAYER_MODE.INPUT, MatchInfo.Me._playerMode);
        Assert.Equal(MemoryStorage.DbId, MatchInfo.Me._dbid);
        Assert.Equal(PLAYER_MODE.AI, MatchInfo.Opponent._playerMode);
        Assert.Equal(Deck.DECK_SIZE, MatchInfo.Opponent._deck.Count);

        // Game over is reached by simulation alone. The end popup then waits on the server's
        // reply, so it is polled with sleeps.
        Play.Until(() => Mission.GameOver);
        Play.Until(() => Play.Active("/UICanvas/EndPopup"), 1000, 10);
        int delta = MemoryStorage.Elo - elo;
        // A gain of 16 from 1000 shows "+16" and a loss shows "-16". A change of zero also gets
        // the plus sign and shows "+0".
        Assert.Equal((delta >= 0 ? "+" : "") + delta, Play.Text("/UICanvas/EndPopup/Trophy"));
        int me = MatchInfo.Me._score, opp = MatchInfo.Opponent._score;
        Assert.Equal(me > opp ? "VICTORY" : me < opp ? "DEFEAT" : "DRAW", Play.Text("/UICanvas/EndPopup/Victory"));

        // One frame is enough to carry out BackToMain and load Main.
        EngineLoop.Call("/UICanvas", "BackToMain", null);
        EngineLoop.Frame();
        Assert.Equal("Main", EngineLoop.SceneName);
    }

    [Fact]
    public void TrainingMatch_EndsLocally()
    {
        Harness.SignIn();
        int elo = MemoryStorage.Elo;
        EngineLoop.Call("/LobbyHandler", "OnTrainingButtonClicked", null);
        EngineLoop.Frame();
        Assert.Equal(GAME_MODE.TRAINING, MatchInfo._gameMode);
        // My deck must hold the current deck's unit ids in the same order.
        Assert.Equal(MemoryStorage.GetCurrentDeck(), Enumerable.Range(0, MatchInfo.Me._deck.Count).Select(i => (int)MatchInfo.Me._deck.Get(i)._uid));
        Assert.Equal(PLAYER_MODE.AI, MatchInfo.Opponent._playerMode);
        Assert.Equal(Deck.DECK_SIZE, MatchInfo.Opponent._deck.Count);
        Assert.True(Play.Active("/UICanvas/StartPopup"));
        // Training needs no server, so frames run without sleeping.
        Play.Until(() => Play.Active("/UICanvas/EndPopup"), 12000);
        Assert.False(Play.Active("/UICanvas/StartPopup"));
        // Training leaves Elo unchanged, and the popup shows "+0".
        Assert.Equal("+0", Play.Text("/UICanvas/EndPopup/Trophy"));
        Assert.Equal(elo, MemoryStorage.Elo);
        // Exactly one recording is written for the match.
        Assert.Single(Directory.GetFiles(Application.persistentDataPath, "input*.log"));
    }

    [Fact]
    public void Deploys_AreHeldToCoinPopulationAndCooldown()
    {
        Play.Reset();
        Play.Offline();
        // Both sides are INPUT, so neither acts on its own and only the taps below deploy
        // anything.
        Play.Training(PLAYER_MODE.INPUT, PLAYER_MODE.INPUT);
        Player me = EngineLoop.Find("/PlayerDown").GetComponent<Player>();
        Play.Until(() => GameLogic.Frame > 0);
        // The display shows coins out of the 30-coin cap, starting at 10.
        Assert.Equal("10/30", Play.Text("/UICanvas/Info/Coin/Number"));

        // Every card cools down from frame 0 (M10: 150 frames), so the first tap does nothing.
        Play.Deploy(0, 2, -6);
        EngineLoop.Frames(3);
        Assert.Equal(0, Play.Units(SIDE.DOWN, UID.US_M10));

        // The headquarters pays 1 coin every 50 frames.
        Play.Until(() => GameLogic.Frame >= 150);
        // Coins rise from 10 by one every 50 frames: 10 + 150 / 50 = 13.
        Assert.Equal(13, me.Coin);
        Play.Deploy(0, 2, -6);
        Play.Until(() => Play.Units(SIDE.DOWN, UID.US_M10) == 1, 10);
        // The M10 cost 5 coins: 13 − 5 = 8.
        Assert.Equal(8, me.Coin);
        Assert.Equal("3/30", Play.Text("/UICanvas/Info/Unit/Number"));
        // Tapping the same card straight after it deployed is refused, so coins stay at 8.
        Play.Deploy(0, 2, -6);
        Assert.Equal(8, me.Coin);

        Play.Deploy(1, -2, -6);
        // The second card cost 6 coins: 8 − 6 = 2.
        Assert.Equal(2, me.Coin);
        // A cooled-down card that the coins no longer cover is disabled again.
        Assert.False(EngineLoop.Find("/UICanvas/Deck/Deck4/Unit").GetComponent<Button>().enabled);
        Play.Deploy(3, 0, -6);
        Assert.Equal(Localization.Get("NOT_ENOUGH_POINT"), Play.Text("/UICanvas/TimedMessagePopup/Message"));
        Assert.Equal(2, me.Coin);

        // Adding 40 coins to 2 is capped at 30.
        me.IncreaseCoin(40);
        Assert.Equal("30/30", Play.Text("/UICanvas/Info/Coin/Number"));
        // Sets the unit population to 29 whatever its current value, one short of the 30 limit, so
        // the next unit card is refused.
        GameLogic.AddUnitPopulation(SIDE.DOWN, 29 - GameLogic.GetUnitPopulation(SIDE.DOWN));
        Play.Deploy(2, 0, -6);
        Assert.Equal(Localization.Get("UNIT_LIMIT_EXCEEDED"), Play.Text("/UICanvas/TimedMessagePopup/Message"));
        // Adds 9 to the building population, so the building card in slot 6 is refused.
        GameLogic.AddBuildingPopulation(SIDE.DOWN, 9);
        Play.Deploy(6, 0, -10);
        Assert.Equal(Localization.Get("BUILDING_LIMIT_EXCEEDED"), Play.Text("/UICanvas/TimedMessagePopup/Message"));
        // Refused deploys cost nothing: coins stay at 30.
        Assert.Equal(30, me.Coin);
    }

    [Fact]
    public void Match_EndsByTimeOrByHeadquarters()
    {
        string dir = Play.Reset();
        Play.Offline();
        Play.Training(PLAYER_MODE.INPUT, PLAYER_MODE.INPUT);
        Play.Until(() => Play.Active("/UICanvas/EndPopup"));
        // With no taps from either side, the match runs the full 3 minutes of CONSTANT.FPS frames
        // and ends in a draw.
        Assert.True(GameLogic.Frame >= 3 * 60 * CONSTANT.FPS);
        Assert.Equal("DRAW", Play.Text("/UICanvas/EndPopup/Victory"));
        Assert.EndsWith("2", File.ReadAllLines(Directory.GetFiles(dir, "input*.log").Single()).Last());

        // Starts a second match in the same folder and engine, without calling Reset.
        Play.Training(PLAYER_MODE.INPUT, PLAYER_MODE.INPUT);
        Play.Until(() => GameLogic.Frame > 10);
        var hqs = d2.Physics._units.Cast<BaseUnit>().Where(u => u.Uid == UID.Headquarter).ToList();
        BaseUnit up = hqs.Single(u => u.Side == SIDE.UP), down = hqs.Single(u => u.Side == SIDE.DOWN);
        var damage = new Damage(down);
        // UP's headquarters is hit with damage credited to DOWN's headquarters until it dies. The
        // 100000-hit bound keeps the loop finite.
        for (int i = 0; i < 100000 && up.State != BaseUnit.STATE.DEAD; i++) up.Hit(damage);
        Play.Until(() => Play.Active("/UICanvas/EndPopup"), 200);
        // Me is DOWN here, so UP's fallen headquarters gives a score of 1 to 0.
        Assert.Equal(1, MatchInfo.Me._score);
        Assert.Equal(0, MatchInfo.Opponent._score);
        Assert.Equal("VICTORY", Play.Text("/UICanvas/EndPopup/Victory"));
    }
}
