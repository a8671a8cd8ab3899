/*
 * Static lookups for the card shop and for display colors. CardShopTable loads shop entries with
 * their gold costs from a JSON array and returns null for unknown ids. The three color classes
 * turn CardGrade or CrateId values into Unity colors for grade text, grade backgrounds and crates.
 */
using System.Collections.Generic;
using Zallelor;
using UnityEngine;
using MiniCombatProtocol;

namespace MiniCombatServer.CommonData
{
	public class CardShopItem
	{
		public string Id { get; set; }
		/// <summary>
		/// Gold costs keyed by position in the JSON costGold array, starting at 0.
		/// </summary>
		public Dictionary<int, int> CostGold {get;set;}
	}

	public static class CardShopTable
	{
		static Dictionary<string, CardShopItem> table = new Dictionary<string, CardShopItem>();
		
		public static void Initialize(JNode node)
		{
			table.Clear();
			
			for (int i = 0; i < node.GetArraySize(); i++) {
				var item = node.GetArrayItem(i);
				
				var info = new CardShopItem();
				info.Id = item.GetNode("/id").GetStringValue();

				var costGoldNode = item.GetNode("/costGold");
				info.CostGold = new Dictionary<int, int>();
				for(int index = 0; index < costGoldNode.GetArraySize(); index++)
				{
					int cost = costGoldNode.GetArrayItem(index).GetIntValue();
					// Keys are array positions, e.g. costs [10, 20, 40] become 0→10, 1→20, 2→40.
					info.CostGold.Add(index, cost);
				}

				table.Add(info.Id, info);
			}
		}

		public static CardShopItem Get(string id)
		{
			// Returns null rather than throwing, so callers must check the result.
			if(table.ContainsKey(id))
				return table[id];

			return null;
		}
	}

    public static class CardGradeColor
    {
        /// <summary>
        /// Fields are public, static and writable, so an assignment changes what GetColor returns
        /// everywhere.
        /// </summary>
        public static Color None = Color.white;
        public static Color Normal = Color.white;
        /// <summary>
        /// Channels are given in 0–255 and divided by 255 for Unity's 0–1 range; 240/255 is about
        /// 0.94.
        /// </summary>
        public static Color Rare = new Color(240f / 255f, 169f / 255f, 51f / 255f);
        public static Color Epic = new Color(249f / 255f, 139f / 255f, 249f / 255f);
        public static Color Legendary = new Color(21f / 255f, 255f / 255f, 90f / 255f);
		public static Color Artifact = Color.yellow;

        public static Color GetColor(CardGrade grade)
        {
            switch (grade)
            {
                case CardGrade.Normal:
                    return Normal;
                case CardGrade.Rare:
                    return Rare;
                case CardGrade.Epic:
                    return Epic;
                case CardGrade.Legendary:
                    return Legendary;
				case CardGrade.Artifact:
					return Artifact;
                default:
                    // Grades without a case, including None, get white.
                    return None;
            }
        }
    }

    public static class CardGradeBgColor
    {
        /// <summary>
        /// Unlike CardGradeColor, the fallback here is gray.
        /// </summary>
        public static Color None = Color.gray;
        public static Color Normal = Color.white;
		public static Color Rare = new Color(230f / 255f, 66f / 255f, 28f / 255f);
        public static Color Epic = new Color(230f / 255f, 23f / 255f, 230f / 255f);
        public static Color Legendary = new Color(21f / 255f, 255f / 255f, 90f / 255f);
		public static Color Artifact = Color.yellow;

        public static Color GetColor(CardGrade grade)
        {
            switch (grade)
            {
                case CardGrade.Normal:
                    return Normal;
                case CardGrade.Rare:
                    return Rare;
                case CardGrade.Epic:
                    return Epic;
                case CardGrade.Legendary:
                    return Legendary;
				case CardGrade.Artifact:
					return Artifact;
                default:
                    return None;
            }
        }
    }

    public static class CrateColor
    {
        public static Color None = Color.gray;
        public static Color Normal = Color.white;
        public static Color Rare = new Color(230f / 255f, 66f / 255f, 28f / 255f);
        public static Color Epic = new Color(230f / 255f, 23f / 255f, 230f / 255f);
        public static Color Legendary = new Color(21f / 255f, 255f / 255f, 90f / 255f);
        public static Color Artifact = Color.yellow;

        /// <summary>
        /// Free, Win, Bronze, Silver and Gold crates all share the Normal color; unlisted ids get
        /// gray.
        /// </summary>
        public static Color GetColor(CrateId id)
        {
            switch (id)
            {
                case CrateId.Free:
                    return Normal;
                case CrateId.Win:
                    return Normal;
                case CrateId.Bronze:
                    return Normal;
                case CrateId.Silver:
                    return Normal;
                case CrateId.Gold:
                    return Normal;
                case CrateId.Rare:
                    return Rare;
                case CrateId.Epic:
                    return Epic;
                case CrateId.Legendary:
                    return Legendary;
                case CrateId.Artifact:
                    return Artifact;
                default:
                    return None;
            }
        }
    }
}
