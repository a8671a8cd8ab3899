/*
 * Reports player and purchase events to Unity Analytics. UserSegment sets the gender and
 * birth-year user attributes. Every other method that sends something builds a dictionary of
 * string keys to values and passes it to Analytics.CustomEvent under one of the fixed event names
 * below. Most of them tag the event with the player's DbId and read other values, such as nation,
 * arena or gold, from MemoryStorage at the moment of the call. The event therefore reflects
 * whatever state is stored at that instant.
 */
using game;
using MiniCombatProtocol;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public static class AnalyticsEvents
{
    /// <summary>
    /// Event names passed as the first argument of CustomEvent; each sending method uses exactly
    /// one of them.
    /// </summary>
    static readonly string _BattleStart = "BattleStart";
    static readonly string _TrainingStart = "TrainingStart";
    static readonly string _ReplayView = "ReplayView";
    static readonly string _StartScene = "StartScene";
    static readonly string _MainMenu = "MainMenu";
    static readonly string _PurchaseCard = "PurchaseCard";
    static readonly string _PurchaseGold = "PurchaseGold";
    static readonly string _PurchaseGem = "PurchaseGem";
    static readonly string _PlayerLevelUp = "PlayerLevelUp";
    static readonly string _CardUpGrade = "CardUpGrade";

    public static void UserSegment(Gender gender, int birthYear)
    {
        Analytics.SetUserGender(gender);
        Analytics.SetUserBirthYear(birthYear);
    }

    /// <summary>
    /// The type is sent as its enum name, so a CleanStart or Restore value arrives as that text.
    /// </summary>
    public static void StartScene(StartScene type)
    {
        var data = new Dictionary<string, object>()
        {
            { "type", type.ToString() }
        };
        Analytics.CustomEvent(_StartScene, data);
    }

    public static void ReplayView(ReplaySummary summary)
    {
        // The local player's side is found by matching DbId against sides[0] only. If that does
        // not match, sides[1] is taken as the player's, so a replay where neither side matches is
        // reported from sides[1]'s view. The summary needs at least two sides.
        ReplaySummary.Side mySide = (MemoryStorage.DbId == summary.sides[0].dbid) ? summary.sides[0] : summary.sides[1];
        // The opponent is the other side.
        ReplaySummary.Side opponentSide = (mySide == summary.sides[0]) ? summary.sides[1] : summary.sides[0];
       
        var data = new Dictionary<string, object>()
        {
            {"id", MemoryStorage.DbId },
            {"index", summary.replayNo },
            {"myNnation", mySide.nation.ToString() },
            {"myArena", mySide.level },
            {"opponentNation", opponentSide.nation.ToString() },
            {"opponentArena", opponentSide.level }
        };
        Analytics.CustomEvent(_ReplayView, data);
    }

    public static void BattleStart(bool isAI)
    {
        // The wait value is the whole seconds elapsed since MatchReqTime, measured against UtcNow
        // and truncated by the int cast: a request made 12.8 s earlier gives 12. MatchReqTime must
        // hold a UTC time for this difference to mean anything.
        var data = new Dictionary<string, object>()
        {
            { "id", MemoryStorage.DbId },
            { "wait", (int)System.DateTime.UtcNow.Subtract(MemoryStorage.MatchReqTime).TotalSeconds },
            { "nation", MemoryStorage.Nation.ToString() },
            { "AI", isAI }
        };
        Analytics.CustomEvent(_BattleStart, data);
    }

    public static void TrainingStart()
    {
        var data = new Dictionary<string, object>()
        {
            { "id", MemoryStorage.DbId },
            { "nation", MemoryStorage.Nation.ToString() },
            { "arena", MemoryStorage.GetArena().Level },
        };
        Analytics.CustomEvent(_TrainingStart, data);
    }

    public static void MainMenu(ToolbarItemButton.E_TOOLBAR_MENU menu)
    {
        var data = new Dictionary<string, object>()
        {
            { "id", MemoryStorage.DbId },
            { "menu", menu.ToString() }
        };
        Analytics.CustomEvent(_MainMenu, data);
    }

    /// <summary>
    /// The card is logged by casting its Id to UID and using UID's ToString, not the raw numeric
    /// Id.
    /// </summary>
    public static void PurchaseCard(MiniCombatProtocol.Card card)
    {
        var data = new Dictionary<string, object>()
        {
            { "id", MemoryStorage.DbId },
            { "card", ((UID)card.Id).ToString() },
            { "gold", 0 },
        };
        Analytics.CustomEvent(_PurchaseCard, data);
    }

    public static void PurchaseCrate()
    {
    }

    /// <summary>
    /// currentGold is read from MemoryStorage when the event is sent, not taken from the purchase
    /// itself.
    /// </summary>
    public static void PurchaseGold(string goldId)
    {
        var data = new Dictionary<string, object>()
        {
            { "id", MemoryStorage.DbId },
            { "goldId", goldId },
            { "currentGold", MemoryStorage.Gold },
        };
        Analytics.CustomEvent(_PurchaseGold, data);
    }

    public static void PurchaseGem(string productId)
    {
        var data = new Dictionary<string, object>()
        {
            { "id", MemoryStorage.DbId },
            { "productId", productId },
        };
        Analytics.CustomEvent(_PurchaseGem, data);
    }

    public static void PlayerLevelUp()
    {
        var data = new Dictionary<string, object>()
        {
            { "id", MemoryStorage.DbId },
            { "currentGold", MemoryStorage.Gold },
        };
        Analytics.CustomEvent(_PlayerLevelUp, data);
    }

    public static void CardUpGrade(UID uid)
    {
        var data = new Dictionary<string, object>()
        {
            { "id", MemoryStorage.DbId },
            { "uid", uid.ToString() },
            { "currentGold", MemoryStorage.Gold },
        };
        Analytics.CustomEvent(_CardUpGrade, data);
    }
}
