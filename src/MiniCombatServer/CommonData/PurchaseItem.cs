/*
 * Plain data record holding an id, a gold amount and an image name.
 */
using UnityEngine;

namespace MiniCombatServer.CommonData
{
    public class PurchaseItem
    {
        public string Id { get; set; }
        public int Gold { get; set; }
        public string Image { get; set; }
    }
}
