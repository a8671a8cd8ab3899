/*
 * Shows the assigned panel on open and hides it on close, calling SetActive only when the state
 * changes.
 */
using UnityEngine;

public class AchievementWindow : MonoBehaviour
{
    public GameObject Window;

    public void OnOpenButton()
    {
        if(Window.activeSelf == false)
        {
            Window.SetActive(true);
        }
    }

    public void OnCloseButton()
    {
        if(Window.activeSelf == true)
        {
            Window.SetActive(false);
        }
    }
}
