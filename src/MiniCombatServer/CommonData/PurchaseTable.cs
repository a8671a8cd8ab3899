/*
 * Static lookup from product id to PurchaseItem, filled from an array node whose entries give id,
 * gold and image. Initialize clears the table and refills it; Get and Ids read it afterwards.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MiniCombatServer.CommonData
{
	public static class PurchaseTable
	{
		static Dictionary<string, PurchaseItem >	table;

		static PurchaseTable()
		{
			table = new Dictionary<string, PurchaseItem> ();
		}

		public static void	Initialize(Zallelor.JNode node)
		{
			table.Clear ();

			for (int i = 0; i < node.GetArraySize (); ++i)
			{
				var item = node.GetArrayItem (i);

				var o = new PurchaseItem
				{
					Id = item.GetNode ("/id")		.GetStringValue (),
					Gold = item.GetNode ("/gold")	.GetIntValue (),
					Image = item.GetNode ("/image")	.GetStringValue ()
				};

				// A repeated id makes Add throw, which stops the load and keeps only the entries
				// read so far.
				table.Add (o.Id, o);
			}
		}

		/// <summary>
		/// Returns null for an unknown id instead of throwing.
		/// </summary>
		public static PurchaseItem	Get(string productId)
		{
			if (table.TryGetValue (productId, out PurchaseItem o))
				return o;

			return null;
		}

		/// <summary>
		/// The product ids, which the store registers.
		/// </summary>
		public static IEnumerable<string>	Ids	{ get { return table.Keys; } }
	}
}
