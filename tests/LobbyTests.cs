using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using game;
using MiniCombatProtocol;
using UnityEngine;
using Xunit;
using Zallelor;
using Object = UnityEngine.Object;

// Signs a player in through the Start scene into the lobby against the server stand-in, and runs frames
// while the server answers.
static class Lobby
{
    static Process _server;
    static readonly List<string> _log = new List<string>();
    static readonly string _root = Path.Combine(Path.GetTempPath(), "lobbytests-" + Guid.NewGuid().ToString("N"));

    static void StartServer()
    {
        if (_server != null)
            return;
        Directory.CreateDirectory(_root);
        Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
        Environment.SetEnvironmentVariable("GAME_SERVER_DATA", Path.Combine(_root, "players.txt"));
        Environment.SetEnvironmentVariable("IAP_RECEIPTS", Path.Combine(_root, "receipts.txt"));
        _server = Process.Start(new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "GameServer.dll") + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
        _server.OutputDataReceived += (s, e) => { };
        _server.BeginOutputReadLine();
        AppDomain.CurrentDomain.ProcessExit += (s, e) => _server.Kill();
        Thread.Sleep(1000);
    }

    // A new player unless the folder of an earlier one is given; returns the player's data folder.
    public static string SignIn(string dataPath = null)
    {
        StartServer();
        dataPath = dataPath ?? Path.Combine(_root, Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
        EngineLoop.Reset();
        while (PacketlHandler.Instance.Dequeue() != null) { }
        lock (_log) _log.Clear();
        Application.logMessageReceivedThreaded += (message, stack, type) => { lock (_log) _log.Add(message); };
        EngineLoop.SceneBuilder = Scenes.Build;
        EngineLoop.Start("Start");
        Until(() => Count("OnSaveDeckAck") == 1);
        return dataPath;
    }

    public static int Count(string text)
    {
        lock (_log) return _log.Count(line => line.StartsWith(text));
    }

    public static void Until(Func<bool> done)
    {
        var end = DateTime.UtcNow.AddSeconds(15);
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

[Collection("Engine")]
public class LobbyTests
{
    [Fact]
    public void DeckSwapIsKeptAfterANewSignIn()
    {
        string player = Lobby.SignIn();
        var deck = DeckManager.Instance;
        Card owned = deck._listCollectionDeckCard.First(c => !c._dimmed.activeSelf);
        UID chosen = owned.Props._uid, replaced = deck._listBattleDeckCard[0].Props._uid;

        owned.OnClick();
        EngineLoop.Frames(2);
        var detail = Lobby.Find<CardDetailWindow>();
        Assert.True(detail._objectUseButton.activeSelf);
        detail.OnUseCard();
        EngineLoop.Frames(2);
        Assert.True(deck._deckChangeMode);
        deck._willChangeCard.OnClick();
        EngineLoop.Frames(2);
        Assert.False(deck._deckChangeMode);

        owned.OnUseButtonClicked();
        EngineLoop.Frames(2);
        deck._listBattleDeckCard[0].OnClick();
        EngineLoop.Frames(2);
        Assert.Equal(chosen, deck._listBattleDeckCard[0].Props._uid);
        Lobby.Until(() => Lobby.Count("OnSaveDeckAck: True") == 2);

        Lobby.SignIn(player);
        Assert.Equal((int)chosen, MemoryStorage.GetCurrentDeck()[0]);
        Assert.DoesNotContain((int)replaced, MemoryStorage.GetCurrentDeck());
        Assert.Equal(chosen, DeckManager.Instance._listBattleDeckCard[0].Props._uid);
    }

    static ChangeNameWindow OpenChangeName(string name)
    {
        LobbyHandler.Instance.OnOptionButtonClicked();
        EngineLoop.Frames(2);
        Lobby.Find<OptionWindow>().OnChangeNameButtonClicked();
        EngineLoop.Frames(1);
        var window = Lobby.Find<ChangeNameWindow>();
        window.labelNameEdit.text = name;
        window.OnConfirmButtonClicked();
        return window;
    }

    [Fact]
    public void NameChangeIsAcceptedThenRefusedWhenTaken()
    {
        string name = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
        Lobby.SignIn();
        var window = OpenChangeName(name);
        window.OnConfirmButtonClicked();
        Lobby.Until(() => window == null);
        Assert.Equal(1, Lobby.Count("New Name is"));
        Assert.Equal(name, MemoryStorage.Name);
        Assert.False(Lobby.Find<OptionWindow>().changeNameButton.activeSelf);

        Lobby.SignIn();
        window = OpenChangeName(name);
        Lobby.Until(() => !FlagManager.IsWaitingNameAck);
        EngineLoop.Frames(2);
        Assert.True(window != null);
        Assert.NotEqual("", window.labelMessage.text);
        Assert.NotEqual(name, MemoryStorage.Name);

        window.labelNameEdit.text = "";
        window.OnConfirmButtonClicked();
        EngineLoop.Frames(1);
        Assert.True(window == null);
    }

    [Fact]
    public void MenusAndWindowsOpenOnTheirButtonsAndMessages()
    {
        Lobby.SignIn();
        EngineLoop.Call("Toolbar/SHOP", "On_ToolbarButtonClicked", null);
        EngineLoop.Seconds(0.5f);
        Assert.Equal(ToolbarItemButton.E_TOOLBAR_MENU.SHOP, MemoryStorage.LastLobbyScreen);
        Assert.Equal(-1600f, ToolbarManager.Instance.mainCamera.transform.localPosition.x, 1);

        EngineLoop.Key("Escape");
        EngineLoop.Frames(1);
        EngineLoop.Key("Escape");
        EngineLoop.Frames(1);
        Assert.Single(Object.FindObjectsOfType<ExitWindow>());
        Lobby.Find<ExitWindow>().OnCloseButton();
        EngineLoop.Frames(1);
        Assert.Null(Lobby.Find<ExitWindow>());

        var card = DeckManager.Instance._listBattleDeckCard[0];
        card.OnViewButtonClicked();
        EngineLoop.Frames(1);
        var detail = Lobby.Find<CardDetailWindow>();
        Assert.Equal(card._labelName.text, detail._labelName.text);
        Assert.False(detail._objectUseButton.activeSelf);
        Assert.NotEmpty(detail._grid.GetComponentsInChildren<StatItem>(false));

        LobbyHandler.Instance.OnOptionButtonClicked();
        EngineLoop.Frames(1);
        var option = Lobby.Find<OptionWindow>();
        Assert.StartsWith("GUID: ", option.guidLabel.text);
        option.OnBgmButtonClicked();
        Assert.Equal(0, PlayerPrefs.GetInt("OPTION_BGM", 1));

        NotificationCenter.Instance.SendNotification(Message.Change_Name_Button_Clicked);
        Assert.NotNull(Lobby.Find<ChangeNameWindow>());
    }

    [Fact]
    public void BattleButtonStartsTheServerMatchOnce()
    {
        Lobby.SignIn();
        LobbyHandler.Instance.OnBattleButtonClicked();
        LobbyHandler.Instance.OnBattleButtonClicked();
        Lobby.Until(() => EngineLoop.SceneName == "Game01");
        Assert.Equal(GAME_MODE.PVP_AI, MatchInfo._gameMode);
        Assert.Equal(PLAYER_MODE.INPUT, MatchInfo.Me._playerMode);
        Assert.Equal(MemoryStorage.DbId, MatchInfo.Me._dbid);
        Assert.Equal(PLAYER_MODE.AI, MatchInfo.Opponent._playerMode);
        Assert.Equal(Deck.DECK_SIZE, MatchInfo.Opponent._deck.Count);
        Assert.Equal(1, Lobby.Count("OnDispatch Cmd: MatchAck"));
    }

    [Fact]
    public void TrainingButtonStartsALocalMatch()
    {
        Lobby.SignIn();
        LobbyHandler.Instance.OnTrainingButtonClicked();
        EngineLoop.Frame();
        Assert.Equal("Game01", EngineLoop.SceneName);
        Assert.Equal(GAME_MODE.TRAINING, MatchInfo._gameMode);
        Assert.Equal(MemoryStorage.GetCurrentDeck(), Enumerable.Range(0, MatchInfo.Me._deck.Count).Select(i => (int)MatchInfo.Me._deck.Get(i)._uid));
        Assert.Equal(PLAYER_MODE.AI, MatchInfo.Opponent._playerMode);
        Assert.Equal(Deck.DECK_SIZE, MatchInfo.Opponent._deck.Count);
    }

    [Fact]
    public void NotificationCenterDeliversUntilTheObserverIsRemoved()
    {
        EngineLoop.Reset();
        var center = new GameObject("NotificationCenter").AddComponent<NotificationCenter>();
        var got = new List<object>();
        NotificationCenter.Observer observer = n => got.Add(n.userInfo["v"]);
        center.AddObserver(observer, "M");

        center.PostNotification("M", new Dictionary<string, object> { { "v", 1 } });
        Assert.Empty(got);
        EngineLoop.Frame();
        center.SendNotification("M", new Dictionary<string, object> { { "v", 2 } });
        center.SendNotification("Other", new Dictionary<string, object> { { "v", 3 } });
        Assert.Equal(new object[] { 1, 2 }, got);

        center.RemoveObserver(observer);
        center.SendNotification("M", new Dictionary<string, object> { { "v", 4 } });
        Assert.Equal(2, got.Count);
    }

    [Fact]
    public void DeckLoadsTheStoredDeckAndReplacesCards()
    {
        EngineLoop.Reset();
        Assert.True(Stat.LoadData(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "balance.bytes"))));
        var data = new GameData { Nation = Nation.USA };
        data.DeckUSA.AddRange(new[] { (int)UID.US_M10, (int)UID.US_Infantry });
        MemoryStorage.SetGameData(data);

        Deck deck = Deck.LoadBattleDeck();
        Assert.Equal(2, deck.Count);
        Assert.True(deck.Contains(UID.US_M10));
        Assert.Equal(UID.US_Infantry, deck.Get(1)._uid);

        deck.Replace(UID.US_M10, UID.US_M26, 1);
        deck.CreatePropsMap();
        Assert.False(deck.Contains(UID.US_M10));
        Assert.Equal(UID.US_M26, deck.Get(0)._uid);
    }
}
