/*
 * Static match state: the mode, both sides, the match id, the game server address, the UI, and two
 * PlayerInfo slots indexed by SIDE value. Me and Opponent read the slots chosen by the last
 * Setting call.
 */
using UnityEngine;
using game;

public static class MatchInfo {
	private static PlayerInfo[] _infos = new PlayerInfo[] { new PlayerInfo(), new PlayerInfo() };
	
	public static GAME_MODE _gameMode;
	public static SIDE _mySide;
	public static SIDE _oppSide;
	public static int _matchid;
	public static string _gameIp;
	public static int _gamePort;
	public static IGameUI _gameUI;
	
	private static System.Random _rand = new System.Random();

	public static PlayerInfo Info(SIDE side) {
		return _infos[(int)side];
	}
	
	public static PlayerInfo Me {
		get {
			return _infos[(int)_mySide];
		}
	}
	
	public static PlayerInfo Opponent {
		get {
			return _infos[(int)_oppSide];
		}
	}
	
	public static void Setting(GAME_MODE gameMode, SIDE mySide) {
		// Next excludes its upper bound, so the id falls in 1..int.MaxValue-1.
		Setting(gameMode, mySide, _rand.Next(1, int.MaxValue));
	}
	
	public static void Setting(GAME_MODE gameMode, SIDE mySide, int matchid) {
		_gameMode = gameMode;
		_mySide = mySide;
		// Treats SIDE as 0 or 1; any non-zero side gives an opponent of 0.
		_oppSide = (SIDE)(((int)_mySide == 0) ? 1 : 0);
		_matchid = matchid;
	}
	
	public static void SettingPVP(GAME_MODE gameMode, SIDE mySide, int matchid, string gameIp, int gamePort) {
		Setting(gameMode, mySide, matchid);
		_gameIp = gameIp;
		_gamePort = gamePort;
	}
}
