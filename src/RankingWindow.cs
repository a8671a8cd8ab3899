/*
 * Shows or hides the ranking window, checking activeSelf before each change, and a third button
 * loads the scene named Main2.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RankingWindow : MonoBehaviour
{
	public GameObject Window;
	
	public void OnOpenButton(){
		if (!Window.activeSelf) {
			Window.SetActive (true);
		}
	}

	public void OnCloseButton()
	{
		if (Window.activeSelf) {
			Window.SetActive (false);
		}
	}

	public void OnUI2OpenButton()
	{
		SceneManager.LoadScene("Main2");
	}
}
