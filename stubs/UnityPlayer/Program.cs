// Stands in for the Unity player: loads the first scene, then runs frames and input only on typed commands.
//
// Commands (one a line; a PATH or TEXT with spaces may be put in double quotes; '#' starts a comment line):
//   frames N                 run N frames (0.02 s of game time each, paced to the clock)
//   seconds S                run frames for S seconds of game time
//   call PATH METHOD [ARG]   SendMessage(METHOD, ARG) to the object at PATH, as a button wired to it would
//   set PATH TEXT            type TEXT into the Text or UILabel at PATH
//   tap PATH                 tap the Toggle at PATH: it flips, and what the scene wires to its change runs
//   mouse down|move|up X Z   touch at world position (X, 0, Z); seen by the next frame
//   key NAME                 a key pressed and let go (e.g. Escape); seen by the next frame
//   show [PATH]              print the active objects under PATH (all roots without one), with their texts;
//                            "(hidden)" marks one whose renderers are all off
//   quit                     quit (as does the end of input)
// Settings are environment variables: GAME_SERVER_HOST, UNITY_DATA_PATH, UNITY_LANGUAGE (see the README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

static class Program
{
    static int Main()
    {
        EngineLoop.SceneBuilder = Scenes.Build;
        EngineLoop.Start("Start");
        string line;
        while (!EngineLoop.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            try { if (!Run(line)) break; }
            catch (Exception e) { Console.Out.WriteLine("error: " + e.Message); }
        }
        EngineLoop.Quit();
        return 0;
    }

    static bool Run(string line)
    {
        var args = Split(line, out var rest);
        if (args.Count == 0 || args[0].StartsWith("#")) return true;
        var inv = CultureInfo.InvariantCulture;
        switch (args[0])
        {
            case "frames" when args.Count == 2: Frames(int.Parse(args[1], inv)); break;
            case "seconds" when args.Count == 2: Frames((int)Math.Ceiling(float.Parse(args[1], inv) / EngineLoop.FrameStep - 1e-4)); break;
            case "call" when args.Count == 3 || args.Count == 4: EngineLoop.Call(args[1], args[2], args.Count == 4 ? args[3] : null); break;
            case "set" when args.Count >= 2: EngineLoop.Set(args[1], rest[1]); break;
            case "tap" when args.Count == 2: EngineLoop.Tap(args[1]); break;
            case "mouse" when args.Count == 4: EngineLoop.Mouse(args[1], float.Parse(args[2], inv), float.Parse(args[3], inv)); break;
            case "key" when args.Count == 2: EngineLoop.Key(args[1]); break;
            case "show": Console.Out.Write(EngineLoop.Show(args.Count > 1 ? args[1] : null)); break;
            case "quit": return false;
            default: Console.Out.WriteLine("error: unknown command: " + line.Trim()); break;
        }
        return true;
    }

    // Frames run at the pace of game time, as on a device, so that the servers' answers arrive in step.
    static void Frames(int n)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        for (int i = 1; i <= n; i++)
        {
            EngineLoop.Frame();
            int ahead = (int)(i * EngineLoop.FrameStep * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) System.Threading.Thread.Sleep(ahead);
        }
    }

    // Splits on spaces, keeping "quoted parts" whole; rest[i] is the unsplit text after word i.
    static List<string> Split(string line, out List<string> rest)
    {
        var words = new List<string>();
        rest = new List<string>();
        int i = 0;
        while (true)
        {
            while (i < line.Length && char.IsWhiteSpace(line[i])) i++;
            if (i >= line.Length) break;
            var sb = new StringBuilder();
            if (line[i] == '"') { i++; while (i < line.Length && line[i] != '"') sb.Append(line[i++]); i++; }
            else while (i < line.Length && !char.IsWhiteSpace(line[i])) sb.Append(line[i++]);
            words.Add(sb.ToString());
            var after = i < line.Length ? line.Substring(Math.Min(i + 1, line.Length)) : "";
            rest.Add(after.Length > 0 && after[0] == '"' && after.EndsWith("\"") && after.Length > 1 ? after.Substring(1, after.Length - 2) : after);
        }
        return words;
    }
}
