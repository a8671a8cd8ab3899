/*
 * Spatial grid over a 1800 × 3600 field centred on the origin, split into 9 × 18 square cells of
 * 200 units. GetCellIdx maps a position to clamped cell indices. The GetCellList overloads fill a
 * caller-supplied list with a cell and its neighbours, or with the cells of a box walked from a
 * start cell to an end cell. GetCellRectList fills it with a min-to-max rectangle. Cells only hold
 * unit lists; callers add and remove units, and Clear empties every cell while keeping the cells.
 * The grid is static, so all callers share one set of cells.
 */
using System.Collections.Generic;

namespace d2
{
	public class Cell
	{
		/// <summary>
		/// Cell side length. Grid divides both axes by it, so the cells are square.
		/// </summary>
		public const int		_width	= 200;

		public int				_x;
		public int				_y;
		public List<Unit>		_units		= new List<Unit> ();

		public Cell(int x, int y)
		{
			_x = x;
			_y = y;
		}

		public void Add(Unit unit)
		{
			_units.Add (unit);
		}

		public void Remove(Unit unit)
		{
			_units.Remove (unit);
		}

		public void	Clear()
		{
			_units.Clear();
		}
	}

	public static class Grid
	{
		// 우측 상단
		// + x - y
		//
		// 좌측 상단
		// + x + y
		//
		// 좌측 하단
		// - x + y
		//
		// 우측 하단
		// - x - y


		// 맨 하단
		// y: -1800

		// 맨 상단
		// y: 1800

		// 우측 맨 끝
		// x: 900

		// 좌측 맨 끝
		// x: -900

		// 우측 맨 하단
		// x: 900, y: -1800
		// cell: 8, 0

		// 맨 위
		// x: -900, y: 1800
		// cell: 0, 17


		public const int	_minX	= -900;
		public const int	_minY	= -1800;
		public const int	_maxX	= 900;
		public const int	_maxY	= 1800;

		public const int	_width	= 1800;
		public const int	_height	= 3600;

		/// <summary>
		/// These counts equal the field size divided by the cell size (1800 / 200 = 9 and 3600 /
		/// 200 = 18). They must change together with those values.
		/// </summary>
		public const int	_arrX	= 9;
		public const int	_arrY	= 18;

		/// <summary>
		/// Indexed as [x, y]. Every cell is created in the static constructor, so lookups never
		/// return null.
		/// </summary>
		static Cell[,]		_cells;

		static Grid()
		{
			_cells	= new Cell[_arrX, _arrY];

			for (int i = 0; i < _arrX; ++i)
			{
				for (int j = 0; j < _arrY; ++j)
				{
					_cells[i, j] = new Cell (i, j);
				}
			}
		}

		public	static	void	Clear()
		{
			for (int i = 0; i < _arrX; ++i)
			{
				for (int j = 0; j < _arrY; ++j)
				{
					_cells[i, j].Clear ();
				}
			}
		}

		public static Cell		GetCell(Vector pos)
		{
			int x;
			int y;

			GetCellIdx (pos, out x, out y);

			return	_cells[x, y];
		}

		public	static void		GetCellList(Vector pos, List<Cell> ret)
		{
			ret.Clear ();

			int x;
			int y;

			GetCellIdx (pos, out x, out y);

			// The centre cell comes first, then its neighbours. A corner yields 4 cells, an edge
			// cell 6 and an interior cell 9.
			ret.Add (_cells [x, y]);

			GetCellList (x, y, ret);
		}

		public	static void		GetCellList(Cell cell, List<Cell> ret)
		{
			ret.Clear ();

			ret.Add (cell);
			GetCellList (cell._x, cell._y, ret);
		}

		/// <summary>
		/// Adds only the in-range neighbours, skipping indices outside the grid and the centre
		/// itself.
		/// </summary>
		static void		GetCellList(int x, int y, List<Cell> ret)
		{
			for (int i = x - 1; i <= x + 1; ++i)
			{
				if (i < 0 || i >= _arrX)
					continue;

				for (int j = y - 1; j <= y + 1; ++j)
				{
					if (j < 0 || j >= _arrY)
						continue;
					if (i == x && j == y)
						continue;

					ret.Add (_cells [i, j]);
				}
			}
		}

		/// <summary>
		/// Fills the box between the two cells, both corners included, walking outward from the
		/// start cell. The outer loop runs along the axis with the larger span, and ties go to
		/// rows. For start (2,3) and end (5,4), columns 2 to 5 form the outer loop, giving 8 cells
		/// ordered (2,3), (2,4), (3,3) and so on.
		/// </summary>
		public	static void		GetCellList(Vector start, Vector end, List<Cell> ret)
		{
			ret.Clear ();

			int startX;
			int startY;

			int endX;
			int endY;

			GetCellIdx (start, out startX, out startY);
			GetCellIdx (end, out endX, out endY);

			int diffX = endX - startX;
			int diffY = endY - startY;
			int diffXAbs = Math.Abs(diffX);
			int diffYAbs = Math.Abs(diffY);

			// The four branches differ only in loop direction, chosen by the signs of diffX and
			// diffY.
			if (diffX >= 0 && diffY >= 0)
			{
				if (diffXAbs > diffYAbs)
				{
					for (int i = startX; i <= endX; ++i)
					{
						for (int j = startY; j <= endY; ++j)
						{
							ret.Add (_cells [i, j]);
						}
					}
				}
				else
				{
					for (int j = startY; j <= endY; ++j)
					{
						for (int i = startX; i <= endX; ++i)
						{
							ret.Add (_cells [i, j]);
						}
					}
				}
			}
			else if (diffX < 0 && diffY >= 0)
			{
				if (diffXAbs > diffYAbs)
				{
					for (int i = startX; i >= endX; --i)
					{
						for (int j = startY; j <= endY; ++j)
						{
							ret.Add (_cells [i, j]);
						}
					}
				}
				else
				{
					for (int j = startY; j <= endY; ++j)
					{
						for (int i = startX; i >= endX; --i)
						{
							ret.Add (_cells [i, j]);
						}
					}
				}
			}
			else if (diffX >= 0 && diffY < 0)
			{
				if (diffXAbs > diffYAbs)
				{
					for (int i = startX; i <= endX; ++i)
					{
						for (int j = startY; j >= endY; --j)
						{
							ret.Add (_cells [i, j]);
						}
					}
				}
				else
				{
					for (int j = startY; j >= endY; --j)
					{
						for (int i = startX; i <= endX; ++i)
						{
							ret.Add (_cells [i, j]);
						}
					}
				}
			}
			else
			{
				if (diffXAbs > diffYAbs)
				{
					for (int i = startX; i >= endX; --i)
					{
						for (int j = startY; j >= endY; --j)
						{
							ret.Add (_cells [i, j]);
						}
					}
				}
				else
				{
					for (int j = startY; j >= endY; --j)
					{
						for (int i = startX; i >= endX; --i)
						{
							ret.Add (_cells [i, j]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Assumes min is at or below max on both axes. Otherwise the loops run zero times and the
		/// list stays empty.
		/// </summary>
		public	static void		GetCellRectList(Vector min, Vector max, List<Cell> ret)
		{
			ret.Clear ();

			int minX;
			int minY;

			int maxX;
			int maxY;

			GetCellIdx (min, out minX, out minY);
			GetCellIdx (max, out maxX, out maxY);

			for (int i = minX; i <= maxX; ++i)
			{
				for (int j = minY; j <= maxY; ++j)
				{
					ret.Add (_cells [i, j]);
				}
			}
		}


		static void		GetCellIdx(Vector vec, out int x, out int y)
		{
			// Divides the offset from the minimum corner by the cell width, then clamps into
			// range, so positions outside the field snap to edge cells. For example, (900, 1800)
			// gives 9 and 18, which clamp to (8, 17).
			x = Math.Clamp((vec._x - _minX) / Cell._width, 0, _arrX-1);
			y = Math.Clamp((vec._y - _minY) / Cell._width, 0, _arrY-1);
		}
	}
}
