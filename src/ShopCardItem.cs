/*
 * Shop tile for one subscription offer, looked up by _subscriptionId. Start shows its gold cost,
 * days and localized title. A click either posts Purchase_Coin_Button_Clicked carrying the id or
 * shows an insufficient-gold toast. The tile listens for card purchase, level-up and reward
 * notifications, registered in Awake and removed in OnDestroy. Only the purchase notification has
 * a visible effect, recoloring the cost to show whether it is affordable.
 */
using System.Collections.Generic;
using Zallelor;
using MiniCombatServer.CommonData;
using MiniCombatProtocol;
using UnityEngine;

/// <summary>
/// 상점 카드 구매 Element
/// </summary>
public class ShopCardItem : MonoBehaviour
{
    public UISprite _spriteCard;
    public UILabel _labelCost;
    public UILabel _labelName;
    public UILabel _labelGrade;
    public UISprite _spriteFlag;
    public UILabel _labelDays;
    public UISprite _spriteStackBar;
    public UILabel _spriteStackCount;

    public string _subscriptionId;

    private game.Props _props;
    private int _slotIndex;
    private int _currentBuyCount;

    [SerializeField]
    private string _propskey = string.Empty;

    private void Start()
    {
        _currentBuyCount = 0;

        // SubscriptionTable.Get must find _subscriptionId, because the result is used without a
        // check.
        SubscriptionItem item = SubscriptionTable.Get(_subscriptionId);
        _labelCost.text = item.Gold.ToString("n0");
        _labelDays.text = item.Days.ToString();
        _labelName.text = string.Format(Localization.Get("SHOP_SUBSCRIPTION_ITEM_TITLE"), item.Days);
    }

    private void Awake()
    {
        var notificationCenter = SceneSingleton<NotificationCenter>.Instance;
        if (notificationCenter != null)
        {
            notificationCenter.AddObserver(On_Purchase_Card_Completed, Message.Purchase_Card_Completed, null);
            notificationCenter.AddObserver(On_LevelUp_Card_Completed, Message.LevelUp_Card_Completed, null);
            notificationCenter.AddObserver(On_Reward_Card_Completed, Message.Reward_Card_Completed, null);
        }
    }
    private void OnDestroy()
    {
        var notificationCenter = SceneSingleton<NotificationCenter>.Instance;
        if (notificationCenter != null)
        {
            notificationCenter.RemoveObserver(On_Purchase_Card_Completed);
            notificationCenter.RemoveObserver(On_LevelUp_Card_Completed);
            notificationCenter.RemoveObserver(On_Reward_Card_Completed);
        }
    }

    public string PropsKey
    {
        get { return _propskey; }
    }

    public game.Props Props
    {
        get { return _props; }
    }

    public void On_ShopCardItemButtonClicked()
    {
        // Affordability is checked against the current table price on every click.
        if (MemoryStorage.Gold >= SubscriptionTable.Get(_subscriptionId).Gold)
        {
            var dic = new Dictionary<string, object>();
            // Same message ShopCoinItem posts, but keyed "id" with a subscription id instead of
            // "item_type".
            dic.Add("id", _subscriptionId);
            SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Purchase_Coin_Button_Clicked, dic);
        }
        else
        {
            SceneSingleton<LobbyHandler>.Instance.ShowToastMessage(Localization.Get("INSUFFICIENT_GOLD"), 2.0f);
        }
    }

    #region Noti

    public void On_Purchase_Card_Completed(Notification notification)
    {
        // Any card purchase can change gold, so the cost turns white when affordable and red
        // otherwise.
        if (MemoryStorage.Gold >= SubscriptionTable.Get(_subscriptionId).Gold)
        {
            _labelCost.color = new Color(1, 1, 1);
        }
        else
        {
            _labelCost.color = new Color(1, 0, 0);
        }
    }

    /// <summary>
    /// Returns early when no card is held or the id differs from the held card.
    /// </summary>
    public void On_LevelUp_Card_Completed(Notification notification)
    {
        int uid = (int)notification.userInfo["id"];
        if (_props == null || uid != (int)_props._uid)
            return;
    }

    public void On_Reward_Card_Completed(Notification notification)
    {
        // Same guard as the level-up handler, and nothing else follows it.
        int uid = (int)notification.userInfo["id"];
        if (_props == null || uid != (int)_props._uid)
            return;
    }

    #endregion
}
