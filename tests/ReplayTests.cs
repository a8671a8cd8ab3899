/*
 * Checks that matches record themselves and can be replayed. An AI-against-AI training match
 * writes its recording into the fresh data folder. ReplayManager lists the recordings as
 * ReplaySummary values, and rows built from the lobby prefab start a replay of Game01 in REPLAY
 * mode. Finish plays to the end and returns ReplayManager.CheckDeterministic's verdict, such as
 * "all true" or "input false". One test edits a recording on disk to check that changes are
 * reported, and another writes recordings by hand to check how they are summarised.
 */
using System;
using System.IO;
using System.Linq;
using game;
using UnityEngine;
using Xunit;

// Every match records itself; the replay list reads the recordings; a replay (Game01 in REPLAY mode)
// is checked against its recording.
public class ReplayTests
{
    // An AI-against-AI training match, recorded into the fresh data folder.
    static int Record()
    {
        // Both sides are AI, so the match plays through without input. Single requires that this
        // is the only recording in the folder, so Reset has to run first.
        Play.Training(PLAYER_MODE.AI, PLAYER_MODE.AI);
        Play.Until(() => Play.Active("/UICanvas/EndPopup"));
        return ReplayManager.GetReplaySummaryList().Single().replayNo;
    }

    // A row of the lobby's replay list (the prefab with its two decks of 8 cards) showing summary.
    static ReplayItem Row(ReplaySummary summary)
    {
        var item = UnityEngine.Object.Instantiate(Resources.Load<ReplayItem>("Prefabs/ReplayItem"));
        var card = Resources.Load<ReplayCard>("Prefabs/ReplayCard");
        // Each deck gets eight card instances before SetReplaySummary fills them in.
        item.myDeck._cardList = Enumerable.Range(0, 8).Select(i => UnityEngine.Object.Instantiate(card)).ToList();
        item.enemyDeck._cardList = Enumerable.Range(0, 8).Select(i => UnityEngine.Object.Instantiate(card)).ToList();
        item.SetReplaySummary(summary, 0);
        return item;
    }

    // Starts a replay from its row's button.
    static void Start(ReplaySummary summary)
    {
        Row(summary).ReplayButtonClicked();
        // One frame loads the replay scene.
        EngineLoop.Frame();
        Assert.Equal(GAME_MODE.REPLAY, MatchInfo._gameMode);
    }

    // Plays the rest at 4x and returns the check against the recording.
    static string Finish()
    {
        EngineLoop.Call("/UICanvasReplay", "Speed", null);
        // Two Speed taps bring the replay to 4x, which the assert checks.
        EngineLoop.Call("/UICanvasReplay", "Speed", null);
        Assert.Equal(4, GameManager.Instance.ReplaySpeed);
        Play.Until(() => Play.Active("/UICanvasReplay/EndPopup"), 4000);
        return ReplayManager.CheckDeterministic();
    }

    static string Watch(ReplaySummary summary)
    {
        Start(summary);
        return Finish();
    }

    [Fact]
    public void RecordedMatch_PlaysBackTheSame()
    {
        Play.Reset();
        Play.Offline();
        Record();
        ReplaySummary summary = ReplayManager.GetReplaySummaryList().Single();

        Start(summary);
        // At most 1000 frames may pass before the replay reaches frame 100.
        Play.Until(() => GameLogic.Frame == 100, 1000);
        EngineLoop.Call("/UICanvasReplay", "Pause", null);
        EngineLoop.Frames(50);
        // While paused, 50 engine frames leave the simulation at frame 100.
        Assert.Equal(100, GameLogic.Frame);
        EngineLoop.Call("/UICanvasReplay", "Pause", null);
        EngineLoop.Frames(2);
        // After resuming, two engine frames move the simulation by one frame, from 100 to 101.
        Assert.Equal(101, GameLogic.Frame);

        // The red toggle is UP's fog: tapped off, the UP units that DOWN does not see are hidden; on again, shown.
        Play.Until(() => GameLogic.Frame == 1500, 10000);
        // Counts the unit views whose renderer is turned off, meaning units hidden by fog.
        Func<int> hidden = () => UnityEngine.Object.FindObjectsOfType<UnitController>().Count(v => !v.GetComponent<Renderer>().enabled);
        int before = hidden();
        EngineLoop.Tap("/UICanvasReplay/ButtonRight/ToggleRed");
        Assert.False(Fog.GetSideFlag(SIDE.UP));
        Assert.True(hidden() > before);
        EngineLoop.Tap("/UICanvasReplay/ButtonRight/ToggleRed");
        Assert.True(Fog.GetSideFlag(SIDE.UP));
        Assert.Equal(before, hidden());
        Assert.Equal("all true", Finish());
    }

    [Fact]
    public void ChangedRecording_IsReported()
    {
        string dir = Play.Reset();
        Play.Offline();
        int no = Record();
        string[] input = File.ReadAllLines(Path.Combine(dir, "input" + no + ".log"));
        string[] winner = (string[])input.Clone();
        // Flips the character at index 14 of the last line between 0 and 1. For example, a last
        // line ending in 1 ends in 0 in the copy.
        winner[winner.Length - 1] = input[input.Length - 1].Substring(0, 14) + (input[input.Length - 1][14] == '0' ? "1" : "0");
        string[] moved = (string[])input.Clone();
        // Line index 2 is the first deploy. For "30 30/US_M10/DOWN/1/100,-600", the number after
        // the last slash before the comma goes from 100 to 200, moving the unit.
        string[] f = moved[2].Split(',');
        int slash = f[0].LastIndexOf('/');
        moved[2] = f[0].Substring(0, slash + 1) + (int.Parse(f[0].Substring(slash + 1)) + 100) + "," + f[1];
        foreach (var copy in new[] { Tuple.Create(no + 1, winner), Tuple.Create(no + 2, moved) })
        {
            File.WriteAllLines(Path.Combine(dir, "input" + copy.Item1 + ".log"), copy.Item2);
            // The frame log is copied unchanged, so each copy differs from the original only in
            // its input log.
            File.Copy(Path.Combine(dir, "frame" + no + ".log"), Path.Combine(dir, "frame" + copy.Item1 + ".log"));
        }

        var list = ReplayManager.GetReplaySummaryList();
        Assert.Equal("input false", Watch(list.Single(s => s.replayNo == no + 1)));
        // A moved unit can also change the frame log, so either verdict is accepted.
        Assert.Contains(Watch(list.Single(s => s.replayNo == no + 2)), new[] { "frame false", "all false" });
    }

    [Fact]
    public void ReplayList_SummarisesEachRecording()
    {
        string dir = Play.Reset();
        Play.Offline();
        File.WriteAllLines(Path.Combine(dir, "input1700000000.log"), new[] {
            "Version14", "-1,AI,1,1100,2,5,1,6,1/7,Me,2,1000,1,1,1,3,2/42", "30 30/US_M10/DOWN/1/100,-600", "202401020304051" });
        File.WriteAllLines(Path.Combine(dir, "input1700000100.log"), new[] {
            "Version14", "7,Me,2,1000,1,1,1/8,Bob,3,1200,2,5,1/43", "202401020400002" });
        // Of these four files, only the two Version14 input recordings make it into the list, as
        // the assert below shows.
        File.WriteAllLines(Path.Combine(dir, "input1700000200.log"), new[] { "Version13", "" });
        File.WriteAllLines(Path.Combine(dir, "replay_input.log"), new[] { "Version14" });

        var list = ReplayManager.GetReplaySummaryList();
        // Listed newest number first.
        Assert.Equal(new[] { 1700000100, 1700000000 }, list.Select(s => s.replayNo));
        ReplaySummary draw = list[0], won = list[1];
        Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), won.dateTime);
        // Me was written second in this recording but is listed first, together with its side,
        // nation and win.
        Assert.Equal(new[] { "Me", "AI" }, won.sides.Select(s => s.name));
        Assert.Equal(new[] { SIDE.DOWN, SIDE.UP }, won.sides.Select(s => s.side));
        Assert.Equal(new[] { NATION.USA, NATION.DEU }, won.sides.Select(s => s.nation));
        Assert.Equal(new[] { true, false }, won.sides.Select(s => s.win));
        Assert.Equal(new[] { 1, 3 }, won.sides[0].cards.Select(c => c.id));
        Assert.Equal(new[] { 1, 2 }, won.sides[0].cards.Select(c => c.level));
        Assert.Equal(new[] { "Me", "Bob" }, draw.sides.Select(s => s.name));
        Assert.Equal(new[] { false, false }, draw.sides.Select(s => s.win));

        Assert.Equal(Localization.Get("REPLAY_WIN"), Row(won).Result.text);
        Assert.Equal(Localization.Get("REPLAY_DRAW"), Row(draw).Result.text);

        // Watching a replay where I am the first side logs the other side as the opponent.
        var output = new StringWriter();
        TextWriter stdout = Console.Out;
        // Standard output is restored in finally, so a throw does not leave the console
        // redirected.
        Console.SetOut(output);
        try { Row(draw).ReplayButtonClicked(); }
        finally { Console.SetOut(stdout); }
        // Because Me is the first side of the draw recording, Bob's nation and arena are logged as
        // the opponent's.
        Assert.Contains("myNnation=USA myArena=2 opponentNation=DEU opponentArena=3", output.ToString());
    }
}
