/*
 * Drives one card tile on the deck screen. SetCardData stores a key and a stat record, UpdateUI
 * fills the labels and icons from them, and SetSelected switches between the compact look and the
 * expanded selected look. Clicks become notifications, not direct calls: OnClick posts a
 * card-selected or a deck-change message, depending on DeckManager's _deckChangeMode. Every
 * enabled card observes the card-selected, level-up and reward messages, so one broadcast reaches
 * all of them: the matching card opens its view and every other card deselects. Observers are
 * added in OnEnable and removed in OnDisable, so a disabled card receives none of these messages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//
// 카드 UI에 연결된 스크립트
//
public class Card : MonoBehaviour
{
	public UISprite		_spriteFlag;
	public UIPanel		_panelDepth;
	public UISprite		_spriteCost;
	public UILabel		_labelCost;
	public UISprite		_cardImage;

	public GameObject	_stackBarObject;
	public GameObject	_objectSelected;

	public UISprite		_spriteSelectBg;
	public UISprite		_spriteSelectBgOutline;

	public UISprite		_spriteCardBg;

	public UILabel		_labelName;

	public GameObject	_objectBtnInfo;
	public GameObject	_objectBtnUse;




	[SerializeField]
	string				_propskey = string.Empty;

	bool				_selected;
	public EDeckType	_dectType;

	/// <summary>
	/// Panel depth of an unselected card. A selected card uses this value plus 10 (16) so that it
	/// draws over its neighbours.
	/// </summary>
	static int			CARD_DEFAULT_UI_DEPTH = 6;

	/// <summary>
	/// Stays null until SetCardData runs. UpdateUI and all three notification handlers read _props,
	/// so SetCardData must come first.
	/// </summary>
	game.Props			_props;
	public string		PropsKey	{ get { return _propskey; } }
	public game.Props	Props		{ get { return _props; } }

	public UISprite		_spriteStackBar;
	public UISprite		_spriteUpgradeIcon;
	public UILabel		_labelStackCount;

	public UISprite		_spriteGrade;
	public UILabel		_labelLevel;

	public UISprite		_spriteInfoButton;
	public GameObject	_objectInfoButton;
	public GameObject	_objectUpgradeButton;
	public UILabel		_labelUpgradeCost;

	public GameObject	_dimmed;

	public UISprite		_unitTypeIcon;
	public UILabel		_unitTypeCoin;

	public enum EDeckType
	{
		EDeckType_Battle,
		EDeckType_Collection,
		EDeckType_Change,
		EDeckType_Shop
	}


	void	Awake()	{}

	void	OnEnable()
	{
		var center = SceneSingleton<NotificationCenter>.Instance;

		if (center != null)
		{
			center.AddObserver	(On_Deck_Card_Selected, 			Message.Deck_Card_Selected);
			center.AddObserver	(On_LevelUp_Card_Completed, 		Message.LevelUp_Card_Completed);
			center.AddObserver	(On_Reward_Card_Completed,			Message.Reward_Card_Completed);
		}
	}

	void	OnDisable()
	{
		var center = SceneSingleton<NotificationCenter>.Instance;

		if (center != null)
		{
			center.RemoveObserver (On_Deck_Card_Selected);
			center.RemoveObserver (On_LevelUp_Card_Completed);
			center.RemoveObserver (On_Reward_Card_Completed);
		}
	}

	void	Start()
	{
		SetSelected (false);
	}

	void	Update()
	{
	}

	public void	OnClick()
	{
		// In change mode, a click on the pending card in the change panel cancels the swap. A
		// click on any other card offers its key as the deck card to replace. Outside change mode,
		// the card records itself as the last clicked card and broadcasts its key.
		if (DeckManager.Instance._deckChangeMode)
		{
			if (_dectType == EDeckType.EDeckType_Change)
			{
				SceneSingleton<NotificationCenter>.Instance.PostNotification (Message.Deck_Change_Canceled);
			}
			else
			{
				Dictionary<string, object> param = new Dictionary<string, object> ();

				param.Add ("key", _propskey);

				SceneSingleton<NotificationCenter>.Instance.PostNotification (Message.Deck_ChangeCard_Selected, param, 0.001f);
			}
		}
		else
		{
			DeckManager.Instance.SetLastClickedCard (this);

			Dictionary<string, object> param = new Dictionary<string, object> ();

			param.Add ("key", _propskey);

			SceneSingleton<NotificationCenter>.Instance.PostNotification (Message.Deck_Card_Selected, param, 0.001f);
		}
	}

	public void	SetCardData(string key, game.Props props)
	{
		_propskey	= key;
		_props		= props;

		UpdateUI ();
	}

	public	void	UpdateUI()
	{
		// Only the entry keyed "name" is used. If several entries match, the last one wins; if
		// none match, the name label is left empty.
		var displayDetails = game.StatDisplay.GetNameAndDetail (_props._uid);
		string strName = string.Empty;

		foreach (var item in displayDetails)
		{
			if (item.key == "name")
			{
				strName = item.val;
			}
		}


		_labelName.text			= strName;
		_cardImage.spriteName	= _props.Name;
		// "n0" formats with group separators and no decimals, so 1500 shows as "1,500" under an
		// en-US culture.
		_labelCost.text			= _props._coin.ToString ("n0");


		// Types U and M show per-unit population times unit count, so 2 and 5 give "10". Type B
		// shows its building population. Every other type shows no number and the aim icon.
		if (_props._type == game.UNIT_TYPE.U ||
			_props._type == game.UNIT_TYPE.M)
		{
			_unitTypeCoin.text		= (_props._unitPopulation * _props._unitCount).ToString ();
			_unitTypeIcon.spriteName	= "human_icon";
		}
		else if (_props._type == game.UNIT_TYPE.B)
		{
			_unitTypeCoin.text		= (_props._buildingPopulation.ToString ());
			_unitTypeIcon.spriteName	= "house_icon";
		}
		else
		{
			_unitTypeCoin.text		= (string.Empty);
			_unitTypeIcon.spriteName	= "Aim-Icon";
		}


		_objectInfoButton	.SetActive (true);
		_objectUpgradeButton.SetActive (false);
	}

	public void	SetSelected(bool selected)
	{
		// Shop cards keep their look and never change selection state.
		if (_dectType == EDeckType.EDeckType_Shop)
		{
			return;
		}

		// Passing the current state clears the selection instead of keeping it. So
		// SetSelected(true) on a card that is already selected turns it off, and
		// SetSelected(false) always leaves the card unselected.
		if (_selected == selected)
		{
			_selected = false;
		}
		else
		{
			_selected = selected;
		}


		if (_selected)
		{
			_spriteCardBg .gameObject.SetActive (false);
			_objectSelected .SetActive (true);
			_objectBtnInfo  .SetActive (true);

			// Only collection cards show the Use button, so they get the taller 400-unit
			// background. All other types get 318 and have the button hidden.
			if (_dectType == EDeckType.EDeckType_Collection)
			{
				_objectBtnUse .SetActive (true);

				_spriteSelectBg      .height = 400;
				_spriteSelectBgOutline.height = 400;
			}
			else
			{
				_objectBtnUse .SetActive (false);

				_spriteSelectBg      .height = 318;
				_spriteSelectBgOutline.height = 318;
			}


			_panelDepth.depth = CARD_DEFAULT_UI_DEPTH + 10;
		}
		else
		{
			_spriteCardBg .gameObject.SetActive (true);
			_objectSelected .SetActive (false);
			_objectBtnInfo  .SetActive (false);
			_objectBtnUse   .SetActive (false);

			_panelDepth.depth = CARD_DEFAULT_UI_DEPTH;
		}
	}



	/// <summary>
	/// DeckManager looks this key up in its collection dictionary and either adds the card to the
	/// deck or enters change mode.
	/// </summary>
	public	void	OnUseButtonClicked()
	{
		Dictionary<string, object>	param = new Dictionary<string, object> ();

		param.Add ("key", _propskey);

		SceneSingleton<NotificationCenter>.Instance.PostNotification (Message.Collection_Card_Use_Clicked, param, 0.001f);
	}

	/// <summary>
	/// This message sends the key as "propskey" and the stat record as "props". The other card
	/// messages send only "key".
	/// </summary>
	public	void	OnViewButtonClicked()
	{
		Dictionary<string, object>	param = new Dictionary<string, object> ();

		param.Add ("propskey", _propskey);
		param.Add ("props", _props);

		SceneSingleton<NotificationCenter>.Instance.PostNotification (Message.Collection_Card_View_Clicked, param, 0.001f);
	}

	void	On_Deck_Card_Selected(Notification notification)
	{
		string key = (string)(notification.userInfo ["key"]);

		// Only the card whose key matches opens its view; every other card deselects. All three
		// inner branches call OnViewButtonClicked, so deck membership, inventory and subscription
		// do not change the outcome.
		if (_propskey.Equals (key))
		{
			var inBattle = MemoryStorage.GetCurrentDeck ();

			if (inBattle.Contains ((int)_props._uid))
			{
				OnViewButtonClicked ();
			}
			else
			{
				var invent = MemoryStorage.GetInventory ();

				if (invent.ContainsKey ((int)_props._uid) ||
					MemoryStorage.IsSubscription)
				{
					OnViewButtonClicked ();
				}
				else
				{
					OnViewButtonClicked ();
				}
			}
		}
		else
		{
			SetSelected (false);
		}
	}

	/// <summary>
	/// Refreshes the UI only when the posted int "id" equals this card's uid. The reward handler
	/// below works the same way.
	/// </summary>
	public void On_LevelUp_Card_Completed(Notification notification)
	{
		int id = (int)(notification.userInfo ["id"]);

		if (id != (int)_props._uid)
			return;

		UpdateUI ();
	}

	public void On_Reward_Card_Completed(Notification notification)
	{
		int id = (int)(notification.userInfo ["id"]);
		if (id != (int)_props._uid)
			return;

		UpdateUI ();
	}
}
