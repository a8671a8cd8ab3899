/*
 * Helpers for random picks, for converting between the game's hundredths-based integers and Unity
 * values, and for facing the camera.
 */
using System.Collections.Generic;
using d2;
using game;
using UnityEngine;
using Random = System.Random;
using System;

public static class Util {
	public const int D450 = 45000;
	
	private static Random _sysRand = new Random();
	
	/// <summary>
	/// Shuffles in place from the end. Each pass picks k in 0..n-1 and swaps it into slot n-1, so
	/// every order is equally likely. Lists with fewer than two items are left as they are.
	/// </summary>
	public static void ShuffleSysRand<T>(IList<T> list){
        int n = list.Count;
        while (n > 1) {
            int k = _sysRand.Next(0, n); 
            n--;
            T tmp = list[k];
            list[k] = list[n];
            list[n] = tmp;
        }
    }
	
	public static int SysRandNext(int min, int max) {
		return _sysRand.Next(min, max);
	}
	
	public static int ntoh(int rhs) {
		return rhs;
	}
	public static int hton(int rhs) {
		return rhs;
	}
	
	public static Quaternion ToQuaternion(this int rotation) {
		// The rotation is in hundredths of a degree. For example, rotation 0 gives (45000-0)/100 =
		// 450°, the same as 90° of yaw.
		return Quaternion.Euler(0f, Convert.ToSingle(D450 - rotation) / 100f, 0f);
	}

	public static Vector3 ToVector3(this Vector vec, float y = 0f) {
		// The game's y axis maps to Unity's z; for example, _x 150 gives 1.5.
		return new Vector3(Convert.ToSingle(vec._x) / 100f, y, Convert.ToSingle(vec._y) / 100f);
	}
	
	public static Vector ToD2Vector(Vector3 vec) {
		// Convert.ToInt32 rounds to the nearest value, with ties going to even.
		return new Vector(Convert.ToInt32(vec.x * 100f), Convert.ToInt32(vec.z * 100f));
	}
	
	public static float ToFloat(this int rhs) {
		return Convert.ToSingle(rhs) / 100f;
	}
	
	public static Quaternion GetFlagRotation() {
		return Util.ToQuaternion(BaseUnit.GetRotationBySide(MatchInfo._mySide));
	}
	
	private static float[] _psSpeed = new float[] { 0.5f, 1.0f, 2.0f, 4.0f, 4.0f };
	public static float GetParticleSpeed() {
		// Indexed by ReplaySpeed, which must be in 0..4.
		return _psSpeed[GameManager.Instance.ReplaySpeed];
	}
	
	private static string[] _deaths = new string[] { "death_A", "death_B", "death_C", "death_D", "death_E" };
	public static string GetSoldierDeath(BaseUnit unit) {
		return _deaths[Rand.Next(5)];
	}
	
	public static void LookCamera(this Transform transform) {
		Quaternion cameraRotation = Camera.main.transform.rotation;
		
		Vector3 upDirection = cameraRotation * Vector3.up;
		// The target is one unit along the camera's forward from the transform, so the transform
		// faces the same way as the camera, using the camera's up.
		Vector3 forward =  transform.position + cameraRotation * Vector3.forward;
		
		transform.LookAt( forward, upDirection );
	}
}
