/*
 * Runs the deck screen. It keeps the current nation's battle deck, shown in a fixed row of card
 * slots, and a collection grid built from a props dictionary. Start needs a set order:
 * ResetCollectionDeck fills the dictionary, InitBattleDeck picks the nation and loads the deck,
 * and UpdateCollectionDeck lays out the grid from both. Cards and deck buttons reach this class
 * through the notifications observed in Awake. Each handler that changes the deck or nation
 * rebuilds the row and the grid, then calls SaveDeck to send both nation decks to the server.
 * Card.OnClick reads _deckChangeMode to decide whether a click picks the deck card to swap out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using UnityEngine.Purchasing;
using UnityEngine.Events;

public class DeckManager : SceneSingleton<DeckManager>
{
	public UIScrollView			_scrollview;

	public GameObject			_objectChangeDeck;
	/// <summary>
	/// The card shown in the change panel. It holds the collection card picked to enter the deck
	/// until the player chooses which deck card it replaces.
	/// </summary>
	public Card					_willChangeCard;
	public bool					_deckChangeMode;


	int							_battle_deck_index;				// 전투에 사용되는 덱의 번호
	public DeckSelectButton		_deckGermanButton;				// 독일 덱 셀렉트 버튼
	public DeckSelectButton		_deckUsaButton;					// 미국 덱 셀렉트 버튼

	public List<Card>			_listBattleDeckCard;			// 상단에 표시되는 현재 덱 유닛 카드 리스트
	public Deck					_deck;							// 현재 덱

	public GameObject			_objectCardSample;				// 프리팹
	public GameObject			_objectCollectionDeck;
	public GameObject			_objectCollectionList;			// 동적으로 만들어지는 컬렉션 리스트
	public List<Card>			_listCollectionDeckCard;		// 컬렉션 리스트 카드 오브젝트
	/// <summary>
	/// Level-1 props for every owned or available unit, keyed by the uid's enum name.
	/// ResetCollectionDeck rebuilds it, and UpdateCollectionDeck filters it by nation.
	/// </summary>
	public Dictionary<string, game.Props>	_dicCollectionDeckProps;
	public UILabel		_labelCollectionCount;



	Card						_lastClickedCard;




	/// <summary>
	/// Observers are added here, and the collections are created before Start uses them.
	/// </summary>
	void	Awake()
	{
		var center = SceneSingleton<NotificationCenter>.Instance;

		if (center != null)
		{
			center.AddObserver (On_Battle_Deck_Selected,    		Message.Battle_Deck_Selected);
			center.AddObserver (On_Collection_Card_Use_Clicked,    	Message.Collection_Card_Use_Clicked);
			center.AddObserver (On_Deck_Change_Canceled,			Message.Deck_Change_Canceled);
			center.AddObserver (On_Deck_ChangeCard_Selected,		Message.Deck_ChangeCard_Selected);
		}

		_deck						= new Deck ();
		_dicCollectionDeckProps		= new Dictionary<string, game.Props> ();
		_deckChangeMode				= false;
	}

	void	Start()
	{
		ResetCollectionDeck ();
		InitBattleDeck ();
		UpdateCollectionDeck ();
	}

	public	void	SetLastClickedCard(Card last)
	{
		_lastClickedCard = last;
	}

	public	void	CancelLastSelectedCard()
	{
		if (null != _lastClickedCard)
		{
			_lastClickedCard.SetSelected (false);
		}
	}

	public	void	ResetCollectionDeck()
	{
		var invent = MemoryStorage.GetInventory ();

		_dicCollectionDeckProps.Clear ();


		// 보유 중인 유닛
		foreach (var kv in invent)
		{
			// Inventory keys are ints cast to game.UID. Keys that are not defined in the enum are
			// skipped.
			var uid = (game.UID)kv.Key;

			if (Enum.IsDefined (typeof (game.UID), uid))
			{
				_dicCollectionDeckProps.Add (uid.ToString (), game.Stat.Get (uid, 1));
			}
		}


		// 미보유 유닛
		foreach (game.UID uid in Enum.GetValues(typeof(game.UID)))
		{
			if (false == uid.Check ())
				continue;

			if (!_dicCollectionDeckProps.ContainsKey (uid.ToString ()) && Enum.IsDefined (typeof (game.UID), uid))
			{
				_dicCollectionDeckProps.Add (uid.ToString (), game.Stat.Get (uid, 1));
			}
		}
	}

	void	InitBattleDeck()
	{
		// A saved index of 0 means USA; any other value means DEU.
		_battle_deck_index = PlayerPrefs.GetInt ("battle_deck_index", 0);

		if (_battle_deck_index == 0)
		{
			MemoryStorage.SetNation (MiniCombatProtocol.Nation.USA);
		}
		else
		{
			MemoryStorage.SetNation (MiniCombatProtocol.Nation.DEU);
		}

		_deck					= Deck.LoadBattleDeck ();


		if (MemoryStorage.Nation == MiniCombatProtocol.Nation.USA)
		{
			_deckUsaButton .SetSelected (true);
			_deckGermanButton .SetSelected (false);
		}
		else
		{
			_deckUsaButton .SetSelected (false);
			_deckGermanButton .SetSelected (true);
		}


		RefreshBattleDeck ();

		Dictionary<string, object> param = new Dictionary<string, object> ();
		param.Add ("index", _battle_deck_index);

		// Setting the index to -1 before posting makes On_Battle_Deck_Selected see a changed
		// index. Its full refresh and save then run even though the saved index is the same.
		_battle_deck_index = -1;
		SceneSingleton<NotificationCenter>.Instance.PostNotification (Message.Battle_Deck_Selected, param, 0.001f);
	}

	public	void	UpdateBattleDeck()
	{
		_deck = Deck.LoadBattleDeck ();
		RefreshBattleDeck ();
	}

	void	RefreshBattleDeck()
	{
		// Every slot is hidden and deselected first, then one slot is shown per deck entry. A
		// short deck leaves the trailing slots hidden, and _deck must not hold more entries than
		// there are slots.
		for (int i = 0; i < _listBattleDeckCard.Count; ++i)
		{
			_listBattleDeckCard[i].SetSelected (false);
			_listBattleDeckCard[i].gameObject.SetActive (false);
		}


		int	idx = 0;
		foreach (var props in _deck) 
		{
			_listBattleDeckCard[idx].gameObject.SetActive (true);
			_listBattleDeckCard[idx].SetCardData (props.Name, props);
			idx++;
		}
	}

	public	bool	IsExistInBattleDeck(game.UID uid)
	{
		foreach (var o in _deck)
		{
			if(o._uid == uid)
				return true;
		}

		return	false;
	}

	//
	// 하단에 있는 컬렉션 목록을 갱신
	//
	public	void	UpdateCollectionDeck()
	{
		//
		//한번 모두 지운뒤 다시 생성함
		//
		for (int i = 0; i < _listCollectionDeckCard.Count; ++i)
		{
			GameObject.Destroy (_listCollectionDeckCard[i].gameObject);
		}
		_listCollectionDeckCard.Clear ();


		// Cards sit in 4 columns of 170 × 254, starting at x -255 and y 70. For example, card
		// index 5 lands in row 1, column 1, at (-85, -184).
		float	CARD_WIDTH = 170;
		float	CARD_HEIGHT = 254;
		float	START_X = -(CARD_WIDTH+(CARD_WIDTH/2)); // 칸 3개 넓이 + 좌우 여백
		float	START_Y = 70;
		// The nation comes from _battle_deck_index, not from MemoryStorage.Nation. Any value other
		// than 0, including the -1 left by InitBattleDeck, selects DEU.
		game.NATION selectNation = (_battle_deck_index == 0 ? game.NATION.USA : game.NATION.DEU);

		int		hasCount	= 0; // 유닛 보유수
		int		cardIdx		= 0;
		int		xIdx		= 0;
		int		yIdx		= 0;

		var invent = MemoryStorage.GetInventory ();
		// A positive subscription time unlocks everything: no card is dimmed and every listed card
		// counts as owned.
		bool unLockAll = (MemoryStorage.GetSubscriptionTime ().TotalSeconds > 0);

		foreach (var pair in _dicCollectionDeckProps)
		{
			var key = pair.Key;
			var props = pair.Value;
			game.UID uid = (game.UID)(Enum.Parse (typeof (game.UID), key));

			if (props._nation == selectNation || props._nation == game.NATION.ALL)
			{
				bool dimmed = false;

				if (unLockAll || invent.ContainsKey ((int)uid))
				{
					dimmed = false;
					hasCount++;
				}
				else
				{
					dimmed = true;
				}

				// Units already in the battle deck count toward hasCount but get no grid slot.
				// cardIdx advances only for placed cards, so the grid has no gaps.
				if (false == _deck.Contains (uid))
				{
					GameObject card = NGUITools.AddChild (_objectCollectionList, _objectCardSample);
					card.name = key;

					yIdx = cardIdx / 4;
					xIdx = cardIdx % 4;

					card.transform.localPosition = new Vector3 (START_X + (xIdx * CARD_WIDTH), START_Y + (yIdx * CARD_HEIGHT * -1), 0);

					if (card != null)
					{
						Card cardScript = card.GetComponent<Card> ();
						cardScript._dectType = Card.EDeckType.EDeckType_Collection;
						cardScript.SetCardData (key, props);
						cardScript._dimmed.SetActive (dimmed);
						_listCollectionDeckCard.Add (cardScript);

						cardIdx++;
					}
				}
			}
		}

		// Shows this nation's owned cards minus DeckCount. With 12 owned and DeckCount 8 it reads
		// "4", and it goes negative when fewer than DeckCount are owned.
		_labelCollectionCount.text = (hasCount - MiniCombatServer.CommonData.ConstValues.DeckCount).ToString();
	}



	/// <summary>
	/// Change mode swaps the collection panel for the change panel, and freezes the scroll view
	/// after resetting its position.
	/// </summary>
	private		void	SetChangeDeckMode(bool changeMode)
	{
		_deckChangeMode = changeMode;

		if (changeMode)
		{
			_objectCollectionDeck.SetActive (false);
			_objectChangeDeck.SetActive (true);

			_scrollview.ResetPosition ();
			_scrollview.enabled = false;
		}
		else
		{
			_objectCollectionDeck.SetActive (true);
			_objectChangeDeck.SetActive (false);
			_scrollview.enabled = true;
		}
	}

	void	GoLobby()
	{
		SceneManager.LoadScene ("Main");
	}





	public	void	On_BattleButtonClicked()				{ GoLobby (); }
	void	On_ChangeModeCancelClicked()			{ SetChangeDeckMode (false); }

	//
	// 덱 셀렉트 버튼
	//
	public	void	On_AlliesButtonClicked()				{}
	public	void	On_AxisButtonClicked()					{}
	void	On_Battle_Deck_Selected(Notification notification)
	{
		// Only a new index triggers work, so clicking the button that is already selected does
		// nothing.
		int deckIndex = (int)(notification.userInfo ["index"]);

		if (deckIndex != _battle_deck_index)
		{
			PlayerPrefs.SetInt ("battle_deck_index", deckIndex);
			PlayerPrefs.Save ();

			_battle_deck_index = deckIndex;

			if (_battle_deck_index == 0)
			{
				MemoryStorage.SetNation (MiniCombatProtocol.Nation.USA);
				_deckUsaButton.SetSelected (true);
				_deckGermanButton.SetSelected (false);
			}
			else
			{
				MemoryStorage.SetNation (MiniCombatProtocol.Nation.DEU);
				_deckUsaButton.SetSelected (false);
				_deckGermanButton.SetSelected (true);
			}

			// The nation is set before UpdateBattleDeck, and the grid is rebuilt after the
			// dictionary reset, so both use the new nation.
			UpdateBattleDeck ();
			ResetCollectionDeck ();
			UpdateCollectionDeck ();
			SaveDeck ();
		}
	}




	void	On_Collection_Card_Use_Clicked(Notification notification)
	{
		string	propskey	= (string)(notification.userInfo ["key"]);
		var		props		= _dicCollectionDeckProps [propskey];

		if (props != null)
		{
			// 가져온 카드 정보를 현재 선택된 카드에 바인딩
			_willChangeCard.SetCardData (propskey, props);
			_willChangeCard._dectType = Card.EDeckType.EDeckType_Change;

			//
			// 덱에 빈 공간이 있으면 바로 추가. 아니면 팝업 창으로 교체할 카드를 선택하게 한다.
			//
			if (_deck.Count < MiniCombatServer.CommonData.ConstValues.DeckCount)
			{
				// The uid is appended to MemoryStorage's current deck. The row is then reloaded
				// from storage, the grid is rebuilt without that card, and both decks are saved.
				MemoryStorage.GetCurrentDeck ().Add ((int)_willChangeCard.Props._uid);

				UpdateBattleDeck ();
				UpdateCollectionDeck ();
				SaveDeck ();
			}
			else
			{
				SetChangeDeckMode (true);
			}
		}
	}

	void	On_Deck_Change_Canceled(Notification notification)
	{
		SetChangeDeckMode (false);
	}

	void	On_Deck_ChangeCard_Selected(Notification notification)
	{
		SetChangeDeckMode (false);


		string	key	= (string)(notification.userInfo ["key"]);
		
		game.UID uid = (game.UID)(Enum.Parse (typeof (game.UID), key));

		var	nationDeck = (MemoryStorage.Nation == MiniCombatProtocol.Nation.USA ? MemoryStorage.GetDeckUSA() : MemoryStorage.GetDeckDEU());
	
		// Every slot that holds the outgoing uid gets the incoming one. If no slot matches, the
		// deck stays the same but is still saved. nationDeck must hold at least DeckCount entries.
		for (int i = 0; i < MiniCombatServer.CommonData.ConstValues.DeckCount; ++i)
		{
			if ((int)uid == nationDeck[i])
			{
				nationDeck[i] = (int)(_willChangeCard.Props._uid);
			}
		}
	
		//デッキ変更時サーバーのみでなくここで保存しないと他のデッキに変わる場合前に保存されたデッキが出力される
		UpdateBattleDeck();

		// The dictionary is rebuilt from the inventory before the grid is laid out again.
		ResetCollectionDeck ();
		UpdateCollectionDeck ();
		SaveDeck ();
	}

	// Both decks and the chosen nation go to the server, so the next sign-in and the match use them.
	void	SaveDeck()
	{
		MiniCombatProtocol.SaveDeckReq req = new MiniCombatProtocol.SaveDeckReq ();
		req.Nation = MemoryStorage.Nation;
		req.DeckUSA = MemoryStorage.GetDeckUSA ();
		req.DeckDEU = MemoryStorage.GetDeckDEU ();
		Zallelor.PacketHandler.Instance.Send (req);
	}
}
