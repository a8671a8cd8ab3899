/*
 * Loads card upgrade costs per grade and level from JSON into nested dictionaries, grade name then
 * level, each level holding exp, card count and gold. GetUpgradeData reads one level and returns
 * null when the grade or level is absent.
 */
using System.Collections.Generic;
using MiniCombatProtocol;
using Zallelor;

namespace MiniCombatServer.CommonData
{
    public class CardUpGradeItem
    {
        public class CardUpGradeData
        {
            public int Level { get; set; }
            public int Exp { get; set; }
            public int Count { get; set; }
            public int Gold { get; set; }
        }

        /// <summary>
        /// Grade name as written in the JSON; it must equal a CardGrade member name for
        /// GetUpgradeData to find it.
        /// </summary>
        public string Grade { get; set; }

        public Dictionary<int, CardUpGradeData> LevelTable { get; set;}
    }

    public static class CardUpGradeTable
    {
        static Dictionary<string, CardUpGradeItem> table = new Dictionary<string, CardUpGradeItem>();

        public static void Initialize(JNode node)
        {
            table.Clear();

            for (int i = 0; i < node.GetArraySize(); i++)
            {
                var item = node.GetArrayItem(i);

                var info = new CardUpGradeItem();
                info.Grade = item.GetNode("/grade").GetStringValue();

                var levelTable = new Dictionary<int, CardUpGradeItem.CardUpGradeData>();
                var tableNode = item.GetNode("/table");
                for (int j = 0; j < tableNode.GetArraySize(); j++)
                {
                    var levelNode = tableNode.GetArrayItem(j);
                    int level = levelNode.GetNode("/level").GetIntValue();
                    int exp = levelNode.GetNode("/exp").GetIntValue();
                    int gold = levelNode.GetNode("/gold").GetIntValue();
                    int count = levelNode.GetNode("/count").GetIntValue();
                    var data = new CardUpGradeItem.CardUpGradeData();
                    data.Level = level;
                    data.Exp = exp;
                    data.Gold = gold;
                    data.Count = count;
                    // Keyed by the JSON level value, not the array position; a repeated level
                    // throws.
                    levelTable.Add(level, data);
                }
                
                info.LevelTable = levelTable;
                table.Add(info.Grade, info);
            }
        }

        public static CardUpGradeItem.CardUpGradeData GetUpgradeData(int grade, int level)
        {
            // The int becomes the enum's name, e.g. the value of CardGrade.Rare gives "Rare"; a
            // number with no named member gives its digits and finds no row.
            string key = ((CardGrade)grade).ToString();
            if (table.ContainsKey(key) == false) 
                return null;

            var info = table[key];
            if (info.LevelTable.ContainsKey(level) == false)
                return null;

            return info.LevelTable[level];
        }
    }
}
