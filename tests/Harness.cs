using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using Zallelor;
using Object = UnityEngine.Object;

// The engine keeps one world per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the player program does (scene "Start", the player's own data folder) against
// the game server stand-in, and runs frames while the servers answer.
static class Harness
{
    static Process _server;
    static readonly List<string> _log = new List<string>();
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "minicombat-tests-" + Guid.NewGuid().ToString("N"));

    static void StartServer()
    {
        if (_server != null)
            return;
        Directory.CreateDirectory(Root);
        Environment.SetEnvironmentVariable("GAME_SERVER_DATA", Path.Combine(Root, "players.txt"));
        Environment.SetEnvironmentVariable("IAP_RECEIPTS", Path.Combine(Root, "receipts.txt"));
        _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "GameServer.dll") + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
        _server.OutputDataReceived += (s, e) => { };
        _server.BeginOutputReadLine();
        AppDomain.CurrentDomain.ProcessExit += (s, e) => _server.Kill();
        Thread.Sleep(1000);
    }

    // Starts the server anew, answering clients older than minVersion (null: none) with an update request.
    public static void RestartServer(string minVersion)
    {
        _server.Kill();
        _server.WaitForExit();
        _server = null;
        Environment.SetEnvironmentVariable("MIN_APP_VERSION", minVersion);
        StartServer();
    }

    // Loads the Start scene for a new player, or for the one whose data folder is given; returns the folder.
    public static string Boot(string dataPath = null, string host = "127.0.0.1")
    {
        StartServer();
        dataPath = dataPath ?? Path.Combine(Root, Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("GAME_SERVER_HOST", host);
        EngineLoop.Reset();
        Application.logMessageReceivedThreaded += (message, stack, type) => { lock (_log) _log.Add(message); };
        while (PacketHandler.Instance.Dequeue() != null) { }
        lock (_log) _log.Clear();
        EngineLoop.SceneBuilder = Scenes.Build;
        EngineLoop.Start("Start");
        return dataPath;
    }

    // Boots and waits until the lobby has signed in.
    public static string SignIn(string dataPath = null)
    {
        dataPath = Boot(dataPath);
        Until(() => EngineLoop.SceneName == "Main" && Count("OnSaveDeckAck") == 1);
        return dataPath;
    }

    public static int Count(string text)
    {
        lock (_log) return _log.Count(line => line.StartsWith(text));
    }

    public static void Until(Func<bool> done, int seconds = 15)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!done())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            EngineLoop.Frame();
            Thread.Sleep(5);
        }
    }

    // Frames for a span of real time, for a reply that must not come.
    public static void Wait(double seconds)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        Until(() => DateTime.UtcNow >= end);
    }

    public static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }
}
