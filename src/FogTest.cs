/*
 * Debug view of the fog grid that places one sprite per cell from a fixed origin offset. Each
 * cell's sprite is hidden while game.Fog reports that cell visible. Refreshes run only when change
 * flag 2 is set, and the flag is cleared before the cells are updated.
 */
using UnityEngine;

public class FogTestCell
{
  int _x;
  int _y;
  SpriteRenderer _uiFogRenderer;

  public FogTestCell(int x, int y, GameObject uiFog)
  {
    _x = x;
    _y = y;
    _uiFogRenderer = uiFog.GetComponentInChildren<SpriteRenderer>();
  }

  public void Update()
  {
    if (game.Fog.GetCellVisible(_x, _y))
    {
      _uiFogRenderer.enabled = false;
    }
    else
    {
      _uiFogRenderer.enabled = true;
    }
  }
}

public class FogTest : MonoBehaviour
{
  private const int FOG_CHANGED_FLAG = 2;
  /// <summary>
  /// The array is sized from game.Fog when the field is initialized, so the grid dimensions must be
  /// set before this component is created.
  /// </summary>
  private FogTestCell[,] _cells = new FogTestCell[game.Fog._cellX, game.Fog._cellY];
  private GameObject _pfFog;
  int _xBase;
  int _zBase;
  Transform _parent;

  void Start()
  {
    // Cell (x,y) goes to world (x-12, 0.01, y-28), so cell (0,0) sits at (-12, 0.01, -28).
    _xBase = -12;
    _zBase = -28;

    _pfFog = Resources.Load("Prefabs/Fog") as GameObject;
    // A root object named FogTest must exist in the scene to parent the sprites.
    _parent = GameObject.Find("/FogTest").transform;
    for (int x = 0; x < game.Fog._cellX; x++)
    {
      for (int y = 0; y < game.Fog._cellY; y++)
      {
        _cells[x, y] = new FogTestCell(x, y, InstantiateFogUI(x, y));
      }
    }
  }

  void FixedUpdate()
  {
    if (!game.Fog.GetChanged(FOG_CHANGED_FLAG))
    {
      return;
    }

    game.Fog.ResetChanged(FOG_CHANGED_FLAG);

    for (int x = 0; x < game.Fog._cellX; x++)
    {
      for (int y = 0; y < game.Fog._cellY; y++)
      {
        _cells[x, y].Update();
      }
    }
  }

  public GameObject InstantiateFogUI(int x, int y)
  {
    // The small 0.01 height places each sprite just above the ground plane.
    GameObject obj = GameObject.Instantiate(_pfFog, new Vector3(x + _xBase, 0.01f, y + _zBase), Quaternion.identity);
    obj.transform.SetParent(_parent);
    return obj;
  }
}
