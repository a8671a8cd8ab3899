/*
 * Loads the Start scene when the OK button is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DisconnectedWindow : MonoBehaviour
{
    public void OnOkButton()
    {
        SceneManager.LoadScene("Start");
    }
}
