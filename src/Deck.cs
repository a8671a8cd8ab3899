/*
 * Holds an ordered list of (id, level) cards and a UID-to-Props map built from Stat. Each static
 * loader fills the list from one source: the stored deck, a random pick, a fixed list or match
 * protocol cards. Each loader then calls CreatePropsMap. Add and Replace change only the list, so
 * Contains and Get(UID) see their changes only after CreatePropsMap runs again. Enumeration yields
 * Props in list order.
 */
using System;
using UnityEngine;
using System.Collections;
using game;
using System.Collections.Generic;

public class Deck : IEnumerable {
	/// <summary>
	/// Also the number of cards LoadAutoDeck draws.
	/// </summary>
	public const int DECK_SIZE = 8;
		
	public Deck() {}
	
	public class Card {
        public Card() {
            id = -1;
            level = -1;
        }

		public Card(int id, int level) {
			this.id = id;
			this.level = level;
		}

		public int id { get; set; }
		public int level { get; set; }
	}

    /// <summary>
    /// List order is the index order used by Get(int) and by enumeration.
    /// </summary>
    private List<Card> _cards = new List<Card>();
    /// <summary>
    /// Dictionary.Add throws ArgumentException on a repeated key, so CreatePropsMap fails if two
    /// cards share a UID.
    /// </summary>
    private Dictionary<UID, Props> _propsMap = new Dictionary<UID, Props>();

    public static Deck LoadBattleDeck()
    {
		Deck deck = new Deck();
		
		List<int> deckContents = MemoryStorage.GetCurrentDeck();

        foreach (var card in deckContents) {
            // Stored ids are cast to UID, and every card gets level 1.
            deck.Add((UID)card, 1);
        }
		
		deck.CreatePropsMap();
		return deck;
	}
	
	public static Deck LoadAutoDeck(NATION nation, int level) {
        // deck 내용을 완전 랜덤으로 8개 선발한다.
        List<UID> allCards = new List<UID>(); // 기본 카드 목록
        foreach (UID uid in Enum.GetValues(typeof(UID)))
        {
            if (false == uid.CheckAutoDeck()) continue;

            // German cards join only for DEU and US cards only for USA; cards with neither prefix
            // join for any nation.
            if (uid.IsGerman())
            {
                if (nation == NATION.DEU)
                {
                    allCards.Add(uid);
                }
            }
            else if (uid.IsUS())
            {
                if (nation == NATION.USA)
                {
                    allCards.Add(uid);
                }
            }
            else
            {
                allCards.Add(uid);
            }
        }
        // Shuffling and then taking the first DECK_SIZE entries needs at least that many
        // candidates; with fewer, allCards[i] throws ArgumentOutOfRangeException.
        Util.ShuffleSysRand(allCards);
        
        Deck deck = new Deck();
        for (int i = 0; i < DECK_SIZE; i++)
        {
            UID uid = allCards[i];
            // Unlike the other loaders, this one keeps the level that is passed in.
            deck.Add(uid, level);
        }
        
        deck.CreatePropsMap();
        return deck;
	}
	
	public static Deck LoadManualDeck(NATION nation, int level) {
		// 유저 테스트 용도로, 수동으로 지정해 줘도 된다.
        Deck deck = new Deck();
		
		// Any other nation leaves the deck empty.
		if (nation == NATION.DEU)
        {
            deck.Add(UID.German_StugIV, 1);
			deck.Add(UID.German_Tiger, 1);
			deck.Add(UID.German_Sdkfz251, 1);
			deck.Add(UID.German_Infantry9, 1);
			deck.Add(UID.German_Captain5, 1);
			deck.Add(UID.Barrack, 1);
			deck.Add(UID.Factory, 1);
			deck.Add(UID.CommandPost, 1);
        }
		else if (nation == NATION.USA)
        {
			deck.Add(UID.US_M10, 1);
			deck.Add(UID.US_M4E8, 1);
			deck.Add(UID.US_M3, 1);
			deck.Add(UID.US_Grenade, 1);
			deck.Add(UID.US_Nest, 1);
			deck.Add(UID.US_Infantry9, 1);
			deck.Add(UID.Barrack, 1);
			deck.Add(UID.CommandPost, 1);
        }
		
        deck.CreatePropsMap();
		return deck;
	}
	
	public static Deck LoadAIDeck(NATION nation, int level) {
		// 유저 테스트 용도로, 수동으로 지정해 줘도 된다.
        Deck deck = new Deck();
		
		// Any other nation leaves the deck empty.
		if (nation == NATION.DEU)
        {
            deck.Add(UID.German_StugIV, 1);
			deck.Add(UID.German_Panther, 1);
			deck.Add(UID.German_Tiger, 1);
			deck.Add(UID.German_KingTiger, 1);
			deck.Add(UID.German_Infantry, 1);
			deck.Add(UID.German_Grenade, 1);
			deck.Add(UID.Mortar, 1);
			deck.Add(UID.CommandPost, 1);
        }
		else if (nation == NATION.USA)
        {
			deck.Add(UID.US_M26, 1);
			deck.Add(UID.US_Truck, 1);
			deck.Add(UID.US_M3, 1);
			deck.Add(UID.US_Rocket, 1);
			deck.Add(UID.US_Captain5, 1);
			deck.Add(UID.Smoke, 1);
			deck.Add(UID.US_Airborne, 1);
			deck.Add(UID.Artillery, 1);
        }
		
        deck.CreatePropsMap();
		return deck;
	}
	
	public static Deck LoadMatchDeck(List<MiniCombatProtocol.Card> cards) {
		Deck deck = new Deck();
		for(int i = 0; i < cards.Count; i++) {
			deck.Add((UID)cards[i].Id, 1);
		}
		
		deck.CreatePropsMap();
		return deck;
	}
	
	public void CreatePropsMap() {
        // Clearing first lets the map be rebuilt after Replace or Add.
        _propsMap.Clear();

        for (int i = 0; i < _cards.Count; i++)
        {
            UID uid = (UID)_cards[i].id;
            _propsMap.Add(uid, Stat.Get(uid, _cards[i].level));
		}
	}
	
	public Props Get(UID uid) {
		Props props;
        // Returns null for a UID that was not in the deck when the map was last built.
        if (false == _propsMap.TryGetValue(uid, out props))
        {
			return null;
		}
		return props;
	}
	
	/// <summary>
	/// An index outside the list throws ArgumentOutOfRangeException, which DeckEnum.Current relies
	/// on.
	/// </summary>
	public Props Get(int idx) {
        UID uid = (UID) _cards[idx].id;
        return Get(uid);
    }

    public int Count
    {
        get
        {
            return _cards.Count;
        }
    }

	public void Clear() {
        _cards.Clear();
        _propsMap.Clear();
	}
	
	public bool Contains(UID uid) {
		return _propsMap.ContainsKey(uid);
	}
	
	public void Add(UID uid, int level) {
        _cards.Add(new Card((int) uid, level));
	}
	
	public void Replace(UID oldUid, UID newUid, int newLevel) {
        for (int i = 0; i < _cards.Count; i++)
        {
            if (_cards[i].id == (int) oldUid)
            {
                // Every card with the old id is changed, not just the first.
                _cards[i].id = (int) newUid;
                _cards[i].level = newLevel;
			}
		}
	}

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Returning DeckEnum gives foreach typed Props instead of object.
    /// </summary>
    public DeckEnum GetEnumerator()
    {
        return new DeckEnum(this);
    }

    public class DeckEnum : IEnumerator
    {
        private Deck _deck;
        /// <summary>
        /// Starts before the first card, so the first MoveNext points at index 0.
        /// </summary>
        private int _position = -1;

        public DeckEnum(Deck deck)
        {
            _deck = deck;
            Reset();
        }

        public bool MoveNext()
        {
            _position++;
            return _position < _deck.Count;
        }

        public void Reset()
        {
            _position = -1;
        }

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        public Props Current
        {
            get
            {
                try
                {
                    return _deck.Get(_position);
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Reading Current before the first MoveNext, or after the last, ends up here.
                    throw new InvalidOperationException();
                }
            }
        }
    }
}
