/*
 * Renders the fog of war as one mesh with one quad per cell, where each quad's UVs pick a tile
 * from a 16-tile horizontal strip. Start builds the mesh from game.Fog's grid size. On each
 * physics step, when change flag 1 is set, the UVs are rewritten for every cell and the flag is
 * cleared. Hidden cells get all-zero UVs. Visible cells get a tile chosen by which neighbours are
 * visible, except border cells, which use tile 15.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class FogOfWar : MonoBehaviour
{
  /// <summary>
  /// This renderer uses change flag 1 and FogTest uses 2, so each one resets only its own flag.
  /// </summary>
  private const int FOG_CHANGED_FLAG = 1;

  private Mesh _mesh;
  private Vector3[] _vertices;
  private Vector2[] _uvs;

  private int _xSize;
  private int _ySize;
  private int _xMargin;
  private int _yMargin;

  private float _cellSize = 1.0f;
	public bool _enabled = true;

	private void Awake()
	{
		_enabled = true;
	}

	private void Start ()
  {
    if (!_enabled)
    {
      return;
    }

    _xSize = game.Fog._cellX;
    _ySize = game.Fog._cellY;
		GenerateFogOfWar();
	}
	
	private void FixedUpdate ()
  {
    if (!_enabled)
    {
      return;
    }

    if (game.Fog.GetChanged(FOG_CHANGED_FLAG))
    {
      UpdateFogUV();
      game.Fog.ResetChanged(FOG_CHANGED_FLAG);
    }
	}

	void GenerateFogOfWar()
  {
		GetComponent<MeshFilter>().mesh = _mesh = new Mesh();
		_mesh.name = "FogOfWarMesh";

    // Margin cells are added on both X sides but only once on Y.
    int xCellCount = _xSize + _xMargin * 2;
    int yCellCount = _ySize + _yMargin;

		// Each cell has four vertices that are not shared with its neighbours, so every quad can
		// take its own tile. For example, a 10x20 grid gives 800 vertices.
		_vertices = new Vector3[xCellCount * yCellCount * 4];

		int v = 0;

		for (int x = 0; x < xCellCount; x++)
    {
			// Y is the inner loop, so a cell's first vertex is at (x*yCellCount+y)*4, which is the
			// layout UpdateFogUV relies on.
			for (int y = 0; y < yCellCount; y++)
      {
				_vertices[v++] = new Vector3(x * _cellSize, y * _cellSize);
				_vertices[v++] = new Vector3((x + 1) * _cellSize, y * _cellSize);
				_vertices[v++] = new Vector3(x * _cellSize, (y + 1) * _cellSize);
				_vertices[v++] = new Vector3((x + 1) * _cellSize, (y + 1) * _cellSize);
			}
		}

		_mesh.vertices = _vertices;
    int[] triangles = new int[xCellCount * yCellCount * 6];

    int i = 0;
    int v_base = 0;

		for (int x = 0; x < xCellCount; x ++)
    {
			for (int y = 0; y < yCellCount; y ++)
      {
				// Each quad gets two triangles, (0,2,1) and (1,2,3), in local vertex order.
				triangles[i] = v_base;
				triangles[i + 3] = triangles[i + 2] = v_base + 1;
				triangles[i + 4] = triangles[i + 1] = v_base + 2;
				triangles[i + 5] = v_base + 3;

				v_base += 4;
				i += 6;
			}
		}

    _mesh.triangles = triangles;
    _uvs = new Vector2[_vertices.Length];

    for (int j = 0; j < _uvs.Length; j++)
    {
      _uvs[j] = new Vector2(0, 0);
    }

    _mesh.uv = _uvs;
	}

  void UpdateFogUV()
  {
    // Each tile is 1/16 of the texture width, matching the 16 values from 0 to 15 that a tile
    // index can take.
    float tileUnit = 0.0625f;
    int yCellCount = _ySize + _yMargin;

    int x = 0;
    // Fog cell x is offset by the left margin to find its mesh column.
    int meshX = _xMargin;
    while (x < _xSize)
    {
      int y = 0;
      int meshY = 0;
      while (y < _ySize)
      {
        int cellIndex = (meshX * yCellCount + meshY) * 4;

        int tileIndex = isEdge(x, y) ? 15 : CalculateTileIndex(x, y);

        if (game.Fog.GetCellVisible(x, y))
        {
          // The tile index selects a U range. For example, tile 5 spans U 0.3125 to 0.375, over
          // the full V height.
          _uvs[cellIndex] = new Vector2(tileUnit * tileIndex, 0);
          _uvs[cellIndex + 1] = new Vector2(tileUnit * (tileIndex + 1), 0);
          _uvs[cellIndex + 2] = new Vector2(tileUnit * tileIndex, 1);
          _uvs[cellIndex + 3] = new Vector2(tileUnit * (tileIndex + 1), 1);
        }
        else
        {
          _uvs[cellIndex] = new Vector2(0, 0);
          _uvs[cellIndex + 1] = new Vector2(0, 0);
          _uvs[cellIndex + 2] = new Vector2(0, 0);
          _uvs[cellIndex + 3] = new Vector2(0, 0);
        }

        y++;
        meshY++;
      }
      x++;
      meshX++;
    }

    _mesh.uv = _uvs;
  }

  // 상하좌우 안개가 있는지 확인하여 타일 이미지 계산
  int CalculateTileIndex(int x, int y)
  {
    // The index is a bitmask of visible neighbours: up adds 1, left 2, down 4 and right 8. For
    // example, up and right visible gives 9. Neighbours outside the grid count as not visible.
    int index = 0;

    // UP
    if (y < _ySize - 1 && game.Fog.GetCellVisible(x, y + 1))
    {
      index++;
    }

    // LEFT
    if (x > 0 && game.Fog.GetCellVisible(x - 1, y))
    {
      index += 2;
    }

    // DOWN
    if (y > 0 && game.Fog.GetCellVisible(x, y - 1))
    {
      index += 4;
    }

    // RIGHT
    if (x < _xSize - 1 && game.Fog.GetCellVisible(x + 1, y))
    {
      index += 8;
    }

    return index;
  }

  bool isEdge(int x, int y)
  {
    // True for any cell in the outermost row or column of the fog grid.
    return (x == 0 || x == _xSize - 1) || (y == 0 || y == _ySize - 1);
  }
}
