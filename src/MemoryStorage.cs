/*
 * Holds the session state of the signed-in player in static members. The properties and methods
 * that forward to GameData need SetGameData called first. Two timers each store a duration and an
 * absolute UTC deadline computed when the value is assigned, and the Get…Time methods return the
 * time left until that deadline. Inventory and deck lookups pick the USA or DEU collection by the
 * current Nation. A separate string dictionary gives free key-value storage.
 */
using System;
using System.Collections.Generic;
using MiniCombatProtocol;
using MiniCombatServer.CommonData;

public static class MemoryStorage
{
    public static GameData data;
    private static Dictionary<string, string> dic = new Dictionary<string, string>();
    private static string userid;
    private static TimeSpan unitRefresh;
    private static TimeSpan subscription;
    private static DateTime SetUnitRefreshTime;
    private static DateTime SetSubscriptionTime;

    static MemoryStorage()
    {
        LastLobbyScreen = ToolbarItemButton.E_TOOLBAR_MENU.BATTLE;
    }

    public static long DbId
    {
        get { return data.DbId; }
    }

    public static int Gold
    {
        set { data.Gold = value; }
        get { return data.Gold; }
    }

    public static int Elo
    {
        set { data.Elo = value; }
        get { return data.Elo; }
    }

    public static string Name
    {
        set { data.Name = value; }
        get { return data.Name; }
    }

    public static TimeSpan SubscriptionTimeSpan
    {
        set
        {
            subscription = value;
            // The deadline is now plus the span. For example, setting 30 minutes at 12:00 UTC
            // gives a 12:30 deadline, so GetSubscriptionTime returns 20 minutes at 12:10 and goes
            // negative after 12:30.
            SetSubscriptionTime = DateTime.UtcNow.Add(subscription);
        }
        get
        {
            return subscription;
        }
    }

    public static TimeSpan UnitRefreshTimeSpan
    {
        set
        {
            unitRefresh = value;
            // Uses the same scheme as the subscription deadline, read back through
            // GetRemainUnitRefreshTime.
            SetUnitRefreshTime = DateTime.UtcNow.Add(unitRefresh);
        }
        get
        {
            return unitRefresh;
        }
    }

    public static TimeSpan DailyRefresh { get; set; }

    public static ArenaInfo GetArena()
    {
        // The arena is looked up from the current Elo on every call, so it follows Elo changes
        // without cached state.
        return ArenaInfoTable.GetByElo(data.Elo);
    }

    public static string Userid
    {
        // Surrounding whitespace is trimmed, so " abc " is stored as "abc". A null value throws.
        set { userid = value.Trim(); }
        get
        {
            return userid;
        }
    }

    public static Nation Nation
    {
        get { return data.Nation; }
    }

    public static TimeSpan GetRemainUnitRefreshTime()
    {
        return SetUnitRefreshTime - DateTime.UtcNow;
    }

    public static TimeSpan GetSubscriptionTime()
    {
        return SetSubscriptionTime - DateTime.UtcNow;
    }

    public static bool GetEventFlag(EventFlag flag)
    {
        return data.EventFlag.GetValue((int)flag);
    }

    public static void SetEventFlag(EventFlag flag)
    {
        data.EventFlag.SetValue((int)flag);
    }

    public static int ReplayNo { get; set; }

    public static void SetGameData(GameData data)
    {
        MemoryStorage.data = data;
    }

    public static void SetValue(string key, string value)
    {
        // The indexer overwrites any existing value for the key.
        dic[key] = value;
    }

    public static string GetValue(string key)
    {
        // Throws KeyNotFoundException for a key never passed to SetValue.
        return dic[key];
    }

    public static Dictionary<int, MiniCombatProtocol.Card> GetInventory()
    {
        // Only USA and DEU have collections; any other Nation throws.
        switch (data.Nation)
        {
            case Nation.USA:
                return data.InventoryUSA;
            case Nation.DEU:
                return data.InventoryDEU;
            default:
                throw new Exception("Invalid nation: " + data.Nation);
        }
    }

    public static List<int> GetCurrentDeck()
    {
        switch (data.Nation)
        {
            case Nation.USA:
                return data.DeckUSA;
            case Nation.DEU:
                return data.DeckDEU;
            default:
                throw new Exception("Invalid nation: " + data.Nation);
        }
    }

    public static void SetNation(Nation nation)
    {
        data.Nation = nation;
    }

    public static List<int> GetDeckUSA()
    {
        return data.DeckUSA;
    }

    public static List<int> GetDeckDEU()
    {
        return data.DeckDEU;
    }

    public static ToolbarItemButton.E_TOOLBAR_MENU LastLobbyScreen { get; set; }

    public static DateTime MatchReqTime { get; set; }

    public static bool IsSubscription
    {
        get
        {
            // True only while the subscription deadline lies ahead. Before SubscriptionTimeSpan is
            // ever assigned, the deadline is DateTime.MinValue and this is false.
            return GetSubscriptionTime().TotalSeconds > 0;
        }
        set
        {
            
        }
    }
}
