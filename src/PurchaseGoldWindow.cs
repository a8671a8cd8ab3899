/*
 * Subscription purchase popup. SetItemType loads a SubscriptionTable row and shows its id,
 * localized days text and gold price. The buy button sends a SubscriptionReq when gold suffices,
 * then closes.
 */
using MiniCombatProtocol;
using MiniCombatServer.CommonData;
using Zallelor;
using UnityEngine;

public class PurchaseGoldWindow : MonoBehaviour
{
    public UISprite _spriteImage;
    public UILabel _labelTitle;
    public UILabel _labelCoinValue;
    public UILabel _labelPrice;

    private SubscriptionItem _item;

    public void SetItemType(string id)
    {
        _item = SubscriptionTable.Get(id);

        _labelTitle.text = _item.Id;
        _labelCoinValue.text = string.Format(Localization.Get("SUBSCRIPTION_CONFIRM"),_item.Days);
        _labelPrice.text = _item.Gold.ToString("n0");

        _labelTitle.text = _item.Id;
    }

    public void BuyGoldButton()
    {
        // With too little gold, nothing is sent and the popup stays open.
        if (MemoryStorage.Gold < _item.Gold)
        {
            return;
        }
        var req = new SubscriptionReq();
        req.ProductId = _item.Id;

        Singleton<PacketHandler>.Instance.Send(req);

        OnCloseButton();
    }

    public void OnCloseButton()
    {
        // Announces the close with this object before destroying it.
        SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Popup_Close, gameObject);
        Destroy(gameObject);
    }
}
