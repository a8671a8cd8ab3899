/*
 * Fills a crate purchase popup from a CrateInfo: image, gem price, localized title and color, gold
 * amount, and card counts per grade. Rows for grades the crate lacks are hidden. Both buttons just
 * destroy the window.
 */
using MiniCombatProtocol;
using MiniCombatServer.CommonData;
using UnityEngine;
using Zallelor;

public class PurchaseChestWindow : MonoBehaviour
{
    CrateInfo _chestData;

    public UISprite _spriteImage;
    public UILabel _labelTitle;
    public UILabel _labelCoinValue;
    public UILabel _labelCardValue;
    public UILabel _labelRareCardValue;
    public UILabel _labelHeroCardValue;
    public UILabel _labelLegendCardValue;
    public GameObject _RareObject;
    public GameObject _HeroObject;
    public UILabel _labelPrice;

    public void SetItemType(CrateInfo chestData)
    {
        _chestData = chestData;
        if (_chestData != null)
        {
            _spriteImage.spriteName = chestData.Image;
            _labelPrice.text = chestData.CostGem.ToString("n0");
            string title = string.Format("{0} {1}", Localization.Get(chestData.Id.ToString().ToUpper()),Localization.Get("CARD_PACK"));
            _labelTitle.text = title;
            _labelTitle.color = CrateColor.GetColor(chestData.Id);
        }

        // This line and the card lines below read _chestData outside the null check, so they need
        // a non-null crate.
        _labelCoinValue.text = _chestData.Gold.ToString();

        // The total card count sums Normal, Rare and Epic, and Normal has no row of its own.
        // Example: Normal 3 and Rare 1 gives "x 4", with the Epic row hidden.
        int cardCount = 0;
        if (_chestData.cards.ContainsKey(CardGrade.Normal))
        {
            cardCount += _chestData.cards[CardGrade.Normal];
        }
        if (_chestData.cards.ContainsKey(CardGrade.Rare))
        {
            _labelRareCardValue.text = string.Format("x {0}", _chestData.cards[CardGrade.Rare]);
            cardCount += _chestData.cards[CardGrade.Rare];
        }
        else
        {
            _RareObject.SetActive(false);
        }
        if (_chestData.cards.ContainsKey(CardGrade.Epic))
        {
            _labelHeroCardValue.text = string.Format("x {0}", _chestData.cards[CardGrade.Epic]);
            cardCount += _chestData.cards[CardGrade.Epic];
        }
        else
        {
            _HeroObject.SetActive(false);
        }

        _labelCardValue.text = string.Format("x {0}", cardCount);
    }

    public void OnCloseButton()
    {
        Destroy(gameObject);
    }

    public void OnBuyChestButton()
    {
        OnCloseButton();
    }
}
