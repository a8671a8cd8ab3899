/*
 * Scene singleton that holds the list of shop card items; LobbyInit has an empty body.
 */
using System.Collections.Generic;
using MiniCombatServer.CommonData;
using Zallelor;
using UnityEngine;
using MiniCombatProtocol;

public class ShopCardHandler : SceneSingleton<ShopCardHandler>
{
    public List<ShopCardItem> cardItemList;

    public void LobbyInit()
    {
    }
}
