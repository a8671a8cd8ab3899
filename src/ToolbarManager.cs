/*
 * Switches the lobby between toolbar screens by turning on the matching toggle, storing the choice
 * in MemoryStorage and sliding the camera sideways to that screen. Start applies the last stored
 * choice, so the lobby reopens on the screen last shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ToolbarManager : SceneSingleton<ToolbarManager>
{
    public List<ToolbarItemButton> toolbarButtonList;
    public UICamera mainCamera;

    ToolbarItemButton.E_TOOLBAR_MENU currentToolbarMenu;
    // Use this for initialization
    void Start ()
	{
        ChangeMenu(MemoryStorage.LastLobbyScreen);
    }
	
	// Update is called once per frame
	void Update ()
	{
	
	}

    public void ChangeMenu(ToolbarItemButton.E_TOOLBAR_MENU menu) {
        foreach (ToolbarItemButton toolbarItem in toolbarButtonList) {
            // Every button whose index matches is switched on; if none matches, no toggle changes.
            if (toolbarItem.buttonIndex == menu) {
                UIToggle toggle = toolbarItem.GetComponent<UIToggle>();
                toggle.Set(true, true);
            }
        }

        int menuViewOffset = 800;
        Vector3 moveTo = Vector3.zero;
        currentToolbarMenu = menu;
        MemoryStorage.LastLobbyScreen = menu;
        // Screens sit 800 units apart, with BATTLE at x 0, DECK at -800, SHOP at -1600 and REPLAY
        // at +800; any other value, such as E_MENU_INVALID, leaves moveTo at zero, the BATTLE
        // position.
        switch (currentToolbarMenu) {
            case ToolbarItemButton.E_TOOLBAR_MENU.BATTLE:
                moveTo = new Vector3(0, 0, 0);
                break;
            case ToolbarItemButton.E_TOOLBAR_MENU.DECK:
                moveTo = new Vector3(-menuViewOffset, 0, 0);
                break;
            case ToolbarItemButton.E_TOOLBAR_MENU.SHOP:
                moveTo = new Vector3(-2 * menuViewOffset, 0, 0);
                break;
            case ToolbarItemButton.E_TOOLBAR_MENU.REPLAY:
                moveTo = new Vector3(menuViewOffset, 0, 0);
                break;
        }
        AnalyticsEvents.MainMenu(currentToolbarMenu);

        // The camera eases out over 0.3 seconds instead of jumping.
        TweenPosition tweenPosition = TweenPosition.Begin(mainCamera.gameObject, 0.3f, moveTo);
        tweenPosition.method = UITweener.Method.EaseOut;
    }
}
