/*
 * Loads gold shop offers, a gem cost for an amount of gold, from a JSON array into a lookup keyed
 * by id.
 */
using System.Collections.Generic;
using Zallelor;

namespace MiniCombatServer.CommonData
{
	public class GoldShopItem
	{
		public string Id { get; set; }
		public int CostGem {get;set;}
		public int Gold {get;set;}
		public string Image {get;set;}
		public string Name {get;set;}
	}

	public static class GoldShopTable
	{
		static Dictionary<string, GoldShopItem> table = new Dictionary<string, GoldShopItem>();
		
		public static void Initialize(JNode node)
		{
			table.Clear();
			
			for (int i = 0; i < node.GetArraySize(); i++) {
				var item = node.GetArrayItem(i);
				
				var info = new GoldShopItem();
				info.Id = item.GetNode("/id").GetStringValue();
				info.CostGem = item.GetNode("/costGem").GetIntValue();
				info.Gold = item.GetNode("/gold").GetIntValue();
				info.Image = item.GetNode("/image").GetStringValue();
				info.Name = item.GetNode("/name").GetStringValue();

				table.Add(info.Id, info);
			}
		}

		public static GoldShopItem Get(string id)
		{
			// Unlike CardShopTable.Get, an unknown id throws KeyNotFoundException instead of
			// returning null.
			return table[id];
		}
	}
}
