/*
 * Loads each grade's gold unit price and daily limit from a JSON array into a static lookup keyed
 * by CardGrade.
 */
using System;
using System.Collections.Generic;
using MiniCombatProtocol;
using Zallelor;

namespace MiniCombatServer.CommonData
{
    public class CardGradeInfo
    {
        public CardGrade Grade;
        public int UnitPriceGold;
        public int DailyMaxCount;
    }


    public static class CardGradeInfoTable
    {
        static Dictionary<CardGrade, CardGradeInfo> table = new Dictionary<CardGrade, CardGradeInfo>();

        public static void Initialize(JNode node)
        {
            table.Clear();

            for (int i = 0; i < node.GetArraySize(); i++)
            {
                var item = node.GetArrayItem(i);
                var info = new CardGradeInfo();
                // Enum.Parse needs the exact member name and throws on any other text.
                info.Grade = (CardGrade)Enum.Parse(typeof(CardGrade), item.GetNode("/grade").GetStringValue());
                info.UnitPriceGold = item.GetNode("/unitPriceGold").GetIntValue();
                info.DailyMaxCount = item.GetNode("/dailyMaxCount").GetIntValue();

                table.Add(info.Grade, info);
            }
        }

        public static CardGradeInfo Get(CardGrade grade)
        {
            // Throws KeyNotFoundException for a grade with no row.
            return table[grade];
        }
    }

}
