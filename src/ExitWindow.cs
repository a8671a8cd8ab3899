/*
 * Quit confirmation popup that fills its title and text from localization on Start, quits the
 * application on OK and closes itself on cancel.
 */
using UnityEngine;

public class ExitWindow : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // The child paths are fixed, so the prefab must keep Window/Title and Window/Label.
        Transform trans = transform.Find("Window/Title");
        UILabel title = trans.GetComponent<UILabel>();
        title.text = Localization.Get("EXIT_TITLE");

        trans = transform.Find("Window/Label");
        UILabel ment = trans.GetComponent<UILabel>();
        ment.text = Localization.Get("EXIT_CONTENT");
    }

    public void OnOKButton()
    {
        Application.Quit();
    }

    public void OnCloseButton()
    {
        SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Popup_Close, this.gameObject);
        Destroy( this.gameObject );
    }
}
