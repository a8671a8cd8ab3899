/*
 * Static lookup from subscription id to its gold price and length in days. Initialize clears the
 * table and refills it from an array node; Get reads it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniCombatServer.CommonData
{
	public class SubscriptionItem
	{
		public string	Id		{ get; set; }
		public int		Gold	{ get; set; }
		public int		Days	{ get; set; }
	}


	public static class SubscriptionTable
	{
		static Dictionary<string, SubscriptionItem >	table;

		static SubscriptionTable()
		{
			table = new Dictionary<string, SubscriptionItem> ();
		}

		public static void	Initialize(Zallelor.JNode node)
		{
			table.Clear ();

			for (int i = 0; i < node.GetArraySize (); ++i)
			{
				var item = node.GetArrayItem (i);
				var o = new SubscriptionItem ();

				o.Id	= item.GetNode ("/id")	.GetStringValue ();
				o.Gold	= item.GetNode ("/gold")	.GetIntValue ();
				o.Days	= item.GetNode ("/days")	.GetIntValue ();

				// A repeated id makes Add throw and stops the load partway.
				table.Add (o.Id, o);
			}
		}

		public static SubscriptionItem	Get(string id)
		{
			// Unlike PurchaseTable.Get, this throws KeyNotFoundException for an unknown id.
			return table[id];
		}
	}
}
