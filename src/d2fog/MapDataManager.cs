/*
 * Serves the precomputed visibility table at run time. Init unpacks the table once into the shared
 * _gridData, GetCellsBySight returns a cell's area for a sight size, and GetAddsRemsBySight
 * returns the cells gained and lost on a move from (x0, y0) to (x1, y1). GetRangeType maps sight
 * sizes to area indices, and GetDirection maps one-cell steps to the stored lists.
 */
using System.Collections.Generic;
using System.IO;

namespace d2fog
{
	public static class MapDataManager
	{
		public static void Init(byte[] bytes)
		{
			// Only the first call unpacks; later calls return at once and ignore their bytes.
			if (_init == true)
				return;

			// unpacking
			MemoryStream ms = new MemoryStream(bytes);
			BinaryReader br = new BinaryReader(ms);

			_gridData.Unpack(br);

			// 자원 정리
			br = null;
			ms = null;

			_init = true;
		}

		public static List<CellRef> GetCellsBySight(int x, int y, int sightCellCount)
		{
			int rangeType = GetRangeType(sightCellCount);
			if (rangeType == -1)
				return null;

			// Returns the stored list itself, so a caller that changes it changes the table.
			return _gridData._cells[x][y]._areas[rangeType]._cells;
		}

		public static bool GetAddsRemsBySight(int x0, int y0, int x1, int y1, int sightCellCount, out List<CellRef> adds, out List<CellRef> rems)
		{
			int direction = GetDirection(x0, y0, x1, y1);
			int rangeType = GetRangeType(sightCellCount);

			if (rangeType == -1)
			{
				adds = rems = null;
				return false;
			}

			// A one-cell step returns the destination cell's stored lists as they are, just as
			// GetCellsBySight does.
			if (direction >= 0)
			{
				adds = _gridData._cells[x1][y1]._areas[rangeType]._adds[direction];
				rems = _gridData._cells[x1][y1]._areas[rangeType]._rems[direction];
				return true;
			}

			// Any other move, including staying in the same cell, is computed here; for the same
			// cell both lists come out empty.
			adds = MapDataGenerator.Except(_gridData._cells[x1][y1]._areas[rangeType]._cells, _gridData._cells[x0][y0]._areas[rangeType]._cells);
			rems = MapDataGenerator.Except(_gridData._cells[x0][y0]._areas[rangeType]._cells, _gridData._cells[x1][y1]._areas[rangeType]._cells);

			return true;
		}

		private static int GetRangeType(int sightCellCount)
		{
			switch (sightCellCount)
			{
				case 1:
					return 0;
				case 3:
					return 1;
				case 6:
					return 2;
				case 7:
					return 3;
				case 8:
					return 4;
				case 9:
					return 5;
				default:
					return -1;
			}
		}

		private static int GetDirection(int x0, int y0, int x1, int y1)
		{
			// Packs the step as dx*10 + dy, with dx and dy equal to x0 − x1 and y0 − y1; for
			// example a step from (5, 5) to (6, 6) gives −11, which is direction 0.
			// A move of more than one cell on either axis has no step table.
			if (System.Math.Abs(x0 - x1) > 1 || System.Math.Abs(y0 - y1) > 1)
				return -1;
			int diff = (x0 - x1) * 10 + (y0 - y1);
			switch (diff)
			{
				case -11:
					return 0;  // {-1, -1},  
				case -10:
					return 1;  // {-1, 0}, 
				case -9:
					return 2;   // {-1, 1}, 
				case -1:
					return 3;   //{0, -1}, 
				case 1:
					return 4;   //{0, 1}, 
				case 9:
					return 5;   //{1, -1}, 
				case 10:
					return 6;   //{1, 0}, 
				case 11:
					return 7;   //{1, 1}, 
			}
			return -1;
		}

		private static bool _init = false;
		public static GridData _gridData = new GridData();
	}
}
