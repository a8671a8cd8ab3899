/*
 * Signs in through Harness against the local server and exercises the lobby's paid and timed
 * features: unit rotation by timer and by gold, a subscription bought with gold, a gem pack
 * through Unity Purchasing, and a free-gold video. Each test checks the results in MemoryStorage,
 * counts server acks in Harness's log, and looks for localized toast labels. A refused action is
 * shown by a toast together with an unchanged ack count or unchanged gold.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MiniCombatServer.CommonData;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
    static bool Toast(string key)
    {
        // Passing false skips inactive labels, so only toasts shown under the UI camera count.
        return EngineLoop.Find("UI Root/UICamera").GetComponentsInChildren<UILabel>(false).Any(label => label.text == Localization.Get(key));
    }

    [Fact]
    public void UnitsRotateWhenTheRefreshTimePasses()
    {
        Harness.SignIn();
        var inventory = MemoryStorage.GetInventory();
        // A negative time span makes the refresh due at once. The next frame sends the request and
        // sets the waiting flag.
        MemoryStorage.UnitRefreshTimeSpan = TimeSpan.FromSeconds(-1);
        EngineLoop.Frame();
        Assert.True(FlagManager.IsWaitingUnitRefreshAck);
        Harness.Until(() => !FlagManager.IsWaitingUnitRefreshAck);
        // After the ack, the remaining time is close to a full UnitRefreshDays period.
        Assert.True(MemoryStorage.GetRemainUnitRefreshTime().TotalDays > ConstValues.UnitRefreshDays - 1);
        // The inventory is replaced with a new object, not changed in place.
        Assert.NotSame(inventory, MemoryStorage.GetInventory());
        Assert.Equal(MemoryStorage.GetCurrentDeck(), DeckManager.Instance._listBattleDeckCard.Select(c => (int)c.Props._uid));
    }

    [Fact]
    public void UnitsRotateForGoldAndNotWithoutIt()
    {
        Harness.SignIn();
        int gold = MemoryStorage.Gold;
        var refresh = Harness.Find<DeckRefreshButton>();
        refresh.OnButtonClicked();
        Harness.Until(() => MemoryStorage.Gold == gold - ConstValues.UnitRefreshGold);
        // One frame lets the battle deck catch up with the new current deck.
        EngineLoop.Frames(1);
        Assert.Equal(MemoryStorage.GetCurrentDeck(), DeckManager.Instance._listBattleDeckCard.Select(c => (int)c.Props._uid));

        // One gold short of the price.
        MemoryStorage.Gold = ConstValues.UnitRefreshGold - 1;
        refresh.OnButtonClicked();
        Assert.True(Toast("INSUFFICIENT_GOLD"));
        Harness.Wait(0.5);
        // Half a second later, still only the first ack has arrived, so the refused click sent no
        // request.
        Assert.Equal(1, Harness.Count("OnDispatch Cmd: UnitRefreshByGoldAck"));
    }

    [Fact]
    public void SubscriptionUnlocksEveryUnitAndNeedsTheGold()
    {
        Harness.SignIn();
        var collection = DeckManager.Instance._listCollectionDeckCard;
        // Before subscribing, some collection cards are dimmed and the banner anchor sits at
        // 0.125.
        Assert.Contains(collection, card => card._dimmed.activeSelf);
        Assert.Equal(0.125f, AdsBannerManager.Instance.bottomUIAnchor.relativeOffset.y);
        int gold = MemoryStorage.Gold;
        SubscriptionItem item = SubscriptionTable.Get("subscription_3");

        EngineLoop.Call("Shop/Subscription_subscription_3", "On_ShopCardItemButtonClicked", null);
        EngineLoop.Frames(1);
        // Clicking the card opens the gold purchase window, and BuyGoldButton confirms the
        // purchase.
        Harness.Find<PurchaseGoldWindow>().BuyGoldButton();
        Harness.Until(() => MemoryStorage.IsSubscription);
        EngineLoop.Frames(2);
        Assert.Equal(gold - item.Gold, MemoryStorage.Gold);
        Assert.True(MemoryStorage.GetSubscriptionTime().TotalDays > item.Days - 1);
        Assert.DoesNotContain(collection, card => card._dimmed.activeSelf);
        Assert.Equal(0.045f, AdsBannerManager.Instance.bottomUIAnchor.relativeOffset.y);
        // Only the text before the first '{' placeholder is compared, since the time that follows
        // keeps changing.
        Assert.StartsWith(Localization.Get("SUBSCRIPTION_REMAIN_TIME").Split('{')[0], Harness.Find<ShopRefreshTimer>().TimeLabel.text);

        MemoryStorage.Gold = item.Gold - 1;
        EngineLoop.Call("Shop/Subscription_subscription_3", "On_ShopCardItemButtonClicked", null);
        EngineLoop.Frames(1);
        Assert.True(Toast("INSUFFICIENT_GOLD"));
        // Without enough gold, the click shows a toast and opens no purchase window.
        Assert.Null(Harness.Find<PurchaseGoldWindow>());
    }

    [Fact]
    public void GemPackIsRefusedUnpaidAndGrantedWhenPaid()
    {
        Harness.SignIn();
        // Waits for the purchasing system to start before tapping any product.
        Harness.Until(() => Purchaser.Instance.IsInitialized());
        EngineLoop.Frames(1);
        var gem = EngineLoop.Find("Shop/Gem_gold_pack_1").GetComponent<ShopGemItem>();
        var results = new List<string>();
        NotificationCenter.Instance.AddObserver(n => results.Add((string)n.userInfo["result"]), Message.Purchaser_Purchase_Completed);
        int gold = MemoryStorage.Gold;

        gem.On_ShopGemItemButtonClicked();
        EngineLoop.Frames(1);
        Assert.Equal(new[] { "PaymentDeclined" }, results);
        // Waits 0.3 s so that a late grant would show up in Gold.
        Harness.Wait(0.3);
        Assert.Equal(gold, MemoryStorage.Gold);

        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            // With the product marked paid, the same click completes and grants the pack's gold.
            UnityPurchasing.MarkPaid("gold_pack_1");
            gem.On_ShopGemItemButtonClicked();
            Harness.Until(() => results.Count == 2);
        }
        finally { Console.SetOut(console); }
        Assert.Equal("SUCCESS", results[1]);
        Assert.Equal(gold + PurchaseTable.Get("gold_pack_1").Gold, MemoryStorage.Gold);
        // Standard output was captured during the purchase so the analytics line can be found in
        // it.
        Assert.Contains("Analytics PurchaseGem", output.ToString());
    }

    [Fact]
    public void FinishedFreeGoldVideoGivesGoldAndASkippedOneNothing()
    {
        Harness.SignIn();
        int gold = MemoryStorage.Gold;
        var results = new List<EAdsResult>();
        NotificationCenter.Instance.AddObserver(n => results.Add((EAdsResult)n.userInfo["result"]), Message.AdsManager_Ads_WatchFinished);
        LobbyHandler.Instance.OnFreeGoldButtonClicked();
        // A finished video adds AdvertisementGold exactly once.
        Harness.Until(() => MemoryStorage.Gold == gold + ConstValues.AdvertisementGold);
        Assert.Equal(new[] { EAdsResult.Finished }, results);

        AdsManager.Instance.AdsCallbackHandler(EAdsResult.Skipped);
        Harness.Wait(0.5);
        Assert.Equal(gold + ConstValues.AdvertisementGold, MemoryStorage.Gold);
        // A skipped video adds no gold and sends no second request: still one ack.
        Assert.Equal(1, Harness.Count("OnDispatch Cmd: GoldByAdvertisementAck"));
    }
}
