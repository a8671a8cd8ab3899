/*
 * Draws a green reference grid in the scene at startup: Start creates one parent object, then
 * calls DrawLine for each integer X from −12 to 12 (25 lines) and each integer Z from −28 to 28
 * (57 lines).
 */
using UnityEngine;

public class GridDrawer : MonoBehaviour
{
	private const int MIN_X = -12;
	private const int MIN_Z = -28;
	private const int MAX_X = 12;
	private const int MAX_Z = 28;
	/// <summary>
	/// Parent of every line object; Start must create it before any DrawLine call, because DrawLine
	/// reads its transform.
	/// </summary>
	private GameObject _lineParent;

	void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0.2f)
	{
		GameObject obj = new GameObject("DrawLine");
		obj.transform.parent = _lineParent.transform;
		obj.transform.position = start;
		obj.AddComponent<LineRenderer>();
		LineRenderer lr = obj.GetComponent<LineRenderer>();
		lr.material = new Material(Shader.Find("Particles/Alpha Blended Premultiply"));
		lr.startColor = color;
		lr.endColor = color;
		lr.startWidth = 0.1f;
		lr.endWidth = 0.1f;
		lr.SetPosition(0, start);
		lr.SetPosition(1, end);
		// Each line removes itself after duration seconds; Start passes 86400, so the grid stays
		// up for a day of play time.
		GameObject.Destroy(obj, duration);
	}

	// Use this for initialization
	void Start()
	{
		_lineParent = new GameObject("LineParent");
		for (int i = MIN_X; i <= MAX_X; i++)
			DrawLine(new Vector3(i, 0.1f, MIN_Z), new Vector3(i, 0.2f, MAX_Z), Color.green, 86400);

		for (int k = MIN_Z; k <= MAX_Z; k++)
			DrawLine(new Vector3(MIN_X, 0.1f, k), new Vector3(MAX_X, 0.2f, k), Color.green, 86400);
	}

	// Update is called once per frame
	void Update()
	{
	}
}
