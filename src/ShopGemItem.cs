/*
 * One gem pack tile for an in-app product. SetShopGemItem shows its table data with a loading
 * label, and SetIapPrice stores the store price and unlocks clicks. A click starts one purchase at
 * a time through Purchaser and shows a processing label. The Purchaser_Purchase_Completed
 * notification for the same sku ends the purchase and puts the price back.
 */
using MiniCombatServer.CommonData;
using UnityEngine;
using System;

/// <summary>
/// 상점 젬 구매 Element
/// </summary>
public class ShopGemItem : MonoBehaviour
{
    public UISprite _spriteGem;
    public UILabel _labelValue;
    public UILabel _labelCost;

    public string _skuid;
    public string _price;

    private bool _iapLoaded;
    private bool _purchasing;

    // Use this for initialization
    void Start()
    {
        if (SceneSingleton<NotificationCenter>.Instance != null)
        {
            SceneSingleton<NotificationCenter>.Instance.AddObserver(On_Purchaser_Purchase_Completed, Message.Purchaser_Purchase_Completed, null);
        }
        _purchasing = false;
    }

    public void SetShopGemItem(PurchaseItem purchaseItem)
    {
        _skuid = purchaseItem.Id;
        _spriteGem.spriteName = purchaseItem.Image;
        _spriteGem.MakePixelPerfect();
        _labelValue.text = purchaseItem.Gold.ToString("n0");
        _labelCost.text = Localization.Get("LOADING");
        _iapLoaded = false;
    }

    public void SetIapPrice(string price)
    {
        _iapLoaded = true;
        _labelCost.text = price;
        _price = price;
    }

    public void On_ShopGemItemButtonClicked()
    {
        if (_purchasing)
        {
            return;
        }

        // Clicks before a price arrives do nothing.
        if (_iapLoaded)
        {
            _purchasing = true;
            _labelCost.text = Localization.Get("PROCESSING");
            Purchaser.Instance.BuyProductID(_skuid);
        }
    }

    public void On_Purchaser_Purchase_Completed(Notification notification)
    {

        string productId = (string)notification.userInfo["productId"];
        string result = (string)notification.userInfo["result"];
        // Every tile receives the notification, and only the one with a matching sku reacts.
        if (string.IsNullOrEmpty(_skuid) || !_skuid.Equals(productId))
        {
            return;
        }

        _purchasing = false;
        // Success and failure both restore the price text.
        if (result.Equals("SUCCESS"))
        {
            _labelCost.text = _price;
        }
        else
        {
            _labelCost.text = _price;
        }
    }
}
