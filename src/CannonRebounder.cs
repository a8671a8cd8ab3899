/*
 * Plays a short recoil. Set stores a rest position and starts a five-step countdown. Check is then
 * called repeatedly; it is timed by Time.fixedTime. Each step moves the transform along the fire
 * point's forward axis, alternating backward and forward with shrinking speed, and finally snaps
 * back to the rest position. Check returns true only once the countdown is already at zero.
 */
using UnityEngine;

public class CannonRebounder
{
	private float _reboundTick;
	private Vector3 _reboundPosition;
	private int _reboundPaceIdx;
	/// <summary>
	/// Scales every step speed; it stays at 2 unless set through Multiplier.
	/// </summary>
	private int _multiplier = 2;

	public int PaceIdx { get { return _reboundPaceIdx; } }
	public int Multiplier { set { _multiplier = value; } }

	public void Set(Vector3 position) {
		_reboundPaceIdx = 5;
		_reboundPosition = position;
	}
	
	public bool Check(Transform transform, Transform firePoint) {
		float speed = 0f;
		switch(_reboundPaceIdx) {
		case 5: speed = 8; break;
		case 4: speed = 10.4f; break;
		case 3: speed = 3.12f; break;
		case 2: speed = 0.936f; break;
		case 1: speed = 0.216f; break;
		default: return true;
		}
		speed *= _multiplier;
		
		switch(_reboundPaceIdx) {
		case 1: case 2: case 3: case 4: case 5:
			// Steps wait longer as the index falls: more than 0.02s at index 5, and more than 0.1s
			// at index 1.
			if(Time.fixedTime - _reboundTick > (6 - _reboundPaceIdx) * 0.02f) {
				_reboundTick = Time.fixedTime;
				// Odd indices move backward and even ones forward. For example, at index 5 with
				// multiplier 2, the step is 8*2*0.005 = 0.08 units backward from the rest
				// position.
				Vector3 nextPos = _reboundPosition + firePoint.forward.normalized * (_reboundPaceIdx % 2 == 1 ? -1 : 1) * speed * 0.005f;
				transform.position = nextPos;
				_reboundPaceIdx--;
			}
			if(_reboundPaceIdx == 0) {
				transform.position = _reboundPosition;
			}
			break;
		}
		
		return false;
	}
}
