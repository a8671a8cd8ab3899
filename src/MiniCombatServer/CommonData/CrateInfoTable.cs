/*
 * Loads crate definitions from a JSON array into a lookup keyed by CrateId, each with gem cost,
 * gold, hours, image and how many cards of each grade it gives.
 */
using System;
using System.Collections.Generic;
using Zallelor;
using MiniCombatProtocol;

namespace MiniCombatServer.CommonData
{
    public class CrateInfo
    {
        public CrateId Id;
        public int CostGem;
        public int Gold;
        public int Hours;
        public string Image;
        /// <summary>
        /// Card count per grade, filled during Initialize.
        /// </summary>
        public Dictionary<CardGrade, int> cards = new Dictionary<CardGrade, int>();
    }

    public static class CrateInfoTable
    {
        static Dictionary<CrateId, CrateInfo> table = new Dictionary<CrateId, CrateInfo>();

        public static void Initialize(JNode node)
        {
            table.Clear();

            for (int i = 0; i < node.GetArraySize(); i++)
            {
                var item = node.GetArrayItem(i);

                var info = new CrateInfo();
                info.Id = (CrateId)Enum.Parse(typeof(CrateId), item.GetNode("/id").GetStringValue());

                info.Hours = item.GetNode("/hours").GetIntValue();
                info.CostGem = item.GetNode("/costGem").GetIntValue();
                info.Gold = item.GetNode("/gold").GetIntValue();

                info.Image = item.GetNode("/image").GetStringValue();

                var cardsNode = item.GetNode("/cards");
                for(int j = 0 ; j < cardsNode.GetArraySize() ; ++j)
                {
                    var cardItem = cardsNode.GetArrayItem(j);
                    // Grade text must be an exact CardGrade name, and a grade listed twice in one
                    // crate throws.
                    info.cards.Add((CardGrade)Enum.Parse(typeof(CardGrade), cardItem.GetNode("grade").GetStringValue()),cardItem.GetNode("count").GetIntValue());
                }

                table.Add(info.Id, info);
            }
        }

        public static CrateInfo Get(CrateId id)
        {
            // Throws KeyNotFoundException for a crate id with no row.
            return table[id];
        }
    }

}
