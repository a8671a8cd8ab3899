/*
 * Hides its window from the close button; the open handler has no body.
 */
using UnityEngine;

public class ReplayWindow : MonoBehaviour
{
	public GameObject Window;
	
	public void OnOpenButton(){
	}

	public void OnCloseButton()
	{
		if (Window.activeSelf) {
			Window.SetActive (false);
		}
	}
}
