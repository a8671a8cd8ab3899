/*
 * Shows a purchase popup for one card. SetCardData stores the card and redraws it. UpdateUI fills
 * in the name, grade, remaining daily count, the gold price for one card and for all remaining
 * cards, the nation flag and upgrade progress. It greys out any buy button that gold cannot cover
 * or that the daily limit has used up. The two buy handlers share a FlagManager flag that rejects
 * a second request while one is pending, and both look up a cost in the shop table. A
 * Purchase_Card_Completed notification for the same card uid runs UpdateUI again, so SetCardData
 * must run first because both read _props.
 */
using System;
using System.Collections.Generic;
using game;
using MiniCombatProtocol;
using MiniCombatServer.CommonData;
using Zallelor;
using UnityEngine;

public class PurchaseCardWindow : MonoBehaviour
{
    public GameObject Window;

    public UISprite _spriteCard;
    public UILabel _labelCost;
    public UILabel _labelCostAll;
    public UILabel _labelName;
    public UILabel _labelGrade;
    public UILabel _labelRemainCardCount;
    public UILabel _labelRemainCardCountButton;
    public UISprite _spriteFlag;
    public UISprite _spriteStackBar;
    public UILabel _spriteStackCount;
    public GameObject _objectBuy1Button;
    public GameObject _objectBuyAllButton;

    private Props _props;
    private int _slotIndex;
    /// <summary>
    /// Counts purchases made in this window. UpdateUI resets it to zero, and both price formulas
    /// and the cost index in the buy handlers depend on it.
    /// </summary>
    private int _currentBuyCount;

    [SerializeField]
    public string _propskey = string.Empty;

    private void Awake()
    {
        // Subscribes before any notification can arrive, and OnDestroy removes the same handler so
        // a destroyed window is not called.
        var notificationCenter = SceneSingleton<NotificationCenter>.Instance;
        if (notificationCenter != null)
        {
            notificationCenter.AddObserver(On_Purchase_Card_Completed, Message.Purchase_Card_Completed, null);
        }
    }
    private void OnDestroy()
    {
        var notificationCenter = SceneSingleton<NotificationCenter>.Instance;
        if (notificationCenter != null)
        {
            notificationCenter.RemoveObserver(On_Purchase_Card_Completed);
        }
    }

    public void SetCardData(string key, Props props, int slotIndex, int currentBuyCount)
    {
        _propskey = key;
        _props = props;
        _slotIndex = slotIndex;
        UpdateUI();
    }

    public void UpdateUI()
    {
        // Reset on every redraw, so the card is always priced as if none had been bought yet.
        _currentBuyCount = 0;

        var displayDetails = StatDisplay.GetNameAndDetail(_props._uid);

        var propName = string.Empty;
        // Keeps the last entry whose key is "name". If there is no such entry, the label stays
        // blank.
        foreach (var stat in displayDetails)
        {
            if (stat.key == "name")
            {
                propName = stat.val;
            }
        }
        _labelName.text = propName;

        _spriteCard.spriteName = _props.Name;
        CardGrade cardGrade = (CardGrade)_props._grade;
        // The grade enum's name, upper-cased, is the localization key.
        _labelGrade.text = Localization.Get(cardGrade.ToString().ToUpper());
        _labelGrade.color = CardGradeColor.GetColor(cardGrade);

        CardGradeInfo cardGradeInfo = CardGradeInfoTable.Get(cardGrade);

        _labelRemainCardCount.text = string.Format("x {0}", cardGradeInfo.DailyMaxCount - _currentBuyCount);
        _labelRemainCardCountButton.text = string.Format("{0} 장 구매", cardGradeInfo.DailyMaxCount - _currentBuyCount);

        int buycount = 1;
        // Triangular-sum pricing: the k-th purchase costs k times UnitPriceGold, so buying b cards
        // after c costs T(c+b) - T(c) units. (n+1)*n is always even, so dividing by 2 before
        // multiplying by the unit price loses nothing. With c = 0 and b = 1 the result is 1 *
        // UnitPriceGold.
        int price = (1 + _currentBuyCount + buycount) * (_currentBuyCount + buycount) / 2 * cardGradeInfo.UnitPriceGold - (1 + _currentBuyCount) * _currentBuyCount / 2 * cardGradeInfo.UnitPriceGold;

        _labelCost.text = price.ToString("n0");
        // A button that gold cannot cover gets the black sprite and loses its collider, so it
        // stops taking clicks.
        if (price > MemoryStorage.Gold)
        {
            _objectBuy1Button.GetComponent<UISprite>().spriteName = "black";
            Collider col = _objectBuy1Button.GetComponent<Collider>();
            col.enabled = false;
        }

        buycount = cardGradeInfo.DailyMaxCount - _currentBuyCount;
        // Same formula applied to every remaining card. With DailyMaxCount 5 and c = 0, (6*5)/2 =
        // 15, so the price is 15 times the unit price.
        price = (1 + _currentBuyCount + buycount) * (_currentBuyCount + buycount) / 2 * cardGradeInfo.UnitPriceGold - (1 + _currentBuyCount) * _currentBuyCount / 2 * cardGradeInfo.UnitPriceGold;

        _labelCostAll.text = price.ToString("n0");
        if (price > MemoryStorage.Gold)
        {
            _objectBuyAllButton.GetComponent<UISprite>().spriteName = "black";
            Collider col = _objectBuyAllButton.GetComponent<Collider>();
            col.enabled = false;
        }

        // Only these two nations have a flag sprite, and any other nation clears it.
        if (_props._nation == NATION.USA)
        {
            _spriteFlag.spriteName = "flag_us";
        }
        else if (_props._nation == NATION.DEU)
        {
            _spriteFlag.spriteName = "flag_german";
        }
        else
        {
            _spriteFlag.spriteName = string.Empty;
        }

        var inventory = MemoryStorage.GetInventory();
        int ownedCount = 0;
        int currentLevel = 1;
        // Ownership is all or nothing here: the owned count is 1 if the uid is in the inventory
        // and 0 otherwise, and the level stays 1.
        if (inventory.ContainsKey((int)_props._uid))
        {
            ownedCount = 1;

            currentLevel = 1;
        }

        CardUpGradeItem.CardUpGradeData data =
        CardUpGradeTable.GetUpgradeData((int)cardGrade, currentLevel);
        // A null row means no upgrade exists for this grade and level, and it is shown as max
        // level. Example: owning 1 of a required 4 shows "1/4" with the bar at 0.25, and the bar
        // turns green once the count is reached.
        if (data != null)
        {
            _spriteStackCount.text = ownedCount.ToString() + "/" + data.Count.ToString();
            var progressBar = _spriteStackBar.GetComponent<UIProgressBar>();
            progressBar.value = Mathf.Min(1.0f, (float)ownedCount / (float)data.Count);
            if (ownedCount >= data.Count)
            {
                _spriteStackBar.color = UnityEngine.Color.green;
            }
            else
            {
                _spriteStackBar.color = new UnityEngine.Color(109.0f / 255.0f, 222.0f / 255.0f, 251.0f / 255.0f);
            }
        }
        else
        {
            _spriteStackBar.color = UnityEngine.Color.red;
            _spriteStackCount.text = "MAX LEVEL";
        }

        // Once the daily limit is reached, both buttons are disabled whatever the gold balance.
        if (cardGradeInfo.DailyMaxCount == _currentBuyCount)
        {
            _objectBuy1Button.GetComponent<UISprite>().spriteName = "black";
            var buttonCollider = _objectBuy1Button.GetComponent<Collider>();
            buttonCollider.enabled = false;

            _objectBuyAllButton.GetComponent<UISprite>().spriteName = "black";
             buttonCollider = _objectBuyAllButton.GetComponent<Collider>();
            buttonCollider.enabled = false;
        }
    }

    public void OnOpenButton()
    {
    }

    public void OnCloseButton()
    {
        Destroy(gameObject);
    }

    public void OnBuyCard()
    {
        // Allows one pending purchase at a time, and the flag is shared with OnBuyAllCard.
        if(FlagManager.IsWaitingBuyCardAck)
        {
            Debug.LogError("중복된 카드구매를 요청했었습니다.");
            return;
        }
        FlagManager.IsWaitingBuyCardAck = true;

        int cost = 0;
        {
            var cardGrade = (CardGrade)_props._grade;

            var shopItem = CardShopTable.Get(cardGrade.ToString());

            // Past the end of CostGold, the price grows from the first entry: with [100, 200] and
            // three buys made, the cost is 100 * 4 = 400. Otherwise the entry at the current count
            // is used.
            if (_currentBuyCount > shopItem.CostGold.Count - 1)
            {
                cost = shopItem.CostGold[0] * (_currentBuyCount + 1);
            }
            else
            {
                cost = shopItem.CostGold[_currentBuyCount];
            }
        }
        if (MemoryStorage.Gold < cost)
        {
            return;
        }
    }

    /// <summary>
    /// Uses the same single-card cost lookup and the same pending flag as OnBuyCard.
    /// </summary>
    public void OnBuyAllCard()
    {
        if (FlagManager.IsWaitingBuyCardAck)
        {
            Debug.LogError("중복된 카드구매를 요청했었습니다.");
            return;
        }
        FlagManager.IsWaitingBuyCardAck = true;

        int cost = 0;
        {
            var cardGrade = (CardGrade)_props._grade;

            var shopItem = CardShopTable.Get(cardGrade.ToString());

            if (_currentBuyCount > shopItem.CostGold.Count - 1)
            {
                cost = shopItem.CostGold[0] * (_currentBuyCount + 1);
            }
            else
            {
                cost = shopItem.CostGold[_currentBuyCount];
            }
        }
        if (MemoryStorage.Gold < cost)
        {
            return;
        }
    }

    public void On_Purchase_Card_Completed(Notification notification)
    {
        // userInfo must hold an int under "id", and notifications for other cards are ignored.
        int uid = (int)notification.userInfo["id"];
        if (uid != (int)_props._uid)
            return;

        UpdateUI();
    }
}
