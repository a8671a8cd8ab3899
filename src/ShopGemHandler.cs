/*
 * Fills the gem shop with store prices. Start subscribes to Purchaser_Initialized and requests
 * prices. If the purchaser is ready, matching products are written into the gem item slots at
 * once. Otherwise purchasing is initialized, and the notification supplies prices later.
 */
using System.Collections.Generic;
using MiniCombatServer.CommonData;
using Zallelor;
using UnityEngine;
using MiniCombatProtocol;

public class ShopGemHandler : SceneSingleton<ShopGemHandler>
{
    public List<ShopGemItem> gemItemList;

    // Use this for initialization
    void Start()
    {
        if (SceneSingleton<NotificationCenter>.Instance != null)
        {
            SceneSingleton<NotificationCenter>.Instance.AddObserver(On_Purchaser_Initialized, Message.Purchaser_Initialized, null);
        }

        ShopRequestPrice();
    }

    private void ShopRequestPrice()
    {
        if (Purchaser.Instance.IsInitialized())
        {
            // Slots fill in store order, and count only advances for products that have a
            // PurchaseTable row, so gemItemList needs at least that many entries.
            int count = 0;
            foreach (var item in Purchaser.Instance.allItemList)
            {
                PurchaseItem purchaseItem = PurchaseTable.Get(item.sku);
                if (purchaseItem != null)
                {
                    ShopGemItem targetItem = gemItemList[count];
                    targetItem.SetShopGemItem(purchaseItem);
                    targetItem.SetIapPrice(item.price);
                    count++;
                }
            }
        }
        else
        {
            Purchaser.Instance.InitializePurchasing();
        }
    }

    public void On_Purchaser_Initialized(Notification notification)
    {
        if (Purchaser.Instance.IsInitialized())
        {
            // Matches on each item's existing _skuid and skips inactive items, so only the price
            // is refreshed, not the sprite or value.
            foreach (var item in Purchaser.Instance.allItemList)
            {
                for (var i = 0; i < gemItemList.Count; i++)
                {
                    ShopGemItem targetItem = gemItemList[i];
                    if (targetItem.gameObject.activeSelf && targetItem._skuid == item.sku)
                    {
                        targetItem.SetIapPrice(item.price);
                    }
                }
            }
        }
    }
}
