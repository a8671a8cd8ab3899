/*
 * Spreads death positions by shifting x and z by -3..3, picking each offset from the unit id.
 */
using UnityEngine;

public static class DiePos {
	
	private static int[] _diePosX = new int[] { -1, 1, -2, 2, -3, 3 };
	private static int[] _diePosZ = new int[] { -1, 1, -2, 2, -3, 3 };
	
	public static Vector3 Get(Vector3 pos, int unitId) {
		int idxX = unitId % 6;
		// For example, unitId 7 gives idxX 1 (+1) and 959 % 6 = 5 for idxZ (+3).
		int idxZ = unitId * 137 % 6;
		
		return new Vector3 (pos.x + _diePosX[idxX], pos.y, pos.z + _diePosZ[idxZ]);
	}
}
