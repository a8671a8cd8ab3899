/*
 * Holds arena rows read from a JSON array, keyed by level, and picks the arena matching an Elo
 * rating.
 */
using System.Collections.Generic;
using Zallelor;

namespace MiniCombatServer.CommonData
{
    public class ArenaInfo
    {
        public int Level;
        public string Name;
        public string Image;
        public int Elo;
        public int Gold;
    }

    public static class ArenaInfoTable
    {
        static Dictionary<int, ArenaInfo> table = new Dictionary<int, ArenaInfo>();

        public static void Initialize(JNode node)
        {
            // Clearing first lets Initialize be called again to replace the table; a repeated
            // level throws from Dictionary.Add.
            table.Clear();

            for (int i = 0; i < node.GetArraySize(); i++)
            {
                var item = node.GetArrayItem(i);

                ArenaInfo info = new ArenaInfo();
                info.Level = item.GetNode("/level").GetIntValue();
                info.Name = item.GetNode("/name").GetStringValue();
                info.Image = item.GetNode("/image").GetStringValue();
                info.Elo = item.GetNode("/elo").GetIntValue();
                info.Gold = item.GetNode("/gold").GetIntValue();

                table.Add(info.Level, info);
            }
        }

        /// <summary>
        /// Returns the first entry, in enumeration order, whose Elo is strictly above the rating;
        /// e.g. with thresholds 400, 800, 1200 a rating of 500 gets the 800 arena. If none is
        /// above, it looks up the key equal to the row count, which is the last arena only when
        /// levels run 1 to N.
        /// </summary>
        public static ArenaInfo GetByElo(int elo)
        {
            foreach (var kv in table)
            {
                if (kv.Value.Elo > elo)
                {
                    return kv.Value;
                }
            }

            return table[table.Count];
        }
    }

}
