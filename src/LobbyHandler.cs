/*
 * Lobby-scene controller that turns two streams of input into actions. Server replies are taken
 * from the PacketHandler queue one per frame in Update and routed by the ProtocolDispatcher to the
 * handlers registered in Awake; UI notifications from the NotificationCenter open popups or
 * forward to the option, ads and purchase code. Windows opened through OpenPopup are tracked in
 * _popups, so the back key offers the exit window only when none is open. Training, battle
 * requests and match replies fill MatchInfo for both sides before loading the Game01 scene. The
 * reply handlers also clear the FlagManager waiting flags and write the server's totals into
 * MemoryStorage.
 */
using System.Collections.Generic;
using game;
using MiniCombatProtocol;
using MiniCombatServer.CommonData;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zallelor;

/// <summary>
/// Scene singleton of the lobby: pumps the server replies, opens the popups that lobby messages ask for,
/// and starts battles, training and the free gold video.
/// </summary>
public class LobbyHandler : SceneSingleton<LobbyHandler>
{
    /// <summary>
    /// Only its toastWindow prefab is used, as the template ShowToastMessage clones for each toast.
    /// </summary>
    public ToastMessage toastMessage;
    /// <summary>
    /// A scene instance opened in place rather than cloned, so it never enters _popups and never
    /// blocks the exit window.
    /// </summary>
    public OptionWindow optionWindow;
    /// <summary>
    /// These prefabs are cloned under UI Root/UICamera by OpenPopup, a new instance on every
    /// request.
    /// </summary>
    public GameObject cardDetailWindowPrefab;
    public GameObject changeNameWindowPrefab;
    public GameObject purchaseGoldWindowPrefab;
    public GameObject purchaseChestWindowPrefab;
    public GameObject exitWindowPrefab;

    /// <summary>
    /// Used both to show or load the ad and to filter WatchFinished, so only this zone's video pays
    /// out gold.
    /// </summary>
    private const string FreeGoldZoneId = "FreeGoldVideo";

    /// <summary>
    /// Filled in Awake, which Unity runs before the first Update, so no packet is dispatched before
    /// its handler exists.
    /// </summary>
    ProtocolDispatcher dispatcher = new ProtocolDispatcher();
    /// <summary>
    /// May hold destroyed windows, which Unity's overloaded == reports as null; On_Escape_Clicked
    /// purges them before counting.
    /// </summary>
    List<GameObject> _popups = new List<GameObject>();

    void Awake()
    {
        dispatcher.Register<InternalMsg>(OnInternalMsg);
        dispatcher.Register<NameAck>(OnNameAck);
        dispatcher.Register<SaveDeckAck>(OnSaveDeckAck);
        dispatcher.Register<SubscriptionAck>(OnSubscriptionAck);
        dispatcher.Register<UnitRefreshAck>(OnUnitRefreshAck);
        dispatcher.Register<UnitRefreshByGoldAck>(OnUnitRefreshByGoldAck);
        dispatcher.Register<PurchaseAck>(OnPurchaseAck);
        dispatcher.Register<GoldByAdvertisementAck>(OnGoldByAdvertisementAck);
        dispatcher.Register<MatchAck>(OnMatchAck);

        NotificationCenter center = SceneSingleton<NotificationCenter>.Instance;
        center.AddObserver(On_Collection_Card_View_Clicked, Message.Collection_Card_View_Clicked);
        center.AddObserver(On_Purchase_Coin_Button_Clicked, Message.Purchase_Coin_Button_Clicked);
        center.AddObserver(On_Purchase_Chest_Button_Clicked, Message.Purchase_Chest_Button_Clicked);
        center.AddObserver(On_Change_Name_Button_Clicked, Message.Change_Name_Button_Clicked);
        center.AddObserver(On_Option_Button_Clicked, Message.Option_Button_Clicked);
        center.AddObserver(On_Escape_Clicked, Message.Escape_Clicked);
        center.AddObserver(On_Popup_Close, Message.Popup_Close);
        center.AddObserver(On_AdsManager_Ads_WatchFinished, Message.AdsManager_Ads_WatchFinished);
    }

    void Update()
    {
        // Escape is turned into a notification rather than handled here, so On_Escape_Clicked runs
        // the same way for any sender of Escape_Clicked.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Escape_Clicked);
        }

        // One packet a frame, as in the Start and game scenes.
        IPacket packet = Singleton<PacketHandler>.Instance.Dequeue();
        if (packet == null)
        {
            return;
        }
        // None of the handlers here read the session argument; they work only from the packet and
        // the singletons.
        dispatcher.OnDispatch(Singleton<PacketHandler>.Instance.GetSession(), packet);
    }

    /// <summary>
    /// Toasts are not added to _popups, so a visible toast never stops the back key from opening
    /// the exit window; with seconds 2 the clone is destroyed two seconds after it appears.
    /// </summary>
    public void ShowToastMessage(string text, float seconds)
    {
        GameObject toast = NGUITools.AddChild(GameObject.Find("UI Root/UICamera"), toastMessage.toastWindow);
        // Only the first UILabel found among the clone's children gets the text.
        toast.GetComponentInChildren<UILabel>().text = text;
        Destroy(toast, seconds);
    }

    /// <summary>
    /// Returns the clone so callers can fill its window component right after it is created.
    /// </summary>
    GameObject OpenPopup(GameObject prefab)
    {
        GameObject popup = NGUITools.AddChild(GameObject.Find("UI Root/UICamera"), prefab);
        _popups.Add(popup);
        return popup;
    }

    #region Buttons

    /// <summary>
    /// Routed through the notification center so On_Option_Button_Clicked does the opening, the
    /// same as for other senders.
    /// </summary>
    public void OnOptionButtonClicked()
    {
        SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Option_Button_Clicked);
    }

    public void OnBattleButtonClicked()
    {
        // One request at a time; MatchAck clears the flag.
        if (FlagManager.IsWaitingBattleAck)
        {
            return;
        }
        FlagManager.IsWaitingBattleAck = true;
        // Stored in UTC just before the request goes out, so it is always earlier than the
        // MatchAck that answers it.
        MemoryStorage.MatchReqTime = System.DateTime.UtcNow;

        Singleton<PacketHandler>.Instance.Send(new MatchReq());
    }

    /// <summary>
    /// A local match with no server: my battle deck against the AI's test deck of the other nation.
    /// </summary>
    public void OnTrainingButtonClicked()
    {
        NATION myNation = (NATION)MemoryStorage.Nation;
        NATION aiNation = (myNation == NATION.USA) ? NATION.DEU : NATION.USA;
        // The current arena's level is used for both sides, so the AI deck is built at my level.
        int level = MemoryStorage.GetArena().Level;

        // A new mission is set before MatchInfo is filled, in the same order as OnMatchAck uses.
        Mission.Instance = new SiegeMission();
        // The human plays the DOWN side with the saved battle deck; the AI takes UP with
        // InitTest's deck and no db id or name.
        MatchInfo.Info(SIDE.DOWN).Init(PLAYER_MODE.INPUT, Deck.LoadBattleDeck(), MemoryStorage.DbId, MemoryStorage.Name, level, MemoryStorage.Elo, myNation);
        MatchInfo.Info(SIDE.UP).InitTest(PLAYER_MODE.AI, aiNation, level);
        // No match id is passed, unlike the PVP_AI call in OnMatchAck, since the server never
        // hears of this match.
        MatchInfo.Setting(GAME_MODE.TRAINING, SIDE.DOWN);

        AnalyticsEvents.TrainingStart();
        SceneManager.LoadScene("Game01");
    }

    public void OnFreeGoldButtonClicked()
    {
        // If the ad is not ready this click only starts loading it; nothing is shown until the
        // player clicks again after it loads.
        if (AdsManager.Instance.IsReady(FreeGoldZoneId))
        {
            AdsManager.Instance.ShowAds(FreeGoldZoneId);
        }
        else
        {
            AdsManager.Instance.LoadAd(FreeGoldZoneId);
        }
    }

    #endregion

    #region Noti

    void On_Collection_Card_View_Clicked(Notification notification)
    {
        GameObject popup = OpenPopup(cardDetailWindowPrefab);
        // The notification must carry a string under "propskey" and a Props under "props" for
        // these casts to succeed.
        popup.GetComponent<CardDetailWindow>().SetCardData((string)notification.userInfo["propskey"], (Props)notification.userInfo["props"]);
    }

    /// <summary>
    /// Subscription items send "id"; the gem-for-gold items send "item_type", for which there is no window.
    /// </summary>
    void On_Purchase_Coin_Button_Clicked(Notification notification)
    {
        if (notification.userInfo.Contains("id"))
        {
            GameObject popup = OpenPopup(purchaseGoldWindowPrefab);
            // The subscription id is passed to the window as its item type.
            popup.GetComponent<PurchaseGoldWindow>().SetItemType((string)notification.userInfo["id"]);
        }
    }

    void On_Purchase_Chest_Button_Clicked(Notification notification)
    {
        GameObject popup = OpenPopup(purchaseChestWindowPrefab);
        // "chest_type" must hold a CrateId; the table entry for it, not the id, is what the window
        // receives.
        popup.GetComponent<PurchaseChestWindow>().SetItemType(CrateInfoTable.Get((CrateId)notification.userInfo["chest_type"]));
    }

    void On_Change_Name_Button_Clicked(Notification notification)
    {
        OpenPopup(changeNameWindowPrefab);
    }

    void On_Option_Button_Clicked(Notification notification)
    {
        optionWindow.OnOpenButton();
    }

    /// <summary>
    /// The back key asks to quit only when no popup is open.
    /// </summary>
    void On_Escape_Clicked(Notification notification)
    {
        // Windows destroyed without sending Popup_Close are dropped here; for example two opened
        // windows, one destroyed silently and one still shown, leave a count of 1 and no exit
        // window.
        _popups.RemoveAll(popup => popup == null);
        if (_popups.Count == 0)
        {
            // The exit window goes into _popups as well, so pressing back again while it is shown
            // does not open a second one.
            OpenPopup(exitWindowPrefab);
        }
    }

    void On_Popup_Close(Notification notification)
    {
        // Removes only when the sender is the tracked GameObject itself; otherwise nothing changes
        // here and the entry leaves the list once destroyed.
        _popups.Remove(notification.sender);
    }

    /// <summary>
    /// A closed video also reports Skipped, so only Finished of the free gold zone earns the gold.
    /// </summary>
    void On_AdsManager_Ads_WatchFinished(Notification notification)
    {
        // Both "result" and "zoneId" must be present with these types for the casts to succeed.
        if ((EAdsResult)notification.userInfo["result"] == EAdsResult.Finished && (string)notification.userInfo["zoneId"] == FreeGoldZoneId)
        {
            // The gold arrives later with GoldByAdvertisementAck, whose handler stores the new
            // total.
            Singleton<PacketHandler>.Instance.Send(new GoldByAdvertisementReq());
        }
    }

    #endregion

    #region Packets

    void OnInternalMsg(Session session, IPacket packet)
    {
        // Disconnected: the Start scene connects and signs in again.
        SceneManager.LoadScene("Start");
    }

    void OnNameAck(Session session, IPacket packet)
    {
        NameAck ack = packet as NameAck;
        // Cleared whatever the result, so a refused name still frees the flag.
        FlagManager.IsWaitingNameAck = false;

        if (ack.Result)
        {
            MemoryStorage.Name = ack.Name;
            // The server's event id is cast to EventFlag and recorded only when the name was
            // accepted.
            MemoryStorage.SetEventFlag((EventFlag)ack.EventId);
            SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Name_Changed);
        }

        // Name_Close is sent on success and refusal alike, with result 1 or 0, so listeners learn
        // the outcome either way.
        var param = new Dictionary<string, object>();
        param.Add("result", ack.Result ? 1 : 0);
        SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Name_Close, param);
    }

    void OnSaveDeckAck(Session session, IPacket packet)
    {
        // The result is only logged; a refused deck changes nothing in the client's state.
        Debug.Log("OnSaveDeckAck: " + (packet as SaveDeckAck).Result);
    }

    void OnSubscriptionAck(Session session, IPacket packet)
    {
        SubscriptionAck ack = packet as SubscriptionAck;
        // The server's gold total replaces the local one rather than being added to it, as in the
        // other acks.
        MemoryStorage.Gold = ack.Gold;
        MemoryStorage.SubscriptionTimeSpan = ack.Duration;
        AnalyticsEvents.PurchaseGold(ack.ProductId);

        // A subscription unlocks every unit and takes the banner away.
        DeckManager.Instance.UpdateCollectionDeck();
        AdsBannerManager.Instance.UpdateBottomBannerLayout();
        // Checked only after the new SubscriptionTimeSpan is stored above and the banner layout
        // updated.
        if (MemoryStorage.IsSubscription)
        {
            AdsBannerManager.Instance.Hide();
        }
    }

    void OnUnitRefreshAck(Session session, IPacket packet)
    {
        UnitRefreshAck ack = packet as UnitRefreshAck;
        // Only this path clears IsWaitingUnitRefreshAck; the gold-paid refresh below clears no
        // flag but stores the new gold.
        FlagManager.IsWaitingUnitRefreshAck = false;
        RefreshUnits(ack.DeckUSA, ack.DeckDEU, ack.InventoryUSA, ack.InventoryDEU, ack.Duration);
    }

    void OnUnitRefreshByGoldAck(Session session, IPacket packet)
    {
        UnitRefreshByGoldAck ack = packet as UnitRefreshByGoldAck;
        MemoryStorage.Gold = ack.Gold;
        RefreshUnits(ack.DeckUSA, ack.DeckDEU, ack.InventoryUSA, ack.InventoryDEU, ack.Duration);
    }

    /// <summary>
    /// Shared by both refresh replies: the server's decks and inventories replace the stored ones
    /// whole, then DeckManager, whose calls take no arguments, rebuilds the battle deck, resets the
    /// collection and updates it again, in that order.
    /// </summary>
    void RefreshUnits(List<int> deckUSA, List<int> deckDEU, Dictionary<int, MiniCombatProtocol.Card> inventoryUSA, Dictionary<int, MiniCombatProtocol.Card> inventoryDEU, System.TimeSpan duration)
    {
        // Written before any DeckManager call, so the rebuilds below run after all of the new data
        // is in place.
        MemoryStorage.data.DeckUSA = deckUSA;
        MemoryStorage.data.DeckDEU = deckDEU;
        MemoryStorage.data.InventoryUSA = inventoryUSA;
        MemoryStorage.data.InventoryDEU = inventoryDEU;
        MemoryStorage.UnitRefreshTimeSpan = duration;

        DeckManager.Instance.UpdateBattleDeck();
        DeckManager.Instance.ResetCollectionDeck();
        DeckManager.Instance.UpdateCollectionDeck();
    }

    void OnPurchaseAck(Session session, IPacket packet)
    {
        PurchaseAck ack = packet as PurchaseAck;
        // Cleared here, after Purchaser set it when it forwarded the receipt.
        FlagManager.IsWaitingPurchaseAck = false;
        MemoryStorage.Gold = ack.Gold;
        AnalyticsEvents.PurchaseGem(ack.ProductId);

        var param = new Dictionary<string, object>();
        param.Add("productId", ack.ProductId);
        // Always "SUCCESS": the ack carries no result, and Purchaser posts the same message with a
        // store reason when a purchase fails.
        param.Add("result", "SUCCESS");
        SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Purchaser_Purchase_Completed, param);
    }

    void OnGoldByAdvertisementAck(Session session, IPacket packet)
    {
        MemoryStorage.Gold = (packet as GoldByAdvertisementAck).Gold;
    }

    /// <summary>
    /// Player1 plays the UP side and Player2 the DOWN side; I am the one with my db id, the other is the AI,
    /// or a player who comes through the relay at RelayAddress ("host:port").
    /// </summary>
    void OnMatchAck(Session session, IPacket packet)
    {
        MatchAck ack = packet as MatchAck;
        // Cleared here so OnBattleButtonClicked accepts another request after this one is
        // answered.
        FlagManager.IsWaitingBattleAck = false;
        SIDE mySide = (ack.Player1.DbId == MemoryStorage.DbId) ? SIDE.UP : SIDE.DOWN;
        PLAYER_MODE opponentMode = ack.IsAIPlay ? PLAYER_MODE.AI : PLAYER_MODE.NETWORK;

        Mission.Instance = new SiegeMission();
        // Both sides go through InitPlayer, which gives INPUT to mine and opponentMode to the
        // other.
        InitPlayer(SIDE.UP, ack.Player1, mySide, opponentMode);
        InitPlayer(SIDE.DOWN, ack.Player2, mySide, opponentMode);
        if (ack.IsAIPlay)
        {
            // An AI match keeps the server's match id but uses no relay address.
            MatchInfo.Setting(GAME_MODE.PVP_AI, mySide, ack.MatchId);
        }
        else
        {
            string[] relay = ack.RelayAddress.Split(':');
            MatchInfo.SettingPVP(GAME_MODE.PVP, mySide, ack.MatchId, relay[0], int.Parse(relay[1]));
        }

        AnalyticsEvents.BattleStart(ack.IsAIPlay);
        SceneManager.LoadScene("Game01");
    }

    void InitPlayer(SIDE side, MatchPlayer player, SIDE mySide, PLAYER_MODE opponentMode)
    {
        // The deck is rebuilt from the card list the server sent for that player, not from any
        // locally saved deck.
        MatchInfo.Info(side).Init(side == mySide ? PLAYER_MODE.INPUT : opponentMode, Deck.LoadMatchDeck(player.Deck),
            player.DbId, player.Name, player.Level, player.Elo, (NATION)player.Nation);
    }

    #endregion
}
