/*
 * Handles the gem and gold add buttons by switching the lobby to the shop and scrolling the shop
 * list to a fixed section for each.
 */
using UnityEngine;
using game;

public class TopMenuButton : MonoBehaviour
{
    public GameObject GemAddButton;
    public GameObject GoldAddButton;
    public GameObject ShopScrollView;
    
    /// <summary>
    /// These are the vertical scroll positions of each shop section, used in both the clip offset
    /// and the local position.
    /// </summary>
    private readonly float ShopGemOffset = 1076;
    private readonly float ShopGoldOffset = 1512;
    
    public void GemAddButtonClick() {
        ToolbarManager.Instance.ChangeMenu(ToolbarItemButton.E_TOOLBAR_MENU.SHOP);
        
        UIPanel panel = ShopScrollView.GetComponent<UIPanel>();
        // The clip offset gets the negative of the local y set next, e.g. gold puts
        // localPosition.y at 1512 and clipOffset.y at -1512, so the two always stay opposite.
        panel.clipOffset = new Vector2(panel.clipOffset.x, -ShopGemOffset);
        ShopScrollView.transform.localPosition = new Vector3(ShopScrollView.transform.localPosition.x, ShopGemOffset, ShopScrollView.transform.localPosition.z);
    }

    public void GoldAddButtonClick() {
        ToolbarManager.Instance.ChangeMenu(ToolbarItemButton.E_TOOLBAR_MENU.SHOP);

        UIPanel panel = ShopScrollView.GetComponent<UIPanel>();
        panel.clipOffset = new Vector2(panel.clipOffset.x, -ShopGoldOffset);
        ShopScrollView.transform.localPosition = new Vector3(ShopScrollView.transform.localPosition.x, ShopGoldOffset, ShopScrollView.transform.localPosition.z);
    }
    
}
