/*
 * Shows the sprite whenever the object is enabled and hides it after half a second of Time.time,
 * leaving the object active; re-enabling restarts the timer.
 */
using UnityEngine;
using d2;

public class CircleController : MonoBehaviour
{
	private const float LIFE_TIME = 0.5f;

	private float _enableTime;
	private bool _active;
	
	private SpriteRenderer _renderer;
	
	void Awake() {
		_renderer = GetComponent<SpriteRenderer>();
	}

	void OnEnable() {
		_enableTime = Time.time;
		_active = true;
		_renderer.enabled = true;
	}
	
	void Update () {
		if(_active && Time.time - _enableTime > LIFE_TIME) {
			_active = false;
			_renderer.enabled = false;
		}
	}
}
