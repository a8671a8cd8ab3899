/*
 * Fills one side of a replay summary with the player's name, a grade sprite chosen from the
 * rating, a nation flag and that side's cards.
 */
using UnityEngine;
using System.Collections.Generic;
using game;

public class ReplayDeck : MonoBehaviour {
    public UISprite _spriteFlag;
    public UISprite _spriteGrade;
    public UILabel _labelUserName;

    public List<ReplayCard> _cardList;

    // Use this for initialization
    void Start() {
        
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetSideData(ReplaySummary.Side side) {
        _labelUserName.text = string.Format("{0}", side.name);
        _spriteGrade.spriteName = MiniCombatServer.CommonData.ArenaInfoTable.GetByElo(side.elo).Image;
        // Any nation other than USA gets the German flag sprite.
        _spriteFlag.spriteName = side.nation == game.NATION.USA ? "USFlag" : "GermanFlag";
        
        // Each card goes into the slot with the same index, so _cardList needs at least as many
        // entries as side.cards.
        for (int i = 0; i < side.cards.Count; i++) {
            Deck.Card card = side.cards[i];
            _cardList[i].SetCardData(card);
        }
    }
}
