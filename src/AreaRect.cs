/*
 * Models an axis-aligned rectangle on the X/Z ground plane, with a rectangle marker spawned once
 * in the constructor. Show and Hide move the marker between the rectangle's center and a far-off
 * parking position instead of toggling it active.
 */
using UnityEngine;

public class AreaRect
{
  static Vector3 _hidePos = new Vector3(-1000f, -1000f, -1000f);

  public float _minX;
  public float _minZ;
  public float _maxX;
  public float _maxZ;
  GameObject _rect;
  Vector3 _showPos;

  public AreaRect(float minX, float minZ, float maxX, float maxZ)
  {
    _minX = minX;
    _minZ = minZ;
    _maxX = maxX;
    _maxZ = maxZ;

    _rect = GameManager.Instance.InstantiateUnit(Str.RectZone, _hidePos, Quaternion.Euler(90, 0, 0));
    // The marker is rotated 90 degrees about X, so its local X and Y scale span world X and Z. For
    // example, min (0,0) and max (4,6) give scale (4,6,1) and a shown position of (2,0.1,3).
    _rect.transform.localScale = new Vector3(_maxX - _minX, _maxZ - _minZ, 1);

    _showPos = new Vector3(_minX + (_maxX - _minX) / 2, 0.1f, _minZ + (_maxZ - _minZ) / 2);
  }

  public bool In(Vector3 pos)
  {
    // All four edges are inclusive, and the Y coordinate is ignored.
    return pos.x >= _minX && pos.z >= _minZ && pos.x <= _maxX && pos.z <= _maxZ;
  }

  public void Show()
  {
    _rect.transform.position = _showPos;
  }

  public void Hide()
  {
    _rect.transform.position = _hidePos;
  }
}
