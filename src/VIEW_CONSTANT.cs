/*
 * Shared view and match constants, including coin limits, the deck count and a match id range that
 * matches MatchInfo's random ids. Colors and the rotation are static fields rather than const,
 * because struct values cannot be const.
 */
using UnityEngine;
using game;

public static class VIEW_CONSTANT {
	public const float HIT_INTERVAL = 0.5f;
	
	public const int DECK_COUNT = 8;
	public const int MAX_COIN = 30;
	public const int START_COIN = 10;
	
	public const int MIN_MATCHID = 1;
	public const int MAX_MATCHID = int.MaxValue;
	
	public static Color UP_COLOR = new Color(0.8627f, 0.0f, 0.0f);
	public static Color DOWN_COLOR = new Color(0.0f, 0.0f, 1.0f);

    public static Quaternion DEBRIS_ROTATION = Quaternion.Euler(-90, 0, 0);
    /// <summary>
    /// Value of -1 used for the invalid temporary object id.
    /// </summary>
    public const int INVALID_TEMP_OBJ_ID = -1;
}
