/*
 * Loads player level rows from a JSON array into a static lookup keyed by level, replacing any
 * earlier contents.
 */
using System.Collections.Generic;
using Zallelor;

namespace MiniCombatServer.CommonData
{
    public static class PlayerLevelUpTable
    {        
        private static Dictionary<int, LevelInfo> table = new Dictionary<int, LevelInfo>();
        
        public static void Initialize(JNode node)
        {
            table.Clear();
            
            for (int i = 0; i < node.GetArraySize(); i++) {
                var item = node.GetArrayItem(i);

                var info = new LevelInfo();
                info.Level = item.GetNode("/level").GetIntValue();
                info.Exp = item.GetNode("/exp").GetIntValue();
                info.HeadquarterHp = item.GetNode("/headquarterHp").GetIntValue();
				info.DefenceHp = item.GetNode("/defenceHp").GetIntValue();
                // Gold and gem come from the nested reward object of each row.
                info.Gold = item.GetNode("/reward/gold").GetIntValue();
                info.Gem = item.GetNode("/reward/gem").GetIntValue();

                table.Add(info.Level, info);
            }
        }

        public static LevelInfo Get(int level)
        {
            // Throws KeyNotFoundException for a level with no row, e.g. one past the highest
            // level.
            return table[level];
        }
    }
}
