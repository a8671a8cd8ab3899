/*
 * Nation deck button. A click broadcasts its _deck_index as Battle_Deck_Selected. DeckManager
 * answers by calling SetSelected on both buttons, which only shows or hides the highlight sprite.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeckSelectButton : MonoBehaviour
{
	/// <summary>
	/// DeckManager treats 0 as the USA deck and any other value as DEU.
	/// </summary>
	public int			_deck_index;
	public GameObject	_spriteBg;

	bool				_selected;


	void	Awake()	{}
	void	Start()	{}
	void	Update() {}

	public	void	OnButtonClicked()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();

		param.Add ("index", _deck_index);

		SceneSingleton<NotificationCenter>.Instance.PostNotification (Message.Battle_Deck_Selected, param, 0.001f);
	}

	public	void	SetSelected(bool selected)
	{
		_selected = selected;

		if (_selected)
		{
			_spriteBg.SetActive (true);
		}
		else
		{
			_spriteBg.SetActive (false);
		}
	}
}
