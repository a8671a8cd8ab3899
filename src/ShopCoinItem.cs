/*
 * Shop tile for a gold pack. Start reads the GoldShopTable row named by the enum value and shows
 * its image, gold amount and gem cost. A click posts Purchase_Coin_Button_Clicked with the enum
 * under "item_type".
 */
using System.Collections.Generic;
using MiniCombatServer.CommonData;
using UnityEngine;

/// <summary>
/// 상점 코인 구매 Element
/// </summary>
public class ShopCoinItem : MonoBehaviour
{
    public CoinItemType _coinItemType;
    public UISprite _spriteImage;
    public UILabel _labelCoinValue;
    public UILabel _labelPrice;

    // Use this for initialization
    void Start()
    {
        // The row key is the enum member's name.
        GoldShopItem item = GoldShopTable.Get(_coinItemType.ToString());
        _spriteImage.spriteName = item.Image;
        _labelCoinValue.text = item.Gold.ToString("n0");
        _labelPrice.text = item.CostGem.ToString("n0");
    }

    private void OnOpenWindow()
    {
    }

    private void OnCloseWindow()
    {
    }

    public void On_ShopCoinItemButtonClicked()
    {
        var dic = new Dictionary<string, object>();
        dic.Add("item_type", _coinItemType);
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Purchase_Coin_Button_Clicked, dic);
    }
}
