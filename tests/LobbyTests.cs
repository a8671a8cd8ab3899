/*
 * Drives the lobby by calling its UI handlers directly, as a click would. Between calls it steps
 * the engine with EngineLoop so that a window opened by one call exists before Harness.Find looks
 * it up. Results are read back from MemoryStorage, PlayerPrefs, Harness.Count of logged lines and
 * the live objects themselves. Most tests start with Harness.SignIn. The last two instead call
 * EngineLoop.Reset and build only the piece under test, without signing in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using game;
using MiniCombatProtocol;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class LobbyTests
{
    [Fact]
    public void DeckSwapIsKeptAfterANewSignIn()
    {
        string player = Harness.SignIn();
        var deck = DeckManager.Instance;
        // A collection card whose dimmed overlay is hidden is taken as owned. First throws if
        // there is none, which fails the test at once.
        Card owned = deck._listCollectionDeckCard.First(c => !c._dimmed.activeSelf);
        UID chosen = owned.Props._uid, replaced = deck._listBattleDeckCard[0].Props._uid;

        owned.OnClick();
        EngineLoop.Frames(2);
        var detail = Harness.Find<CardDetailWindow>();
        Assert.True(detail._objectUseButton.activeSelf);
        detail.OnUseCard();
        EngineLoop.Frames(2);
        Assert.True(deck._deckChangeMode);
        // Clicking the card waiting to be swapped leaves change mode with no swap made, so the
        // deck is still unchanged when the second route below starts.
        deck._willChangeCard.OnClick();
        EngineLoop.Frames(2);
        Assert.False(deck._deckChangeMode);

        // This time the card's own use button enters change mode directly, and clicking battle
        // slot 0 puts the chosen card there.
        owned.OnUseButtonClicked();
        EngineLoop.Frames(2);
        deck._listBattleDeckCard[0].OnClick();
        EngineLoop.Frames(2);
        Assert.Equal(chosen, deck._listBattleDeckCard[0].Props._uid);
        // Waits until the save acknowledgement has been logged twice, so the saved deck is settled
        // before the same player signs in again.
        Harness.Until(() => Harness.Count("OnSaveDeckAck: True") == 2);

        // Signing in again as the same player rebuilds the lobby. The checks then read the deck
        // from storage and from the new DeckManager, not from the objects of the first session.
        Harness.SignIn(player);
        Assert.Equal((int)chosen, MemoryStorage.GetCurrentDeck()[0]);
        Assert.DoesNotContain((int)replaced, MemoryStorage.GetCurrentDeck());
        Assert.Equal(chosen, DeckManager.Instance._listBattleDeckCard[0].Props._uid);
    }

    static ChangeNameWindow OpenChangeName(string name)
    {
        LobbyHandler.Instance.OnOptionButtonClicked();
        EngineLoop.Frames(2);
        Harness.Find<OptionWindow>().OnChangeNameButtonClicked();
        EngineLoop.Frames(1);
        var window = Harness.Find<ChangeNameWindow>();
        window.labelNameEdit.text = name;
        window.OnConfirmButtonClicked();
        return window;
    }

    [Fact]
    public void NameChangeIsAcceptedThenRefusedWhenTaken()
    {
        // The name is "P" plus the first 8 of the Guid's 32 hex digits, making it unlikely to be
        // taken when the test starts, so the first change is expected to succeed.
        string name = "P" + Guid.NewGuid().ToString("N").Substring(0, 8);
        Harness.SignIn();
        var window = OpenChangeName(name);
        // A second confirm while the first is pending must not rename twice, since the count below
        // expects the log line exactly once.
        window.OnConfirmButtonClicked();
        // The Unity == operator makes a destroyed window compare equal to null, so this waits for
        // the window to close itself.
        Harness.Until(() => window == null);
        Assert.Equal(1, Harness.Count("New Name is"));
        Assert.Equal(name, MemoryStorage.Name);
        Assert.False(Harness.Find<OptionWindow>().changeNameButton.activeSelf);

        // SignIn without a player gives another account, which then asks for the name the first
        // one just took.
        Harness.SignIn();
        window = OpenChangeName(name);
        // Waits for the reply to clear the waiting flag, then allows two frames for the window to
        // show the refusal message.
        Harness.Until(() => !FlagManager.IsWaitingNameAck);
        EngineLoop.Frames(2);
        Assert.True(window != null);
        Assert.NotEqual("", window.labelMessage.text);
        Assert.NotEqual(name, MemoryStorage.Name);

        // Confirming an empty name closes the window within one frame, checked again through
        // Unity's null comparison.
        window.labelNameEdit.text = "";
        window.OnConfirmButtonClicked();
        EngineLoop.Frames(1);
        Assert.True(window == null);
    }

    [Fact]
    public void MenusAndWindowsOpenOnTheirButtonsAndMessages()
    {
        Harness.SignIn();
        EngineLoop.Call("Toolbar/SHOP", "On_ToolbarButtonClicked", null);
        EngineLoop.Seconds(0.5f);
        Assert.Equal(ToolbarItemButton.E_TOOLBAR_MENU.SHOP, MemoryStorage.LastLobbyScreen);
        // The shop screen is reached by moving the UI camera to local x = -1600. Precision 1
        // compares both values after rounding to one decimal place.
        Assert.Equal(-1600f, ToolbarManager.Instance.mainCamera.transform.localPosition.x, 1);

        EngineLoop.Key("Escape");
        EngineLoop.Frames(1);
        EngineLoop.Key("Escape");
        EngineLoop.Frames(1);
        // After the two Escape presses there must be exactly one ExitWindow, so a press may not
        // stack a second copy.
        Assert.Single(Object.FindObjectsOfType<ExitWindow>());
        Harness.Find<ExitWindow>().OnCloseButton();
        EngineLoop.Frames(1);
        Assert.Null(Harness.Find<ExitWindow>());

        var card = DeckManager.Instance._listBattleDeckCard[0];
        card.OnViewButtonClicked();
        EngineLoop.Frames(1);
        var detail = Harness.Find<CardDetailWindow>();
        Assert.Equal(card._labelName.text, detail._labelName.text);
        // Viewed from a battle deck slot, the detail window hides its use button, unlike the owned
        // collection card in the first test.
        Assert.False(detail._objectUseButton.activeSelf);
        Assert.NotEmpty(detail._grid.GetComponentsInChildren<StatItem>(false));

        LobbyHandler.Instance.OnOptionButtonClicked();
        EngineLoop.Frames(1);
        var option = Harness.Find<OptionWindow>();
        Assert.StartsWith("GUID: ", option.guidLabel.text);
        option.OnBgmButtonClicked();
        // The default of 1 makes a missing key fail the check. Only a stored 0 shows that the
        // button turned BGM off.
        Assert.Equal(0, PlayerPrefs.GetInt("OPTION_BGM", 1));

        // SendNotification delivers during the call, so the window exists without stepping a
        // frame.
        NotificationCenter.Instance.SendNotification(Message.Change_Name_Button_Clicked);
        Assert.NotNull(Harness.Find<ChangeNameWindow>());

        EngineLoop.Call("Shop/Chest_Bronze", "On_ShopChestItemButtonClicked", null);
        EngineLoop.Frames(1);
        Assert.Equal(MiniCombatServer.CommonData.CrateInfoTable.Get(CrateId.Bronze).Gold.ToString(), Harness.Find<PurchaseChestWindow>()._labelCoinValue.text);
    }

    [Fact]
    public void NotificationCenterDeliversUntilTheObserverIsRemoved()
    {
        EngineLoop.Reset();
        var center = new GameObject("NotificationCenter").AddComponent<NotificationCenter>();
        var got = new List<object>();
        NotificationCenter.Observer observer = n => got.Add(n.userInfo["v"]);
        center.AddObserver(observer, "M");

        // PostNotification is queued: nothing arrives until the next engine frame.
        // SendNotification below is delivered at once, in order, giving 1 then 2.
        center.PostNotification("M", new Dictionary<string, object> { { "v", 1 } });
        Assert.Empty(got);
        EngineLoop.Frame();
        center.SendNotification("M", new Dictionary<string, object> { { "v", 2 } });
        // An observer gets only the names it was added for, so 3 never arrives.
        center.SendNotification("Other", new Dictionary<string, object> { { "v", 3 } });
        Assert.Equal(new object[] { 1, 2 }, got);

        center.RemoveObserver(observer);
        center.SendNotification("M", new Dictionary<string, object> { { "v", 4 } });
        Assert.Equal(2, got.Count);

        // An observer that removes itself in its callback does not make the next one miss it.
        NotificationCenter.Observer once = null;
        // Setting once to null first lets the lambda refer to itself when it removes itself during
        // delivery.
        once = n => center.RemoveObserver(once);
        center.AddObserver(once, "M");
        center.AddObserver(observer, "M");
        center.SendNotification("M", new Dictionary<string, object> { { "v", 5 } });
        Assert.Equal(new object[] { 1, 2, 5 }, got);
    }

    [Fact]
    public void DeckLoadsTheStoredDeckAndReplacesCards()
    {
        EngineLoop.Reset();
        // The Assert fails here if LoadData reports false for balance.bytes copied next to the
        // test binaries, before any deck call runs.
        Assert.True(Stat.LoadData(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "balance.bytes"))));
        var data = new GameData { Nation = Nation.USA };
        data.DeckUSA.AddRange(new[] { (int)UID.US_M10, (int)UID.US_Infantry });
        // Only DeckUSA is filled and Nation is USA, so the loaded deck is expected to hold those
        // two ids in order, with US_Infantry at index 1.
        MemoryStorage.SetGameData(data);

        Deck deck = Deck.LoadBattleDeck();
        Assert.Equal(2, deck.Count);
        Assert.True(deck.Contains(UID.US_M10));
        Assert.Equal(UID.US_Infantry, deck.Get(1)._uid);

        // CreatePropsMap runs before the lookups. The checks expect US_M26 at index 0, where
        // US_M10 stood, and no US_M10 left.
        deck.Replace(UID.US_M10, UID.US_M26, 1);
        deck.CreatePropsMap();
        Assert.False(deck.Contains(UID.US_M10));
        Assert.Equal(UID.US_M26, deck.Get(0)._uid);
    }
}
