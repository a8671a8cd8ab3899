// Stands in for the Main (lobby) scene file: its root objects with the components and values the scene sets.
using System;
using System.Collections.Generic;
using MiniCombatProtocol;
using UnityEngine;
using Zallelor;

static class MainScene
{
    public static void Build()
    {
        var uiRoot = new GameObject("UI Root");
        var uiCamera = Child(uiRoot, "UICamera").AddComponent<UICamera>();
        var option = Child(uiRoot, "OptionWindow").AddComponent<OptionWindow>();
        option.gameObject.SetActive(false);
        // Window is used right after AddComponent. In Unity that would leave it null and throw, so
        // this line relies on the blank child that adding the script provides here.
        Child(uiRoot, "RankingWindow").AddComponent<RankingWindow>().Window.SetActive(false);
        Child(uiRoot, "AchievementWindow").AddComponent<AchievementWindow>().Window.SetActive(false);
        Child(uiRoot, "LevelUpWindow").AddComponent<LevelUpWindow>().gameObject.SetActive(false);

        var center = new GameObject("NotificationCenter");
        center.AddComponent<NotificationCenter>();
        center.AddComponent<NotificationQueue>();

        // Popups are prefabs that LobbyHandler instantiates under "UI Root/UICamera".
        var lobby = new GameObject("LobbyHandler").AddComponent<LobbyHandler>();
        lobby.optionWindow = option;
        lobby.toastMessage = Child(lobby.gameObject, "Toast").AddComponent<ToastMessage>();
        lobby.toastMessage.toastWindow = Resources.Load<GameObject>("Prefabs/ToastWindow");
        DropBlanks(lobby.toastMessage);
        lobby.cardDetailWindowPrefab = Resources.Load<CardDetailWindow>("Prefabs/CardDetailWindow").gameObject;
        lobby.changeNameWindowPrefab = Resources.Load<ChangeNameWindow>("Prefabs/ChangeNameWindow").gameObject;
        lobby.purchaseGoldWindowPrefab = Resources.Load<PurchaseGoldWindow>("Prefabs/PurchaseGoldWindow").gameObject;
        lobby.purchaseChestWindowPrefab = Resources.Load<PurchaseChestWindow>("Prefabs/PurchaseChestWindow").gameObject;
        lobby.exitWindowPrefab = Resources.Load<ExitWindow>("Prefabs/ExitWindow").gameObject;
        DropBlanks(lobby);

        // The bottom toolbar: one toggle button for each view.
        var toolbar = new GameObject("Toolbar").AddComponent<ToolbarManager>();
        toolbar.mainCamera = uiCamera;
        toolbar.toolbarButtonList = new List<ToolbarItemButton>();
        foreach (ToolbarItemButton.E_TOOLBAR_MENU menu in new[] { ToolbarItemButton.E_TOOLBAR_MENU.SHOP, ToolbarItemButton.E_TOOLBAR_MENU.DECK, ToolbarItemButton.E_TOOLBAR_MENU.BATTLE, ToolbarItemButton.E_TOOLBAR_MENU.REPLAY })
        {
            var button = Child(toolbar.gameObject, menu.ToString()).AddComponent<ToolbarItemButton>();
            button.buttonIndex = menu;
            button.gameObject.AddComponent<UIToggle>();
            toolbar.toolbarButtonList.Add(button);
        }
        DropBlanks(toolbar);
        new GameObject("TopMenu").AddComponent<TopMenuButton>();

        // The deck screen: nation buttons, the 8 battle deck slots, the collection grid and the swap panel.
        var deck = new GameObject("DeckManager").AddComponent<DeckManager>();
        deck._deckUsaButton = Child(deck.gameObject, "UsaButton").AddComponent<DeckSelectButton>();
        deck._deckGermanButton = Child(deck.gameObject, "GermanButton").AddComponent<DeckSelectButton>();
        deck._deckGermanButton._deck_index = 1;
        deck._listBattleDeckCard = new List<Card>();
        var battleDeck = Child(deck.gameObject, "BattleDeck");
        for (int i = 0; i < MiniCombatServer.CommonData.ConstValues.DeckCount; i++)
            deck._listBattleDeckCard.Add(Child(battleDeck, "Card" + i).AddComponent<Card>());
        deck._objectCollectionDeck = Child(deck.gameObject, "CollectionDeck");
        deck._objectCollectionList = Child(deck._objectCollectionDeck, "List");
        deck._listCollectionDeckCard = new List<Card>();
        deck._objectCardSample = Resources.Load<Card>("Prefabs/Card").gameObject;
        deck._objectChangeDeck = Child(deck.gameObject, "ChangeDeck");
        deck._willChangeCard = Child(deck._objectChangeDeck, "WillChangeCard").AddComponent<Card>();
        deck._objectChangeDeck.SetActive(false);
        DropBlanks(deck);
        Child(deck.gameObject, "RefreshTimer").AddComponent<ShopRefreshTimer>();
        Child(deck.gameObject, "RefreshButton").AddComponent<DeckRefreshButton>();

        // The shop: one item for each table row.
        var shop = new GameObject("Shop");
        shop.AddComponent<ShopCardHandler>().cardItemList = new List<ShopCardItem>();
        foreach (string id in Ids("SubscriptionTable"))
        {
            var item = Child(shop, "Subscription_" + id).AddComponent<ShopCardItem>();
            item._subscriptionId = id;
            shop.GetComponent<ShopCardHandler>().cardItemList.Add(item);
        }
        shop.AddComponent<ShopGemHandler>().gemItemList = new List<ShopGemItem>();
        foreach (string id in Ids("PurchaseTable"))
        {
            var item = Child(shop, "Gem_" + id).AddComponent<ShopGemItem>();
            item._skuid = id;
            shop.GetComponent<ShopGemHandler>().gemItemList.Add(item);
        }
        foreach (CoinItemType type in Enum.GetValues(typeof(CoinItemType)))
            Child(shop, type.ToString()).AddComponent<ShopCoinItem>()._coinItemType = type;
        foreach (string id in Ids("CrateInfoTable"))
            Child(shop, "Chest_" + id).AddComponent<ShopChestItem>()._crateId = (CrateId)Enum.Parse(typeof(CrateId), id);

        new GameObject("AdsManager").AddComponent<AdsManager>();
        new GameObject("AdsBannerManager").AddComponent<AdsBannerManager>();
        new GameObject("Sound").AddComponent<AudioSource>();
        var replayList = new GameObject("ReplayList").AddComponent<ReplayListHandler>();
        replayList._replayItemPrefab = Resources.Load<ReplayItem>("Prefabs/ReplayItem");
        foreach (var side in new[] { replayList._replayItemPrefab.myDeck, replayList._replayItemPrefab.enemyDeck })
        {
            side._cardList = new List<ReplayCard>();
            for (int i = 1; i <= 8; i++)
                side._cardList.Add(side.transform.Find("Card" + i).GetComponent<ReplayCard>());
        }
        DropBlanks(replayList);
    }

    // Adding a script gave each unset object field a blank child of the field's name; drop those wired elsewhere.
    static void DropBlanks(Component c)
    {
        foreach (Transform t in c.transform)
        {
            var field = c.GetType().GetField(t.name);
            object value = field == null ? null : field.GetValue(c);
            if (field != null && value != (object)t.gameObject && !(value is Component comp && comp.gameObject == t.gameObject))
                UnityEngine.Object.DestroyImmediate(t.gameObject);
        }
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static List<string> Ids(string table)
    {
        var node = JNode.LoadFromString(Resources.Load<TextAsset>("Data/" + table).text);
        var ids = new List<string>();
        for (int i = 0; i < node.GetArraySize(); i++)
            ids.Add(node.GetArrayItem(i).GetNode("/id").GetStringValue());
        return ids;
    }
}
