/*
 * Unity window component exposing four label fields, which its close handler hides by
 * deactivating.
 */
using UnityEngine;

public class LevelUpWindow : MonoBehaviour
{
    public UILabel HeadquarterHp;
    public UILabel BunkerHp;
    public UILabel Gold;
    public UILabel Gem;

    public void Init(int gold, int gem)
    {
        
    }

    public void OnCloseButton()
    {
        // Deactivating keeps the object alive, so it can be reactivated later.
        gameObject.SetActive(false);
    }
}
