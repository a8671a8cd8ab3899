/*
 * Per-player match setup: deck, database id, name, level, rating, nation and mode. InitReplay sets
 * the identity but leaves _deck as it was. InitAuto gives a random deck built at the user's level,
 * with the AI id -1, the name "AI" and a rating of 1000. InitTest gives AI mode the fixed AI deck
 * named after the nation. Every other mode gets the manual deck and the stored user's id, name and
 * rating.
 */
using UnityEngine;
using game;

public class PlayerInfo {
	public const long AI_DB_ID = -1;
	public const int DUMMY_ELO = 1000;
	
	public PLAYER_MODE _playerMode;
    public Deck _deck;
	public long _dbid;
	public string _name;
	public int _userLevel;
	public int _elo;
	public NATION _nation;
	/// <summary>
	/// Not reset by any Init method, so it carries over between inits.
	/// </summary>
	public int _score = 0;

    public void InitReplay(long dbid, string name, int userLevel, int elo, NATION nation) {
		_playerMode = PLAYER_MODE.REPLAY;
		_dbid = dbid;
		_name = name;
		_userLevel = userLevel;
		_elo = elo;
		_nation = nation;
	}
	
	public void InitAuto(PLAYER_MODE playerMode, NATION nation, int userLevel) {
		Init(playerMode, Deck.LoadAutoDeck(nation, userLevel), AI_DB_ID, "AI", userLevel, DUMMY_ELO, nation);
	}
	
	public void InitTest(PLAYER_MODE playerMode, NATION nation, int userLevel) {
		if(playerMode == PLAYER_MODE.AI) {
			Init(playerMode, Deck.LoadAIDeck(nation, userLevel), AI_DB_ID, nation.ToString(), userLevel, DUMMY_ELO, nation);
		}
		else {
			Init(playerMode, Deck.LoadManualDeck(nation, userLevel), MemoryStorage.DbId, MemoryStorage.Name, userLevel, MemoryStorage.Elo, nation);
		}
	}

    public void Init(PLAYER_MODE playerMode, Deck deck, long dbid, string name, int userLevel, int elo, NATION nation) {
		_playerMode = playerMode;
		_deck = deck;
		_dbid = dbid;
		_name = name;
		_userLevel = userLevel;
		_elo = elo;
		_nation = nation;
	}
}
