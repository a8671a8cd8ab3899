/*
 * Shows a copy of the toast under UI Root/UICamera, keeping its local transform, and destroys it
 * after 1.5 seconds.
 */
using UnityEngine;

public class ToastMessage: MonoBehaviour {
    public GameObject toastWindow;

    public void OnRankButton()
    {
		GameObject newToast = Instantiate(toastWindow);
		newToast.transform.SetParent(GameObject.Find("UI Root/UICamera").transform, false);
		Destroy(newToast, 1.5f);
    }
}
