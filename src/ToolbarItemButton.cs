using UnityEngine;

public class ToolbarItemButton : MonoBehaviour
{
    /// <summary>
    /// The enum values are matched against ToolbarManager.ChangeMenu cases. E_MENU_INVALID has no
    /// case there.
    /// </summary>
    public enum E_TOOLBAR_MENU
    {
        E_MENU_INVALID = -1,
        SHOP,
        DECK,
        BATTLE,
        REPLAY,
    }

    [SerializeField]
    public E_TOOLBAR_MENU buttonIndex;

    // Use this for initialization
    void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

    //Button OnClick
    public void On_ToolbarButtonClicked() {
        // Forwards the click to the scene's ToolbarManager.
        Debug.Log("On_ToolbarButtonClicked ::" + buttonIndex);
        ToolbarManager.Instance.ChangeMenu(buttonIndex);
    }
}
