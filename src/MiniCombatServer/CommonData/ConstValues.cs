/*
 * Fixed tuning numbers as static fields: deck size, free inventory slots, buffer size, match wait
 * and range, unit refresh interval and cost, and ad gold.
 */
namespace MiniCombatServer.CommonData
{
    public class ConstValues
    {
        public static readonly int DeckCount = 8;
        public static readonly int MaxFreeInventory = 12;
        public static readonly int DefaultMemorySize = 4096;
        public static readonly int MatchWaitingSeconds = 5;
        public static readonly int MatchRange = 300;

        public static readonly int UnitRefreshDays = 3;
        public static readonly int UnitRefreshGold = 20;

        public static readonly int AdvertisementGold = 5;
    }
}
