/*
 * Returns a shared offset pattern for a group of 1 to 5 or 9 members, with unit spacing and the
 * first entry at the origin. Any other count logs an error and returns null. The arrays are
 * shared, so a caller that writes into one changes it for every later call.
 */
using UnityEngine;
using d2;
using game;

public static class XZManager {

    private static XZ[] _xz1 = new XZ[] { new XZ(0, 0) };   //  0
    private static XZ[] _xz2 = new XZ[] { new XZ(0, 0), new XZ(+1f, 0) };   // 1
    private static XZ[] _xz3 = new XZ[] { new XZ(0, 0), new XZ(-1f, 0), new XZ(+1f, 0) };   // N
    /// <summary>
    /// A square that grows toward +x and -z from the origin.
    /// </summary>
    private static XZ[] _xz4 = new XZ[] { new XZ(0, 0), new XZ(+1f, 0), new XZ(0, -1f), new XZ(+1f, -1f) };    // 2
    private static XZ[] _xz5 = new XZ[] { new XZ(0, 0), new XZ(-1f, +1f), new XZ(+1f, +1f), new XZ(-1f, -1f), new XZ(+1f, -1f) };    // M
    /// <summary>
    /// A full 3×3 grid around the origin.
    /// </summary>
    private static XZ[] _xz9 = new XZ[] { new XZ(0, 0), new XZ(-1f, 0), new XZ(+1f, 0), new XZ(0, +1f), new XZ(-1f, +1f), new XZ(+1f, +1f), new XZ(0, -1f), new XZ(-1f, -1f), new XZ(+1f, -1f) };    // 3
	
	public static XZ[] Get(int count) {
		switch(count) {
		case 1: return _xz1;
		case 2: return _xz2;
		case 3: return _xz3;
		case 4: return _xz4;
		case 5: return _xz5;
		case 9: return _xz9;
		}
		Debug.LogError("invalid XZ Get");
		return null;
	}
}
