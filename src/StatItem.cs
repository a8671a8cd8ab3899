/*
 * Fills one stat row from a StatDisplay, with its key as title and its val as value, hides the
 * next-level label and sets the row's icon sprite.
 */
using game;
using UnityEngine;

public class StatItem : MonoBehaviour
{
    public UISprite spriteIcon;
    public UILabel labelTitle;
    public UILabel labelValue;
    public UILabel labelNextLevelValue;

    public void SetStatData(StatDisplay stat) {
        UpdateStatIcon(stat.key);
        labelTitle.text = stat.key;
        labelValue.text = stat.val;
        labelNextLevelValue.gameObject.SetActive(false);
    }

    private void UpdateStatIcon(string statKey) {
        spriteIcon.spriteName = "icon_tank";
    }
}
