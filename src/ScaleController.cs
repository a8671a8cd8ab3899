/*
 * Scales the object linearly with its world height: each FixedUpdate sets localScale to the Awake
 * scale plus 0.1 × multi × y per axis, so a base of 1, multi 2 and y 3 give 1.6.
 */
using UnityEngine;

public class ScaleController : MonoBehaviour {
    private static Vector3 POINT_ONE = new Vector3(0.1f, 0.1f, 0.1f);
    private Vector3 _localScale;
    private Vector3 _magnification;

	// Use this for initialization
	void Awake () {
        _localScale = transform.localScale;
    }
	
	void FixedUpdate () {
        SetLocalScale(transform.position.y);
	}

    private void SetLocalScale(float y)
    {
        transform.localScale = _localScale + _magnification * y;
    }

    /// <summary>
    /// Until Init runs, _magnification is zero and the base scale is kept.
    /// </summary>
    public void Init(float startY, float multi = 1.0f)
    {
        _magnification = POINT_ONE * multi; 
        SetLocalScale(startY);
    }
}
