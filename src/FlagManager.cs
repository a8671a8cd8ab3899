/// <summary>
/// Static switches shared across the program. IsFirst starts true from the static constructor, and
/// the nine IsWaiting…Ack flags start false. Initialize sets all nine IsWaiting flags back to false
/// and leaves IsFirst as it is.
/// </summary>
public static class FlagManager
{
    static FlagManager()
    {
        IsFirst = true;        
    }

    public static bool IsFirst { get; set; }
    public static bool IsWaitingTrainingAck { get; set; }
    public static bool IsWaitingBattleAck { get; set; }
    public static bool IsWaitingBuyCardAck { get; set; }
    public static bool IsWaitingCardUpgradeAck { get; set; }
    public static bool IsWaitingBuyCrateAck { get; set; }
    public static bool IsWaitingBuyGoldAck { get; set; }
    public static bool IsWaitingPurchaseAck { get; set; }
    public static bool IsWaitingUnitRefreshAck { get; set; }
    public static bool IsWaitingNameAck { get; set; }

    /// <summary>
    /// Because the static constructor runs only once, IsFirst can become true again only by setting
    /// it directly.
    /// </summary>
    public static void Initialize()
    {
        IsWaitingTrainingAck = false;
        IsWaitingBattleAck = false;
        IsWaitingBuyCardAck = false;
        IsWaitingCardUpgradeAck = false;
        IsWaitingBuyCrateAck = false;
        IsWaitingBuyGoldAck = false;
        IsWaitingPurchaseAck = false;
        IsWaitingUnitRefreshAck = false;
        IsWaitingNameAck = false;
    }
}
