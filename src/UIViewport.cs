/*
 * Each late frame, fits this camera's viewport to the screen rectangle spanned by two marker
 * transforms seen through a source camera, and disables the camera while the top-left marker is
 * inactive.
 */
using UnityEngine;

/// <summary>
/// Attaching this script to a camera tied to a UIPanel allows you to make it synchronize to another camera.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

	void Start ()
	{
		mCam = GetComponent<Camera>();

		if (sourceCamera == null)
			sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		if (topLeft == null || bottomRight == null)
			return;

		if (topLeft.gameObject.activeInHierarchy)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Viewport origin is bottom-left, so y comes from the bottom-right marker;
			// tl=(100,500) and br=(300,200) on a 1000x1000 screen give (0.1, 0.2, 0.2, 0.3).
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
				(br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

			float size = fullSize * rect.height;

			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != size) mCam.orthographicSize = size;
			mCam.enabled = true;
		}
		else
		{
			mCam.enabled = false;
		}
	}
}
