using System.Collections.Generic;
using MiniCombatProtocol;
using MiniCombatServer.CommonData;
using UnityEngine;

/// <summary>
/// 상점 상자 구매 Element
/// </summary>
public class ShopChestItem : MonoBehaviour
{
    public UISprite _spriteChest;
    public UILabel _labelPrice;
    public UILabel _labelTitle;
    public CrateId _crateId;
    CrateInfo _crateInfo;

    /// <summary>
    /// A missing table row leaves the default visuals, and a later click does nothing.
    /// </summary>
    private void Start()
    {
        _crateInfo = CrateInfoTable.Get(_crateId);
        if (_crateInfo != null)
        {
            _spriteChest.spriteName = _crateInfo.Image;
            _labelPrice.text = _crateInfo.CostGem.ToString("n0");
            string title = string.Format("{0} {1}", Localization.Get(_crateInfo.Id.ToString().ToUpper()), Localization.Get("CARD_PACK"));
            _labelTitle.text = title;
            _labelTitle.color = CrateColor.GetColor(_crateId);

        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Sends the crate id; the window that opens reads it under "chest_type".
    /// </summary>
    public void On_ShopChestItemButtonClicked()
    {
        // A crate with no table row has nothing to sell.
        if (_crateInfo == null)
            return;
        var dic = new Dictionary<string, object>();
        dic.Add("chest_type", _crateInfo.Id);
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Purchase_Chest_Button_Clicked, dic);
    }
}
